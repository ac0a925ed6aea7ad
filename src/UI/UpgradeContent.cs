/*
 * Drives one row of the upgrade list, or the single row in the unlock window, for an object
 * identified by a kind and a type id. Init reads the saved level, sets title and description,
 * builds stat widgets through PrepareStats and AddStat, fills them in UpdateContent and wires the
 * button. UpdateContent can be called again later to refresh the row from DataManager. Upgrade
 * spends diamonds and asks DataManager to raise the saved level. In unlock view the row shows
 * current values only and hides its button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI
{
  public class UpgradeContent : MonoBehaviour
  {
    public Image icon;
    public Image lockIcon;
    public Text title;
    public Text lv;
    public Text desc;
    public LayoutElement descLayout;
    public Button upgradeButton;
    public Text upgradeCostText;
    public GridLayoutGroup statsContainer;

    public UpgradeStat statPrefab;
    /// <summary>
    /// Filled by AddStat and walked by UpdateContent, which only updates stats already in this
    /// list.
    /// </summary>
    public List<UpgradeStat> UpgradeStats = new List<UpgradeStat>();

    int level {get;set;}
    int upgradeCost {get;set;}
    ObjectKinds objectKind{get;set;}
    int objectType{get; set;}
    bool unlockView{get; set;}

    /// <summary>
    /// Stats must be created by PrepareStats before UpdateContent runs, because UpdateContent only
    /// fills existing stat widgets.
    /// </summary>
    public void Init(ObjectKinds kind, int type, bool forUnlockView = false)
    {
      objectKind = kind;
      objectType = type;
      unlockView = forUnlockView;
      level = DataManager.GetLevel(objectKind, objectType);

      if(title != null)
      {
        title.SetText(Helper.GetNameFromEnum(kind, type));
      }

      if(descLayout != null)
      {
        // Skills get a real description only once owned (level above 0); locked skills show "???".
        // Other kinds get a fixed 4-unit description area.
        if(objectKind == ObjectKinds.skill)
        {
          descLayout.flexibleHeight = 0;
          if(desc != null)
          {
            if(level > 0)
            {
              // The text key is the skill enum's name followed by "Desc".
              desc.text = TextManager.GetText((SkillTypes)objectType+"Desc");
            }
            else
            {
              desc.text = "???";
            }
          }
        }
        else
        {
          descLayout.preferredHeight = 4f;
        }
      }
      

      PrepareStats();
      UpdateContent();
      SetButtonActions();
    }

    void PrepareStats()
    {
      if(statsContainer == null)
      {
        return;
      }

      // Each stat gets a 340-wide cell by default; the player case narrows cells to 170 to fit its
      // six stats.
      statsContainer.cellSize = new Vector2(340, 32);

      switch(objectKind)
      {
        case ObjectKinds.player:
          statsContainer.cellSize = new Vector2(170, 32);
          AddStat(GameDataTypes.hp);
          AddStat(GameDataTypes.dmg);
          AddStat(GameDataTypes.rangedDmg);
          AddStat(GameDataTypes.regeneration);
          AddStat(GameDataTypes.knockback);
          AddStat(GameDataTypes.speed);
        break;
        case ObjectKinds.unit:
          AddStat(GameDataTypes.hp);
          // A unit shows either ranged or melee damage, chosen from its level-1 attack type.
          if(GameData.GetNpcData(objectKind, objectType, 1).attackType == AttackTypes.ranged)
          {
            AddStat(GameDataTypes.rangedDmg);
          }
          else
          {
            AddStat(GameDataTypes.dmg);
          }
        break;
        case ObjectKinds.tower:
          AddStat(GameDataTypes.hp);
          AddStat(GameDataTypes.dmg);
          AddStat(GameDataTypes.effectTime);
        break;
        case ObjectKinds.skill:
          // Level is raised to at least 1, so a locked skill (level 0) still picks its stats from
          // level-1 data.
          GameData.SkillData data = GameData.GetSkillData(objectType, Mathf.Max(level, 1));

          if(data.attackData.dmg > 0f)
          {
            AddStat(GameDataTypes.dmg);
          }

          // Effect time takes precedence, so a skill shows at most one of effect time and
          // duration.
          if(data.attackData.damageEffectTime > 0f)
          {
            AddStat(GameDataTypes.effectTime);
          }
          else if(data.duration > 0f)
          {
            AddStat(GameDataTypes.duration);
          }
        break;
      }
    }

    void AddStat(GameDataTypes type)
    {
      // A missing container or prefab silently skips the stat.
      if(statsContainer == null || statPrefab == null)
      {
        return;
      }

      UpgradeStat newStat;
      if((newStat = Instantiate(statPrefab, new Vector3(0, 0, 0), Quaternion.identity)) != null)
      {
        newStat.transform.SetParent(statsContainer.transform);
        newStat.transform.localScale = new Vector3(1f, 1f, 1f);
        newStat.Init(type);
        UpgradeStats.Add(newStat);
      }
    }

    public void UpdateContent()
    {
      // Example: with max level 5, owned level 3 compares level 3 with level 4. Level 0 compares 1
      // with 2. Level 5 compares 5 with 5, so UpgradeStat shows a single value. In unlock view
      // both sides use level1.
      level = DataManager.GetLevel(objectKind, objectType);
      int level1 = Mathf.Clamp(level, 1, Settings.maxUpgradeLevel);
      int level2 = level1;

      if(!unlockView)
      {
        level2 = Mathf.Clamp(level1+1, 2, Settings.maxUpgradeLevel);
      }

      if(objectKind == ObjectKinds.skill)
      {
        GameData.SkillData data1 = GameData.GetSkillData(objectType, level1);
        GameData.SkillData data2 = GameData.GetSkillData(objectType, level2);
        // The cost shown and charged comes from the current level's data.
        upgradeCost = data1.upgradeCost;

        foreach(UpgradeStat stat in UpgradeStats)
        {
          // Locked objects show "???" for every stat, except in unlock view.
          if(level > 0 || unlockView)
          {
            switch(stat.statType)
            {
              case GameDataTypes.effectTime:
                stat.SetValues(data1.attackData.damageEffectTime, data2.attackData.damageEffectTime);
              break;
              case GameDataTypes.duration:
                stat.SetValues(data1.duration, data2.duration);
              break;
              case GameDataTypes.dmg:
                // effectDmg is passed as the extra value, which UpgradeStat shows in parentheses
                // or on its own.
                stat.SetValues(data1.attackData.dmg, data2.attackData.dmg, data1.attackData.effectDmg, data2.attackData.effectDmg);
              break;
            }
          }
          else
          {
            stat.SetValues("???");
          }
        }
      }
      else
      {
        GameData.NpcData data1 = GameData.GetNpcData(objectKind, objectType, level1);
        GameData.NpcData data2 = GameData.GetNpcData(objectKind, objectType, level2);
        upgradeCost = data1.upgradeCost;

        foreach(UpgradeStat stat in UpgradeStats)
        {
          if(level > 0 || unlockView)
          {
            switch(stat.statType)
            {
              case GameDataTypes.hp:
                stat.SetValues(data1.hp, data2.hp);
              break;
              case GameDataTypes.dmg:
                stat.SetValues(data1.attackData.dmg, data2.attackData.dmg);
              break;
              case GameDataTypes.rangedDmg:
                // Ranged damage is shown as half the attack damage, rounded; for example 30 shows
                // as 15.
                stat.SetValues(Mathf.RoundToInt(data1.attackData.dmg*0.5f), Mathf.RoundToInt(data2.attackData.dmg*0.5f));
              break;
              case GameDataTypes.atkRange:
                stat.SetValues(data1.atkRange, data2.atkRange);
              break;
              case GameDataTypes.regeneration:
                stat.SetValues(data1.regeneration, data2.regeneration);
              break;
              case GameDataTypes.knockback:
                stat.SetValues(data1.attackData.knockback, data2.attackData.knockback);
              break;
              case GameDataTypes.speed:
                stat.SetValues(data1.speed, data2.speed);
              break;
              case GameDataTypes.effectTime:
                stat.SetValues(data1.attackData.damageEffectTime, data2.attackData.damageEffectTime);
              break;
            }
          }
          else
          {
            stat.SetValues("???");
          }
        }
      }

      // This overrides the title set in Init: locked rows outside unlock view hide their name.
      if(level <= 0 && !unlockView)
      {
        title.text = "???";
      }
      else
      {
        title.SetText(Helper.GetNameFromEnum(objectKind, objectType));
      }

      if(lv != null)
      {
        // Example with max level 5: level 2 shows the rank word and 2, then in green the rank word
        // and 3. Level 5 shows the rank word, 5 and the max word in brackets. The green part is
        // left out in unlock view.
        if(level > 0)
        {
          string lvtxt = TextManager.GetText(TextTypes.rank).ToUpper();
          if(level != Settings.maxUpgradeLevel)
          {
            lv.text = lvtxt+" "+level;
            if(!unlockView)
            {
              lv.text += " <color=#4A7E10FF>- "+lvtxt+" "+(level+1)+"</color>";
            }
          }
          else
          {
            lv.text = lvtxt+" "+level+"("+TextManager.GetText(TextTypes.max).ToUpper()+")";
          }

        }
        else
        {
          lv.text = TextManager.GetText(TextTypes.locked).ToUpper();
        }
      }

      if(upgradeCostText != null)
      {
        upgradeCostText.text = upgradeCost.ToString();
      }


      if(level > 0)
      {
        if(icon != null)
        {
          icon.enabled = true;
          icon.sprite = Icons.GetIcon(objectKind, objectType);
        }
        if(lockIcon != null)
        {
          lockIcon.enabled = false;
        }
        if(upgradeButton != null && !unlockView)
        {
          // The button is enabled only when total diamonds cover the cost and the level is below
          // max.
          if(DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.all) >= upgradeCost && level != Settings.maxUpgradeLevel)
          {
            upgradeButton.interactable = true;
          }
          else
          {
            upgradeButton.interactable = false;
          }
        }
      }
      else
      {
        if(icon != null)
        {
          icon.enabled = false;
        }
        if(lockIcon != null)
        {
          lockIcon.enabled = true;
        }
        // Locked rows disable the button even in normal view.
        if(upgradeButton != null)
        {
          upgradeButton.interactable = false;
        }
      }
    }

    void SetButtonActions()
    {
      if(upgradeButton != null)
      {
        // Each call adds another listener; Init calls this once per row.
        if(!unlockView)
        {
          upgradeButton.onClick.AddListener(Upgrade);
        }
        else
        {
          upgradeButton.gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Ignores clicks while InputManager disallows them.
    /// </summary>
    public void Upgrade()
    {
      if(!InputManager.clickAllowed)
      {
        return;
      }

      // Affordability and max level are checked again against the current diamond total.
      if(DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.all) >= upgradeCost && level != Settings.maxUpgradeLevel)
      {
        // Diamonds are recorded as spent and saved only if SetLevel reports success; otherwise
        // nothing is charged and a warning is logged. The row itself is not redrawn here.
        if(DataManager.SetLevel(objectKind, objectType, 1))
        {
          DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent, upgradeCost);
          DataManager.Save();
          AudioManager.PlayCollection((int)AudioTypes.upgrade, AudioKinds.general);
        }
        else
        {
          Helper.LogWarning("Could not save level for: "+objectKind+", enum id: "+objectType);
        }
      }
    }
  }
}
