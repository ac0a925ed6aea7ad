/*
 * Base class for UI windows shown and hidden through a CanvasGroup. OpenWindow makes the window
 * visible and clickable, and CloseWindow reverses this. The opened flag turns repeated calls into
 * no-ops, and OnWindowToggle tells listeners about each real change. Subclasses call InitWindow to
 * wire their close button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class Window : MonoBehaviour
  {
    public delegate void OnBoolChangedDelegate(bool state);
    public event OnBoolChangedDelegate OnWindowToggle;

    protected bool opened;

    public CanvasGroup window;
    public Text title;
    public Button closeButton;

    protected void InitWindow()
    {
      if(closeButton != null)
      {
        closeButton.onClick.AddListener(Close);
      }
    }

    /// <summary>
    /// Ignores clicks while InputManager disallows them, then closes and plays a click.
    /// </summary>
    void Close()
    {
      if(!InputManager.clickAllowed)
      {
        return;
      }

      CloseWindow();
      AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
    }

    public void OpenWindow()
    {
      if(window == null || opened)
      {
        return;
      }

      window.blocksRaycasts = true;

      // Listeners run before the window becomes visible; on close they run after it is hidden.
      if(OnWindowToggle != null)
      {
        OnWindowToggle(true);
      }

      window.alpha = 1f;
      opened = true;
    }

    public void CloseWindow()
    {
      if(window == null || !opened)
      {
        return;
      }

      window.blocksRaycasts = false;

      window.alpha = 0f;

      if(OnWindowToggle != null)
      {
        OnWindowToggle(false);
      }

      opened = false;
    }
  }
}
