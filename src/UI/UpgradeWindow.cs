/*
 * Builds the tabbed upgrade screen. Each category (player, unit, tower, skill) gets one side-menu
 * button and one container of UpgradeContent rows sorted by unlock level. Init must be called from
 * outside after Awake has set the singleton. It wires the close button, the title, the diamond
 * display and the refresh handlers, then creates the categories and selects the player tab. Only
 * the active container is visible and takes raycasts, and the scroll rect's content points at it.
 * All rows refresh when the window opens and whenever MapMenu reports a diamond change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace UI
{
  public class UpgradeWindow : Window
  {
    /// <summary>
    /// Pairs a tab button with its container; both are built from the singleton's prefabs in the
    /// constructor.
    /// </summary>
    private class Category
    {
      public class Container
      {
        public RectTransform rectTransform;
        public CanvasGroup canvasGroup;
        public List<UpgradeContent> contentRows;

        /// <summary>
        /// If there is no singleton, the constructor returns early and leaves every field null.
        /// </summary>
        public Container(ObjectKinds kind)
        {
          if(UpgradeWindow.instance == null)
          {
            return;
          }

          if((rectTransform = Instantiate(UpgradeWindow.instance.containerPrefab, new Vector2(0, 0), Quaternion.identity)) != null)
          {
            rectTransform.SetParent(UpgradeWindow.instance.viewPort);
            rectTransform.localScale = new Vector3(1f, 1f, 1f);
            // The offsets stretch the container over the viewport.
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(1, 1);

            if((canvasGroup = rectTransform.GetComponent<CanvasGroup>()) != null)
            {
              // Containers start hidden and non-clickable until ChangeCategory reveals one.
              canvasGroup.alpha = 0;
              canvasGroup.blocksRaycasts = false;
            }

            contentRows = new List<UpgradeContent>();

            // Each entry pairs a type id (Key) with the level at which it unlocks (Value).
            List<KeyValuePair<int, int>> typesAndUnlockLevels = new List<KeyValuePair<int, int>>();

            if(kind == ObjectKinds.player)
            {
              // The player category has a single entry, the player, with unlock level 0.
              typesAndUnlockLevels.Add(new KeyValuePair<int, int>((int)UnitTypes.player, 0));
            }
            else
            {
              // The player is skipped in the unit category because it has its own tab.
              int[] enums = Helper.GetEnumValuesFromKind(kind);
              foreach(int id in enums)
              {
                // The player never gets a unit row.
                if(kind != ObjectKinds.unit || (kind == ObjectKinds.unit && id != (int)UnitTypes.player))
                {
                  if(kind == ObjectKinds.skill)
                  {
                    // The unlock level is read from each object's level-1 data.
                    GameData.SkillData skillData = GameData.GetSkillData(id, 1);
                    typesAndUnlockLevels.Add(new KeyValuePair<int, int>(id, skillData.unlockLevel));
                  }
                  else
                  {
                    GameData.NpcData data = GameData.GetNpcData(kind, id, 1);
                    typesAndUnlockLevels.Add(new KeyValuePair<int, int>(id, data.unlockLevel));
                  }
                }
              }
            }

            // sort
            typesAndUnlockLevels.Sort((x, y)=>x.Value.CompareTo(y.Value));

            // Rows are created in ascending unlock level. List.Sort is not stable, so types with
            // equal unlock levels may come out in any order.
            foreach(KeyValuePair<int, int> nextRow in typesAndUnlockLevels)
            {
              UpgradeContent row;
              if((row = Instantiate(UpgradeWindow.instance.contentPrefab, new Vector3(0,0,0), Quaternion.identity)) != null)
              {
                row.transform.SetParent(rectTransform);
                row.transform.localScale = new Vector3(1f, 1f, 1f);
                row.Init(kind, nextRow.Key);
                contentRows.TryAdd(row);
              }
            }
          }
        }
      }

      public class MenuButton
      {
        public Button button;
        public Text text;
        public Shadow textShadow;

        /// <summary>
        /// Unlike Container, this does not check for a missing singleton before using its prefab.
        /// </summary>
        public MenuButton(ObjectKinds kind)
        {
          if((button = Instantiate(UpgradeWindow.instance.menuButtonPrefab, new Vector2(0, 0), Quaternion.identity)) != null)
          {
            button.transform.SetParent(UpgradeWindow.instance.sideMenu);
            button.transform.localScale = new Vector3(1f, 1f, 1f);

            // The lambda captures kind, so each button switches to its own category.
            button.onClick.AddListener(() => ChangeCat(kind));

            if((text = button.GetComponentInChildren<Text>()) != null)
            {
              textShadow = text.GetComponent<Shadow>();
              // The text key is "upgradeCategory" joined with the kind's enum name.
              text.SetText("upgradeCategory"+Helper.UppercaseFirst(kind.ToString()));
            }
          }
        }

        void ChangeCat(ObjectKinds kind)
        {
          if(!InputManager.clickAllowed)
          {
            return;
          }

          if(UpgradeWindow.instance != null)
          {
            UpgradeWindow.instance.ChangeCategory(kind);
          }

          AudioManager.PlayCollection((int)AudioTypes.click, AudioKinds.general);
        }
      }

      public MenuButton menuButton;
      public Container container;

      public Category(ObjectKinds kind)
      {
        menuButton = new MenuButton(kind);
        container = new Container(kind);
      }
    }  

    public ScrollRect scrollArea;
    public RectTransform viewPort;
    public RectTransform sideMenu;
    public Text currencyAmount;
    public Button menuButtonPrefab;
    public RectTransform containerPrefab;
    public UpgradeContent contentPrefab;

    public static UpgradeWindow instance {get; private set;}

    /// <summary>
    /// Text colour for unselected tabs; the second colour below is used for the selected tab.
    /// </summary>
    Color colorMenuText = new Color(0.46f, 0.22f, 0.31f);
    Color colorMenuTextSelected = new Color(1f, 0.98f, 0.95f);

    // category specific
    static Dictionary<ObjectKinds, Category> categories{get; set;}
    /// <summary>
    /// Until a tab is chosen, this holds the enum's default value. ChangeCategory resets the old
    /// tab only if that kind is in the dictionary.
    /// </summary>
    static ObjectKinds activeCategory{get; set;}

    void Awake()
    {
      if(instance == null)
      {
        instance = this;
      }
    }

    /// <summary>
    /// Does nothing if no UpgradeWindow has run Awake.
    /// </summary>
    public static void Init()
    {
      if(instance != null)
      {
        instance.PrepareWindow();
      }
    }

    void PrepareWindow()
    {
      InitWindow();

      if(title != null)
      {
        title.SetText(TextTypes.upgradeWindowTitle);
      }

      SetButtonActions();

      if(currencyAmount != null)
      {
        // Shows the total diamond count, which both handlers below keep current.
        currencyAmount.text = DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.all).ToString();

        if(MapMenu.instance != null)
        {
          // Two handlers are added: one updates the count, the other refreshes every row so
          // affordability and buttons stay correct.
          MapMenu.instance.OnDiamondChange += (int val) => 
          {
            currencyAmount.text = val.ToString();
          };
          MapMenu.instance.OnDiamondChange += (int a) => 
          {
            UpdateAllContentRows();
          };
        }
      }

      // Rows refresh on open only; closing does nothing.
      OnWindowToggle += WindowToggle;

      CreateCategories();
    }

    void WindowToggle(bool state)
    {
      if(state)
      {
        UpdateAllContentRows();
      }
    }

    /// <summary>
    /// All three prefabs are required; if one is missing, no categories are built.
    /// </summary>
    void CreateCategories()
    {
      if(menuButtonPrefab == null || containerPrefab == null || contentPrefab == null)
      {
        return;
      }

      categories = new Dictionary<ObjectKinds, Category>();
      categories.Add(ObjectKinds.player, new Category(ObjectKinds.player));
      categories.Add(ObjectKinds.unit, new Category(ObjectKinds.unit));
      categories.Add(ObjectKinds.tower, new Category(ObjectKinds.tower));
      categories.Add(ObjectKinds.skill, new Category(ObjectKinds.skill));

      // The player tab is selected first.
      ChangeCategory(ObjectKinds.player);
    }

    void SetButtonActions()
    {
     
    }

    /// <summary>
    /// Hides the previously active container and dims its tab, then shows the chosen one and gives
    /// it to the scroll rect. An unknown kind or a missing scrollArea changes nothing.
    /// </summary>
    public void ChangeCategory(ObjectKinds kind)
    {
      Category category;
      if(scrollArea == null || !categories.TryGet(kind, out category))
      {
        return;
      }

      Category oldCategory;
      if(categories.TryGet(activeCategory, out oldCategory))
      {
        UpdateMenuButton(oldCategory.menuButton, false);
        oldCategory.container.canvasGroup.alpha = 0;
        oldCategory.container.canvasGroup.blocksRaycasts = false;
      }

      UpdateMenuButton(category.menuButton, true);
      category.container.canvasGroup.alpha = 1;
      category.container.canvasGroup.blocksRaycasts = true;
      scrollArea.content = category.container.rectTransform;
      activeCategory = kind;

      // Vertical scrolling is allowed only when the container has more than two rows; the player
      // tab, with one row, never scrolls.
      if(category.container.rectTransform.childCount > 2) // unit category scroll issue fix
      {
        scrollArea.vertical = true;
      }
      else
      {
        scrollArea.vertical = false;
      }
    }

    /// <summary>
    /// The selected tab gets light text with a shadow and cannot be pressed again; deselected tabs
    /// get the reverse.
    /// </summary>
    void UpdateMenuButton(Category.MenuButton menuButton, bool show)
    {
      if(show)
      {
        menuButton.text.color = colorMenuTextSelected;
        menuButton.textShadow.enabled = true;
        menuButton.button.interactable = false;
      }
      else
      {
        menuButton.text.color = colorMenuText;
        menuButton.textShadow.enabled = false;
        menuButton.button.interactable = true;
      }
    }

    /// <summary>
    /// Re-reads level, cost and diamonds for every row in every category, not just the visible one.
    /// </summary>
    public void UpdateAllContentRows()
    {
      foreach(Category category in categories.Values)
      {
        foreach(UpgradeContent row in category.container.contentRows)
        {
          row.UpdateContent();
        }
      }
    }
  }
}
