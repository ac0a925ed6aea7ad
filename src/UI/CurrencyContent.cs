/*
 * One row of the currency shop. Init stores the currency type, amount and price, sets the icon,
 * shows the amount and price without decimals, labels the buy button, and then attaches Buy to it.
 * Buy returns at once while InputManager.clickAllowed is false.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CurrencyContent : MonoBehaviour
    {
        public Image icon;
        public Text title;
        public Button buyButton;
        public Text buyText;
        public Text priceText;

        CurrencyTypes currencyType { get; set; }
        int amount { get; set; }
        double price { get; set; }

        public void Init(CurrencyTypes type, int currencyAmount, double currencyPrice)
        {
            currencyType = type;

            amount = currencyAmount;

            price = currencyPrice;

            if (icon != null)
            {
                icon.sprite = Icons.GetIcon(ObjectKinds.currency, (int)currencyType);
            }

            if (title != null)
            {
                // The "N0" format adds group separators and drops decimals. In an English culture,
                // 12500 shows as "12,500" and a price of 4.99 shows as "5".
                title.text = amount.ToString("N0");
            }

            if (buyText != null)
            {
                buyText.SetText(TextTypes.buy);
            }

            if (priceText != null)
            {
                priceText.text = price.ToString("N0");
            }

            // Each Init call adds another listener, so a row initialised twice would run Buy twice
            // per click.
            SetButtonActions();
        }

        void SetButtonActions()
        {
            if (buyButton != null)
            {
                buyButton.onClick.AddListener(Buy);
            }
        }

        void Buy()
        {
            if (!InputManager.clickAllowed) return;
        }
    }
}
