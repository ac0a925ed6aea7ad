using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The world map: counters and window buttons, the map with its level buttons, the windows
    /// the map opens, the purchase popup, the store and ads managers, and the settings button.
    /// </summary>
    static void BuildMapMenu() {
        Canvas canvas = Canvas("Canvas");
        Transform c = canvas.transform;

        UI.MapMenu menu = Add<UI.MapMenu>("MapMenu", c);
        Transform m = menu.transform;
        menu.canvas = canvas;
        menu.canvasScaler = canvas.GetComponent<CanvasScaler>();
        menu.mapContent = Add<RectTransform>("MapContent", m);
        UI.Map map = Add<UI.Map>("Map", menu.mapContent);
        map.levelButtonPrefab = LevelButton();
        Object("levelButtons", menu.mapContent);
        menu.endlessWindowButton = Button("EndlessButton", m);
        menu.upgradeWindowButton = Button("UpgradeButton", m);
        menu.upgradeWindowButtonCanvasGroup = menu.upgradeWindowButton.gameObject.AddComponent<CanvasGroup>();
        menu.shopButton = Button("ShopButton", m);
        menu.boostAmount = Label("BoostAmount", m);
        menu.diamondAmount = Label("DiamondAmount", m);
        menu.starsAmount = Label("StarsAmount", m);

        UI.Main main = Add<UI.Main>("Main", c);
        main.canvas = canvas;
        main.canvasScaler = menu.canvasScaler;
        main.settingsButton = Button("SettingsButton", main.transform);
        SettingsWindow(c);

        UI.BossWindow boss = Window<UI.BossWindow>("BossWindow", c);
        boss.unlockButton = Button("UnlockButton", boss.transform);
        boss.unlockButtonText = Label("Text", boss.unlockButton.transform);

        UI.ChallengeWindow challenge = Window<UI.ChallengeWindow>("ChallengeWindow", c);
        challenge.info = Label("Info", challenge.transform);
        challenge.acceptButton = Button("AcceptButton", challenge.transform);

        UI.FullVersionWindow full = Window<UI.FullVersionWindow>("FullVersionWindow", c);
        full.buyFullVersion = Button("BuyButton", full.transform);

        UI.BossSlainWindow slain = Window<UI.BossSlainWindow>("BossSlainWindow", c);
        slain.worldUnlockedText = Label("WorldUnlocked", slain.transform);

        UI.UpgradeReminderWindow reminder = Window<UI.UpgradeReminderWindow>("UpgradeReminderWindow", c);
        reminder.upgradeButton = Button("UpgradeButton", reminder.transform);

        UI.UpgradeContent upgradeRow = UpgradeRow();
        UI.UnlockWindow unlock = Window<UI.UnlockWindow>("UnlockWindow", c);
        unlock.content = Add<RectTransform>("Content", unlock.transform);
        unlock.contentPrefab = upgradeRow;

        UI.UpgradeWindow upgrade = Window<UI.UpgradeWindow>("UpgradeWindow", c);
        upgrade.scrollArea = Add<ScrollRect>("ScrollArea", upgrade.transform);
        upgrade.viewPort = Add<RectTransform>("ViewPort", upgrade.scrollArea.transform);
        upgrade.sideMenu = Add<RectTransform>("SideMenu", upgrade.transform);
        upgrade.currencyAmount = Label("CurrencyAmount", upgrade.transform);
        upgrade.menuButtonPrefab = Prefab<Button>("MenuButton");
        Add<Text>("Text", upgrade.menuButtonPrefab.transform).gameObject.AddComponent<Shadow>();
        upgrade.containerPrefab = Prefab<RectTransform>("Container");
        upgrade.containerPrefab.gameObject.AddComponent<CanvasGroup>();
        upgrade.contentPrefab = upgradeRow;

        UI.ShopWindow shop = Window<UI.ShopWindow>("ShopWindow", c);
        Transform s = shop.transform;
        shop.boostAmountText = Label("BoostAmount", s);
        shop.getBoostButton = Button("GetBoostButton", s);
        shop.buyFullVersion = Button("BuyButton", s);
        shop.restoreButton = Button("RestoreButton", s);

        UI.EndlessWindow endless = Window<UI.EndlessWindow>("EndlessWindow", c);
        endless.container = Add<RectTransform>("Container", endless.transform);
        endless.contentPrefab = Prefab<UI.EndlessContent>("EndlessContent");
        Transform e = endless.contentPrefab.transform;
        endless.contentPrefab.title = Label("Title", e);
        endless.contentPrefab.highscore = Label("Highscore", e);
        endless.contentPrefab.status = Label("Status", e);
        endless.contentPrefab.playButton = Button("PlayButton", e);

        menu.purchasePopup = Popup("PurchasePopup", c);

        Add<UI.Purchaser>("Purchaser");
        Add<UI.AdManager>("AdManager");
    }

    /// <summary>
    /// The map's level button prefab: flag (open or locked), check mark, mid and end level marks,
    /// three stars and the glow of the next level.
    /// </summary>
    static UI.MapLevelButton LevelButton() {
        UI.MapLevelButton button = Prefab<UI.MapLevelButton>("MapLevelButton");
        Transform t = button.transform;
        button.button = button.gameObject.AddComponent<Button>();
        button.button.interactable = false;
        button.flag = Image("Flag", t);
        button.flagLocked = Image("FlagLocked", t);
        button.checkMarkIcon = Image("CheckMark", t);
        button.midLevelIcon = Image("MidLevelIcon", t);
        button.endLevelIcon = Image("EndLevelIcon", t);
        button.starIcons = new[] { Image("Star1", t), Image("Star2", t), Image("Star3", t) };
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
        row.statsContainer = Add<GridLayoutGroup>("Stats", t);
        row.statPrefab = Prefab<UI.UpgradeStat>("UpgradeStat");
        row.statPrefab.statValue = Label("Value", row.statPrefab.transform);
        row.upgradeButton = Button("UpgradeButton", t);
        row.upgradeCostText = Label("Cost", row.upgradeButton.transform);
        return row;
    }
}
