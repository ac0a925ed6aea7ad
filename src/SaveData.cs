/*
 * Holds the player's persistent state as one object: game settings, per-level progress,
 * endless-mode scores, collectable counts, the selection and level of units, towers and skills, a
 * kill counter and an unlock flag. Each nested record keeps its data in short public int or enum
 * fields, with flags stored as 0 or 1. Properties wrap those fields, turning them into bools or
 * passing numeric writes through SafeSet. Level, EndlessLevel, Collectable, Unit, Tower and Skill
 * implement SaveType and expose an int key. Collectable writes also report the new total to
 * UI.MapMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveData {

    public GameSettings gameSettings;
    public List<Level> levels;
    public List<EndlessLevel> endlessLevels;
    public List<Collectable> collectables;
    public List<Unit> units;
    public List<Tower> towers;
    public List<Skill> skills;
    /// <summary>
    /// A plain field with no property wrapper, so writes do not pass through SafeSet.
    /// </summary>
    public int enemiesKilled;
    public FullVersion fullVersion;

    /// <summary>
    /// The constructor sets nothing, so every list and nested object stays null until assigned, and
    /// enemiesKilled starts at 0.
    /// </summary>
    public SaveData()
    {
    }

    [System.Serializable]
    public class GameSettings {

        /// <summary>
        /// All three fields default to 1, so a new GameSettings reads sfx, music and lang as true.
        /// The getters treat any positive value as true, and the setters write only 0 or 1.
        /// </summary>
        public int _s = 1;
        public int _m = 1;
        public int _l = 1;

        public GameSettings() { }

        public bool sfx
        {
            get {
                if (_s > 0) return true;
                return false;
            }
            set {
                if (value) {
                    _s = 1;
                }
                else {
                    _s = 0;
                }
            }
        }
        public bool music
        {
            get {
                if (_m > 0) return true;
                return false;
            }
            set {
                if (value) {
                    _m = 1;
                }
                else {
                    _m = 0;
                }
            }
        }
        public bool lang
        {
            get {
                if (_l > 0) return true;
                return false;
            }
            set {
                if (value) {
                    _l = 1;
                }
                else {
                    _l = 0;
                }
            }
        }
    }

    /// <summary>
    /// Level returns its level number as the key. Every other implementer returns its enum value
    /// cast to int.
    /// </summary>
    public interface SaveType {
        int key { get; }
    }

    [System.Serializable]
    public class Level : SaveType {

        public int _l;// level key
        public int _p; // played or not
        public int _v; // victories made
        public int _d; // defeats made
        public int _s; // best stars achieved for victory

        public Level(int lvNum)
        {
            // This goes through the private setter, so key and lv both equal lvNum from
            // construction on.
            lv = lvNum;
        }        

        public int key
        {
            get { return _l; }
        }
        public int lv
        {
            get { return _l; }
            private set { _l = value; }
        }
        public bool played
        {
            get { if (_p > 0) return true; return false; }
            // Assigning false does nothing, so once _p reaches 1 the level stays marked as played.
            set { if (value) _p = 1; }
        }        
        public int victory
        {
            get { return _v; }
            set { _v = _v.SafeSet(value); }
        }
        public int defeat
        {
            get { return _d; }
            set { _d = _d.SafeSet(value); }
        }
        public int stars
        {
            // The read is clamped as well, so a stored 5 reads as 3 and a stored -1 reads as 0.
            get { return Mathf.Clamp(_s,0,3); }
            // Whatever SafeSet returns is clamped to 0..3 before it is stored. For example, a
            // result of 4 is saved as 3.
            set { _s = Mathf.Clamp(_s.SafeSet(value), 0,3); }
        }
    }

    [System.Serializable]
    public class EndlessLevel : SaveType
    {

        public MapTypes _t; // map type
        public int _p; // played or not
        public int _s; // max score

        public EndlessLevel(MapTypes mapType)
        {
            type = mapType;
        }

        public int key
        {
            // The key is the enum cast to int, so it follows the numeric values of MapTypes.
            get { return (int)_t; }
        }
        public MapTypes type
        {
            get { return _t; }
            private set { _t = value; }
        }
        public bool played
        {
            get { if (_p > 0) return true; return false; }
            // This latches the same way as Level.played: false never clears it.
            set { if (value) _p = 1; }
        }
        public int score
        {
            get { return _s; }
            set { _s = _s.SafeSet(value); }
        }
    }

    [System.Serializable]
    public class Collectable : SaveType {

        public CollectableTypes _t;
        public int _a; // achieved
        public int _c; // collected
        public int _b; // bought
        public int _bo; // bonus
        public int _s; // spent

        public Collectable(CollectableTypes collectType)
        {
            type = collectType;
        }

        public int key
        {
            get { return (int)_t; }
        }
        public CollectableTypes type
        {
            get { return _t; }
            private set { _t = value; }
        }
        public int achieved
        {
            get { return _a; }
            // The field is updated before CollectableChanged is called, so the listener gets the
            // recomputed fullAmount. Each setter call sends its own notification, so changing two
            // fields sends two.
            set { _a = _a.SafeSet(value); UI.MapMenu.CollectableChanged(type, fullAmount); }
        }
        public int collected
        {
            get { return _c; }
            set { _c = _c.SafeSet(value); UI.MapMenu.CollectableChanged(type, fullAmount); }
        }
        public int bought
        {
            get { return _b; }
            set { _b = _b.SafeSet(value); UI.MapMenu.CollectableChanged(type, fullAmount); }
        }
        public int bonus
        {
            get { return _bo; }
            set { _bo = _bo.SafeSet(value); UI.MapMenu.CollectableChanged(type, fullAmount); }
        }
        public int spent
        {
            get { return _s; }
            set { _s = _s.SafeSet(value); UI.MapMenu.CollectableChanged(type, fullAmount); }
        }
        public int fullAmount
        {
            // The total is achieved + collected + bought + bonus - spent, with a floor of 0. For
            // example, 3+2+5+0-12 = -2 is reported as 0. The stored fields themselves are left
            // unchanged.
            get { return Mathf.Max(_a + _c + _b + _bo - _s,0); }
        }
    }

    // General class for all type of items that can be set for level
    [System.Serializable]
    public class General {

        /// <summary>
        /// Unit, Tower and Skill inherit this level and this selection flag.
        /// </summary>
        public int _l; // level
        public int _s; // selected
        public General()
        {
        }
        public int level
        {
            get { return _l;  }
            set { _l = _l.SafeSet(value); }
        }
        public bool selected
        {
            get { if (_s > 0) return true; return false; }
            // Unlike played, selected can be cleared: assigning false writes 0.
            set {if (value){
                    _s = 1;
                }
                else {
                    _s = 0;
                }
            }
        }
    }

    [System.Serializable]
    public class Unit : General, SaveType
    {
        public UnitTypes _t;
        /// <summary>
        /// The base constructor is empty, so _l and _s start at 0 and a new unit is level 0 and not
        /// selected.
        /// </summary>
        public Unit(UnitTypes unitType): base()
        {
            type = unitType;
        }

        public int key
        {
            get { return (int)_t; }
        }
        public UnitTypes type
        {
            get { return _t; }
            private set { _t = value; }
        }
    }

    [System.Serializable]
    public class Tower : General, SaveType
    {
        public TowerTypes _t;
        public Tower(TowerTypes towerType) : base()
        {
            type = towerType;
        }

        public int key
        {
            get { return (int)_t; }
        }
        public TowerTypes type
        {
            get { return _t; }
            private set { _t = value; }
        }
    }

    [System.Serializable]
    public class Skill : General, SaveType
    {
        public SkillTypes _t;
        public Skill(SkillTypes skillType) : base()
        {
            type = skillType;
        }

        public int key
        {
            get { return (int)_t; }
        }
        public SkillTypes type
        {
            get { return _t; }
            private set { _t = value; }
        }
    }

    [System.Serializable]
    public class FullVersion
    {

        public int _u;
        public FullVersion() { }

        public bool unlocked
        {
            get { if (_u > 0) return true; return false; }
            // This latches only to true. Assigning false leaves _u unchanged.
            set { if (value) _u = 1; }
        }
    }

}
