/*
 * Builds the MapMenu scene. A MapMenu object holds the map content, the counters and the window
 * buttons. The explanation popups, the windows and the purchase popup are children of the canvas,
 * not of the menu. The purchaser and ads managers are root objects outside it. A few assets are
 * built once and shared: the upgrade row prefab serves both the unlock and the upgrade windows,
 * and Reasons makes a separate set of five labels for the full-version window and for the shop.
 * The Main object and the settings window reuse this scene's canvas and scaler.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The world map: back button, counters with their info popups and window buttons, the map
    /// with its level buttons, world backgrounds and fade, the windows the map opens, the purchase
    /// popup, the store and ads managers, and the settings button.
    /// </summary>
    static void BuildMapMenu() {
        Canvas canvas = Canvas("Canvas");
        // Most objects below hang directly from the canvas through c.
        Transform c = canvas.transform;

        UI.MapMenu menu = Add<UI.MapMenu>("MapMenu", c);
        Transform m = menu.transform;
        menu.canvas = canvas;
        // The scaler is the one Canvas added, and Main below gets the same reference.
        menu.canvasScaler = canvas.GetComponent<CanvasScaler>();
        menu.mapContent = Add<RectTransform>("MapContent", m);
        // The map lives under the MapContent RectTransform, not directly under the menu.
        UI.Map map = Add<UI.Map>("Map", menu.mapContent);
        map.levelButtonPrefab = LevelButton();
        MapBackgrounds(map.transform);
        // "levelButtons" is a plain object under MapContent, a sibling of the map.
        Object("levelButtons", menu.mapContent);
        menu.backButton = Button("BackButton", m);
        (menu.endlessWindowButton, menu.endlessWindowButtonText) = LabelledButton("EndlessButton", m);
        (menu.upgradeWindowButton, menu.upgradeWindowButtonText) = LabelledButton("UpgradeButton", m);
        // The CanvasGroup goes on the upgrade button's own object.
        menu.upgradeWindowButtonCanvasGroup = menu.upgradeWindowButton.gameObject.AddComponent<CanvasGroup>();
        menu.shopButton = Button("ShopButton", m);
        menu.boostAmount = Label("BoostAmount", m);
        menu.diamondAmount = Label("DiamondAmount", m);
        menu.starsAmount = Label("StarsAmount", m);
        menu.starsPopupButton = Button("StarsPopupButton", m);
        menu.diamondPopupButton = Button("DiamondPopupButton", m);
        // Both explanation popups are children of the canvas, not of the menu.
        menu.starsExplanation = Popup("StarsExplanation", c);
        menu.diamondsExplanation = Popup("DiamondsExplanation", c);

        UI.Main main = Add<UI.Main>("Main", c);
        main.canvas = canvas;
        main.canvasScaler = menu.canvasScaler;
        main.settingsButton = Button("SettingsButton", main.transform);
        // Without pause, this settings window gets the language toggle, save and cancel.
        SettingsWindow(c);

        UI.BossWindow boss = Window<UI.BossWindow>("BossWindow", c);
        boss.info = Label("Info", boss.transform);
        boss.slider = Add<Slider>("Slider", boss.transform);
        boss.sliderText = Label("Text", boss.slider.transform);
        (boss.unlockButton, boss.unlockButtonText) = LabelledButton("UnlockButton", boss.transform);
        // The glow is a child of the unlock button.
        boss.glow = Image("Glow", boss.unlockButton.transform);

        UI.ChallengeWindow challenge = Window<UI.ChallengeWindow>("ChallengeWindow", c);
        challenge.info = Label("Info", challenge.transform);
        challenge.acceptButton = Button("AcceptButton", challenge.transform);

        UI.FullVersionWindow full = Window<UI.FullVersionWindow>("FullVersionWindow", c);
        (full.fullVersionReasonText1, full.fullVersionReasonText2, full.fullVersionReasonText3, full.fullVersionReasonText4, full.fullVersionReasonText5) = Reasons(full.transform);
        (full.buyFullVersion, full.fullVersionButtonText) = LabelledButton("BuyButton", full.transform);

        UI.BossSlainWindow slain = Window<UI.BossSlainWindow>("BossSlainWindow", c);
        slain.worldUnlockedText = Label("WorldUnlocked", slain.transform);

        UI.UpgradeReminderWindow reminder = Window<UI.UpgradeReminderWindow>("UpgradeReminderWindow", c);
        reminder.upgradeButton = Button("UpgradeButton", reminder.transform);

        // This one row prefab becomes the contentPrefab of both the unlock and the upgrade
        // windows, so a change to it affects both.
        UI.UpgradeContent upgradeRow = UpgradeRow();
        UI.UnlockWindow unlock = Window<UI.UnlockWindow>("UnlockWindow", c);
        unlock.content = Add<RectTransform>("Content", unlock.transform);
        unlock.contentPrefab = upgradeRow;

        UI.UpgradeWindow upgrade = Window<UI.UpgradeWindow>("UpgradeWindow", c);
        upgrade.scrollArea = Add<ScrollRect>("ScrollArea", upgrade.transform);
        // The view port is a child of the scroll area, while the side menu is a direct child of
        // the window.
        upgrade.viewPort = Add<RectTransform>("ViewPort", upgrade.scrollArea.transform);
        upgrade.sideMenu = Add<RectTransform>("SideMenu", upgrade.transform);
        upgrade.currencyAmount = Label("CurrencyAmount", upgrade.transform);
        upgrade.menuButtonPrefab = Prefab<Button>("MenuButton");
        // The menu button prefab gets a Text child, and that Text carries a Shadow.
        Add<Text>("Text", upgrade.menuButtonPrefab.transform).gameObject.AddComponent<Shadow>();
        upgrade.containerPrefab = Prefab<RectTransform>("Container");
        // The container prefab gets a CanvasGroup on its root.
        upgrade.containerPrefab.gameObject.AddComponent<CanvasGroup>();
        upgrade.contentPrefab = upgradeRow;

        UI.ShopWindow shop = Window<UI.ShopWindow>("ShopWindow", c);
        Transform s = shop.transform;
        shop.boostTitle = Label("BoostTitle", s);
        shop.boostAmountText = Label("BoostAmount", s);
        (shop.getBoostButton, shop.getBoostButtonText) = LabelledButton("GetBoostButton", s);
        shop.fullVersionTitle = Label("FullVersionTitle", s);
        (shop.fullVersionReasonText1, shop.fullVersionReasonText2, shop.fullVersionReasonText3, shop.fullVersionReasonText4, shop.fullVersionReasonText5) = Reasons(s);
        (shop.buyFullVersion, shop.fullVersionButtonText) = LabelledButton("BuyButton", s);
        (shop.restoreButton, shop.restoreButtonText) = LabelledButton("RestoreButton", s);

        UI.EndlessWindow endless = Window<UI.EndlessWindow>("EndlessWindow", c);
        endless.container = Add<RectTransform>("Container", endless.transform);
        // The endless content is a prefab asset. Its labels and play button are added as its
        // children.
        endless.contentPrefab = Prefab<UI.EndlessContent>("EndlessContent");
        Transform e = endless.contentPrefab.transform;
        endless.contentPrefab.title = Label("Title", e);
        endless.contentPrefab.highscore = Label("Highscore", e);
        endless.contentPrefab.status = Label("Status", e);
        endless.contentPrefab.playButton = Button("PlayButton", e);

        menu.purchasePopup = Popup("PurchasePopup", c);

        // Both managers are root objects with no parent, outside the canvas.
        Add<UI.Purchaser>("Purchaser");
        Add<UI.AdManager>("AdManager");
    }

    /// <summary>
    /// The five reasons to buy the full version, as the full-version window and the shop list them.
    /// </summary>
    static (Text, Text, Text, Text, Text) Reasons(Transform parent) {
        // The labels are named Reason1 to Reason5 in tuple order, which the callers assign to
        // fields 1 to 5.
        return (Label("Reason1", parent), Label("Reason2", parent), Label("Reason3", parent), Label("Reason4", parent), Label("Reason5", parent));
    }

    /// <summary>
    /// What Map.Start finds under the map by name: "Backgrounds", a plain container of one
    /// background per world (21 units wide, side by side, each around its world's level buttons),
    /// and the "Fade" over the worlds that are still locked.
    /// </summary>
    static void MapBackgrounds(Transform map) {
        Transform backgrounds = Object("Backgrounds", map).transform;
        // One background is made per entry of UI.Map.endLevels. For three worlds, their x
        // positions are 0, 21 and 42.
        for (int world = 0; world < UI.Map.endLevels.Count; world++) {
            RectTransform background = Add<RectTransform>("Background" + (world + 1), backgrounds);
            background.localPosition = new Vector3(21f * world, 0f, 0f);
            // The rect is centred on the position, from -10.5 to 10.5 across and -6 to 6 up. So
            // world 0 spans -10.5 to 10.5 and world 1 spans 10.5 to 31.5, with no gap or overlap.
            background.rect = new Rect(-10.5f, -6f, 21f, 12f);
        }
        // Fade is a child of the map itself, a sibling of Backgrounds.
        Object("Fade", map);
    }

    /// <summary>
    /// The map's level button prefab: flag (open or locked), check mark, mid and end level marks,
    /// three stars and the glow of the next level.
    /// </summary>
    static UI.MapLevelButton LevelButton() {
        UI.MapLevelButton button = Prefab<UI.MapLevelButton>("MapLevelButton");
        Transform t = button.transform;
        button.button = button.gameObject.AddComponent<Button>();
        // The prefab's button starts non-interactable.
        button.button.interactable = false;
        button.flag = Image("Flag", t);
        button.flagLocked = Image("FlagLocked", t);
        button.checkMarkIcon = Image("CheckMark", t);
        button.midLevelIcon = Image("MidLevelIcon", t);
        button.endLevelIcon = Image("EndLevelIcon", t);
        button.starIcons = new[] { Image("Star1", t), Image("Star2", t), Image("Star3", t) };
        // The glow group starts at alpha 0.
        button.glowCircle = Group("Glow", t, 0f);
        return button;
    }

    /// <summary>
    /// The row prefab of the upgrade and unlock windows: name, rank, stats (with their prefab),
    /// upgrade button and cost.
    /// </summary>
    static UI.UpgradeContent UpgradeRow() {
        UI.UpgradeContent row = Prefab<UI.UpgradeContent>("UpgradeContent");
        Transform t = row.transform;
        row.title = Label("Title", t);
        row.lv = Label("Level", t);
        // The stats grid is a child of the row, while the stat prefab is a separate asset and not
        // under the row.
        row.statsContainer = Add<GridLayoutGroup>("Stats", t);
        row.statPrefab = Prefab<UI.UpgradeStat>("UpgradeStat");
        row.statPrefab.statValue = Label("Value", row.statPrefab.transform);
        row.upgradeButton = Button("UpgradeButton", t);
        // The cost label is a child of the upgrade button.
        row.upgradeCostText = Label("Cost", row.upgradeButton.transform);
        return row;
    }
}
