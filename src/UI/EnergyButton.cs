/*
 * Runs an energy meter with an upgrade button. The Refresh coroutine, started through StartRefresh
 * and after each upgrade, adds energy every tick while the game runs and the level is unchanged.
 * UpdateInstanceAmount applies a change within the current level's limit, and UpdateContent
 * redraws the text, fill, glow, button and full flag. ButtonAction spends the current level's
 * upgrade cost and raises the level, which ends the old Refresh loop and starts a new one. Limits,
 * costs and refresh rates all come from Settings arrays indexed by level.
 */
namespace UI
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class EnergyButton : MonoBehaviour
    {
        public static EnergyButton instance { get; private set; }

        public Text amountText;
        public Text levelText;
        public Text upgradeText;
        public Button button;
        public Image buttonFill;
        public Image buttonGlow;

        /// <summary>
        /// Red; marks a full meter.
        /// </summary>
        Color fullColor = new Color(0.95686275f, 0, 0);

        int level { get; set; }
        float amount { get; set; }

        /// <summary>
        /// When disabled is set, Refresh exits at once and UpdateContent empties the fill and
        /// blocks the button. IsDisabled reports true when there is no instance.
        /// </summary>
        public bool disabled { get; set; }
        public bool full { get; set; }

        /// <summary>
        /// This is the fraction added to each tick. Boosts of 10 and 20 give 0.3, so each tick adds
        /// 0.1 + 0.1 * 0.3 = 0.13.
        /// </summary>
        float amountModifier { get; set; }
        
        void Awake()
        {
            //set singleton
            if (instance == null)
            {
                instance = this;
            }

            //set button action
            if (button != null)
            {
                // The button starts non-interactable, and UpdateContent enables it once the energy
                // reaches the upgrade cost.
                button.onClick.AddListener(() => ButtonAction());

                button.interactable = false;
            }

            //set button fill
            if (buttonFill != null)
            {
                // The fill shows the missing part of the meter (1 - amount / limit), so a fill of
                // 1 means an empty meter.
                buttonFill.fillAmount = 1;
            }

            //set glow
            if (buttonGlow != null)
            {
                buttonGlow.enabled = false;
            }

            //disabled
            disabled = false;
        }

        IEnumerator Start()
        {
            //wait for text setup
            while (!TextManager.init)
            {
                yield return new WaitForSeconds(0.1f);
            }

            //set level text
            levelText.text = TextManager.GetText(TextTypes.energyLevel) + " " + (level + 1);

            //check and set mine boosts
            if (GameManager.BoostActive(BoostTypes.mine1))
            {
                // Boosts are read only once, after the text wait. Ticks that run earlier, and
                // boosts activated later, use the value the modifier has at that time.
                amountModifier += Settings.boostAmounts[BoostTypes.mine1] * 0.01f;
            }

            if (GameManager.BoostActive(BoostTypes.mine2))
            {
                amountModifier += Settings.boostAmounts[BoostTypes.mine2] * 0.01f;
            }
        }
        
        public static int GetLevel()
        {
            if (instance != null)
            {
                return instance.level;
            }

            return 0;
        }

        public static void StartRefresh()
        {
            if (instance != null)
            {
                // Every call starts another coroutine. Two loops running at once would each add
                // energy.
                instance.StartCoroutine(instance.Refresh());
            }
        }

        public static bool IsFull()
        {
            if (instance != null)
            {
                return instance.full;
            }

            return false;
        }

        IEnumerator Refresh()
        {
            if (disabled)
            {
                yield break;
            }

            // The captured level lets an upgrade end this loop. The check after the wait keeps the
            // last tick from adding energy under the new level.
            int currentLevel = level;

            while (currentLevel == level && GameManager.gameState == GameStates.running)
            {
                // The wait is 0.01 / energyRefreshSeconds[level] seconds, so a value of 2 gives
                // 0.005 s. WaitForSeconds resumes on a later frame, so very short waits amount to
                // one tick per frame.
                yield return new WaitForSeconds(0.1f / Settings.energyRefreshSeconds[level] * 0.1f);

                if (currentLevel == level)
                {
                    UpdateAmount(0.1f + 0.1f * amountModifier);
                }
            }

            yield break;
        }

        public static float GetAmount()
        {
            if (instance != null)
            {
                return instance.amount;
            }

            return 0;
        }

        public static void Disable(bool state = true)
        {
            if (instance != null)
            {
                instance.disabled = state;
            }
        }

        public static bool IsDisabled()
        {
            if (instance != null)
            {
                return instance.disabled;
            }

            return true;
        }

        public static void UpdateAmount(float addAmount, bool force = false)
        {
            if (instance != null)
            {
                instance.UpdateInstanceAmount(addAmount, force);
            }
        }

        public void UpdateInstanceAmount(float addAmount, bool force = false)
        {
            // The change passes when the floor of the new amount does not exceed the level limit,
            // or when a spend or forced add keeps the amount at zero or more. With a limit of 10
            // and an amount of 9.95, adding 0.1 floors to 10, so it passes and the Min below caps
            // the result at 10.
            if (((amount + addAmount) >= 0 && (addAmount < 0 || force)) || Mathf.Floor(amount + addAmount) <= Settings.energyLimit[level])
            {
                if (addAmount < 0 || force)
                {
                    amount += addAmount;
                }
                else
                {
                    if (amount < Settings.energyLimit[level])
                    {
                        amount = Mathf.Min(amount + addAmount, Settings.energyLimit[level]);
                    }
                    else
                    {
                        // This branch is reached with the meter already at or above the limit, and
                        // it pins the amount to the limit.
                        amount = Settings.energyLimit[level];
                    }
                }                

                // Redrawing happens only when a change was applied, so a rejected change leaves
                // the display as it was.
                UpdateContent();
            }
        }

        void UpdateContent()
        {
            //set amount text
            amountText.text = Mathf.Floor(amount).ToString();

            //update level energy button
            if (Level.instance != null)
            {
                Level.instance.UpdateButtonStatus();
            }

            //set fill and button status
            if (!disabled)
            {
                // An amount of 3 with a limit of 10 gives a fill of 0.7.
                buttonFill.fillAmount = Mathf.Clamp(1 - (amount / Settings.energyLimit[level]), 0, 1);

                // At the last level no upgrade is offered; full and the colour are still updated.
                if (level < (Settings.energyLimit.Length - 1))
                {
                    if (amount >= Settings.energyUpgradeCost[level])
                    {
                        // The sound and glow fire only when the button goes from blocked to
                        // usable, not on every tick above the cost.
                        if (!button.interactable)
                        {
                            AudioManager.PlayCollection((int)AudioTypes.mineFull, AudioKinds.general);

                            if (buttonGlow != null)
                            {
                                buttonGlow.enabled = true;
                            }
                        }

                        button.interactable = true;
                    }
                    else
                    {
                        button.interactable = false;

                        if (buttonGlow != null)
                        {
                            buttonGlow.enabled = false;
                        }
                    }
                }

                // full is only recomputed while the meter is enabled, and IsFull reports this
                // flag.
                if (amount >= Settings.energyLimit[level])
                {
                    amountText.color = fullColor;

                    full = true;
                }
                else
                {
                    full = false;

                    amountText.color = Color.white;
                }
            }
            else
            {
                button.interactable = false;
                buttonFill.fillAmount = 0;
            }
        }
        
        void ButtonAction()
        {
            if (disabled || !InputManager.clickAllowed)
            {
                return;
            }

            if (level < Settings.energyLimit.Length)
            {
                if (amount >= Settings.energyUpgradeCost[level])
                {
                    if (button != null)
                    {
                        button.interactable = false;
                    }

                    // The cost is taken at the old level before the increment, so the deduction is
                    // checked against that level's limit.
                    UpdateAmount(-Settings.energyUpgradeCost[level]);

                    // Raising the level makes the running Refresh loop exit, and the
                    // StartCoroutine below begins a loop for the new level.
                    level++;

                    //update level text
                    if (level < (Settings.energyLimit.Length - 1))
                    {
                        levelText.text = TextManager.GetText(TextTypes.energyLevel) + " " + (level + 1);
                    }
                    else
                    {
                        levelText.text = TextManager.GetText(TextTypes.energyMaxLevel);
                    }

                    AudioManager.PlayCollection((int)AudioTypes.mineUpgrade, AudioKinds.general);

                    StartCoroutine(Refresh());
                }
            }
        }
    }
}
