/*
 * Plays the scripted tutorial as one coroutine that Level starts in place of the normal level
 * start. It locks input, hides the top menu and tower container and makes the player nearly
 * unkillable. It then moves through stages gated by the kill count and by energy: one weakened
 * enemy, a staged battle with fixed stats, a prompt to spawn a farmer, and three more enemies. At
 * the end it saves a victory and loads the map menu. Popups are closed by a touch through
 * HidePopupAfterTouch, and the routine depends on Level.instance, Player.instance and the four
 * serialized references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class LevelTutorial : MonoBehaviour
    {
        public CanvasGroup tutorialContainer;
        public Popup tutorialPopup;
        public CanvasGroup arrow;
        public CanvasGroup glow;

        public static LevelTutorial instance { get; private set; }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        private void Start()
        {
            // Everything is hidden only when all four references are set. If any is missing, a
            // warning is logged and nothing is changed.
            if (tutorialContainer != null && tutorialPopup != null && arrow != null && glow != null)
            {
                tutorialContainer.alpha = 0;
                tutorialPopup.CloseWindow();
                arrow.alpha = 0;
                glow.alpha = 0;
            }
            else
            {
                Helper.LogWarning("Missing components for Tutorial");
            }
        }

        public static void StartTutorial()
        {
            Helper.Log("=== Start Tutorial ===");

            // The start is logged even when there is no instance, in which case no tutorial runs.
            if (instance == null) return;

            instance.StartCoroutine(instance.TutorialRoutine());
        }

        IEnumerator TutorialRoutine()
        {
            InputManager.clickAllowed = false;
            InputManager.playerRightAllowed = false;
            InputManager.playerLeftAllowed = false;

            // Normal spawning is paused so that only the enemies scripted below appear.
            GameManager.playData.pauseSpawn = true;

            tutorialContainer.alpha = 1;

            Level.instance.topMenu.alpha = 0;
            Level.instance.topMenu.interactable = false;
            Level.instance.topMenu.blocksRaycasts = false;

            Level.instance.towerContainer.alpha = 0;
            Level.instance.towerContainer.interactable = false;
            Level.instance.towerContainer.blocksRaycasts = false;

            // Both base and current stats are raised so the player survives the whole tutorial.
            Player.instance.baseStats.maxHp = 1000000;
            Player.instance.baseStats.hp = 1000000;
            Player.instance.stats.maxHp = 1000000;
            Player.instance.stats.hp = 1000000;

            // Only enemies already registered get GameManager.KilledEnemy as their dead procedure.
            // Enemies spawned later are not touched here.
            foreach (KeyValuePair<Transform, Npc> npcPair in GameManager.npcTable)
            {
                if (npcPair.Value.objectKind == ObjectKinds.enemy)
                {
                    npcPair.Value.enemyController.deadProcedure = GameManager.KilledEnemy;
                }
            }

            Level.instance.animator.Play("Start");

            yield return new WaitForSeconds(0.5f);

            InputManager.clickAllowed = true;
            tutorialPopup.Show(TextTypes.tutorial1);
            yield return StartCoroutine(HidePopupAfterTouch());

            InputManager.playerRightAllowed = true;
            InputManager.playerLeftAllowed = true;

            // First enemy
            Enemy firstEnemy = ObjectPool.SpawnEnemy(EnemyTypes.nativeGiant, 0, 0);
            firstEnemy.stats.hp = 60;
            firstEnemy.stats.maxHp = 100;
            firstEnemy.stats.attackData.dmg = 10;

            yield return new WaitForSeconds(0.1f);

            // Only the first enemy found in the active list is moved, and only when it is more
            // than 15 units to the right of the player. It is pulled back to that limit.
            foreach (Npc npc in GameManager.npcActive)
            {
                if (npc.objectKind == ObjectKinds.enemy)
                {
                    float enemyMaxPosX = Player.instance.thisTransform.position.x + 15;

                    if (enemyMaxPosX < npc.thisTransform.position.x)
                    {
                        npc.thisTransform.position = new Vector2(enemyMaxPosX, npc.thisTransform.position.y);
                    }
                    break;
                }
            }

            // Waits until the player has a target and then until the first kill. Both checks poll
            // every 0.1 s.
            while (Player.instance.targetNpc == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            while (GameManager.playData.enemiesKilled < 1)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.7f);

            // In each Vector2, x is the hp and y is the farthest offset to the right of the player
            // that the enemy may stand. The zombie gets 110 hp and stands no farther than player x
            // plus 19.
            Dictionary<Enemy, Vector2> enemyList = new Dictionary<Enemy, Vector2>();
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombie, 0), new Vector2(110, 19));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombieCrawler, 0), new Vector2(110, 20));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombieMini, 0), new Vector2(110, 21));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombieSpear, 0), new Vector2(110, 22));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombieCrossbow, 0), new Vector2(100, 23));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.pigmanWarrior, 0), new Vector2(100, 24));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.wolf, 0), new Vector2(100, 25));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.skeletonFighter, 0), new Vector2(100, 25.5f));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.endermanSlingshot, 0), new Vector2(100, 26));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.zombieKnight, 0), new Vector2(100, 27));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.pigmanGiant, 0), new Vector2(100, 28));
            enemyList.Add(ObjectPool.SpawnEnemy(EnemyTypes.ogre, 0), new Vector2(100, 29.5f));


            // For units, x is also hp, but y is a minimum offset. A unit is pushed right until it
            // stands at least that far past the player, so the catapult ends up at player x plus
            // 14 or beyond.
            Dictionary<Unit, Vector2> unitList = new Dictionary<Unit, Vector2>();
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.farmer), new Vector2(100, 18));
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.shieldholder), new Vector2(100, 16));
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.spearman), new Vector2(100, 16));
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.warrior), new Vector2(100, 17));
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.horseman), new Vector2(100, 15));
            unitList.Add(ObjectPool.SpawnUnit(UnitTypes.catapult), new Vector2(100, 14));

            ObjectPool.SpawnTowerAtPosition(TowerTypes.fire, new Vector3(Player.instance.thisTransform.position.x + 12, Settings.towerYPos, 0));
            
            float xPosPlayer = Player.instance.thisTransform.position.x;

            foreach (KeyValuePair<Enemy, Vector2> enemyPair in enemyList)
            {
                enemyPair.Key.stats.speed = 1;
                enemyPair.Key.stats.hp = enemyPair.Value.x;
                enemyPair.Key.stats.maxHp = enemyPair.Value.x;
                enemyPair.Key.stats.attackData.dmg = 40;

                float enemyMaxPosX = xPosPlayer + enemyPair.Value.y;

                if (enemyMaxPosX < enemyPair.Key.thisTransform.position.x)
                {
                    enemyPair.Key.thisTransform.position = new Vector2(enemyMaxPosX, enemyPair.Key.thisTransform.position.y);
                }
            }

            foreach (KeyValuePair<Unit, Vector2> unitPair in unitList)
            {
                unitPair.Key.stats.speed = 1;
                unitPair.Key.stats.hp = unitPair.Value.x;
                unitPair.Key.stats.maxHp = unitPair.Value.x;
                unitPair.Key.stats.attackData.dmg = 40;

                float unitMaxPosX = xPosPlayer + unitPair.Value.y;

                if (unitMaxPosX > unitPair.Key.thisTransform.position.x)
                {
                    unitPair.Key.thisTransform.position = new Vector2(unitMaxPosX, unitPair.Key.thisTransform.position.y);
                }
            }

            Player.instance.stats.attackData.dmg = 1;
            // The player's damage ends at its base value, whatever the line above sets.
            Player.instance.stats.attackData.dmg = Player.instance.baseStats.attackData.dmg;

            // 13 kills means the first enemy plus all twelve enemies of the staged battle.
            while (GameManager.playData.enemiesKilled < 13)
            {
                yield return new WaitForSeconds(0.1f);
            }


            GameData.NpcData npcData = GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.farmer, 1);
            int farmerCost = npcData.energyCost;

            // Energy is topped up by 0.5 every 0.1 s until a level 1 farmer is affordable. From
            // zero with a cost of 10, that is 20 steps, about 2 s.
            while (EnergyButton.GetAmount() < farmerCost)
            {
                EnergyButton.UpdateAmount(0.5f);
                yield return new WaitForSeconds(0.1f);
            }
            tutorialPopup.Show(TextTypes.tutorial2);
            arrow.alpha = 1;
            glow.alpha = 1;

            // Energy dropping below the farmer cost is taken as the player having spawned one, and
            // the prompt, arrow and glow are then hidden.
            while (EnergyButton.GetAmount() >= farmerCost)
            {
                yield return new WaitForSeconds(0.1f);
            }

            tutorialPopup.CloseWindow();
            arrow.alpha = 0;
            glow.alpha = 0;

            foreach (Npc npc in GameManager.npcActive)
            {
                // The first farmer found is sped up to 1.5 and pulled to no more than 10 units
                // left of the player.
                if (npc.objectKind == ObjectKinds.unit && npc.objectType == (int)UnitTypes.farmer)
                {
                    float farmerMinPosX = Player.instance.thisTransform.position.x - 10;
                    npc.stats.speed = 1.5f;

                    if (farmerMinPosX > npc.thisTransform.position.x)
                    {
                        npc.thisTransform.position = new Vector2(farmerMinPosX, npc.thisTransform.position.y);
                    }
                    break;
                }
            }

            // Ground up
            Enemy fighter1 = ObjectPool.SpawnEnemy(EnemyTypes.zombieFighter, 0, 0);
            fighter1.stats.hp = 100;
            fighter1.stats.maxHp = 150;
            fighter1.stats.attackData.dmg = 10;
            yield return new WaitForSeconds(1);
            Enemy fighter2 = ObjectPool.SpawnEnemy(EnemyTypes.spider, 0, 0);
            fighter2.stats.hp = 100;
            fighter2.stats.maxHp = 150;
            fighter2.stats.attackData.dmg = 10;
            yield return new WaitForSeconds(1.5f);
            Enemy warrior = ObjectPool.SpawnEnemy(EnemyTypes.zombieWarrior, 0, 0);
            warrior.stats.hp = 150;
            warrior.stats.maxHp = 200;
            warrior.stats.attackData.dmg = 10;

            // Yields 0.1 s per living enemy. This is only a delay and does not wait for those
            // enemies to die. A copy is walked, since npcs come and go during the waits.
            foreach (Npc npc in GameManager.npcActive.ToArray())
            {
                if (npc.objectKind == ObjectKinds.enemy && npc.actionState != ActionStates.dead)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // 16 kills is the earlier 13 plus these three enemies.
            while (GameManager.playData.enemiesKilled < 16)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.1f);

            // The victory is set and saved here directly, so Level's victory routine, with its
            // loot and result window, does not run for the tutorial.
            GameManager.playData.levelResult = LevelResults.victory;
            DataManager.SaveLevelData();

            yield return new WaitForSeconds(0.5f);

            InputManager.playerRightAllowed = false;
            InputManager.playerLeftAllowed = false;

            tutorialPopup.Show(TextTypes.tutorial3);
            AudioManager.StartMusic(MusicTypes.victory, false, true);

            // The last popup closes on a touch or after 8 s, and then the map menu loads.
            yield return StartCoroutine(HidePopupAfterTouch(8));

            AudioManager.StartMusic(MusicTypes.menu, true, false);
            Loader.LoadScene(GameScenes.mapMenu);
        }

        /// <summary>
        /// Clears the touch flag first, so only a touch made after the popup appears counts. The
        /// check runs every 0.1 s against real time, and a sec of zero means no timeout. If the
        /// wait ended within 1 s of starting, closing is delayed by a further second so the popup
        /// does not vanish at once.
        /// </summary>
        IEnumerator HidePopupAfterTouch(int sec = 0)
        {
            InputManager.newTouch = false;
            float startTime = Time.realtimeSinceStartup;
            float stopTime = Time.realtimeSinceStartup + sec;
            while (!InputManager.newTouch)
            {
                if (sec > 0 && Time.realtimeSinceStartup > stopTime)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (startTime + 1 > Time.realtimeSinceStartup)
            {
                tutorialPopup.Invoke("CloseWindow", 1);
            }
            else
            {
                tutorialPopup.CloseWindow();
            }
        }

        /// <summary>
        /// Time is frozen after Unpause is started, and Unpause restores it.
        /// </summary>
        void Pause(int sec)
        {
            StartCoroutine(Unpause(sec));
            Time.timeScale = 0;
        }

        /// <summary>
        /// Yields each frame instead of using WaitForSeconds, because scaled-time waits would never
        /// finish while timeScale is 0. The timeScale goes back to 1 on a new touch or after sec
        /// seconds of real time.
        /// </summary>
        IEnumerator Unpause(float sec)
        {
            InputManager.newTouch = false;
            float stopTime = Time.realtimeSinceStartup + sec;
            while (!InputManager.newTouch)
            {
                if (Time.realtimeSinceStartup > stopTime)
                {
                    break;
                }
                yield return null;
            }
            Time.timeScale = 1;
        }
    }
}
