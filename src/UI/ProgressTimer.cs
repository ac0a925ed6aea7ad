/*
 * Shows progress as a slider whose maximum is the enemy count, made visible or invisible through a
 * CanvasGroup's alpha. The static Init and UpdateProgress reach the instance registered in Awake
 * and return with no effect when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ProgressTimer : MonoBehaviour
    {
        public static ProgressTimer instance
        {
            get;
            private set;
        }

        public CanvasGroup canvasgroup;
        public Slider slider;

        void Awake()
        {
            if (instance == null)
                instance = this;
        }

        void Start()
        {
            if (canvasgroup == null)
                canvasgroup = GetComponent<CanvasGroup>();

            if (slider == null)
                slider = GetComponent<Slider>();

            // Start hides the bar, so a Show from Init that runs before this object's Start is
            // undone.
            Hide();
        }

        public static void Init(int enemyAmount)
        {
            if (instance == null)
                return;

            if (instance.slider != null)
            {
                instance.slider.maxValue = enemyAmount;
                instance.slider.value = instance.slider.maxValue;
            }

            instance.Show();
        }

        public static void UpdateProgress(int amount)
        {
            if (instance == null)
                return;

            // Clamped to the slider's range: with a maximum of 10, an amount of 12 shows 10 and -1
            // shows 0.
            instance.slider.value = Mathf.Clamp(amount, 0, instance.slider.maxValue);
        }

        public void Show()
        {
            if (canvasgroup == null)
                return;

            canvasgroup.alpha = 1.0f;
        }

        public void Hide()
        {
            if (canvasgroup == null)
                return;

            canvasgroup.alpha = 0.0f;
        }
    }
}
