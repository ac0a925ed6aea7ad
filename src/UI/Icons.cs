/*
 * Holds sprite tables for units, towers, skills, map types, currencies, upgrade stats and boosts,
 * filled in the inspector, and serves them through the static GetIcon lookup. The first Icons
 * object becomes a singleton that survives scene loads, and any later copy destroys itself, so
 * every scene reads the same tables. GetIcon maps an ObjectKinds value to one table and asks it
 * for the sprite for an integer enum value. Each table entry gives its own enum value as that
 * integer through key. A missing instance, an unlisted kind or a null sprite ends in a logged
 * warning and a null return.
 */
using UnityEngine;

namespace UI
{
    public class Icons : MonoBehaviour
    {
        internal static Icons instance { get; private set; }
        
        public UnitIcon[] unitIcons;
        public TowerIcon[] towerIcons;
        public SkillIcon[] skillIcons;
        public MapTypeIcon[] mapTypeIcons;
        public CurrencyIcon[] currencyIcons;
        public UpgradeStatIcon[] upgradeStatIcons;
        public BoostIcon[] boostIcons;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Units and players share the unit table, and levels use the map type table, so type must
        /// be a value of the matching enum cast to int, such as (int)UnitTypes for a player.
        /// </summary>
        public static Sprite GetIcon(ObjectKinds kind, int type)
        {
            if (instance != null)
            {
                switch (kind)
                {
                    case ObjectKinds.unit:
                    case ObjectKinds.player:
                        Sprite iconUnit = instance.unitIcons.GetSprite(type);
                        if (iconUnit != null)
                        {
                            return iconUnit;
                        }
                        break;
                    case ObjectKinds.tower:
                        Sprite iconTower = instance.towerIcons.GetSprite(type);
                        if (iconTower != null)
                        {
                            return iconTower;
                        }
                        break;
                    case ObjectKinds.skill:
                        Sprite iconSkill = instance.skillIcons.GetSprite(type);
                        if (iconSkill != null)
                        {
                            return iconSkill;
                        }
                        break;
                    case ObjectKinds.level:
                        Sprite iconMapType = instance.mapTypeIcons.GetSprite(type);
                        if (iconMapType != null)
                        {
                            return iconMapType;
                        }
                        break;
                    case ObjectKinds.currency:
                        Sprite iconCurrency = instance.currencyIcons.GetSprite(type);
                        if (iconCurrency != null)
                        {
                            return iconCurrency;
                        }
                        break;
                    case ObjectKinds.upgradeStat:
                        Sprite iconUpgradeStat = instance.upgradeStatIcons.GetSprite(type);
                        if (iconUpgradeStat != null)
                        {
                            return iconUpgradeStat;
                        }
                        break;
                    case ObjectKinds.boost:
                        Sprite iconBoost = instance.boostIcons.GetSprite(type);
                        if (iconBoost != null)
                        {
                            return iconBoost;
                        }
                        break;
                }
            }

            // Reached by break on a null sprite, by any kind the switch does not list, or when no
            // Icons object exists yet; callers must handle a null sprite.
            Helper.LogWarning("Missing Icon for: " + kind + ", enum ID: " + type);

            return null;
        }

        /// <summary>
        /// Base for the table entries: key turns each subclass's enum field into an int, so every
        /// table is searched with the same integer type argument.
        /// </summary>
        public abstract class Icon
        {
            public Sprite sprite;
            public abstract int key { get; }
        }

        /// <summary>
        /// Serializable so the entries can be edited as lists on the Icons component; the other
        /// subclasses follow the same pattern with their own enum.
        /// </summary>
        [System.Serializable]
        public class UnitIcon : Icon
        {
            public UnitTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class TowerIcon : Icon
        {
            public TowerTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class SkillIcon : Icon
        {
            public SkillTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class MapTypeIcon : Icon
        {
            public MapTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class CurrencyIcon : Icon
        {
            public CurrencyTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class UpgradeStatIcon : Icon
        {
            public GameDataTypes type;
            public override int key { get { return (int)type; } }
        }

        [System.Serializable]
        public class BoostIcon : Icon
        {
            public BoostTypes type;
            public override int key { get { return (int)type; } }
        }
    }
}
