/*
 * Builds the Level scene from the Scenes helpers, in this order: the canvas, the managers, the
 * level prefab set, the Resources prefabs, the select screen with its kind windows, the level GUI,
 * the game-over window, the tutorial and the pause window. Several prefab assets are made once and
 * shared between consumers. The spawn and skill buttons serve as both the level GUI's button
 * prefabs and the select views' slot prefabs, and one select button serves as the content of all
 * four select windows. ResourcePrefabs changes assets that Resources.Load hands back rather than
 * scene objects, and it adds their children only when they have none.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The level: GameManager, ObjectPool and PrefabManager; the select menu and the level GUI
    /// on one object (SelectMenu.Start takes UI.Level from its own object) with the select
    /// windows, the GUI under canvasMenu, the game-over window, the tutorial, the pause window.
    /// </summary>
    static void BuildLevel() {
        // Canvas also adds the EventSystem, the UICamera and the InputManager, so the Level scene
        // gets them from this one call.
        Canvas canvas = Canvas("Canvas");
        Add<GameManager>("GameManager");
        Add<ObjectPool>("ObjectPool");
        // Add returns the new component, which lets the prefab set go straight onto the
        // PrefabManager.
        Add<PrefabManager>("PrefabManager").prefabsLevel = LevelPrefabs();
        ResourcePrefabs();

        // Level and its Animator go onto select.gameObject rather than onto a new object, because
        // they must sit on the SelectMenu's own object.
        UI.SelectMenu select = Add<UI.SelectMenu>("Level", canvas.transform);
        UI.Level level = select.gameObject.AddComponent<UI.Level>();
        level.animator = select.gameObject.AddComponent<Animator>();
        // Each prefab is created once. The GUI gets it here, and SelectView below uses the same
        // instance as its slot prefab: the spawn button for units and towers, the skill button for
        // skills.
        UI.SpawnButton spawnButton = SpawnButtonPrefab();
        UI.SkillButton skillButton = SkillButtonPrefab();
        level.spawnButtonPrefab = spawnButton;
        level.skillButtonPrefab = skillButton;

        // The select group starts at alpha 0, and the next and back buttons are placed under it as
        // well.
        select.canvasgroup = Group("Select", select.transform, 0f);
        Transform s = select.canvasgroup.transform;
        UI.SelectButton content = SelectButtonPrefab();
        // The views are in the order unit, tower, skill, boost. The index 3 read just below relies
        // on that order, so reordering this array hands the boost fields to another window.
        select.selectViews = new[] {
            SelectView(ObjectKinds.unit, s, content, spawnButton),
            SelectView(ObjectKinds.tower, s, content, spawnButton),
            SelectView(ObjectKinds.skill, s, content, skillButton),
            SelectView(ObjectKinds.boost, s, content, null)
        };
        // Only the boost window gets a description label and a labelled use button.
        UI.SelectWindow boost = select.selectViews[3].selectWindow;
        boost.boostDescription = Label("BoostDescription", boost.transform);
        (boost.boostUseButton, boost.boostUseText) = LabelledButton("BoostUse", boost.transform);
        select.nextButton = Button("Next", s);
        // Each arrow image is a child of its own button.
        select.nextArrow = Image("Arrow", select.nextButton.transform);
        select.backButton = Button("Back", s);
        select.backArrow = Image("Arrow", select.backButton.transform);

        // The GUI is a plain object under the select object, and canvasMenu points at its
        // transform.
        GameObject gui = Object("LevelGUI", select.transform);
        level.canvasMenu = gui.transform;
        level.topMenu = Group("TopMenu", gui.transform);
        level.unitContainer = Group("UnitContainer", gui.transform);
        level.towerContainer = Group("TowerContainer", gui.transform);
        level.skillContainer = Group("SkillContainer", gui.transform);
        // The blood screen starts at alpha 0, unlike the other three GUI groups, which start at
        // alpha 1.
        level.bloodScreen = Group("BloodScreen", gui.transform, 0f);
        Transform top = level.topMenu.transform;

        UI.EnergyButton energy = Add<UI.EnergyButton>("EnergyButton", top);
        // The Button is added to the EnergyButton's own object, while the texts and images become
        // its children.
        energy.button = energy.gameObject.AddComponent<Button>();
        energy.amountText = Label("Amount", energy.transform);
        energy.levelText = Label("Level", energy.transform);
        energy.buttonFill = Image("Fill", energy.transform);
        energy.buttonGlow = Image("Glow", energy.transform);

        UI.PlayerHpBar hpBar = Add<UI.PlayerHpBar>("PlayerHpBar", top);
        // Each bar is a separate child Slider.
        hpBar.barGreen = Add<Slider>("Green", hpBar.transform);
        hpBar.barYellow = Add<Slider>("Yellow", hpBar.transform);
        hpBar.barRed = Add<Slider>("Red", hpBar.transform);

        UI.ProgressTimer progress = Add<UI.ProgressTimer>("ProgressTimer", top);
        // Each timer gets its CanvasGroup on its own object; the progress timer also gets its
        // Slider there.
        progress.canvasgroup = progress.gameObject.AddComponent<CanvasGroup>();
        progress.slider = progress.gameObject.AddComponent<Slider>();
        UI.EndlessTimer endless = Add<UI.EndlessTimer>("EndlessTimer", top);
        endless.canvasgroup = endless.gameObject.AddComponent<CanvasGroup>();
        endless.score = Label("Score", endless.transform);

        UI.Main main = Add<UI.Main>("Main", top);
        main.settingsButton = Button("SettingsButton", main.transform);

        UI.GameOverWindow gameOver = Window<UI.GameOverWindow>("GameOverWindow", canvas.transform);
        Transform g = gameOver.transform;
        // The stars are listed in the order Star1, Star2, Star3.
        gameOver.starIcons = new[] { Image("Star1", g), Image("Star2", g), Image("Star3", g) };
        gameOver.victoryBanner = Image("VictoryBanner", g);
        gameOver.defeatBanner = Image("DefeatBanner", g);
        gameOver.diamondLevelBonus = Label("DiamondLevelBonus", g);
        gameOver.diamondCollected = Label("DiamondCollected", g);
        gameOver.diamondTotal = Label("DiamondTotal", g);
        // The best-score labels are children of the EndlessScore group rather than of the window.
        gameOver.endlessScore = Group("EndlessScore", g);
        gameOver.bestScoreTile = Label("BestScoreTitle", gameOver.endlessScore.transform);
        gameOver.bestScoreAmount = Label("BestScoreAmount", gameOver.endlessScore.transform);
        gameOver.nextButton = Button("NextButton", g);
        gameOver.replayButton = Button("ReplayButton", g);

        UI.LevelTutorial tutorial = Add<UI.LevelTutorial>("LevelTutorial", canvas.transform);
        // The tutorial's CanvasGroup sits on the tutorial object itself, while the popup, arrow
        // and glow are its children.
        tutorial.tutorialContainer = tutorial.gameObject.AddComponent<CanvasGroup>();
        tutorial.tutorialPopup = Popup("TutorialPopup", tutorial.transform);
        tutorial.arrow = Group("Arrow", tutorial.transform);
        tutorial.glow = Group("Glow", tutorial.transform);

        // With pause: true, the settings window gets retry, home and continue buttons in place of
        // the language toggle, save and cancel.
        SettingsWindow(canvas.transform, pause: true);
    }

    /// <summary>
    /// A select window of one kind (closed, its buttons in a container) and the row of slots
    /// showing what is picked; the boost window has no slots.
    /// </summary>
    static UI.SelectMenu.SelectView SelectView(ObjectKinds kind, Transform parent, UI.SelectButton content, UI.GameButton slot) {
        // The name comes from the enum value; ObjectKinds.unit gives "unitWindow".
        UI.SelectWindow window = Window<UI.SelectWindow>(kind + "Window", parent);
        window.kind = kind;
        window.contentPrefab = content;
        // The container is a RectTransform on a new child named "Container".
        window.container = Object("Container", window.transform).AddComponent<RectTransform>();
        // A slot group is made only for a non-null slot. The boost view passes null, so it gets no
        // "boostSelected" group and a null selectedButtonPrefab.
        return new UI.SelectMenu.SelectView {
            selectWindow = window,
            selectedContainer = slot != null ? Group(kind + "Selected", parent) : null,
            selectedButtonPrefab = slot
        };
    }

    static UI.SelectButton SelectButtonPrefab() {
        UI.SelectButton button = Prefab<UI.SelectButton>("SelectButton");
        Transform t = button.transform;
        // The toggle and the frame image go on the prefab's root, and the toggle starts off.
        button.toggle = t.gameObject.AddComponent<Toggle>();
        button.toggle.isOn = false;
        button.buttonFrame = t.gameObject.AddComponent<Image>();
        // These two frames are sprites from Resources, not children.
        button.iconFrame = Sprite("UI/IconFrame");
        button.selectedFrame = Sprite("UI/SelectedFrame");
        // The child parts are made with Prefab rather than Add, so they are prefab children rather
        // than scene objects.
        button.icon = Prefab<Image>("Icon", t);
        button.lockIcon = Prefab<Image>("Lock", t);
        button.title = Prefab<Text>("Title", t);
        button.cornerText = Prefab<Text>("CornerText", t);
        return button;
    }

    static UI.SpawnButton SpawnButtonPrefab() {
        UI.SpawnButton button = GameButtonPrefab<UI.SpawnButton>("SpawnButton");
        // A spawn button is a game button plus an energy cost text and its background.
        button.energyCostAmount = Prefab<Text>("EnergyCost", button.transform);
        button.energyCostBG = Prefab<Image>("EnergyCostBG", button.transform);
        return button;
    }

    static UI.SkillButton SkillButtonPrefab() {
        // A skill button has only the parts shared by all game buttons.
        return GameButtonPrefab<UI.SkillButton>("SkillButton");
    }

    /// <summary>
    /// This is shared by both game button types. It puts a Button on the root, adds Timer and Icon
    /// child images, and gives the icon the empty slot sprite.
    /// </summary>
    static T GameButtonPrefab<T>(string name) where T : UI.GameButton {
        T button = Prefab<T>(name);
        button.button = button.gameObject.AddComponent<Button>();
        button.timer = Prefab<Image>("Timer", button.transform);
        button.icon = Prefab<Image>("Icon", button.transform);
        button.icon.sprite = Sprite("UI/EmptySlot");
        return button;
    }

    /// <summary>
    /// The level prefab set: the npc hp bar with its green, yellow and red bars, the player base
    /// and the sprite and effect materials.
    /// </summary>
    static PrefabsLevel LevelPrefabs() {
        PrefabsLevel prefabs = Prefab<PrefabsLevel>("PrefabsLevel");
        prefabs.hpBar = Prefab<NpcHpBar>("NpcHpBar");
        // Each bar field holds the Transform of its SpriteRenderer child, not the renderer.
        prefabs.hpBar.barGreen = Prefab<SpriteRenderer>("BarGreen", prefabs.hpBar.transform).transform;
        prefabs.hpBar.barYellow = Prefab<SpriteRenderer>("BarYellow", prefabs.hpBar.transform).transform;
        prefabs.hpBar.barRed = Prefab<SpriteRenderer>("BarRed", prefabs.hpBar.transform).transform;
        prefabs.playerBase = Prefab<PlayerBase>("PlayerBase");
        prefabs.playerBase.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 6);
        // Each material is made new from a name only; no shader or texture is set here.
        prefabs.materialSprite = new Material("Sprite");
        prefabs.materialFrost = new Material("Frost");
        prefabs.materialFire = new Material("Fire");
        prefabs.materialPoison = new Material("Poison");
        prefabs.materialWeakness = new Material("Weakness");
        prefabs.materialStrength = new Material("Strength");
        prefabs.materialHeal = new Material("Heal");
        return prefabs;
    }

    /// <summary>
    /// Resources prefabs that the stand-in hands as flat placeholders, given the parts the code
    /// finds by place or name: the player's character two levels down (Npc.NpcInit takes
    /// GetChild(0).GetChild(0)) and each tower's person "Pers" with its animator
    /// (NpcCharacter.Init).
    /// </summary>
    static void ResourcePrefabs() {
        Transform player = ((Player)Resources.Load("Player/Player", typeof(Player))).transform;
        // The child count check means a later build of this scene finds the child already there
        // and adds nothing a second time.
        if (player.childCount == 0) {
            // Body goes under the player and Character under Body, which is the
            // GetChild(0).GetChild(0) path. The collider sits on Character, whose sprite is
            // "Npc/Character".
            Part("Character", Host.CreatePrefab("Body", player).transform).AddComponent<BoxCollider2D>();
        }
        // One tower prefab is loaded per TowerTypes value, from "Npc/Tower/" plus the value's
        // name.
        foreach (TowerTypes type in Helper.GetEnumValues<TowerTypes>()) {
            Transform tower = ((GameObject)Resources.Load("Npc/Tower/" + type, typeof(GameObject))).transform;
            if (tower.childCount == 0) {
                Part("Pers", tower);
            }
        }
    }

    /// <summary>
    /// Makes a prefab child with a SpriteRenderer and an Animator. Its sprite is loaded from "Npc/"
    /// plus the part's name, so "Pers" reads "Npc/Pers".
    /// </summary>
    static GameObject Part(string name, Transform parent) {
        GameObject part = Host.CreatePrefab(name, parent);
        part.AddComponent<SpriteRenderer>().sprite = Sprite("Npc/" + name);
        part.AddComponent<Animator>();
        return part;
    }
}
