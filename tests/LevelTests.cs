/*
 * Plays levels through the game's own entry points. Play.Boot boots and writes the chosen unlocks
 * and selection through DataManager, GameManager.PlayLevel starts a level, and UntilRunning clicks
 * Next until it runs. Frames only advance through Host, so every wait is a RunUntil with a time
 * limit, and each helper asserts that its wait succeeded. RunWithHits raises the attack events
 * itself once per attack, which lets fights, victories and the tutorial run to their end.
 * DestroyBase and direct TakeDamage or AddAffliction calls force defeats and deaths, and the facts
 * read the results from GameManager, DataManager and the level's UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts a level the way the game does: a booted game whose save is set up through DataManager,
/// then GameManager.PlayLevel; the select windows are gone through with Next.
/// </summary>
public static class Play
{
    /// <summary>
    /// Boots the game with these units, towers and skills unlocked and selected.
    /// </summary>
    public static void Boot(params (ObjectKinds kind, int type)[] chosen) {
        // Game.Boot runs first because Restart clears every writable static field, the save
        // included, so unlocks written before it would not survive.
        Game.Boot();
        Dictionary<ObjectKinds, List<int>> selected = new Dictionary<ObjectKinds, List<int>>();
        foreach ((ObjectKinds kind, int type) in chosen) {
            // Each chosen entry is set to level 1, with false as the last argument, and grouped by
            // kind. An entry listed twice is added twice to its kind's list.
            DataManager.SetLevel(kind, type, 1, false);
            if (!selected.ContainsKey(kind)) {
                selected[kind] = new List<int>();
            }
            selected[kind].Add(type);
        }
        // Only the kinds named in chosen get a list; no other kind gets an entry.
        DataManager.SetSelected(selected);
    }

    public static bool SelectShown() {
        // The menu counts as shown only when it exists, is fully faded in and accepts clicks, so a
        // click sent at that moment is taken.
        return UI.SelectMenu.instance != null && UI.SelectMenu.instance.canvasgroup.alpha == 1f && UI.InputManager.clickAllowed;
    }

    public static bool Running() {
        // Running requires clicks to be allowed as well as the running state, so tests act only
        // once input is open.
        return GameManager.gameState == GameStates.running && UI.InputManager.clickAllowed;
    }

    public static UI.SelectWindow Window(ObjectKinds kind) {
        return Host.FindAll<UI.SelectWindow>().First(w => w.kind == kind);
    }

    /// <summary>
    /// Runs frames until the select windows are shown.
    /// </summary>
    public static void UntilSelect() {
        Assert.True(Host.RunUntil(SelectShown, 30f));
    }

    /// <summary>
    /// Clicks Next through the open select windows, then runs frames until the level runs.
    /// </summary>
    public static void UntilRunning() {
        // The first wait accepts either state, so the helper also works when no select window
        // opens. Next is then clicked while any select window is fully visible, with 0.1 seconds
        // of frames between clicks so each window can close. Finally the level must reach Running
        // within 30 seconds.
        Assert.True(Host.RunUntil(() => SelectShown() || Running(), 30f));
        while (Host.FindAll<UI.SelectWindow>().Any(w => w.window.alpha == 1f)) {
            Assert.True(Host.Click(UI.SelectMenu.instance.nextButton));
            Host.Run(0.1f);
        }
        Assert.True(Host.RunUntil(Running, 30f));
    }

    /// <summary>
    /// Level 1 running with the farmer.
    /// </summary>
    public static void Level1() {
        Boot((ObjectKinds.unit, (int)UnitTypes.farmer));
        GameManager.PlayLevel(1);
        UntilRunning();
    }

    /// <summary>
    /// Runs frames and plays the attack clips' events as the host's animation part: each attack
    /// an npc or the player starts lands its melee or ranged hit.
    /// </summary>
    public static bool RunWithHits(Func<bool> until, float seconds) {
        // hitting holds the npcs whose current attack has already had its event. An npc leaves the
        // set on a frame when it is not attacking, so its next attack gets exactly one more event.
        // For example, an npc attacking across three frames is hit once, and after one idle frame
        // its next attack is hit once again.
        HashSet<Npc> hitting = new HashSet<Npc>();
        return Host.RunUntil(() => {
            // The player is added to the active npcs, and the sequence is copied with ToArray
            // before the loop. An event raised inside the loop may change npcActive while it is
            // being walked.
            foreach (Npc npc in GameManager.npcActive.Append(Player.instance).ToArray()) {
                if (!npc.attacking) {
                    hitting.Remove(npc);
                } else if (hitting.Add(npc)) {
                    // rangedAttack chooses the ranged event over the melee one.
                    if (npc.rangedAttack) {
                        npc.character.animationEvents.RangedAttack();
                    } else {
                        npc.character.animationEvents.MeleeAttack();
                    }
                }
            }
            // The caller's condition is checked after the frame's events, so a kill made by an
            // event is already visible to it.
            return until();
        }, seconds);
    }

    public static List<Npc> Active(ObjectKinds kind) {
        return GameManager.npcActive.Where(n => n.objectKind == kind).ToList();
    }

    /// <summary>
    /// Runs frames until an enemy is out, and gives the first.
    /// </summary>
    public static Npc FirstEnemy(float seconds = 10f) {
        // Waits until at least one enemy is active and returns the first one in npcActive order.
        Assert.True(Host.RunUntil(() => Active(ObjectKinds.enemy).Count > 0, seconds));
        return Active(ObjectKinds.enemy)[0];
    }

    /// <summary>
    /// The enemy's hits bring the player base down, through the entry point enemy hits use.
    /// </summary>
    public static void DestroyBase(Npc enemy) {
        // TakeDamage is called with the enemy until the base's hp reaches 0 or below. If hp is
        // already 0, no hit is made.
        while (PlayerBase.hp > 0) {
            PlayerBase.TakeDamage(enemy);
        }
    }
}

/// <summary>
/// Jobs 5 and 6: a level from the Level scene's start: enemies spawn, energy buys units, units
/// and enemies fight through the animation events, victory or defeat is saved and shown; skills;
/// the player's arrow keys; the tutorial.
/// </summary>
[Collection("Game")]
public class LevelTests
{
    [Fact]
    public void LevelOneRunsWithEnemiesSpawned() {
        Play.Level1();

        Assert.True(Host.RunUntil(() => Play.Active(ObjectKinds.enemy).Count > 0, 5f));
        Assert.NotNull(Player.instance);
        // By the time the level runs, the player must stand more than 3 units right of its start
        // position.
        Assert.True(Player.GetPos().x > Settings.playerStartPos.x + 3);
        // At the start, the progress slider holds the level's full enemy count.
        Assert.Equal(GameManager.playData.enemiesAmount, UI.ProgressTimer.instance.slider.value);
        // The first enemy is prespawned: its protection starts earlier by the skipped spawn time.
        float skipped = Settings.prespawntime - GameManager.playData.spawnList[0].time;
        // For example, with a prespawn time of 5 and a first spawn time of 2, skipped is 3, so the
        // stamp must equal startTime minus 3.
        Assert.Equal(GameManager.playData.startTime - skipped, Play.Active(ObjectKinds.enemy)[0].enemyController.protectionTimeStamp, 3);
        // The screen's sides are the camera's view edges.
        Assert.Equal(MainCamera.thisCamera.ViewportToWorldPoint(new Vector3(0f, 1f, 570f)).x, MainCamera.LeftSidePos(), 3);
        Assert.Equal(MainCamera.thisCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 570f)).x, MainCamera.RightSidePos(), 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AUnitIsBoughtOnlyWithEnoughEnergy() {
        Play.Level1();
        // The first unit button is the farmer, the only unit selected.
        UI.GameButton farmer = UI.Level.instance.gameButtons[ObjectKinds.unit][0];
        int cost = GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.farmer, 1).energyCost;

        // At the start the energy is below the farmer's cost, so the click is refused and no unit
        // appears. Once the energy reaches the cost, one click must take exactly the cost off, to
        // three decimals, and bring out one farmer.
        Assert.True(UI.EnergyButton.GetAmount() < cost);
        Assert.False(Host.Click(farmer.button));
        Assert.Empty(Play.Active(ObjectKinds.unit));

        Assert.True(Host.RunUntil(() => UI.EnergyButton.GetAmount() >= cost, 20f));
        float energy = UI.EnergyButton.GetAmount();
        Assert.True(Host.Click(farmer.button));

        Assert.Equal(energy - cost, UI.EnergyButton.GetAmount(), 3);
        Assert.Equal(UnitTypes.farmer, (UnitTypes)Play.Active(ObjectKinds.unit).Single().objectType);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AUnitsMeleeHitHurtsAnEnemyAndAKillCounts() {
        Play.Level1();
        // This wait and click are not asserted; the Single below fails if no unit was bought.
        Host.RunUntil(() => UI.EnergyButton.GetAmount() >= 10, 20f);
        Host.Click(UI.Level.instance.gameButtons[ObjectKinds.unit][0].button);
        Npc unit = Play.Active(ObjectKinds.unit).Single();
        // The unit has up to 90 seconds to reach an enemy and begin attacking it.
        Assert.True(Host.RunUntil(() => unit.attacking && unit.targetNpc != null, 90f));
        Npc enemy = unit.targetNpc;
        float hp = enemy.stats.hp;

        // One melee event must take exactly the unit's damage off its target. RunWithHits then
        // continues the fight until the enemy is dead, after which exactly one kill is counted.
        unit.character.animationEvents.MeleeAttack();

        Assert.Equal(hp - unit.stats.attackData.dmg, enemy.stats.hp, 3);
        Assert.True(Play.RunWithHits(() => enemy.actionState == ActionStates.dead, 30f));
        Assert.Equal(1, GameManager.playData.enemiesKilled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void KillingEveryEnemyWinsAndIsSaved() {
        Play.Level1();

        // No unit is bought here; RunWithHits makes every attack of the player and the active npcs
        // land until the level is finished.
        Assert.True(Play.RunWithHits(() => GameManager.gameState == GameStates.finished, 300f));
        Assert.Equal(LevelResults.victory, GameManager.playData.levelResult);
        Assert.True(Host.RunUntil(() => UI.GameOverWindow.instance.window.alpha == 1f, 10f));

        Assert.Equal(GameManager.playData.enemiesAmount, GameManager.playData.enemiesKilled);
        // The win is saved as one victory for level 1 with at least one star, and the swordman
        // reaches level 1.
        Assert.Equal(1, DataManager.GetVictoryAmount(1));
        Assert.True(DataManager.GetLevelStarAmount(1) >= 1);
        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.swordman));
        Assert.True(UI.GameOverWindow.instance.victoryBanner.enabled);
        Assert.Empty(Host.errors);

        // The result window's Next must lead to the map menu.
        Assert.True(Host.Click(UI.GameOverWindow.instance.nextButton));
        Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MapMenu", 5f));
    }

    [Fact]
    public void TheBaseDestroyedIsADefeat() {
        Play.Level1();
        // The base falls under the first enemy, so the result is a defeat.
        Play.DestroyBase(Play.FirstEnemy(5f));

        Assert.Equal(LevelResults.defeat, GameManager.playData.levelResult);
        Assert.True(Host.RunUntil(() => UI.GameOverWindow.instance.window.alpha == 1f, 10f));
        // The defeat is counted in level 1's save entry, and no victory is added.
        Assert.Equal(1, DataManager.saveData.levels.GetValue(1).defeat);
        Assert.Equal(0, DataManager.GetVictoryAmount(1));
        Assert.True(UI.GameOverWindow.instance.defeatBanner.enabled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ASkillCastStartsItsCooldown() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer), (ObjectKinds.skill, (int)SkillTypes.forceOfWrath));
        // Level 2 is played with the skill selected, so the level shows exactly one skill button.
        GameManager.PlayLevel(2);
        Play.UntilRunning();
        UI.GameButton skill = UI.Level.instance.gameButtons[ObjectKinds.skill].Single();
        Host.Run(0.2f);

        Assert.True(Host.Click(skill.button));

        Assert.True(Player.ExecutingSkill());
        // The cooldown fill is full right after the cast. One second before the refresh ends, the
        // button still refuses clicks and the fill is above zero; within two more seconds it is
        // interactable again. For example, with a refresh of 10, clicks are still refused after 9
        // seconds, and the button opens by 11.
        Assert.Equal(1f, skill.timer.fillAmount);
        float refresh = GameData.GetSkillData((int)SkillTypes.forceOfWrath, 1).refresh;
        Host.Run(refresh - 1f);
        Assert.False(Host.Click(skill.button));
        Assert.True(skill.timer.fillAmount > 0f);
        Assert.True(Host.RunUntil(() => skill.button.interactable, 2f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ASkillSparesAnEnemyFarBehindIt() {
        Play.Boot((ObjectKinds.unit, (int)UnitTypes.farmer), (ObjectKinds.skill, (int)SkillTypes.forceOfWrath));
        GameManager.PlayLevel(2);
        Play.UntilRunning();
        Npc enemy = Play.FirstEnemy(10f);
        // The enemy is moved 15 units to the player's left and keeps its y. Three seconds after
        // the cast, its hp must be unchanged.
        enemy.thisTransform.position = new Vector3(Player.GetPos().x - 15f, enemy.thisTransform.position.y);
        float hp = enemy.stats.hp;

        Assert.True(Host.Click(UI.Level.instance.gameButtons[ObjectKinds.skill].Single().button));
        Host.Run(3f);

        Assert.Equal(hp, enemy.stats.hp);
    }

    [Fact]
    public void TheArrowKeysMoveThePlayer() {
        Play.Level1();
        float x = Player.GetPos().x;

        // The key stays down across every frame Host.Run advances. One second of right arrow must
        // move the player more than 1 unit, and half a second of left more than half a unit.
        Input.SetKey(KeyCode.RightArrow, true);
        Host.Run(1f);
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.True(Player.GetPos().x > x + 1f);

        x = Player.GetPos().x;
        Input.SetKey(KeyCode.LeftArrow, true);
        Host.Run(0.5f);
        Input.SetKey(KeyCode.LeftArrow, false);
        Assert.True(Player.GetPos().x < x - 0.5f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnEnemyBurnedToDeathDiesAndCounts() {
        Play.Level1();
        Npc enemy = Play.FirstEnemy(5f);

        // A fire affliction worth the enemy's full hp over one second must kill it within 1.5
        // seconds and count as a kill.
        enemy.AddAffliction(enemy.stats.hp, EffectTypes.fire, 1f);
        Host.Run(1.5f);

        Assert.Equal(ActionStates.dead, enemy.actionState);
        Assert.Equal(1, GameManager.playData.enemiesKilled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnEnemyKilledWhileAfflictedGivesTheEffectBackToThePool() {
        Play.Level1();
        Npc enemy = Play.FirstEnemy(5f);
        // A 30-second fire effect stays out of the pool while the enemy lives. effectsOut is the
        // pool's list of fire effects in use, holding this one.
        enemy.AddAffliction(1f, EffectTypes.fire, 30f);
        List<Transform> effectsOut = ObjectPool.objectListTable[ObjectKinds.afflictionEffect][(int)EffectTypes.fire];
        Assert.Single(effectsOut);

        enemy.TakeDamage(new GameData.AttackData { dmg = enemy.stats.hp, objectKind = ObjectKinds.unit });

        // Once the killed enemy has left npcActive, its effect must be back, leaving the list
        // empty.
        Assert.True(Host.RunUntil(() => !GameManager.npcActive.Contains(enemy), 5f));
        Assert.Empty(effectsOut);
        // A simple spawn takes from the pool of the kind it is asked for.
        Transform gold = ObjectPool.SpawnSimple(ObjectKinds.collectable, (int)CollectableTypes.gold);
        // The gold transform must be registered in collectableTable.
        Assert.True(GameManager.collectableTable.ContainsKey(gold));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithoutTheLevelsHpBarANewNpcGetsNoneAndABarWithoutNpcStillInits() {
        Play.Level1();
        NpcHpBar prefab = PrefabManager.level.hpBar;
        // The level's hp bar prefab is taken out before preparing a farmer, so the new npc's hpBar
        // must be null. The kept prefab is then instantiated and inited with no npc, which must
        // log no error.
        PrefabManager.level.hpBar = null;

        GameObject farmer = ObjectPool.PrepareObject(ObjectKinds.unit, (int)UnitTypes.farmer)[0];

        Assert.Null(GameManager.npcTable[farmer.transform].hpBar);
        UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).Init(ObjectKinds.enemy);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheTutorialLeadsThroughItsStepsToVictory() {
        Game.Boot();
        // The tutorial starts with no selection set and without UntilRunning. Its first popup
        // shows while the game runs, and the unit select window stays hidden.
        GameManager.PlayLevel(0);

        Assert.True(Host.RunUntil(() => UI.LevelTutorial.instance != null && UI.LevelTutorial.instance.tutorialPopup.window.alpha == 1f, 30f));
        Assert.Equal(TextManager.GetText(TextTypes.tutorial1), UI.LevelTutorial.instance.tutorialPopup.message.text);
        Assert.Equal(GameStates.running, GameManager.gameState);
        Assert.Equal(0f, Play.Window(ObjectKinds.unit).window.alpha);
        // A key press closes the first popup.
        Input.SetKey(KeyCode.RightArrow, true);
        Host.Run(0.05f);
        Input.SetKey(KeyCode.RightArrow, false);

        // The second popup is awaited together with 13 enemies killed, with attacks landing
        // through RunWithHits.
        Assert.True(Play.RunWithHits(() => UI.LevelTutorial.instance.tutorialPopup.window.alpha == 1f && GameManager.playData.enemiesKilled == 13, 300f));
        Assert.Equal(TextManager.GetText(TextTypes.tutorial2), UI.LevelTutorial.instance.tutorialPopup.message.text);
        UI.GameButton farmer = UI.Level.instance.gameButtons[ObjectKinds.unit][0];
        Assert.True(Host.Click(farmer.button));
        // A unit bought while the tutorial waits on the last enemies.
        Assert.True(Play.RunWithHits(() => Play.Active(ObjectKinds.enemy).Any(n => n.objectType == (int)EnemyTypes.zombieWarrior), 60f));
        // UpdateAmount is called with the farmer's cost before the second purchase, and that click
        // must be taken.
        UI.EnergyButton.UpdateAmount(GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.farmer, 1).energyCost);
        Assert.True(Host.Click(farmer.button));

        // The tutorial counts as won once level 0's victory count is one.
        Assert.True(Play.RunWithHits(() => DataManager.GetVictoryAmount(0) == 1, 300f));
        Assert.Empty(Host.errors);
    }
}
