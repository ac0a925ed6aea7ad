/*
 * Starts endless runs on the forest map, either from the map menu's endless window or straight
 * through GameManager.PlayEndlessLevel. It checks the window's lock, the wave that follows the
 * first, the kill score, and the record saved at defeat. RunForest boots with only the farmer
 * selected and clicks through the select windows until the run is live. Scores are checked twice:
 * in playData and DataManager, and in the UI text that shows them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 7: the endless window lists every map, locked until its world is won, and plays an
/// endless run on an unlocked one; waves follow one another, kills and seconds score, the
/// defeat that ends the run saves the score as the map's record unless it is lower, which the
/// result window shows.
/// </summary>
[Collection("Game")]
public class EndlessTests
{
    [Fact]
    public void AWonWorldsMapPlaysAnEndlessRunAndALockedOneDoesNot() {
        Game.Boot();
        MapTests.Won(10);
        MapTests.OpenMap();
        Assert.True(Host.Click(UI.MapMenu.instance.endlessWindowButton));
        UI.EndlessContent[] rows = Host.FindAll<UI.EndlessContent>();
        UI.EndlessContent forest = rows.Single(r => r.mapType == MapTypes.forest);
        UI.EndlessContent snow = rows.Single(r => r.mapType == MapTypes.snow);

        // There is exactly one row for each MapTypes value.
        Assert.Equal(Helper.GetEnumValues<MapTypes>().Length, rows.Length);
        // Click is expected to refuse the locked row's button. Invoking onClick directly then
        // checks that the row's own handler also starts nothing, which shows as playData still
        // null after a second of frames.
        Assert.False(Host.Click(snow.playButton));
        snow.playButton.onClick.Invoke();
        Host.Run(1f);
        Assert.Null(GameManager.playData);

        // After MapTests.Won(10), the forest row must take the click and load the Level scene with
        // an endless run on that map.
        Assert.True(Host.Click(forest.playButton));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 5f));
        Assert.Equal(LevelTypes.endless, GameManager.playData.levelType);
        Assert.Equal(MapTypes.forest, GameManager.playData.mapType);
        Assert.NotEmpty(GameManager.playData.spawnList);
    }

    static void RunForest() {
        // Only the farmer is unlocked and selected, so the select windows hold one choice and
        // UntilRunning can click straight through them.
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer));
        GameManager.PlayEndlessLevel(MapTypes.forest);
        Play.UntilRunning();
    }

    [Fact]
    public void AfterTheFirstWaveAnotherWaveStarts() {
        RunForest();
        PlayerBase.invulnerable = true;
        // The run starts on the wave keyed 1 of the forest table. Assert.Same checks the very list
        // object, so the wait below ends as soon as playData points at any other list.
        Dictionary<int, List<GameData.SpawnData>> waves = GameData.endlessLevelSpawn[MapTypes.forest];
        Assert.Same(waves[1], GameManager.playData.spawnList);

        // The wait may take up to 600 seconds of frames, which is why the base is made
        // invulnerable beforehand.
        Assert.True(Host.RunUntil(() => GameManager.playData.spawnList != waves[1], 600f));

        // The new list must be one of the table's other waves, compared against every value whose
        // key is not 1, and the game must still be running.
        Assert.Contains(GameManager.playData.spawnList, waves.Where(w => w.Key != 1).Select(w => w.Value));
        Assert.Equal(GameStates.running, GameManager.gameState);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AKillAddsTheKillScore() {
        RunForest();
        Npc enemy = Play.FirstEnemy();
        int score = GameManager.playData.endlessScore;

        // The damage equals the enemy's full hp and is tagged as a unit's attack. The score must
        // then grow by exactly Settings.endlessKillScore, and the timer's text must show the new
        // total.
        enemy.TakeDamage(new GameData.AttackData { dmg = enemy.stats.hp, objectKind = ObjectKinds.unit });

        Assert.Equal(score + Settings.endlessKillScore, GameManager.playData.endlessScore);
        Assert.Equal(GameManager.playData.endlessScore.ToString(), UI.EndlessTimer.instance.score.text);
    }

    [Fact]
    public void TheRunEndsInDefeatAndSavesTheScoreAsTheRecord() {
        RunForest();
        // Three seconds of frames run before the defeat, and no enemy is killed, yet the score is
        // expected above zero when the window shows.
        Host.Run(3f);

        Play.DestroyBase(Play.FirstEnemy());

        Assert.True(Host.RunUntil(() => UI.GameOverWindow.instance.window.alpha == 1f, 10f));
        Assert.True(GameManager.playData.endlessScore > 0);
        // With no record in the fresh save, the run's score becomes the forest record and shows as
        // the best score.
        Assert.Equal(GameManager.playData.endlessScore, DataManager.GetEndlessHighscore(MapTypes.forest));
        Assert.Equal(GameManager.playData.endlessScore.ToString(), UI.GameOverWindow.instance.bestScoreAmount.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ALowerScoreKeepsTheRecord() {
        RunForest();
        // The record is raised in the save before the defeat. The run's score must not replace it,
        // so both the saved record and the window keep 100000.
        DataManager.saveData.endlessLevels.GetValue(MapTypes.forest).score = 100000;

        Play.DestroyBase(Play.FirstEnemy());

        Assert.True(Host.RunUntil(() => UI.GameOverWindow.instance.window.alpha == 1f, 10f));
        Assert.Equal(100000, DataManager.GetEndlessHighscore(MapTypes.forest));
        Assert.Equal("100000", UI.GameOverWindow.instance.bestScoreAmount.text);
        Assert.Empty(Host.errors);
    }
}
