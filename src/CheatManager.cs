/// <summary>
/// Debug keys of InputManager, only called while Settings.allowCheats is set. Every change goes
/// through DataManager and is saved at once.
/// </summary>
public static class CheatManager
{
    static readonly int diamondAmount = 1000;

    /// <summary>
    /// Wins every level of the first world that is not yet won.
    /// </summary>
    public static void UnlockWorld() {
        int next = DataManager.GetHighestVictoryLevelPlayed() + 1;
        int world = (next - 1) / Settings.levelsPerWorld + 1;
        for (int lv = next; lv <= world * Settings.levelsPerWorld; lv++) {
            if (DataManager.saveData.levels.GetValue(lv) is SaveData.Level level) {
                level.played = true;
                level.victory++;
                level.stars = 3;
                DataManager.CheckUnlock(lv, false);
            }
        }
        DataManager.Save();
    }

    /// <summary>
    /// Takes back the victories of the last world that has a won level.
    /// </summary>
    public static void ResetWorld() {
        int highest = DataManager.GetHighestVictoryLevelPlayed();
        if (highest < 1) return;
        int world = (highest - 1) / Settings.levelsPerWorld;
        for (int lv = world * Settings.levelsPerWorld + 1; lv <= highest; lv++) {
            if (DataManager.saveData.levels.GetValue(lv) is SaveData.Level level) {
                level._p = 0;
                level._v = 0;
                level._s = 0;
            }
        }
        DataManager.Save();
    }

    /// <summary>
    /// Ends the running level in victory.
    /// </summary>
    public static void FullVictory() {
        if (GameManager.playData != null && GameManager.gameState == GameStates.running) {
            GameManager.playData.enemiesKilled = GameManager.playData.enemiesAmount;
            GameManager.GameOver(LevelResults.victory);
        }
    }

    public static void GiveDiamonds() {
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.bonus, diamondAmount);
        DataManager.Save();
    }

    public static void RemoveDiamonds() {
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent, DataManager.GetCollectableAmount(CollectableTypes.diamond));
        DataManager.Save();
    }

    /// <summary>
    /// One more star on the highest won level.
    /// </summary>
    public static void GiveStar() {
        if (DataManager.saveData.levels.GetValue(DataManager.GetHighestVictoryLevelPlayed()) is SaveData.Level level) {
            level.stars = level.stars + 1;
            DataManager.Save();
        }
    }

    /// <summary>
    /// The full version comes only from a purchase that the store validates: this cheat leaves
    /// it locked.
    /// </summary>
    public static void UnlockFullVersion() {
        Helper.LogWarning("Cheat: the full version is only unlocked by a validated purchase.");
    }

    public static void ResetGame() {
        DataManager.saveData = new SaveData();
        DataManager.CheckIntegrity(DataManager.saveData);
        DataManager.Save();
    }
}
