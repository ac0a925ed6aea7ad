/// <summary>
/// Audio cues, each cast to int before it is passed to AudioManager; the UI uses click, upgrade and
/// generalUnlock.
/// </summary>
public enum AudioTypes{none, click, fanfare, harp, mapLevelSelect, cling, confirmDing, upgrade, bonus, generalUnlock, bossUnlock, rankUp, menuOpen, pling, notif, collectGold, collectDiamond, castleGate, buildTower, mineFull, mineUpgrade, buyUnit, boostSpin, boostUse, boostSelected, shopAdSuccess, shopPurchaseSuccess, castleDamage, castleDestroyed}
