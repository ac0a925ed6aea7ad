/*
 * Drives the main menu scene. On first launch it starts the game data, save data, text and audio
 * systems one after another. It then sets up text, canvas scaling, buttons, orientation and the
 * splash layout, fades in, enables clicks and plays the logo animation. The play button starts
 * either the first level or the map, depending on saved progress.
 */
using Prime31;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI {
	public class MainMenu : MonoBehaviour
	{
		public Transform splashScreen;
		public Animator logo;
		public Transform canvasMenu;
		public Canvas canvas;
		public CanvasScaler canvasScaler;
		public Button playButton;
		public Text playButtonText;
		public Button infoButton;
		internal static MainMenu instance{get;private set;}
	
		void Awake ()
		{
			if(instance == null)
			{
				instance = this;
			}
			// Shader.EnableKeyword is global, so the keyword stays on for every shader that uses
			// it, not only this scene's.
			Shader.EnableKeyword("ETC1_EXTERNAL_ALPHA");
		}

		IEnumerator Start(){
			if(Settings.isEditor && Settings.debug){
				yield return new WaitForSeconds(0.5f);
				Helper.Log("-- MainMenu --");
			}
			// Initialisation runs only when GameData is not yet initialised. Each system starts
			// only after the previous one reports ready, polling every 0.01 seconds. A system that
			// never reports ready stalls this coroutine before any UI setup.
			if(!GameData.init){
				GameData.Init();
				while(!GameData.init){
					yield return new WaitForSeconds(0.01f);
				}
				DataManager.Load();
				while(!DataManager.loadComplete){
					yield return new WaitForSeconds(0.01f);
				}
				TextManager.Init();
				while(!TextManager.init){
					yield return new WaitForSeconds(0.01f);
				}
				AudioManager.Init();
				while(!AudioManager.init){
					yield return new WaitForSeconds(0.01f);
				}
			}
			SetText();
			Helper.ScaleCanvas(canvas, canvasScaler);
			SetButtonActions();
			SetOrientation();
			ScaleSplashScreen();
			if(Loader.instance != null){ // Just in case the scene was just loaded and last scene was not loaded through Loader scene
				yield return StartCoroutine(Loader.instance.ChangeFade(true));
			}
			// Clicks stay blocked until the fade-in finishes, so StartGame ignores taps made
			// earlier.
			InputManager.clickAllowed = true;
			yield return new WaitForSeconds(0.1f);
			PlayLogo();
		}
		public void SetText(){ 
			if(playButtonText != null){
				playButtonText.SetText(TextTypes.play);
			}
		}

		void ScaleSplashScreen(){
			if(splashScreen == null){
				return;
			}
			// Example: a menu scale of 0.0125 gives 0.8, which is clamped to 0.9. The splash is
			// then scaled by 0.9 and, if its y scale becomes 0.9, moved down by 1 - 0.9 / 2.25 =
			// 0.6. Values of 1 or more leave it untouched.
			var scaleMul = Mathf.Clamp(canvasMenu.localScale.x * 64f, 0.9f, 1.2f);
			if(scaleMul < 1f){
				splashScreen.localScale = new Vector3(splashScreen.localScale.x * scaleMul, splashScreen.localScale.y * scaleMul, 1f);
				splashScreen.localPosition = new Vector3(splashScreen.localPosition.x, splashScreen.localPosition.y - (1f - splashScreen.localScale.y / 2.25f), 0f);
			}
		}

		void SetOrientation(){
			if(
				Screen.orientation == ScreenOrientation.Portrait ||
				Screen.orientation == ScreenOrientation.PortraitUpsideDown ||
				Screen.orientation == ScreenOrientation.AutoRotation
			){
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
		}
		void SetButtonActions(){
			if(playButton != null){
				playButton.onClick.AddListener(StartGame);
			}
			if(infoButton != null){
				infoButton.onClick.AddListener(OpenInfoWindow);
			}
		}
		void OpenInfoWindow(){
			if(InfoWindow.instance != null){
				InfoWindow.instance.OpenWindow();
			}
		}
		void PlayLogo(){
			if(logo == null){
				return;
			}
			Helper.SetLayer(logo.transform , 5 , null);
			logo.Play("show");
		}
		public void StartGame(){
			if(!InputManager.clickAllowed){
				return;
			}
			// A negative result means no level has been won yet, so level 0 is played directly
			// instead of opening the map.
			if(DataManager.GetHighestVictoryLevelPlayed() < 0){
				GameManager.PlayLevel(0);
			}else{
				Loader.LoadScene(GameScenes.mapMenu);
			}
			AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
		}
	}
}
