using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static UI.Icons;

/// <summary>
/// Used to add functionality to Extended Classes.
/// </summary>
public static class ExtensionMethods
{
    #region [  Set Methods  ]

    /// <summary>
    /// Once the value is true, it stays true: false then true gives true, and true then false keeps
    /// true.
    /// </summary>
    public static bool SafeSet (this bool oldValue, bool newValue)
    {
        if(oldValue == false)
        {
            return newValue;
        }

        return oldValue;
    }

    /// <summary>
    /// The value only ever rises: 5 with 3 keeps 5, and 5 with 8 gives 8. Equal values keep the old
    /// one.
    /// </summary>
    public static int SafeSet (this int oldValue, int newValue)
    {
        if(newValue > oldValue)
        {
            return newValue;
        }

        return oldValue;
    }

    /// <summary>
    /// A null or empty newValue never replaces the old text; any other string, including
    /// whitespace, does.
    /// </summary>
    public static string SafeSet (this string oldValue, string newValue)
    {
        if(newValue != null && newValue.Length > 0)
        {
            return newValue;
        }

        return oldValue;
    }

    #endregion

    #region [  Dictionaries / Lists  ]

    /// <summary>
    /// Keys are converted with their own ToString, in the dictionary's enumeration order. An empty
    /// dictionary gives an empty list.
    /// </summary>
    public static List <string> StringKeys <T1, T2> (this Dictionary < T1, T2 > dict) where T1 : IComparable, IFormattable, IConvertible where T2 : class
    {
        List < string > stringList = new List < string > ();

        foreach(T1 key in dict.Keys)
        {
            stringList.Add (key.ToString ());
        }

        return stringList;
    }

    /// <summary>
    /// Linear scan; the first record whose lv equals key wins, and later duplicates are never
    /// returned. Null means no record exists.
    /// </summary>
    public static SaveData.Level GetValue (this List < SaveData.Level > list, int key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if(list [ i ] . lv == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    public static SaveData.EndlessLevel GetValue (this List < SaveData.EndlessLevel > list, MapTypes key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if(list [ i ] . type == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    public static SaveData.Collectable GetValue (this List < SaveData.Collectable > list, CollectableTypes key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if(list [ i ] . type == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    /// <summary>
    /// The enum type of each record is compared as its int value, so key must be that underlying
    /// number. The first match wins, or null if none matches.
    /// </summary>
    public static SaveData.Unit GetValue (this List < SaveData.Unit > list, int key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if((int)list [ i ] . type == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    public static SaveData.Tower GetValue (this List < SaveData.Tower > list, int key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if((int)list [ i ] . type == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    public static SaveData.Skill GetValue (this List < SaveData.Skill > list, int key)
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if((int)list [ i ] . type == key)
            {
                return list [ i ];
            }
        }

        return null;
    }

    /// <summary>
    /// A match is decided on the int key field of SaveType; the first match ends the scan.
    /// </summary>
    public static bool ContainsKey <T1> (this List < T1 > list, int key) where T1 : SaveData.SaveType
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if(list [ i ] . key == key)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns 0 both when the first element matches and when nothing matches, so callers cannot
    /// tell those cases apart from the result alone.
    /// </summary>
    public static int KeyIndex <T1> (this List < T1 > list, int key) where T1 : SaveData.SaveType
    {
        for(int i = 0; i < list.Count; i ++ )
        {
            if(list [ i ] . key == key)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the sprite of the first icon with a matching key, or null if none matches or the
    /// array is empty.
    /// </summary>
    public static Sprite GetSprite<T1> (this T1 [] array, int key) where T1 : Icon
    {
        for(int i = 0; i < array.Length; i ++ )
        {
            if(array [ i ] . key == key)
            {
                return array [ i ] . sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Try to Get Typed Result
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetTyped <TKey, TValue, TActual> (this Dictionary < TKey, TValue > dict, TKey key, out TActual val) where TActual : TValue
    {
        TValue innerVal;
        if(dict.TryGetValue (key, out innerVal))
        {
            // A stored value that is not a TActual makes this cast throw InvalidCastException;
            // only a missing key returns false.
            val = ( TActual ) innerVal;
            return true;
        }

        val = default;
        return false;
    }


    /// <summary>
    /// Returns TRUE if the value is defined in dict for the given key.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns null;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGet <TKey, Tvalue> (this Dictionary < TKey, Tvalue > dict, TKey key, out Tvalue val) where Tvalue : class
    {
        try
        {
            // A key that is present but mapped to null returns false without a warning. Only a
            // missing key is logged.
            val = dict [ key ];

            if(val != null)
            {
                return true;
            }
        }
        catch(KeyNotFoundException)
        {
            Helper.LogWarning ("Dict key not found: " + key);
        }

        val = null;
        return false;
    }

    /// <summary>
    /// Returns TRUE if the value is defined in the array for the given index.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns null;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="array"></param>
    /// <param name="index"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGet <Tvalue> (this Tvalue [] array, int index, out Tvalue val) where Tvalue : class
    {
        try
        {
            // An out-of-range index, including a negative one, is caught and logged. A null
            // element returns false silently.
            val = array [ index ];

            if(val != null)
            {
                return true;
            }
        }
        catch(Exception)
        {
            Helper.LogWarning ("Array do not contain index: " + index);
        }

        val = null;
        return false;
    }

    /// <summary>
    /// Returns TRUE if a value is defined in the dict of dict for two given keys.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns null;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key1"></param>
    /// <param name="key2"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGet <TKey1, TKey2, Tvalue> (this Dictionary < TKey1, Dictionary < TKey2, Tvalue > > dict, TKey1 key1, TKey2 key2, out Tvalue val) where Tvalue : class
    {
        try
        {
            // A missing key at either level is caught, and the warning names both keys.
            val = dict [ key1 ] [ key2 ];

            if(val != null)
            {
                return true;
            }
        }
        catch(KeyNotFoundException)
        {
            Helper.LogWarning ("Dict key not found: " + key1 + ", " + key2);
        }

        val = null;
        return false;
    }

    /// <summary>
    /// Returns TRUE if the value is defined in dict for the given key.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns TActual.Default();
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetEnum < TKey, TActual > (this Dictionary < TKey, object > data, TKey key, out TActual val) where TActual : IComparable, IFormattable, IConvertible
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            // check value
            if(Enum.IsDefined (typeof (TActual), ( string ) objectValue))
            {
                val = ( TActual ) Enum.Parse (typeof (TActual), ( string ) objectValue);
                return true;
            }

            // check lowerCased value aswell
            if(Enum.IsDefined (typeof (TActual), Helper.LowercaseFirst (( string ) objectValue)))
            {
                val = ( TActual ) Enum.Parse (typeof (TActual), Helper.LowercaseFirst (( string ) objectValue));
                return true;
            }
        }

        val = default;
        return false;
    }


    /// <summary>
    /// Returns TRUE if the value is defined in data for the given key, that can be converted to String.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns string.Empty;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetString < TKey > (this Dictionary < TKey, object > data, TKey key, out string val)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                // TRUE
                val = objectValue.ToString ();
                return true;
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to String: " + key);
            }
        }

        // catch FALSE
        val = string.Empty;
        return false;
    }

    /// <summary>
    /// Returns TRUE if the value is defined in data for the given key, that can be converted to Int.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns 0;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetInt < TKey > (this Dictionary < TKey, object > data, TKey key, out int val)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                // TRUE
                val = Convert.ToInt32 (objectValue);
                return true;
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to Int: " + key);
            }
        }

        // catch FALSE
        val = 0;
        return false;
    }

    /// <summary>
    /// Returns TRUE if the value is defined in data for the given key, that can be converted to Double.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns 0.0f;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetDouble < TKey > (this Dictionary < TKey, object > data, TKey key, out float val)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                // TRUE
                val = ( float ) Convert.ToDouble (objectValue);
                return true;
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to Double: " + key);
            }
        }

        // catch FALSE
        val = 0.0f;
        return false;
    }

    /// <summary>
    /// Returns TRUE if the value is defined in data for the given key, that can be converted to Float.
    /// True
    /// - val is the value that got returned.
    /// False
    /// - returns 0.0f;
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryGetFloat < TKey > (this Dictionary < TKey, object > data, TKey key, out float val)
    {
        if(TryGetDouble (data, key, out float floatValue))
        {
            val = floatValue;
            return true;
        }

        // catch FALSE
        val = 0.0f;
        return false;
    }


    /// <summary>
    /// Returns defaultVal if the value is not defined in dict for the given key.
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static TActual TryGetEnum < TKey, TActual > (this Dictionary < TKey, object > data, TKey key, TActual defaultVal) where TActual : IComparable, IFormattable, IConvertible
    {
        // Unlike the out overload, only the Helper.LowercaseFirst form is tried here. A non-string
        // value throws on the cast, and an undefined name silently returns defaultVal without
        // logging.
        if(data.TryGetValue (key, out object objectValue))
        {
            string enumString = Helper.LowercaseFirst (( string ) objectValue);
            if(Enum.IsDefined (typeof (TActual), enumString))
            {
                return ( TActual ) Enum.Parse (typeof (TActual), enumString);
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// Returns defaultVal if the value is not defined in data for the given key, that can be converted to String.
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static string TryGetString < TKey > (this Dictionary < TKey, object > data, TKey key, string defaultVal)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                // A stored null follows the same path here and yields defaultVal after a warning.
                return objectValue.ToString ();
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to String: " + key);
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// Returns defaultVal if the value is not defined in data for the given key, that can be converted to Int.
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static int TryGetInt < TKey > (this Dictionary < TKey, object > data, TKey key, int defaultVal)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                return Convert.ToInt32 (objectValue);
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to Int: " + key);
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// Returns defaultVal if the value is not defined in data for the given key, that can be converted to Double.
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static float TryGetDouble < TKey > (this Dictionary < TKey, object > data, TKey key, float defaultVal)
    {
        if(data.TryGetValue (key, out object objectValue))
        {
            try
            {
                return ( float ) Convert.ToDouble (objectValue);
            }
            catch(Exception)
            {
                Helper.LogWarning ("Could not convert value to Double: " + key);
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// Returns defaultVal if the value is not defined in data for the given key, that can be converted to Float.
    /// - warning is logged.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static float TryGetFloat < TKey > (this Dictionary < TKey, object > data, TKey key, float defaultVal)
    {
        if(TryGetDouble (data, key, out float floatValue))
        {
            return floatValue;
        }

        return defaultVal;
    }


    /// <summary>
    /// Tries to add the value to the list.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="list"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryAdd < TValue > (this List < TValue > list, TValue val)
    {
        try
        {
            if(list.Contains (val))
            {
                Helper.LogWarning ("List already contains value: " + val);
                return false;
            }
            list.Add (val);
            return true;
        }
        catch(Exception)
        {
            Helper.LogWarning ("List already contains value: " + val);
        }

        return false;
    }

    /// <summary>
    /// Tries to add the value to the dictionary and returns false if the key is already present.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryAdd < TKey, TValue > (this Dictionary < TKey, TValue > dict, TKey key, TValue val)
    {
        try
        {
            dict.Add (key, val);
            return true;
        }
        catch(Exception)
        {
            Helper.LogWarning ("Dict already contains key: " + key);
        }

        return false;
    }

    /// <summary>
    /// Adds (Replace) the value to the dictionary.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryOverwrite < TKey, TValue > (this Dictionary < TKey, TValue > dict, TKey key, TValue val)
    {
        try
        {
            // The end result is the same as assigning through the indexer, which adds or replaces
            // the entry.
            if(dict.ContainsKey (key))
            {
                dict [ key ] = val;
            }
            else
            {
                dict.Add (key, val);
            }

            return true;
        }
        catch(Exception)
        {
            Helper.LogWarning ("Failed to overwrite key: " + key);
        }

        return false;
    }

    /// <summary>
    /// Increase the value stored in dict by △val for a given key
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryIncrease < TKey > (this Dictionary < TKey, int > dict, TKey key, int val)
    {
        try
        {
            // A missing key is logged and returns false; no entry is created with val as its
            // start.
            dict [ key ] += val;
            return true;
        }
        catch(KeyNotFoundException)
        {
            Helper.LogWarning ("Dict does not contain key: " + key);
        }

        return false;
    }

    /// <summary>
    /// Tries to remove the value from the list.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="list"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryRemove < TValue > (this List < TValue > list, TValue val)
    {
        try
        {
            if(list.Remove (val))
            {
                return true;
            }
            Helper.LogWarning ("List does not contain value: " + val);
        }
        catch(Exception)
        {
            Helper.LogWarning ("List does not contain value: " + val);
        }

        return false;
    }

    /// <summary>
    /// Tries to remove the value from the dictionary.
    /// </summary>
    /// <typeparam name="Tkey"></typeparam>
    /// <typeparam name="Tvalue"></typeparam>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool TryRemove < TKey, TValue > (this Dictionary < TKey, TValue > dict, TKey key)
    {
        try
        {
            if(dict.Remove (key))
            {
                return true;
            }
            Helper.LogWarning ("Dict does not contain key: " + key);
        }
        catch(Exception)
        {
            Helper.LogWarning ("Dict does not contain key: " + key);
        }

        return false;
    }

    #endregion

    #region [  Generic  ]

    /// <summary>
    /// One shared generator for all shuffles; System.Random is not thread-safe, so shuffles are
    /// expected on a single thread.
    /// </summary>
    static System.Random rng = new System.Random ();
    /// <summary>
    /// Fisher–Yates shuffle in place: each step swaps slot n with a random slot k from 0 to n. For
    /// a 3-element array, n goes 2 then 1, giving 3! = 6 equally likely orders. Arrays of length 0
    /// or 1 are left unchanged.
    /// </summary>
    public static void ShuffleArray <T> (this T [] list)
    {
        int n = list.Length;
        while(n > 1)
        {
            n--;
            int k = rng.Next (n + 1);
            T value = list [ k ];
            list [ k ] = list [ n ];
            list [ n ] = value;
        }
    }

    /// <summary>
    /// Tries to convert the string to an enum;
    /// True if successfull. Result is stored within val;
    /// False otherwise. Val is used to hold default value.
    /// </summary>
    /// <typeparam name="Tenum"></typeparam>
    /// <param name="str"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static bool ToEnum < TActual > (this string str, out TActual val) where TActual : IComparable, IFormattable, IConvertible
    {
        // Only exact, case-sensitive member names are accepted. A numeric string like "1" returns
        // false even if a member has that value. A null str makes Enum.IsDefined throw.
        if(Enum.IsDefined (typeof (TActual), str))
        {
            val = ( TActual ) Enum.Parse (typeof (TActual), str);
            return true;
        }
        else
        {
            val = default;
            return false;
        }
    }

    #endregion

    #region [  Text  ]

    /// <summary>
    /// When TextManager is not ready yet, the call is queued on setTextProcedure and repeated later
    /// with the same label, key and casing. The delegate keeps the label reference, so a label
    /// destroyed before the replay is caught only by the Unity null check at the top. An empty or
    /// missing text leaves the label's current text unchanged.
    /// </summary>
    public static void SetText (this Text uiText, TextTypes key, bool uppercase = false)
    {
        if(uiText == null)
        {
            return;
        }

        if(TextManager.init)
        {
            string textString = TextManager.GetText (key);

            if(textString != null && textString.Length > 0)
            {
                if(uppercase)
                {
                    textString = textString.ToUpper ();
                }

                uiText.text = textString;
            }
        }
        else
        {
            // This re-enters SetText, so the replay checks TextManager.init again and could queue
            // itself a second time if the manager is still not ready.
            TextManager.setTextProcedure += delegate {
                SetText (uiText, key, uppercase);
            };
        }
    }


    /// <summary>
    /// This follows the same rules as the TextTypes overload but looks the text up by a raw string
    /// key.
    /// </summary>
    public static void SetText (this Text uiText, string stringKey, bool uppercase = false)
    {
        if(uiText == null)
        {
            return;
        }

        if(TextManager.init)
        {
            string textString = TextManager.GetText (stringKey);

            if(textString != null && textString.Length > 0)
            {
                if(uppercase)
                {
                    textString = textString.ToUpper ();
                }

                uiText.text = textString;
            }
        }
        else
        {
            TextManager.setTextProcedure += delegate {
                SetText (uiText, stringKey, uppercase);
            };
        }
    }

    #endregion

    #region [  String  ]

    /// <summary>
    /// Returns TRUE if source contains toCheck.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="toCheck"></param>
    /// <param name="ignoreCase"></param>
    /// <returns></returns>
    public static bool Contains (this string source, string toCheck, bool ignoreCase)
    {
        // Ordinal comparison ignores culture rules. An empty toCheck always returns true, because
        // IndexOf finds it at 0. A null source throws.
        StringComparison stringComp = StringComparison.OrdinalIgnoreCase;

        if(!ignoreCase)
        {
            stringComp = StringComparison.Ordinal;
        }

        return source.IndexOf (toCheck, stringComp) >= 0;
    }

    #endregion

    #region [  Level  ]

    /// <summary>
    /// Returns TRUE if level is special AND compiles to type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsSpecialLevelType (this int lv, SpecialLevelTypes type)
    {
        // check if level is special
        if(Settings.specialLevels.ContainsKey (lv))
        {
            // check if it compiles with type
            if(Settings.specialLevels [ lv ] == type)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region [  Util  ]

    public static bool IsFriendlyAffliction (this EffectTypes type)
    {
        // These four effect types count as friendly; every other effect type, including any added
        // later, returns false unless it is listed here.
        if(type == EffectTypes.heal || type == EffectTypes.invulnerable || type == EffectTypes.strength || type == EffectTypes.magic)
        {
            return true;
        }

        return false;
    }

    public static bool IsSameTeam (this ObjectKinds kind1, ObjectKinds kind2)
    {
        if(kind1 == kind2)
        {
            return true;
        }

        // Player, unit, tower and skill are all treated as one side. Any other kind matches only
        // an identical kind.
        if(kind1 == ObjectKinds.player || kind1 == ObjectKinds.unit || kind1 == ObjectKinds.tower || kind1 == ObjectKinds.skill)
        {
            if(kind2 == ObjectKinds.player || kind2 == ObjectKinds.unit || kind2 == ObjectKinds.tower || kind2 == ObjectKinds.skill)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region [  Component  ]

    /// <summary>
    /// Adds a component of type T to the game object and copies the values of toAdd into it.
    /// </summary>
    /// <param name="go"></param>
    /// <param name="toAdd"></param>
    /// <returns></returns>
    public static T AddComponent <T> (this GameObject go, T toAdd) where T : Component
    {
        // The new component stays on the object even when GetCopyOf returns null for a type
        // mismatch. In that case the caller gets null but the object still has an extra default
        // component.
        return go.AddComponent <T> ().GetCopyOf (toAdd);
    }

    /// <summary>
    /// Copies every field and writable property declared on the runtime type of comp from other.
    /// Because of DeclaredOnly, members inherited from base classes such as Component or Behaviour
    /// are not copied. If the two runtime types differ, it returns null and copies nothing.
    /// </summary>
    public static T GetCopyOf <T> (this Component comp, T other) where T : Component
    {
        Type type = comp.GetType ();
        if(type != other.GetType ())
        {
            return null; // type mis-match
        }

        // Default adds no flags; the set that matters is public and non-public instance members
        // declared on this exact type.
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
        PropertyInfo [] pinfos = type.GetProperties (flags);
        foreach(var pinfo in pinfos)
        {
            if(pinfo.CanWrite)
            {
                // Obsolete properties are skipped, because reading or writing them can log
                // warnings or throw.
                if(!pinfo.IsDefined (typeof (System.ObsoleteAttribute), true))
                {
                    try
                    {
                        pinfo.SetValue (comp, pinfo.GetValue (other, null), null);
                    }
                    catch { } // properties that cannot be copied are skipped
                }
            }
        }

        // Fields are copied with no try block, so a failing SetValue here propagates to the
        // caller, unlike the property loop above.
        FieldInfo [] finfos = type.GetFields (flags);
        foreach(var finfo in finfos)
        {
            finfo.SetValue (comp, finfo.GetValue (other));
        }
        return comp as T;
    }

    #endregion
}
