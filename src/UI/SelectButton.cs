using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// One entry in a selection menu for an item or a boost; the object is unlocked when its level
    /// is above zero, and boosts are always unlocked.
    /// </summary>
    public class SelectButton : MonoBehaviour
    {
        public Toggle toggle;
        public Image buttonFrame;
        public Sprite iconFrame;
        public Sprite selectedFrame;
        public Image icon;
        public Image lockIcon;
        public Text title;
        public Text cornerText;

        /// <summary>
        /// Kind and type come from Init and pick the icon and name; a later Init overwrites them.
        /// </summary>
        protected ObjectKinds objectKind { get; private set; }
        public int objectType { get; private set; }
        protected int level { get; private set; }

        public bool selectable { get; private set; }

        /// <summary>
        /// Set while Toggle changes the toggle itself, so the change it raises is no blocked click.
        /// </summary>
        private bool toggling;

        public void Init(ObjectKinds kind, int type)
        {
            objectKind = kind;
            objectType = type;

            if (kind == ObjectKinds.boost)
            {
                selectable = true;

                // Only these boost types show the corner text.
                if (type == (int)BoostTypes.enemyHp2 || type == (int)BoostTypes.mine2 || type == (int)BoostTypes.playerDamage2)
                    cornerText.enabled = true;
                else
                    cornerText.enabled = false;
            }
            else
            {
                // Items are unlocked only with a saved level above zero; locked ones show "???"
                // and a lock icon.
                level = DataManager.GetLevel(objectKind, objectType);

                selectable = level > 0;

                if (title != null)
                {
                    if (selectable)
                        title.SetText(Helper.GetNameFromEnum(kind, type), true);
                    else
                        title.text = "???";
                }
            }

            PrepareToggle();
        }

        private void PrepareToggle()
        {
            if (selectable)
            {
                if (icon != null)
                    icon.sprite = Icons.GetIcon(objectKind, objectType);

                if (lockIcon != null)
                    lockIcon.enabled = false;

                if (toggle != null)
                {
                    // The listener is taken off first, so calling Init again on one button still
                    // makes each click run SelectToggle once.
                    toggle.onValueChanged.RemoveListener(SelectToggle);
                    toggle.onValueChanged.AddListener(SelectToggle);
                    toggle.interactable = true;
                }
            }
            else
            {
                if (lockIcon != null)
                    lockIcon.enabled = true;

                if (toggle != null)
                    toggle.interactable = false;
            }
        }

        private void SelectToggle(bool isOn)
        {
            // Clicks are ignored while input is blocked; a click has already changed the toggle's
            // own isOn, so it is set back without notifying. A change made by Toggle stands.
            if (!InputManager.clickAllowed)
            {
                if (!toggling)
                    toggle.SetIsOnWithoutNotify(!isOn);
                return;
            }

            Toggle(isOn);
            AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
        }

        /// <summary>
        /// Sets the toggle, frame and menu selection together. Setting isOn here fires
        /// onValueChanged again, so while clicks are allowed SelectMenu may hear about the same
        /// change twice; while they are blocked, the toggle keeps the state set here.
        /// </summary>
        public void Toggle(bool isOn)
        {
            toggling = true;
            if (isOn)
            {
                if (toggle != null)
                    toggle.isOn = true;
                SelectedFrame(isOn);

                if (SelectMenu.instance != null)
                    SelectMenu.instance.Select(objectKind, objectType);
            }
            else
            {
                if (toggle != null)
                    toggle.isOn = false;
                SelectedFrame(isOn);

                if (SelectMenu.instance != null)
                    SelectMenu.instance.UnSelect(objectKind, objectType);
            }
            toggling = false;
        }

        public void SelectedFrame(bool isOn)
        {
            if (isOn)
                buttonFrame.sprite = selectedFrame;
            else
                buttonFrame.sprite = iconFrame;
        }

        /// <summary>
        /// A selected button stays clickable so it can be deselected; locked buttons stay disabled
        /// whatever state is passed.
        /// </summary>
        public void AllowSelect(bool state)
        {
            if (toggle == null)
                return;

            if (!toggle.isOn && selectable)
                toggle.interactable = state;
            else if (toggle.isOn)
                toggle.interactable = true;
        }
    }
}
