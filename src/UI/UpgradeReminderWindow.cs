/*
 * Reminds the player to upgrade. Start wires the close button, sets the title and body text and
 * hooks the button. When clicked, the button closes this window, opens the UpgradeWindow instance
 * if there is one, and plays a click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class UpgradeReminderWindow : Window
  {
    public Button upgradeButton;
    public Text text;

    public static UpgradeReminderWindow instance{get; private set;}
    /// <summary>
    /// Only the first instance to run Awake is kept as the singleton.
    /// </summary>
    void Awake()
    {
      if(instance == null)
      {
        instance = this;
      }
    }


    void Start()
    {
      InitWindow();

      if(title != null)
      {
        title.SetText(TextTypes.upgradeReminderTitle);
      }

      if(text != null)
      {
        text.SetText(TextTypes.upgradeReminderText, false);
      }

      if(upgradeButton != null)
      {
        upgradeButton.onClick.AddListener(UpgradeWindowOpen);
      }
    }

    void UpgradeWindowOpen()
    {
      if(!InputManager.clickAllowed)
      {
        return;
      }

      // This window is closed before the upgrade window opens.
      CloseWindow();

      if(UpgradeWindow.instance != null)
      {
        UpgradeWindow.instance.OpenWindow();
      }

      AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
    }
  }
}
