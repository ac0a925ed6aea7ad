using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Loader : MonoBehaviour
{
    public static Loader instance
    {
        get;
        private set;
    }

    //SCENE NAME to SCENES ENUM

    static Dictionary<GameScenes, string> scenes = new Dictionary<GameScenes, string>() {
        { GameScenes.loader, "Loader" },
        { GameScenes.mainMenu, "MainMenu" },
        { GameScenes.mapMenu, "MapMenu" }, 
        { GameScenes.level, "Level" },
    };

    private bool fading
    {
        get;
        set;
    }

    //the scene we want to go to after loader
    private static GameScenes nextScene { get; set; }

    public static GameScenes gameScene
    {
        get;
        set;
    }
    
    public static GameScenes lastScene
    {
        get;
        private set;
    }

    //needed during the fading in/out process of Loader screen
    [SerializeField]
    public Text loadtext;

    //Normally, we have a "LoadingScreen" is the uppermost panel where our loadtext and loadingscreen (image) reside
    [SerializeField]
    public CanvasGroup LoadingScreen;

    public static bool openShopOnMapLoad = false;
    public static bool skipSelectToBoost = false; 

    // Initializes the Loader at the start of the game
    void Awake()
    {
        // One Loader lives across scenes; a copy from reloading the Loader scene destroys itself,
        // so the fields and the sceneLoaded handler are set up only once.
        if (instance == null)
        {
            instance = this;

            gameScene = GetGameScene();

            //this should make it persistent between scenes
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void InitLoadData () {
        if (!GameData.init) {
            GameData.Init();
            DataManager.Load();
            TextManager.Init();
            AudioManager.Init();
        }
    }

    // Runs once before the first call to Update() method
    IEnumerator Start()
    {
        // Start runs only on the first Loader, so the first hop after boot always goes to the main
        // menu.
        nextScene = GameScenes.mainMenu;

        if (LoadingScreen == null)
        {
            Helper.Log(transform.name + ": Missing CanvasGroup");
        }
        if (loadtext != null) loadtext.SetText(TextTypes.loading);
        else Helper.Log(transform.name + ": Missing Loadtext");

        SceneManager.sceneLoaded += LevelWasLoaded;

        if ( gameScene == GameScenes.loader ) {
            //Started Game from Loader Scene
            LoadNextScene();
        }

        yield break;
    }

    // Runs when a Scene is loaded
    void LevelWasLoaded(Scene scene, LoadSceneMode mode)
    {
        gameScene = GetGameScene();

        if ( gameScene == GameScenes.loader )
        {
            LoadNextScene();
        }
    }
    
    private GameScenes GetGameScene(string sceneName=null)
    {
        if (sceneName == null) {
            sceneName = SceneManager.GetActiveScene ().name;
        }

        foreach(KeyValuePair<GameScenes, string> item in scenes)
        {
            if (item.Value == sceneName)
            {
                return item.Key; 
            }
        }
        // Scene names not in the map count as mainMenu.
        return GameScenes.mainMenu; //default 
    }

    // Runs from anywhere where Loader needs to load a Scene. Loads next Scene async.
    public static void LoadScene(GameScenes scene)
    {
        if (instance == null) return;
        if (!scenes.ContainsKey(scene)) {
            Helper.Log("Missing scene: " + scene);
            return;
        }

        instance.StartCoroutine(instance.LoadSceneRoutine(scene));
    }

    IEnumerator LoadSceneRoutine(GameScenes scene)
    {
        // Fades the loading screen in fully before the switch so the scene change is hidden.
        yield return ChangeFade(false);

        lastScene = gameScene;
        nextScene = scene;
        yield return new WaitForSeconds(.1f); //allow fade out

        // All changes pass through the Loader scene; LevelWasLoaded then starts the async load of
        // nextScene.
        SceneManager.LoadScene("Loader");
    }

    //makes async scene changing easier
    // USED TO CHANGE SCENE
    void LoadNextScene()
    {
        // Avoids reloading the scene that is already active.
        if (nextScene == GetGameScene())
        {
            return;
        }
        if (nextScene == GameScenes.level)
        {
            ShowLoadText();
        }
        StartCoroutine(SceneLoader ());
    }

    IEnumerator SceneLoader()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(scenes[nextScene]);

        async.allowSceneActivation = true;
        yield return async;

        yield break;
    }

    internal void ShowLoadText()
    {
        Invoke("TextLayer", .5f);
    }

    void TextLayer()
    {
        if (loadtext != null) loadtext.enabled = true;
    }

    internal void HideLoadText()
    {
        CancelInvoke("TextLayer");
        if (loadtext != null) loadtext.enabled = false;
    }

    public void FadeIn()
    {
        if (LoadingScreen == null || fading)
        {
            return;
        }
        StartCoroutine(ChangeFade(true));
    }

    public void FadeOut()
    {
        if (LoadingScreen == null || fading)
        {
            return;
        }
        StartCoroutine(ChangeFade(false));
    }

    public IEnumerator ChangeFade(bool fadeIn)
    {
        // While a fade is running, new fade requests are dropped instead of queued.
        if (LoadingScreen == null || fading)
        {
            yield break;
        }

        fading = true;

        if (fadeIn)
        {
            // Steps of 0.1 per frame, so about ten frames per fade; the alpha clamps to the range
            // 0 to 1.
            while (LoadingScreen.alpha > 0)
            {
                LoadingScreen.alpha -= .1f;
                yield return null;
            }

            // Input is blocked only while the screen is opaque and is released after the fade-in
            // finishes.
            LoadingScreen.blocksRaycasts = false; 
        }
        else
        {
            LoadingScreen.blocksRaycasts = true;

            while (LoadingScreen.alpha < 1)
            {
                LoadingScreen.alpha += .1f;
                yield return null;
            } 
        }

        fading = false;
    }
}
