/*
 * Builds and drives the in-level HUD. LevelMenu decides which units, towers and skills the player
 * may use and sorts them, then starts a coroutine that creates a button for each slot and runs the
 * level start sequence. FilterSelected fills selectedFinal from the tutorial set, the special
 * level type or the player's choice, and CreateButtons reads it afterwards, so the filter has to
 * run first. Static entry points such as Victory, Defeat, ShowBloodscreen and GetSelectedFinal
 * reach the instance set in Awake, and they do nothing or return null when there is none. Victory
 * and Defeat share a timed wind-down that idles npcs, saves level data and shows the result
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class Level : MonoBehaviour
    {

        /// <summary>
        /// Starts with an empty list for each of unit, tower and skill. FilterSelected may swap a
        /// whole list for the one SelectMenu returns. No enemy key exists, so GetSelectedFinal
        /// returns null for that kind. CreateButtonMenus walks these three keys.
        /// </summary>
        public Dictionary<ObjectKinds, List<int>> selectedFinal = new Dictionary<ObjectKinds, List<int>>() {
        { ObjectKinds.unit, new List<int>() },
        { ObjectKinds.tower, new List<int>() },
        { ObjectKinds.skill, new List<int>() }};

        public Transform canvasMenu;
        public CanvasGroup topMenu;
        public CanvasGroup playerHpBar;
        public CanvasGroup timerContainer;
        public CanvasGroup skillContainer;
        public CanvasGroup bottomMenu;
        public CanvasGroup energyContainer;
        public CanvasGroup towerContainer;
        public CanvasGroup unitContainer;
        public CanvasGroup bloodScreen;
        public GameButton spawnButtonPrefab;
        public GameButton skillButtonPrefab;
        /// <summary>
        /// A kind gets a list here only when a real button is created. Placeholder buttons are
        /// never stored, so UpdateButtonStatus only ever touches initialised buttons.
        /// </summary>
        public Dictionary<ObjectKinds, List<GameButton>> gameButtons = new Dictionary<ObjectKinds, List<GameButton>>();

        public static Level instance { get; private set; }

        public Animator animator;

        IEnumerator hideBloodScreenRoutine;

        private void Awake()
        {
            // The first Level to wake becomes the instance. A later one leaves it pointing at the
            // first.
            if (instance == null)
            {
                instance = this;
            }
        }

        private void OnApplicationPause(bool state)
        {
            // A true state means the app is being paused. The settings window opens only while a
            // level scene is actually running and the window exists.
            if (state && Loader.gameScene == GameScenes.level && GameManager.gameState == GameStates.running && SettingsWindow.instance != null)
            {
                SettingsWindow.instance.OpenWindow();
            }
        }

        public void LevelMenu()
        {
            if (Settings.isEditor) Helper.Log("-- LevelMenu --");

            Loader.gameScene = GameScenes.level;

            // Must come before LevelMenuShow, because CreateButtons reads the lists that this call
            // fills.
            FilterSelected();

            if (canvasMenu != null)
            {
                canvasMenu.gameObject.SetActive(true);
            }

            if (bloodScreen != null)
            {
                // The blood screen starts hidden and only shows when ShowBloodscreen is called.
                bloodScreen.alpha = 0;
            }

            StartCoroutine(LevelMenuShow());
        }

        private void FilterSelected()
        {
            // The first matching branch sets the unit source. The tutorial gets six fixed units
            // and the fire tower, onlyFarmer and only15Horseman get one unit each, and randomUnits
            // draws from owned units. Otherwise the player's selection is used, except on
            // onlyTower levels, where the unit list stays empty and its container is hidden below.
            if (GameManager.playData.tutorial)
            {
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.farmer);
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.shieldholder);
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.spearman);
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.warrior);
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.horseman);
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.catapult);
                selectedFinal[ObjectKinds.tower].Add((int)TowerTypes.fire);
            }
            else if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyFarmer))
            {
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.farmer);
            }
            else if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman))
            {
                selectedFinal[ObjectKinds.unit].Add((int)UnitTypes.horseman);
            }
            else if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.randomUnits))
            {
                int[] allUnits = Helper.GetEnumValuesAsInt<UnitTypes>();
                List<int> unitPool = new List<int>();

                foreach (int u in allUnits)
                {
                    // The player type and any unit at level zero are left out of the pool.
                    if (u != (int)UnitTypes.player && DataManager.GetLevel(ObjectKinds.unit, u) > 0)
                        unitPool.Add(u);
                }
                // As many random units as can be selected, or as many as there are, are picked from
                // those the player has levelled above zero.
                for (int u = 0; u < Settings.selectableAmounts[ObjectKinds.unit] && unitPool.Count > 0; u++)
                {
                    // Random.Range with int arguments excludes the maximum, so any entry in the
                    // pool can be picked.
                    int unitId = unitPool[Random.Range(0, unitPool.Count)];
                    selectedFinal[ObjectKinds.unit].Add(unitId);
                    // Removing the pick keeps the chosen units distinct.
                    unitPool.Remove(unitId);
                }
            }
            else if (!GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyTower))
            {
                selectedFinal[ObjectKinds.unit] = SelectMenu.GetSelected(ObjectKinds.unit);
            }

            // Skills come from the player's selection, including in the tutorial, unless the level
            // is noSkills or only15Horseman.
            if (!GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.noSkills) && !GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman))
            {
                selectedFinal[ObjectKinds.skill] = SelectMenu.GetSelected(ObjectKinds.skill);
            }

            // The tutorial keeps its fixed fire tower, and only15Horseman levels get no towers at
            // all.
            if (!GameManager.playData.tutorial && !GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman))
            {
                selectedFinal[ObjectKinds.tower] = SelectMenu.GetSelected(ObjectKinds.tower);
            }

            // An empty kind has its container made invisible and stops blocking raycasts. Each
            // non-empty list is replaced by a sorted copy.
            if (selectedFinal[ObjectKinds.unit].Count == 0)
            {
                unitContainer.alpha = 0;
                unitContainer.blocksRaycasts = false;
            }
            else
            {
                selectedFinal[ObjectKinds.unit] = SortSelected(selectedFinal[ObjectKinds.unit], ObjectKinds.unit);
            }
            if (selectedFinal[ObjectKinds.tower].Count == 0)
            {
                towerContainer.alpha = 0;
                towerContainer.blocksRaycasts = false;
            }
            else
            {
                selectedFinal[ObjectKinds.tower] = SortSelected(selectedFinal[ObjectKinds.tower], ObjectKinds.tower);
            }
            if (selectedFinal[ObjectKinds.skill].Count == 0)
            {
                skillContainer.alpha = 0;
                skillContainer.blocksRaycasts = false;
            }
            else
            {
                selectedFinal[ObjectKinds.skill] = SortSelected(selectedFinal[ObjectKinds.skill], ObjectKinds.skill);
            }
        }

        /// <summary>
        /// Skills are ordered by unlock level and units or towers by energy cost, both read from
        /// level 1 data, cheapest first. For ids a, b, c with costs 30, 10, 20 the result is b, c,
        /// a. List.Sort is not stable, so entries with equal keys may come out in either order.
        /// </summary>
        public static List<int> SortSelected(List<int> selected, ObjectKinds kind)
        {
            List<KeyValuePair<int, int>> sortList = new List<KeyValuePair<int, int>>();
            List<int> sortedList = new List<int>();
            foreach (int s in selected)
            {
                if (kind == ObjectKinds.skill)
                {
                    GameData.SkillData sData = GameData.GetSkillData(s, 1);
                    sortList.Add(new KeyValuePair<int, int>(s, sData.unlockLevel));
                }
                else
                {
                    GameData.NpcData nData = GameData.GetNpcData(kind, s, 1);
                    sortList.Add(new KeyValuePair<int, int>(s, nData.energyCost));
                }
            }
            sortList.Sort((x, y) => x.Value.CompareTo(y.Value));
            foreach (KeyValuePair<int, int> ss in sortList)
            {
                sortedList.Add(ss.Key);
            }
            return sortedList;
        }

        /// <summary>
        /// Returns the stored list object itself, not a copy. It returns null when there is no
        /// instance or the kind has no entry.
        /// </summary>
        public static List<int> GetSelectedFinal(ObjectKinds kind)
        {
            if (instance != null)
            {
                if (instance.selectedFinal.ContainsKey(kind))
                    return instance.selectedFinal[kind];
            }
            return null;
        }

        /// <summary>
        /// The order matters. Buttons are built, then the timer starts, and GameManager prepares
        /// the level before the fade-in, music, intro and RunLevel. Only after that is input
        /// enabled or control handed to the tutorial.
        /// </summary>
        IEnumerator LevelMenuShow()
        {
            CreateButtonMenus();

            yield return new WaitForSeconds(0.5f);

            InitProgressTimer();

            yield return StartCoroutine(GameManager.instance.PrepareLevel());

            animator.Play("Hide");

            yield return StartCoroutine(Loader.instance.ChangeFade(true));

            AudioManager.StartMusic(MusicTypes.level);
            yield return new WaitForSeconds(1);

            // level intro
            yield return GameManager.instance.LevelIntro();
            GameManager.instance.RunLevel();

            // Runs on GameManager, not on Level, so the StopAllCoroutines call on GameManager in
            // VictoryRoutine and DefeatRoutine ends this loop.
            GameManager.instance.StartCoroutine(GameManager.instance.CustomUpdate());

            // level start
            if (GameManager.playData.tutorial)
            {
                LevelTutorial.StartTutorial();
            }
            else
            {
                animator.Play("Start");

                InputManager.clickAllowed = true;
                InputManager.playerRightAllowed = true;
                InputManager.playerLeftAllowed = true;

                // fixedMineAmount locks energy at 300. onlyTower gives 100 but leaves the button
                // as it was. only15Horseman locks energy at exactly 15 horseman costs, so a cost
                // of 40 gives 600. All other levels just enable the button.
                if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.fixedMineAmount))
                {
                    EnergyButton.Disable(true);
                    EnergyButton.UpdateAmount(300, true);
                }
                else if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyTower))
                {
                    EnergyButton.UpdateAmount(100, true);
                }
                else if (GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman))
                {
                    GameData.NpcData nData = GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.horseman, 1);
                    EnergyButton.Disable(true);
                    EnergyButton.UpdateAmount(nData.energyCost * 15, true);
                }
                else
                {
                    EnergyButton.Disable(false);
                }

                yield return new WaitForSeconds(0.4f);
                // Refreshing starts 0.4 s after the start animation, so energy gain begins after
                // the level has visibly started.
                EnergyButton.StartRefresh();
            }
        }

        private void CreateButtonMenus()
        {
            foreach (ObjectKinds kind in selectedFinal.Keys)
            {
                CreateButtons(kind);
            }
        }

        /// <summary>
        /// Create Buttons for a container, for each kind
        /// </summary>
        private void CreateButtons(ObjectKinds kind)
        {
            // The tutorial shows only the farmer at first and fills the rest of the slots with
            // empty placeholders. With six selectable slots that is one farmer and five
            // placeholders.
            if (GameManager.playData.tutorial && kind == ObjectKinds.unit)
            {
                TryCreateButton(kind, (int)UnitTypes.farmer, false);
                for (int v = 1; v < Settings.selectableAmounts[kind]; v++)
                {
                    TryCreateButton(kind, 0, true);
                }
            }
            else
            {
                if (selectedFinal.TryGet<ObjectKinds, List<int>>(kind, out List<int> kindSelectedFinal) && kindSelectedFinal != null)
                {
                    // One button is made for each selectable slot. Selected ids beyond that count
                    // get no button, and unit or tower slots without an id get an empty
                    // placeholder, while unused skill slots are simply left out.
                    for (int i = 0; i < Settings.selectableAmounts[kind]; i++)
                    {
                        if (kindSelectedFinal.Count > i)
                        {
                            TryCreateButton(kind, kindSelectedFinal[i], false);
                        }
                        else
                        {
                            if (kind != ObjectKinds.skill)
                                TryCreateButton(kind, 0, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Units and towers share the spawn prefab but go into different containers. Any other kind
        /// returns without creating anything. An empty button is placed in its container but is
        /// never initialised or tracked.
        /// </summary>
        void TryCreateButton(ObjectKinds kind, int type, bool empty = false)
        {
            GameButton btnPrefab = null;
            Transform parent = null;

            switch (kind)
            {
                case ObjectKinds.unit:
                {
                    btnPrefab = spawnButtonPrefab;
                    parent = unitContainer.transform;
                    break;
                }
                case ObjectKinds.tower:
                {
                    btnPrefab = spawnButtonPrefab;
                    parent = towerContainer.transform;
                    break;
                }
                case ObjectKinds.skill:
                {
                    btnPrefab = skillButtonPrefab;
                    parent = skillContainer.transform;
                    break;
                }
            }

            if (btnPrefab == null || parent == null)
            {
                return;
            }

            if (!empty)
            {
                if (!gameButtons.ContainsKey(kind))
                {
                    gameButtons.Add(kind, new List<GameButton>());
                }
            }

            GameButton btn;
            if ((btn = Instantiate(btnPrefab, new Vector3(), Quaternion.identity)) != null)
            {
                // The button is parented first and then its local position and scale are reset, so
                // it sits at the container origin at unit scale whatever the container's transform
                // is.
                btn.transform.SetParent(parent);
                btn.transform.localPosition = new Vector3();
                btn.transform.localScale = new Vector3(1, 1, 1);

                if (!empty)
                {
                    btn.Init(kind, type, false);
                    gameButtons[kind].Add(btn);
                }
            }
        }

        void InitProgressTimer()
        {
            if (GameManager.playData != null)
            {
                // Endless levels use EndlessTimer, and every other level type tracks progress
                // against the level's enemy count.
                if (GameManager.playData.levelType == LevelTypes.endless)
                {
                    EndlessTimer.Init();
                }
                else
                {
                    ProgressTimer.Init(GameManager.playData.enemiesAmount);
                }
            }
        }

        /// <summary>
        /// Only unit and tower buttons are refreshed. Skill buttons are stored in gameButtons but
        /// are not updated here.
        /// </summary>
        public void UpdateButtonStatus()
        {
            if (gameButtons.ContainsKey(ObjectKinds.unit) && gameButtons.TryGet<ObjectKinds, List<GameButton>>(ObjectKinds.unit, out List<GameButton> buttonListUnit))
            {
                for (int i = 0; i < buttonListUnit.Count; i++)
                {
                    if (buttonListUnit[i] != null)
                    {
                        buttonListUnit[i].UpdateStatus();
                    }
                }
            }

            if (gameButtons.ContainsKey(ObjectKinds.tower) && gameButtons.TryGet<ObjectKinds, List<GameButton>>(ObjectKinds.tower, out List<GameButton> buttonListTower))
            {
                for (int i = 0; i < buttonListTower.Count; i++)
                {
                    if (buttonListTower[i] != null)
                    {
                        buttonListTower[i].UpdateStatus();
                    }
                }
            }
        }

        public static void Victory()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance.VictoryRoutine());
            }
        }
        /// <summary>
        /// The wind-down runs in this order: idle all units and enemies, collect nearby loot, save,
        /// play the finish animation and victory music, stop GameManager's coroutines, then show
        /// the result window. Loot is collected before SaveLevelData runs. Excluding the loot, the
        /// waits add up to about 4.6 s.
        /// </summary>
        public IEnumerator VictoryRoutine()
        {
            yield return new WaitForSeconds(0.5f);

            AllNpcIdle(ObjectKinds.unit);
            AllNpcIdle(ObjectKinds.enemy);
            yield return StartCoroutine(CollectLoot());

            DataManager.SaveLevelData();
            yield return new WaitForSeconds(1f);

            if (animator != null)
            {
                animator.Play("Finish");
            }

            AudioManager.StartMusic(MusicTypes.victory, false, true);

            yield return new WaitForSeconds(2f);

            // Stops every coroutine running on GameManager, including CustomUpdate, before the
            // result is displayed.
            GameManager.instance.StopAllCoroutines();

            yield return new WaitForSeconds(0.1f);
            if (GameOverWindow.instance != null)
            {
                GameOverWindow.instance.DisplayResult();
            }

            if (animator != null)
            {
                animator.Play("GameOver");
            }

            yield return new WaitForSeconds(1);


        }

        public static void Defeat()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance.DefeatRoutine());
            }
        }
        /// <summary>
        /// Follows the same timeline as VictoryRoutine without loot collection, with defeat music
        /// in place of victory music.
        /// </summary>
        public IEnumerator DefeatRoutine()
        {
            yield return new WaitForSeconds(0.5f);

            AllNpcIdle(ObjectKinds.unit);
            AllNpcIdle(ObjectKinds.enemy);

            DataManager.SaveLevelData();
            yield return new WaitForSeconds(1f);

            if (animator != null)
            {
                animator.Play("Finish");
            }

            AudioManager.StartMusic(MusicTypes.defeat, false, true);

            yield return new WaitForSeconds(2f);

            GameManager.instance.StopAllCoroutines();

            yield return new WaitForSeconds(0.1f);
            if (GameOverWindow.instance != null)
            {
                GameOverWindow.instance.DisplayResult();
            }

            if (animator != null)
            {
                animator.Play("GameOver");
            }

            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// Null entries and npcs of other kinds are skipped. Each matching npc has its animator
        /// triggers reset and pending invokes cancelled before it is set to idle, so no queued
        /// action can override the idle state.
        /// </summary>
        void AllNpcIdle(ObjectKinds kind)
        {
            foreach (Npc npc in GameManager.npcActive)
            {
                if (npc != null)
                {
                    if (npc.objectKind == kind)
                    {
                        if (npc.character != null) npc.character.ResetTriggers();
                        npc.StopAllInvokes();
                        npc.NewActionState(ActionStates.idle);
                    }
                }
            }
        }

        IEnumerator CollectLoot()
        {
            // Without an active collectable list there is nothing to gather, and the victory
            // routine goes on at once.
            if (GameManager.collectableActive == null)
            {
                yield break;
            }

            // This refers to GameManager's own list, not a copy. Chosen items are gathered into a
            // separate list first, so that QuickCollect runs only after the scan is complete.
            List<Collectable> collectableActive = GameManager.collectableActive;
            List<Collectable> collectableToCollect = new List<Collectable>();
            float playerPosX = Player.GetPos().x;
            // Reaches three units beyond the normal pickup range on each side, with exclusive
            // bounds. With the player at x 50 and a range of 5, items with x strictly between 42
            // and 58 are taken.
            float nearbyRange = Settings.playerCollectRange + 3f;

            for (int i = 0; i < collectableActive.Count; i++)
            {
                if (collectableActive[i] != null)
                {
                    if (collectableActive[i].canCollect)
                    {
                        if (collectableActive[i].thisTransform != null)
                        {
                            if (collectableActive[i].objectType == CollectableTypes.gold)
                            {
                                // Gold is skipped while energy is full.
                                if (EnergyButton.IsFull())
                                {
                                    continue;
                                }
                            }

                            float cPosX = collectableActive[i].thisTransform.position.x;
                            if (cPosX > playerPosX - nearbyRange && cPosX < playerPosX + nearbyRange)
                            {
                                collectableToCollect.TryAdd(collectableActive[i]);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < collectableToCollect.Count; i++)
            {
                collectableToCollect[i].QuickCollect();
                // Only the first four pickups are spaced 0.1 s apart, and the rest follow without
                // delay, so the wait is at most 0.4 s however much loot there is.
                if (i < 4)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        public static void ShowBloodscreen()
        {
            if (instance != null && instance.bloodScreen != null)
            {
                // Stopping the running fade first means a new hit restarts it at full opacity,
                // instead of letting two fades lower the alpha together.
                if (instance.hideBloodScreenRoutine != null)
                {
                    instance.StopCoroutine(instance.hideBloodScreenRoutine);
                }
                instance.hideBloodScreenRoutine = instance.HideBloodScreen();
                instance.StartCoroutine(instance.hideBloodScreenRoutine);
            }
        }

        /// <summary>
        /// Holds the overlay fully opaque for 0.1 s, then lowers alpha by 0.1 every 0.05 s. It
        /// takes about ten steps, roughly 0.5 s, to clear.
        /// </summary>
        IEnumerator HideBloodScreen()
        {
            if (bloodScreen != null)
            {
                bloodScreen.alpha = 1;
                yield return new WaitForSeconds(0.1f);

                while (bloodScreen.alpha > 0)
                {
                    bloodScreen.alpha -= 0.1f;
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
    }
}
