using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 7: the endless window lists every map, locked until its world is won, and plays an
/// endless run on an unlocked one.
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

        Assert.Equal(Helper.GetEnumValues<MapTypes>().Length, rows.Length);
        Assert.False(Host.Click(snow.playButton));
        snow.playButton.onClick.Invoke();
        Host.Run(1f);
        Assert.Null(GameManager.playData);

        Assert.True(Host.Click(forest.playButton));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 5f));
        Assert.Equal(LevelTypes.endless, GameManager.playData.levelType);
        Assert.Equal(MapTypes.forest, GameManager.playData.mapType);
        Assert.NotEmpty(GameManager.playData.spawnList);
    }
}
