/*
 * Shows one stat icon and value inside an upgrade row. Init fixes which stat the widget stands for
 * and picks its icon. SetValues formats the current and next-level values, or sets raw text such
 * as "???".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class UpgradeStat : MonoBehaviour
  {
    /// <summary>
    /// UpgradeContent matches this against each stat kind to decide which data to pass in.
    /// </summary>
    public GameDataTypes statType;

    public Image icon;
    public Text statValue;

    public void Init(GameDataTypes type)
    {
      statType = type;

      if(icon != null)
      {
        icon.sprite = Icons.GetIcon(ObjectKinds.upgradeStat, (int)type);
      }
    }

    /// <summary>
    /// Equal current and next values, extras included, show once. Otherwise the current value is
    /// followed by the next in green, e.g. 10 and 12 give "10 - 12" with "- 12" coloured.
    /// </summary>
    public void SetValues(float firstVal, float nextVal, float extraFirstVal = 0, float extraNextVal = 0)
    {
      string firstString = ValuesToString(firstVal, extraFirstVal);
      string nextString = ValuesToString(nextVal, extraNextVal);

      if(Mathf.Approximately(firstVal, nextVal) && Mathf.Approximately(extraFirstVal, extraNextVal))
      {
        SetValues(firstString);
      }
      else
      {
        SetValues(firstString+" <color=#4A7E10FF>- "+nextString+"</color>");
      }

    }

    /// <summary>
    /// Effect times get an "s" suffix. When both a value and an extra are present, the extra
    /// follows in smaller type, e.g. 20 and 5 give "20 (+5)". With no base value only the extra is
    /// shown. A damage extra between 0 and 1 becomes a percentage, e.g. 0.25 gives "25%".
    /// </summary>
    string ValuesToString(float val, float extraVal)
    {
      string returnString = string.Empty;
      string additionalTextFront = string.Empty;
      string additionalTextBack = string.Empty;

      if(statType == GameDataTypes.effectTime)
      {
        additionalTextBack = "s";
      }

      if(extraVal > 0)
      {
        if(val > 0f)
        {
          returnString = val+additionalTextBack+" <size=24>(+"+extraVal+")</size>";
        }
        else
        {
          if(statType == GameDataTypes.dmg && extraVal > 0f && extraVal < 1f) // special case for conversion % drop chance
          {
            extraVal *= 100f;
            additionalTextFront = "%";
          }
          returnString = extraVal+additionalTextFront;
        }
      }
      else
      {
        returnString = val+additionalTextBack;
      }

      return returnString;
    }

    public void SetValues(string val)
    {
      // statValue must be assigned; no null check is made here.
      statValue.text = val;
    }
  }
}
