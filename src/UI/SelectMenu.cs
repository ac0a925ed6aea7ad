/*
 * Runs the pre-level selection screen. Once the scene is prepared, it decides which kinds (units,
 * towers, skills, boosts) get a window, walks the player through those windows in order with Next
 * and Back, and then hands the choices to the level. The choices for each kind live in the shared
 * selected dictionary, which is changed through Select and UnSelect. That dictionary is written to
 * DataManager both when leaving for the map menu and when finishing. Going back from the first
 * window returns to the map menu; going forward from the last one fades out, applies boosts and
 * switches to the Level component that Start disabled. The static savedBoostArray and
 * Loader.skipSelectToBoost carry boost state across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Advertisements;

#pragma warning disable 0414
#pragma warning disable 0649

namespace UI
{
    public class SelectMenu : MonoBehaviour
    {
        /// <summary>
        /// Groups one kind's selection window with the row of slots that shows what is picked.
        /// selectedButtons stays null until PrepareViews fills it, and it is never filled for the
        /// boost view or for views that are not shown.
        /// </summary>
        [Serializable]
        public class SelectView
        {
            public SelectWindow selectWindow;
            public CanvasGroup selectedContainer;
            public GameButton selectedButtonPrefab;

            public List<GameButton> selectedButtons { get; set; }
        }

        public CanvasGroup canvasgroup;
        public SelectView[] selectViews;
        public Button nextButton;
        public Image nextArrow;
        public Button backButton;
        public Image backArrow;

        /// <summary>
        /// Taken from the first slot button instantiated, before any Init, and used by UpdateView
        /// to blank slots. While it is null, UpdateView skips the blanking step.
        /// </summary>
        private Sprite emptySelectIcon; // from GameButton

        private Level levelUI;
        /// <summary>
        /// Whether each kind gets a window. All start true, and Start clears them for tutorials and
        /// special level types before PrepareViews reads them.
        /// </summary>
        private Dictionary<ObjectKinds, bool> showWindow = new Dictionary<ObjectKinds, bool>
        {
            {ObjectKinds.unit, true},
            {ObjectKinds.tower, true},
            {ObjectKinds.skill, true},
            {ObjectKinds.boost, true}
        };

        /// <summary>
        /// Shown views in the order of selectViews. Next and Back move along this list, so the
        /// order of selectViews is the order the player sees.
        /// </summary>
        private List<SelectView> activeSelectViews = new List<SelectView>();
        private SelectView currentSelectView;

        /// <summary>
        /// Picked object types per kind. These initial lists are replaced in Start by the data from
        /// DataManager, with an empty boost list added.
        /// </summary>
        public Dictionary<ObjectKinds, List<int>> selected = new Dictionary<ObjectKinds, List<int>>
        {
            {ObjectKinds.unit, new List<int>()},
            {ObjectKinds.tower, new List<int>()},
            {ObjectKinds.skill, new List<int>()},
            {ObjectKinds.boost, new List<int>()}
        };

        /// <summary>
        /// Boost types in the order the last spin stopped at, with index 2 as the chosen boost. It
        /// is kept across scene loads so CreateBoostButtons can restore the row, and set to null
        /// when a new spin starts or when a finished selection had the boost window.
        /// </summary>
        public static int[] savedBoostArray;

        public static SelectMenu instance { get; private set; }
        private void Awake()
        {
            // Only the first SelectMenu to wake is stored; static helpers such as AllowNext and
            // GetSelected act on that one.
            if (instance == null) instance = this;
        }

        /// <summary>
        /// Runs as a coroutine so the scene, camera and loader can settle before any window is
        /// shown; clicks stay blocked until the windows are on screen.
        /// </summary>
        private IEnumerator Start()
        {
            InputManager.clickAllowed = false;

            // The Level component stays disabled with its menu hidden until SwitchToLevelGUI turns
            // it back on. SwitchToLevelGUI uses levelUI without checking it for null.
            if ((levelUI = GetComponent<Level>()) != null)
            {
                if (levelUI.canvasMenu != null) levelUI.canvasMenu.gameObject.SetActive(false);
                levelUI.enabled = false;
            }

            selected = DataManager.GetSelected();
            // Dictionary.Add throws if the key already exists, so the stored data must hold no
            // boost entry. Boosts start empty on each visit and are only set by a spin or a
            // restored savedBoostArray.
            selected.Add(ObjectKinds.boost, new List<int>());

            // Editor-only path: loads data itself and waits briefly. Under debug it can force a
            // level, and, unless the level is a tutorial, force the selection of any kind.
            if (Settings.isEditor)
            {
                Loader.InitLoadData();

                yield return new WaitForSeconds(0.5f);

                Helper.Log("-- SelectMenu --");

                if (Settings.debug)
                {
                    if (Settings.forceLevel || GameManager.playData == null)
                    {
                        GameManager.playData = new PlayData(Settings.forceLevelNum);
                    }

                    if (!GameManager.playData.tutorial)
                    {
                        if (Settings.forceUnit) selected[ObjectKinds.unit] = Settings.forceUnitSelected;
                        if (Settings.forceTower) selected[ObjectKinds.tower] = Settings.forceTowerSelected;
                        if (Settings.forceSkill) selected[ObjectKinds.skill] = Settings.forceSkillSelected;
                        if (Settings.forceBoost) selected[ObjectKinds.boost] = Settings.forceBoostSelected;
                    }
                }
            }

            yield return new WaitForSeconds(0.05f);
            // Waits for GameManager to prepare the scene before the camera moves and the windows
            // are decided.
            yield return StartCoroutine(GameManager.instance.PrepareScene());
            yield return new WaitForSeconds(1.01f);

            MainCamera.MoveToStartPos();

            if (Loader.instance != null) Loader.instance.HideLoadText(); // load text

            // Tutorials hide all four kinds; each special level type hides the kinds whose checks
            // name it, and boosts stay hidden below Settings.boostUnlockLevel. Without play data
            // every window stays enabled.
            if (GameManager.playData != null)
            {
                if (GameManager.playData.tutorial
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyFarmer)
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman)
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyTower)
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.randomUnits)
                ) showWindow[ObjectKinds.unit] = false;

                if (GameManager.playData.tutorial
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.noSkills)
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman)
                    || GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.onlyTower)
                ) showWindow[ObjectKinds.skill] = false;

                if (GameManager.playData.tutorial ||
                    GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman)
                ) showWindow[ObjectKinds.tower] = false;

                if (GameManager.playData.tutorial
                    || GameManager.playData.level < Settings.boostUnlockLevel) showWindow[ObjectKinds.boost] = false;
            }

            // Must run after showWindow is final, since it only activates views whose kind is
            // still enabled.
            PrepareViews();

            // Skips the selection screen when no view is active, when every kind is hidden, or in
            // editor debug when the selection canvas is deactivated.
            if (activeSelectViews.Count <= 0 ||
                !showWindow[ObjectKinds.unit] && !showWindow[ObjectKinds.skill] && !showWindow[ObjectKinds.tower] && !showWindow[ObjectKinds.boost] ||
                Settings.isEditor && Settings.debug && !canvasgroup.gameObject.activeSelf)
            {
                // show level gui directly
                SwitchToLevelGUI();
            }
            else
            {
                ShowSelectWindows();
                // Clicks are allowed only from here, so Next and Back calls before the windows
                // appear return early.
                InputManager.clickAllowed = true;

                yield return StartCoroutine(Loader.instance.ChangeFade(true));
            }
        }

        /// <summary>
        /// Reads hasSelectableButtons and selectButtons, which each SelectWindow sets up in its own
        /// Start. A window with no selectable button is left out just like a hidden one.
        /// </summary>
        private void PrepareViews()
        {
            foreach (SelectView view in selectViews)
            {
                if (view.selectWindow != null)
                {
                    if (showWindow.ContainsKey(view.selectWindow.kind) &&
                        showWindow[view.selectWindow.kind] &&
                        view.selectWindow.hasSelectableButtons
                    )
                    {
                        activeSelectViews.Add(view);

                        if (view.selectWindow.kind != ObjectKinds.boost) // boosts have no selected-area
                        {
                            // create selected buttons
                            if (view.selectedButtonPrefab != null)
                            {
                                view.selectedButtons = new List<GameButton>();

                                // One slot per allowed pick; for example, a kind with a limit of 4
                                // gets four slots. The kind must be a key of
                                // Settings.selectableAmounts, or the lookup throws.
                                for (int i = 0; i < Settings.selectableAmounts[view.selectWindow.kind]; i++)
                                {
                                    GameButton selectedButton =
                                        Instantiate(view.selectedButtonPrefab, new Vector3(0f, 0f, 0f),
                                            Quaternion.identity);
                                    if (selectedButton != null)
                                    {
                                        selectedButton.transform.SetParent(view.selectedContainer.transform);
                                        selectedButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                                        selectedButton.transform.localScale = new Vector3(1f, 1f, 1f);

                                        view.selectedButtons.Add(selectedButton);

                                        if (emptySelectIcon == null) // load empty icon
                                            emptySelectIcon = selectedButton.icon.sprite;
                                    }
                                }
                            }

                            // check current selected

                            foreach (var c in view.selectWindow.selectButtons)
                            {
                                // Marks each option button as picked or not from the stored
                                // selection, so returning from the map menu shows earlier choices.
                                if (selected.ContainsKey(view.selectWindow.kind) &&
                                    selected[view.selectWindow.kind].Contains(c.objectType))
                                    c.Toggle(true);
                                else c.Toggle(false);
                            }
                        }
                    }

                    else if (view.selectedContainer != null)
                    {
                        // A view that is not shown keeps its slot container invisible through
                        // alpha 0; the container is not deactivated.
                        view.selectedContainer.alpha = 0f; // hide that shit
                    }
                }
            }

        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that change it change the
        /// selection. Returns null when no menu exists or the kind has no entry.
        /// </summary>
        public static List<int> GetSelected(ObjectKinds kind)
        {
            return instance != null && instance.selected.ContainsKey(kind) ? instance.selected[kind] : null;
        }

        /// <summary>
        /// Called once from Start; adding the listeners again would make each click act twice.
        /// </summary>
        private void ShowSelectWindows() {

            if (nextButton != null) nextButton.onClick.AddListener(Next);
            if (backButton != null) backButton.onClick.AddListener(Back);

            // always start with the first activeSelectView, except we come from boostsShop window
            int startIndex = 0;

            // Set by SelectWindow.BoostUse before leaving for the shop. The first active view with
            // nothing picked, or the boost view, becomes the start. Example: a unit view with
            // picks, an empty tower view and a boost view last give start index 1.
            if (Loader.skipSelectToBoost) {

                // Cleared right away so later entries to this scene start from the first view.
                Loader.skipSelectToBoost = false; // reset

                for (int i = 0; i < activeSelectViews.Count; i++) {

                    if ((selected.ContainsKey(activeSelectViews[i].selectWindow.kind) && selected[activeSelectViews[i].selectWindow.kind].Count == 0) || activeSelectViews[i].selectWindow.kind == ObjectKinds.boost) {
                        startIndex = i;
                        break;
                    }
                }
            }

            SetCurrentSelectView(startIndex);

            canvasgroup.alpha = 1f;
            canvasgroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Other views need at least one pick before Next opens; the boost view never does.
        /// </summary>
        private void UpdateAllowNext()
        {
            if (nextButton == null || nextArrow == null || currentSelectView == null || currentSelectView.selectWindow == null) return;

            if (currentSelectView.selectWindow.kind == ObjectKinds.boost ||
                (selected.ContainsKey(currentSelectView.selectWindow.kind) && selected[currentSelectView.selectWindow.kind].Count > 0))
            {
                AllowNext(true);
            }
            else
            {
                AllowNext(false);
            }
        }

        /// <summary>
        /// Enables or disables Next and sets its arrow's alpha to 1 or 0.6 while keeping its
        /// colour. It is static so SelectWindow can lock Next during a boost spin.
        /// </summary>
        public static void AllowNext(bool state)
        {
            if (instance == null || instance.nextButton == null) return;

            if (state == true)
            {
                instance.nextButton.interactable = true;
                instance.nextArrow.color = new Color(instance.nextArrow.color.r, instance.nextArrow.color.g, instance.nextArrow.color.b, 1f);
            }
            else
            {
                instance.nextButton.interactable = false;
                instance.nextArrow.color = new Color(instance.nextArrow.color.r, instance.nextArrow.color.g, instance.nextArrow.color.b, 0.6f);
            }
        }

        /// <summary>
        /// Same as AllowNext, but for the Back button; SelectWindow locks both while a boost spin
        /// runs and unlocks them when it ends.
        /// </summary>
        public static void AllowBack(bool state)
        {
            if (instance == null || instance.backButton == null) return;

            if (state == true)
            {
                instance.backButton.interactable = true;
                instance.backArrow.color = new Color(instance.backArrow.color.r, instance.backArrow.color.g, instance.backArrow.color.b, 1f);
            }
            else
            {
                instance.backButton.interactable = false;
                instance.backArrow.color = new Color(instance.backArrow.color.r, instance.backArrow.color.g, instance.backArrow.color.b, 0.6f);
            }
        }

        private void Next()
        {
            if (!InputManager.clickAllowed) return;
            ChangeSelectWindow(1);
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
        }
        private void Back()
        {
            if (!InputManager.clickAllowed) return;
            ChangeSelectWindow(-1);
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
        }

        /// <summary>
        /// Moves dir steps along activeSelectViews from the current view. Example with three active
        /// views: Back from index 0 gives -1 and returns to the map menu, while Next from index 2
        /// gives 3 and ends the selection.
        /// </summary>
        private void ChangeSelectWindow(int dir)
        {
            int newIndex = activeSelectViews.IndexOf(currentSelectView) + dir;

            if (newIndex < 0)
            {
                // back to map menu with all selected data
                DataManager.SetSelected(selected);
                // Selections are stored before leaving so the next visit restores them.
                Loader.LoadScene(GameScenes.mapMenu);

            }
            else if (activeSelectViews.Count > newIndex) // change select window
            {
                currentSelectView.selectWindow.CloseWindow(); // clear CanvasGroup interactable and blockraycast
                SetCurrentSelectView(newIndex);
            }
            else
            {
                currentSelectView.selectWindow.CloseWindow(); // clear CanvasGroup interactable and blockraycast
                AllowNext(false); // the end runs once
                StartCoroutine(EndSelectWindows()); // last active window
            }
        }

        /// <summary>
        /// Ignores indexes past the end. The slot row is refreshed before the window opens, and
        /// Next is re-evaluated for the new view.
        /// </summary>
        private void SetCurrentSelectView(int index)
        {
            if (activeSelectViews != null && activeSelectViews.Count > index)
            {
                currentSelectView = activeSelectViews[index];

                if (currentSelectView != null)
                {
                    UpdateView(currentSelectView);
                    currentSelectView.selectWindow.OpenWindow();
                }

                UpdateAllowNext();
            }
        }

        /// <summary>
        /// Adds a type unless the kind's limit is reached, and never adds a type twice. Boosts have
        /// no limit here, but AddBoostToSelect clears their list first, so one boost is kept.
        /// Example: with a limit of 3 and three picks, a fourth call changes nothing.
        /// </summary>
        public void Select(ObjectKinds kind, int type)
        {
            if (selected.ContainsKey(kind) &&
                (
                    kind == ObjectKinds.boost ||
                    (Settings.selectableAmounts.ContainsKey(kind) && selected[kind].Count < Settings.selectableAmounts[kind])
                )
            )
            {
                if (!selected[kind].Contains(type)) selected[kind].Add(type);

                UpdateView(GetView(kind));
                UpdateAllowNext();
            }
        }

        public void UnSelect(ObjectKinds kind, int type)
        {
            if (selected.ContainsKey(kind))
            {
                // Removes the type through the TryRemove list extension, then refreshes the slots
                // and Next, so dropping the last pick disables Next.
                selected[kind].TryRemove(type);

                UpdateView(GetView(kind));
                UpdateAllowNext();
            }
        }

        /// <summary>
        /// Searches every configured view, shown or not, and returns the first one with the kind,
        /// or null.
        /// </summary>
        private SelectView GetView(ObjectKinds kind)
        {
            foreach (SelectView view in selectViews)
            {
                if (view != null && view.selectWindow != null && view.selectWindow.kind == kind)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Redraws one non-boost view: it blocks further picks once the limit is reached, blanks
        /// all slots, then fills them in sorted order.
        /// </summary>
        private void UpdateView(SelectView view)
        {
            if (view == null || view.selectWindow == null || view.selectWindow.kind == ObjectKinds.boost) return;

            ObjectKinds kind = view.selectWindow.kind;

            if (Settings.selectableAmounts.ContainsKey(kind))
            {
                // Example: a limit of 3 with three picks disables selection on every option;
                // removing one pick enables it again.
                if (selected[kind].Count >= Settings.selectableAmounts[kind])
                {
                    view.selectWindow.UpdateAllowSelect(false); // allowed number of selections is reached
                }
                else
                {
                    view.selectWindow.UpdateAllowSelect(true);
                }

                // update selected buttons
                if (view.selectedButtons != null)
                {
                    // at first set all back to empty
                    if (emptySelectIcon != null) // SOMEHOW NEEDS OPTIMISATION
                    {
                        foreach (GameButton button in view.selectedButtons)
                        {
                            button.icon.sprite = emptySelectIcon;

                            // Slots for kinds other than skills are cast to SpawnButton to clear
                            // their energy cost display, so those slot prefabs must be SpawnButton
                            // components or the cast throws.
                            if (kind != ObjectKinds.skill)
                            {
                                if (((SpawnButton)button).energyCostAmount != null) ((SpawnButton)button).energyCostAmount.text = string.Empty;
                                if (((SpawnButton)button).energyCostBG != null) ((SpawnButton)button).energyCostBG.enabled = false;
                            }
                        }
                    }

                    // Copies at most the limit of picks; for example, five stored picks with a
                    // limit of 3 keep only the first three before sorting.
                    List<int> sortedSelected = new List<int>();
                    foreach (int item in selected[kind])
                    {
                        if (sortedSelected.Count < Settings.selectableAmounts[kind]) sortedSelected.Add(item);
                    }

                    sortedSelected = Level.SortSelected(sortedSelected, kind);

                    for (int i = 0; i < sortedSelected.Count; i++)
                    {
                        // Picks beyond the number of slots are not shown.
                        if (view.selectedButtons.Count > i)
                        {
                            view.selectedButtons[i].Init(kind, sortedSelected[i], true); // show costs or insample text
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the last view is closed: fades out, commits boosts and the selection, saves,
        /// then hands over to the level.
        /// </summary>
        private IEnumerator EndSelectWindows()
        {
            if (Loader.instance != null) yield return StartCoroutine(Loader.instance.ChangeFade(false));

            yield return new WaitForSeconds(0.1f);


            // When the boost window was shown, the saved spin is dropped so the next visit offers
            // a fresh row.
            if (showWindow[ObjectKinds.boost]) savedBoostArray = null; // forget boost temporarly

            // Boosts go to GameManager from the selected list, which is empty when no spin
            // happened.
            GameManager.SetBoosts(selected[ObjectKinds.boost]); // SOMEWHAT UGLY

            DataManager.SetSelected(selected);
            DataManager.Save();

            yield return new WaitForSeconds(0.5f);

            // show canvasMenu GUI for level + start level automatically
            SwitchToLevelGUI();
        }

        /// <summary>
        /// Disabling this component makes IsEnabled return false, which SelectWindow's boost spin
        /// checks so it can stop early.
        /// </summary>
        private void SwitchToLevelGUI()
        {
            canvasgroup.alpha = 0f;
            canvasgroup.interactable = false;
            canvasgroup.blocksRaycasts = false;

            levelUI.enabled = true;
            levelUI.LevelMenu();

            enabled = false;
        }

        public static bool IsEnabled()
        {
            return instance != null && instance.enabled;
        }
    }
}
