/*
 * Builds and runs one kind's option window for the selection screen. For units, towers and skills
 * it creates one button per type, sorted by unlock level, and SelectMenu reads those buttons to
 * mark earlier picks. For boosts it shows a shuffled row that BoostUse spins like a reel: each
 * step shifts every type one place left with a growing delay, and the type that stops at index 2
 * becomes the only selected boost. The spin locks SelectMenu's Next and Back and stores the final
 * row in SelectMenu.savedBoostArray for later visits. It spends one boost unless the game is the
 * full version or unlimited boosts are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0414
#pragma warning disable 0649

namespace UI
{
    public class SelectWindow : Window
    {
        /// <summary>
        /// Only the first SelectWindow to wake is stored, although there is one window per kind.
        /// </summary>
        public static SelectWindow instance;

        public RectTransform container;
        public ObjectKinds kind;
        public SelectButton contentPrefab;

        public Text boostDescription;
        public Button boostUseButton;
        public Text boostUseText;

        /// <summary>
        /// Null until CreateContent builds buttons; it stays null for a boost window below the
        /// unlock level and for a window without a content prefab.
        /// </summary>
        public List<SelectButton> selectButtons { get; set; }

        /// <summary>
        /// Set true when any created button is selectable and never reset; SelectMenu leaves out
        /// windows where it stays false.
        /// </summary>
        public bool hasSelectableButtons { get; private set; }

        private int boostSelected { get; set; }
        /// <summary>
        /// True from the start of BoostSpin until it completes; a spin that stops early because
        /// SelectMenu was disabled leaves it true.
        /// </summary>
        private bool boostSpinning;

        private void Awake()
        {
            if (instance == null) instance = this;
        }

        private void Start()
        {
            InitWindow();

            // The title key joins the kind name with WindowTitle, so the unit kind uses
            // unitWindowTitle.
            if (title != null) title.SetText(kind + "WindowTitle", true);
            if (boostDescription != null) boostDescription.SetText(TextTypes.boostDescWait, false);

            CreateContent();
        }

        public void CreateContent()
        {
            // Without a prefab no buttons are made, and hasSelectableButtons stays false.
            if (contentPrefab == null) return;

            if (kind == ObjectKinds.boost)
            {
                // CHECK IF ALLOWED

                if (GameManager.playData != null && GameManager.playData.level >= Settings.boostUnlockLevel)
                {
                    if (boostUseButton != null)
                    {
                        boostUseButton.onClick.AddListener(BoostUse);
                        SetBoostButtonText();
                    }

                    CreateBoostButtons();
                }
            }
            else
            {
                CreateSelectButtons();
            }
        }

        /// <summary>
        /// Collects every type of the kind except the player unit, pairs each with the unlock level
        /// from its level-1 data, and creates the buttons in ascending unlock order.
        /// </summary>
        private void CreateSelectButtons() {

            selectButtons = new List<SelectButton>();
            int[] selectableList = Helper.GetEnumValuesFromKind(kind);

            List<KeyValuePair<int, int>> selectableSorted = new List<KeyValuePair<int, int>>();

            foreach (int objectType in selectableList)
            {
                // The player is never offered.
                if (kind != ObjectKinds.unit || (kind == ObjectKinds.unit && objectType != (int)UnitTypes.player))
                {
                    // sort by unlock level

                    if (kind == ObjectKinds.skill)
                    {
                        GameData.SkillData data = GameData.GetSkillData(objectType, 1);
                        selectableSorted.Add(new KeyValuePair<int, int>(objectType, data.unlockLevel));
                    }
                    else
                    {
                        GameData.NpcData data = GameData.GetNpcData(kind, objectType, 1);
                        selectableSorted.Add(new KeyValuePair<int, int>(objectType, data.unlockLevel));
                    }
                }
            }

            // Example: types 0, 1 and 2 unlocking at 5, 1 and 3 come out as 1, 2, 0. List.Sort is
            // not stable, so types with equal unlock levels may appear in any order.
            selectableSorted.Sort(delegate (KeyValuePair<int, int> x, KeyValuePair<int, int> y)
            {
                return x.Value.CompareTo(y.Value);
            });

            foreach (KeyValuePair<int, int> pair in selectableSorted) {

                selectButtons.Add(CreateSelectButton(kind, pair.Key));
            }
        }

        /// <summary>
        /// On a later visit the row from the last spin is restored, and its index 2 boost is
        /// selected again and framed. On the first visit all boost types are shuffled, and none is
        /// selected until a spin.
        /// </summary>
        private void CreateBoostButtons() {

            selectButtons = new List<SelectButton>();
            int[] boostsShuffled;

            if (SelectMenu.savedBoostArray != null)
            {
                boostsShuffled = SelectMenu.savedBoostArray;

                // set desc (second time)
                if (boostDescription != null) boostDescription.SetText(((BoostTypes)boostsShuffled[2] + "Desc"), false);

                AddBoostToSelect(boostsShuffled[2]);
            }
            else
            {
                // first time
                boostsShuffled = Helper.GetEnumValuesAsInt<BoostTypes>();
                boostsShuffled.ShuffleArray();
            }

            for (int i = 0; i < boostsShuffled.Length; i++) {

                SelectButton button = CreateSelectButton(kind, boostsShuffled[i]);

                if (i == 2 && SelectMenu.savedBoostArray != null) button.SelectedFrame(true);

                selectButtons.Add(button);
            }
        }

        /// <summary>
        /// Scale is reset after SetParent because parenting keeps the world transform by default,
        /// which can change the local scale under a scaled parent.
        /// </summary>
        private SelectButton CreateSelectButton(ObjectKinds kind, int type) {

            SelectButton newButton;

            if ((newButton = Instantiate(contentPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity)) != null)
            {
                newButton.transform.SetParent(container);
                newButton.transform.localScale = new Vector3(1f, 1f, 1f);

                // check available

                newButton.Init(kind, type);

                if (newButton.selectable) hasSelectableButtons = true;
            }

            return newButton;
        }

        /// <summary>
        /// Forwards the state to every button; SelectMenu passes false once the kind's limit is
        /// reached.
        /// </summary>
        public void UpdateAllowSelect(bool state)
        {
           foreach (SelectButton button in selectButtons)
            {
                button.AllowSelect(state);
            }
        }

        /// <summary>
        /// Uses the again text once a spin result exists. The full version or debug unlimited
        /// boosts show the label alone; otherwise the count is appended. For example, 2 boosts left
        /// with a maximum of 5 give the label, then (2/5 and the available text), all upper case.
        /// With none left, the no-boosts text is shown.
        /// </summary>
        private void SetBoostButtonText(bool again = false)
        {
            if (boostUseText == null) return;

            if (SelectMenu.savedBoostArray != null) again = true;

            int boosts = DataManager.GetCollectableAmount(CollectableTypes.boost, AmountTypes.all);
            TextTypes t = TextTypes.boostButtonUse;

            if (again) t = TextTypes.boostButtonAgain;

            if (DataManager.IsFullVersion() || (Settings.debug && Settings.unlimitedBoost))
            {
                boostUseText.text = TextManager.GetText(t).ToUpper();
            }
            else if (boosts > 0)
            {
                boostUseText.text = (TextManager.GetText(t) + " (" + boosts + "/" + Settings.maxBoostAmount + " " + TextManager.GetText(TextTypes.boostButtonAvailable) + ")").ToUpper();
            }
            else
            {
                boostUseText.SetText(TextTypes.boostButtonNoBoosts, true);
            }
        }

        /// <summary>
        /// With a boost to spend, starts a spin. Otherwise it sets Loader flags so the map menu
        /// opens the shop and, on return, SelectMenu jumps to the first empty view or the boost
        /// view; it then saves the picks and leaves.
        /// </summary>
        private void BoostUse()
        {
            if (!InputManager.clickAllowed) return;

            int boosts = DataManager.GetCollectableAmount(CollectableTypes.boost, AmountTypes.all);

            if (boosts > 0 || DataManager.IsFullVersion() || (Settings.debug && Settings.unlimitedBoost))
            {
                BoostSelect();
                AudioManager.PlayCollection((int)AudioTypes.boostUse, AudioKinds.general);
            }
            else
            {
                // get more -> go to boostshop window in store

                Loader.openShopOnMapLoad = true;
                Loader.skipSelectToBoost = true;

                AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);

                // save selected first

                if (SelectMenu.instance != null) DataManager.SetSelected(SelectMenu.instance.selected);

                Loader.LoadScene(GameScenes.mapMenu);
            }
        }

        /// <summary>
        /// Locks the use button and SelectMenu's Next and Back for the spin, and BoostSpin unlocks
        /// them. The spin only slows down while the use button is disabled, which happens here
        /// before the spin starts.
        /// </summary>
        private void BoostSelect()
        {
            SelectMenu.savedBoostArray = null; // forget boostArray

            boostUseButton.interactable = false;
            boostUseText.color = new Color(boostUseText.color.r, boostUseText.color.g, boostUseText.color.b, 0.7f);
            SelectMenu.AllowNext(false);
            SelectMenu.AllowBack(false);

            // One boost is spent and saved right away, before the result is known, unless the game
            // is the full version or unlimited boosts are set.
            if (!DataManager.IsFullVersion() && !Settings.unlimitedBoost)
            {
                DataManager.SetCollectableAmount(CollectableTypes.boost, AmountTypes.spent, 1, true);
                DataManager.Save();
            }

            if (boostDescription != null) boostDescription.SetText(TextTypes.boostDescWait, false);

            // A second call during a spin only refreshes the label; no new spin is started.
            if (!boostSpinning)
            {
                // shuffle boosts and reinit buttons (all not available unlike in the init)
                int[] boostsShuffled = Helper.GetEnumValuesAsInt<BoostTypes>();
                boostsShuffled.ShuffleArray();

                for (int i = 0; i < boostsShuffled.Length; i++)
                {
                    if (selectButtons.Count > i)
                    {
                        selectButtons[i].Init(ObjectKinds.boost, boostsShuffled[i]);
                        if (i == 2) selectButtons[i].SelectedFrame(true);
                    }
                }

                SetBoostButtonText();

                StartCoroutine(BoostSpin(0.1f));
            }
            else
            {
                SetBoostButtonText();
            }
        }

        /// <summary>
        /// Each step waits moveDelay, then shifts every button's type one place left, the first
        /// wrapping to the end, so A B C D E becomes B C D E A. After minTime the delay grows by
        /// slowFactor, which itself grows by 0.03 each step. With minTime 0.1 the waits run 0.15,
        /// 0.15, 0.18, 0.24, 0.33, 0.45 and 0.60 seconds, and the loop ends once the delay is 0.5
        /// or more.
        /// </summary>
        private IEnumerator BoostSpin(float minTime = 0f)
        {

            if (boostDescription != null) boostDescription.SetText(TextTypes.boostDescSpinning, false);

            boostSpinning = true;

            int count = selectButtons.Count;
            float startTime = Time.time;
            float moveDelay = 0.15f; // boostDelay
            float slowFactor = 0.0f;
            int n = 0;

            while (moveDelay < 0.5f)
            {
                if(Time.time > startTime + minTime && !boostUseButton.interactable)
                {
                    moveDelay += slowFactor;
                    slowFactor += 0.03f;
                }

                yield return new WaitForSeconds(moveDelay);

                // The first type is read before the loop because index 0 is overwritten in the
                // first pass and the last button needs its old value.
                int first = selectButtons[0].objectType;
                for (int i = 0; i < count; i++)
                {
                    n = i + 1;
                    if (n >= count) n = 0;

                    selectButtons[i].Init(ObjectKinds.boost, n == 0 ? first : selectButtons[n].objectType);
                }

                // opened comes from Window; the tick sound plays only while the window is open.
                if(opened) AudioManager.PlayCollection((int)AudioTypes.boostSpin, AudioKinds.general);

                // Stopping here skips the block below, so nothing is saved or selected, and Next,
                // Back and the use button stay locked.
                if (!SelectMenu.IsEnabled()) break; // if we slow down and click quick on "back"
            }

            if (SelectMenu.IsEnabled())
            {
                // The final row is copied so CreateBoostButtons can restore it on a later visit;
                // index 2 is the result shown and selected.
                SelectMenu.savedBoostArray = new int[selectButtons.Count];
                int savedBoostArrayIt = 0;

                // save last selected array
                foreach (SelectButton button in selectButtons)
                {
                    SelectMenu.savedBoostArray[savedBoostArrayIt] = button.objectType;

                    savedBoostArrayIt++;
                }

                AudioManager.PlayCollection((int)AudioTypes.boostSelected, AudioKinds.general);

                if (boostDescription != null) boostDescription.SetText(((BoostTypes)selectButtons[2].objectType + "Desc"), false);

                AddBoostToSelect(selectButtons[2].objectType);

                boostSpinning = false;
                SetBoostButtonText(true);
                boostUseButton.interactable = true;
                boostUseText.color = new Color(boostUseText.color.r, boostUseText.color.g, boostUseText.color.b, 1f);
                SelectMenu.AllowNext(true);
                SelectMenu.AllowBack(true);
            }
        }

        /// <summary>
        /// Clears the boost list before Select, so the selection holds at most one boost. Does
        /// nothing without a SelectMenu instance.
        /// </summary>
        private void AddBoostToSelect(int boostSelected)
        {
            if (SelectMenu.instance != null && SelectMenu.instance.selected != null && SelectMenu.instance.selected.ContainsKey(ObjectKinds.boost))
            {
                SelectMenu.instance.selected[ObjectKinds.boost].Clear();
                SelectMenu.instance.Select(ObjectKinds.boost, boostSelected);

                if (Settings.isEditor && Settings.debug)
                {
                    Helper.Log("Active boost: " + (BoostTypes)boostSelected);
                }
            }
        }
    }
}
