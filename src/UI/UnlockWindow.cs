/*
 * Announces a newly unlocked unit, tower or skill. Other code sets the static unlockInfo before
 * Start runs. Start then wires the close button, sets a title for the kind and calls Show. Show
 * hides the previous row, instantiates one UpgradeContent in unlock view under content, opens the
 * window and plays the unlock sound after a delay. unlockInfo is cleared after use, so each unlock
 * is shown once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class UnlockWindow : Window
  {
    public RectTransform content;
    public UpgradeContent contentPrefab;
    private UpgradeContent contentRow;

    /// <summary>
    /// Only the first UnlockWindow to run Awake becomes the instance; later ones leave it
    /// unchanged.
    /// </summary>
    public static UnlockWindow instance {get; private set;}

    public class UnlockInfo
    {
      public ObjectKinds objectKind{get; private set;}
      public int objectType{get; private set;}

      public UnlockInfo(ObjectKinds kind, int type)
      {
        objectKind = kind;
        objectType = type;
      }
    }

    /// <summary>
    /// Holds the pending unlock between scenes or frames until Init consumes it; null means there
    /// is nothing to show.
    /// </summary>
    public static UnlockInfo unlockInfo;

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
      Init();
    }

    public void Init()
    {
      if(unlockInfo != null)
      {
        if(title != null)
        {
          // Only units, towers and skills get a specific title; any other kind keeps whatever
          // title is already set.
          switch(unlockInfo.objectKind)
          {
            case ObjectKinds.unit:
              title.SetText(TextTypes.unlockWindowTitleUnit);
            break;
            case ObjectKinds.tower:
              title.SetText(TextTypes.unlockWindowTitleTower);
            break;
            case ObjectKinds.skill:
              title.SetText(TextTypes.unlockWindowTitleSkill);
            break;
          }
        }

        Show(unlockInfo.objectKind, unlockInfo.objectType);
        unlockInfo = null;
      }
    }

    public void Show(ObjectKinds kind, int type)
    {
      Helper.Log("Show Unlock Window");

      // The old row is only deactivated, not destroyed, so the new row is the only visible one.
      if(contentRow != null)
      {
        contentRow.gameObject.SetActive(false);
      }

      // The prefab is read through the static instance, and the row is created in unlock view: no
      // next-level preview and no upgrade button.
      if((contentRow = Instantiate(instance.contentPrefab, new Vector3(0, 0, 0), Quaternion.identity)) != null)
      {
        contentRow.transform.SetParent(content);
        contentRow.transform.localScale = new Vector3(1f, 1f, 1f);
        contentRow.Init(kind, type, true);
      }

      OpenWindow();

      // The second argument delays the unlock sound by half a second.
      AudioManager.PlayCollectionDelayed((int)AudioTypes.generalUnlock, 0.5f);
    }
  }
}
