/*
 * Draws the player's health, a fraction from 0 to 1, on stacked sliders. Green holds values from
 * 0.5 up and yellow holds values below 0.5. A red slider catches up 0.3 seconds later. UpdateBars
 * keeps barCurrent on the slider that holds the value, empties the other one when 0.5 is crossed,
 * and schedules UpdateRedBar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerHpBar : MonoBehaviour
    {
        public static PlayerHpBar instance
        {
            get;
            private set;
        }

        public Slider barGreen;
        public Slider barYellow;
        public Slider barRed;
        public Slider barCurrent;

        private float hpPercent = 1.0f;

        void Awake()
        {
            if (instance == null)
                instance = this;
        }

        void Start()
        {
            if (barGreen != null && barYellow != null && barRed != null)
            {
                barGreen.value = 1.0f;
                barYellow.value = 0.0f;
                barRed.value = 0.0f;
            }
            else
            {
                Helper.LogWarning("Missing Players Hp bars");
            }

            barCurrent = barGreen;
        }

        public void UpdateBars(float percent)
        {
            hpPercent = percent;

            // Example: a hit from 0.6 to 0.4 while on green puts 0.4 on yellow and zeroes green.
            // Healing back to 0.5 or more moves the value onto green again.
            if (barCurrent == barGreen && hpPercent < 0.5f)
            {
                barYellow.value = Mathf.Clamp(hpPercent, 0.0f, 1.0f);
                barGreen.value = 0.0f;
                barCurrent = barYellow;
            }
            else if (barCurrent != barGreen && hpPercent >= 0.5f)
            {
                barGreen.value = Mathf.Clamp(hpPercent, 0.0f, 1.0f);
                barYellow.value = 0.0f;
                barCurrent = barGreen;
            }

            barCurrent.value = Mathf.Clamp(hpPercent, 0.0f, 1.0f);
            // Each call queues another delayed update. Each one reads hpPercent when it runs, so
            // red settles on the latest value.
            Invoke("UpdateRedBar", 0.3f);
        }

        void UpdateRedBar()
        {
            barRed.value = Mathf.Clamp(hpPercent, 0.0f, 1.0f);
        }

        public void HideBar()
        {
            barGreen.value = 0.0f;
            barYellow.value = 0.0f;
            barRed.value = 0.0f;
        }
    }
}
