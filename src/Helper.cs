/*
 * Static helpers shared across the game, grouped into logging, string and number parsing, random
 * strings with AES text encryption, resource loading keyed by ObjectKinds, enum lookups,
 * level-to-map mapping, color conversion, canvas scaling and sprite bounds. The logging methods
 * write only when Settings.debug or Settings.isEditor is true, and most other helpers report
 * failures through them, so outside debug or editor builds failures become silent null, zero or
 * empty results. Resource loading runs in layers: the kind-based loader builds a path from
 * Settings.resourcePaths and GetNameFromEnum, and InstantiateFromResource spawns whatever either
 * loader returns. Encrypt and Decrypt share one layout: a 16-character IV text followed by Base64
 * ciphertext.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

public class Helper : MonoBehaviour
{
    // PUBLIC METHODS

    #region Core

    // Logging -----------------------------------------------------

    public static void Log (int msg) {
        if (Settings.debug || Settings.isEditor) {
            Debug.Log ("* " + msg + " *");
        }
    }

    public static void Log (string msg) {
        if (Settings.debug || Settings.isEditor) {
            Debug.Log ("* " + msg + " *");
        }
    }

    public static void Log (Exception msg) {
        if (Settings.debug || Settings.isEditor) {
            Debug.LogError ("* " + msg + " *");
        }
    }

    public static void LogWarning (string msg) {
        if (Settings.debug || Settings.isEditor) {
            Debug.LogWarning ("* " + msg + " *");
        }
    }

    /// <summary>
    /// Turns the raw type number into the enum name for the kind, so the warning shows a name;
    /// kinds other than unit, tower, skill and enemy print the number as it is.
    /// </summary>
    public static void LogMissing (string component, ObjectKinds kind, int type) {
        if (Settings.debug || Settings.isEditor) {
            string objectName;
            switch (kind) {
            case ObjectKinds.unit:
                objectName = ((UnitTypes)type).ToString ();
                break;
            case ObjectKinds.tower:
                objectName = ((TowerTypes)type).ToString ();
                break;
            case ObjectKinds.skill:
                objectName = ((SkillTypes)type).ToString ();
                break;
            case ObjectKinds.enemy:
                objectName = ((EnemyTypes)type).ToString ();
                break;
            default:
                objectName = type.ToString ();
                break;
            }
            Debug.LogWarning ("* Missing " + component + " for " + kind + ", ID: " + objectName + " *"); 
        }
    }

    /// <summary>
    /// Parses the first run of digits, e.g. "wave12b7" gives "12" and so 12. A string with no
    /// digits yields an empty match, int.Parse throws and the result stays 0; a run too large for
    /// int also ends at 0. A minus sign is not matched, so "-5" gives 5.
    /// </summary>
    public static int GetIntFromString (string str) {
        string str2 = GetNumStringFromString (str);
        int num = 0;
        try {
            num = int.Parse (str2); 
        } catch (System.Exception e) { LogWarning (e.ToString ()); }
        return num;
    }

    /// <summary>
    /// Returns an empty string when the input holds no digit.
    /// </summary>
    public static string GetNumStringFromString (string str) {
        return Regex.Match (str, @"\d+").Value; 
    }

    /// <summary>
    /// Null or empty input returns an empty string rather than null; only the first character
    /// changes.
    /// </summary>
    public static string UppercaseFirst (string s) {
        if (string.IsNullOrEmpty (s)) {
            return string.Empty;
        }
        char[] array = s.ToCharArray ();
        array [0] = char.ToUpper (array [0]);
        return new string (array);
    }

    public static string LowercaseFirst (string s) {
        if (string.IsNullOrEmpty (s)) {
            return string.Empty;
        }
        char[] array = s.ToCharArray ();
        array [0] = char.ToLower (array [0]);
        return new string (array);
    }

    public static string RemoveLastWord (string s) {
        if (string.IsNullOrEmpty (s)) {
            return string.Empty;
        }
        // Finds the last capital letter and keeps everything before it, e.g. "fireTower" gives
        // "fire". If the capital is at index 0 or is the final character, the result is empty.
        int num = Array.FindLastIndex<char> (s.ToCharArray (), char.IsUpper);
        if (num > 0 && s.Length > num + 1) {
            return s.Substring (0, num);
        }
        return string.Empty;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction truncated by the int cast.
    /// </summary>
    public static int GetTime () {
        return (int)(System.DateTime.UtcNow - new System.DateTime (1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// Shared cryptographic generator behind RandomString, and through it behind the IVs made by
    /// Encrypt.
    /// </summary>
    private static RandomNumberGenerator _random = RandomNumberGenerator.Create ();

    public static bool IntArrayContains (int[] arrayStack, int intNeedle) {
        for (int i = 0; i < arrayStack.Length; i++) {
            if (arrayStack [i] == intNeedle) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the first match, or -1 when there is none.
    /// </summary>
    public static int IndexOfInt (int[] arr, int value) {
        for (int i = 0; i < arr.Length; i++) {
            if (arr [i] == value) {
                return i;
            }
        }
        return -1;
    }

    public static string RandomString (int length) {
        const string chars = "1234567890abcdefghijklmnopqrstuvwxyz";
        var stringBuilder = new StringBuilder (length);
        byte[] buffer = new byte[1];
        for (int i = 0; i < length; i++) {
            // 252 is the largest multiple of 36, the alphabet size, not above 256, so bytes 0 to
            // 251 map onto each character exactly seven times and bytes 252 to 255 are drawn
            // again; e.g. byte 40 gives 40 % 36 = 4, the character '5'.
            do {
                _random.GetBytes (buffer);
            } while (buffer [0] >= 252);
            stringBuilder.Append (chars [buffer [0] % chars.Length]);
        }
        return stringBuilder.ToString ();
    }

    /// <summary>
    /// Encrypts with AES using the UTF-8 bytes of keyString as the key, so keyString must encode to
    /// 16, 24 or 32 bytes; otherwise setting Key throws, and the method logs and returns null. A
    /// fresh 16-character IV from RandomString is put in front of the Base64 ciphertext, which is
    /// what Decrypt splits off again.
    /// </summary>
    public static string Encrypt (string plainText, string keyString) {
        try {
            byte[] key = Encoding.UTF8.GetBytes (keyString);
            byte[] iv = Encoding.UTF8.GetBytes (RandomString (16)); 
            AesManaged aes = new AesManaged {
                BlockSize = 128,
                Key = key,
                IV = iv
            };
            using (MemoryStream memStream = new MemoryStream ()) {
                using (CryptoStream crypStream = new CryptoStream (memStream, aes.CreateEncryptor (), CryptoStreamMode.Write)) {
                    using (StreamWriter sw = new StreamWriter (crypStream)) {
                        sw.Write (plainText);
                        sw.Flush ();
                    }
                    // The ciphertext is read only after the StreamWriter block ends, because
                    // disposing the writer closes the CryptoStream, which writes the final padded
                    // block; reading earlier would lose that block.
                    return Encoding.UTF8.GetString (iv, 0, iv.Length) + Convert.ToBase64String (memStream.ToArray ()).Replace (" ", "+");
                }
            }
        } catch (System.Exception e) { Helper.LogWarning ("Encrypt error: " + e); }
        return null;
    }

    /// <summary>
    /// Reverses Encrypt: the first 16 characters are the IV and the rest is Base64 ciphertext.
    /// Input shorter than 16 characters, bad Base64, a key of the wrong length or a padding error
    /// all throw inside the try, are logged, and give null.
    /// </summary>
    public static string Decrypt (string cipherText, string keyString) {
        try {
            byte[] buffer = Convert.FromBase64String (cipherText.Substring (16).Replace (" ", "+"));
            byte[] iv = Encoding.UTF8.GetBytes (cipherText.Substring (0, 16));
            byte[] key = Encoding.UTF8.GetBytes (keyString);
            AesManaged aes = new AesManaged {
                BlockSize = 128,
                Key = key,
                IV = iv
            };
            using (MemoryStream memStream = new MemoryStream (buffer)) {
                using (CryptoStream crypStream = new CryptoStream (memStream, aes.CreateDecryptor (), CryptoStreamMode.Read)) {
                    using (StreamReader sr = new StreamReader (crypStream)) {
                        return sr.ReadToEnd ();
                    }
                }
            }
        } catch (System.Exception e) { Helper.LogWarning ("Decrypt error: " + e); }
        return null;
    }

    /// <summary>
    /// Plays every clip of the Animation and then stops, with culling forced to AlwaysAnimate
    /// meanwhile so off-screen objects still play; the original culling type is restored
    /// afterwards. Null is ignored.
    /// </summary>
    public static void PreSampleAnimation (Animation anim) {
        if (anim != null) {
            AnimationCullingType cullingType = anim.cullingType;
            anim.cullingType = AnimationCullingType.AlwaysAnimate;

            foreach (AnimationState animState in anim) {
                anim.Play (animState.name);
            }

            anim.Stop (); 
            anim.cullingType = cullingType;
        }
    }

    #endregion

    #region Kind



    /// <summary>
    /// Player resources load as the Player type; every other kind, listed or not, loads as
    /// GameObject.
    /// </summary>
    public static System.Type GetSystemType (ObjectKinds kind) {
        switch (kind) {
        case ObjectKinds.projectile:
        case ObjectKinds.unit:
        case ObjectKinds.enemy:
        case ObjectKinds.tower:
        default:
            return typeof (GameObject);
        case ObjectKinds.player:
            return typeof (Player);
        }
    }

    /// <summary>
    /// Maps a kind and type number to that kind's enum name; unit and player share UnitTypes, the
    /// two effect kinds share EffectTypes, and unlisted kinds return an empty string. A number with
    /// no matching enum member prints as digits.
    /// </summary>
    public static string GetNameFromEnum (ObjectKinds kind, int objectType=0) {
        switch (kind) {
        case ObjectKinds.unit:
        case ObjectKinds.player:
            return ((UnitTypes)objectType).ToString ();

        case ObjectKinds.enemy:
            return ((EnemyTypes)objectType).ToString ();

        case ObjectKinds.tower:
            return ((TowerTypes)objectType).ToString ();

        case ObjectKinds.skill:
            return ((SkillTypes)objectType).ToString ();

        case ObjectKinds.collectable:
            return ((CollectableTypes)objectType).ToString ();

        case ObjectKinds.projectile:
            return ((ProjectileTypes)objectType).ToString ();

        case ObjectKinds.damageEffect:
        case ObjectKinds.afflictionEffect:
            return ((EffectTypes)objectType).ToString ();

        case ObjectKinds.map:
            return ((MapTypes)objectType).ToString ();

        default:
            return string.Empty; 
        }
    }

    /// <summary>
    /// Returns the first category, in enum value order, whose name is found inside the enemy type's
    /// name, else normal; when two category names could both match, the one with the lower value
    /// wins.
    /// </summary>
    public static EnemyCategories GetEnemyCategory (EnemyTypes enemyType) {
        EnemyCategories category = EnemyCategories.normal;
        string name = enemyType.ToString ();
        EnemyCategories[] values = Helper.GetEnumValues<EnemyCategories> ();
        foreach (EnemyCategories c in values) {
            if (name.Contains (c.ToString (), true)) {
                category = c;
                break;
            }
        }
        return category; 
    }

    /// <summary>
    /// Loads by explicit path; a null type uses the untyped overload. A missing asset logs a
    /// warning, an exception is logged as an error, and both return null.
    /// </summary>
    public static UnityEngine.Object LoadResource (string path, System.Type type=null) {
        try {
            UnityEngine.Object obj = null;
            if (type != null) {
                obj = Resources.Load (path, type);
            } else {
                obj = Resources.Load (path); 
            }
            if (obj != null) {
                return obj;
            }
            LogWarning ("Resource not found at: " + path + " of type: " + type); 
        } catch (System.Exception e) { Log (e); }
        return null;
    }

    /// <summary>
    /// Loads the prefab for a kind; kinds with no entry in Settings.resourcePaths return null
    /// without a warning. A negative objectType, the default, uses the configured path unchanged.
    /// </summary>
    public static UnityEngine.Object LoadResource (ObjectKinds kind, int objectType=-1) {
        string path;
        if (Settings.resourcePaths.TryGet (kind, out path)) {

            UnityEngine.Object obj = null;
            string subPath = string.Empty;

            if (objectType >= 0) {
                if (kind == ObjectKinds.background || kind == ObjectKinds.playerBase || kind == ObjectKinds.enemyBase) {
                    // For these three kinds the configured path is a template, and "{0}" becomes
                    // the type number, e.g. 2.
                    path = path.Replace ("{0}", objectType.ToString ());

                } else {
                    // For the player the path is used as it is, so subPath stays empty, and the
                    // fallback then tries path + "/".
                    if (kind != ObjectKinds.player) {
                        subPath = GetNameFromEnum (kind, objectType);
                    }
                    path += subPath;
                }
            }

            try {
                obj = Resources.Load (path, Helper.GetSystemType (kind));
                //check for subfolder path
                if (obj == null) {
                    // Second try for a prefab kept in a folder named after it: with path "Towers/"
                    // and type name "fire", the first load tries "Towers/fire" and this one
                    // "Towers/fire/fire". For the template kinds and the player subPath is empty,
                    // so this tries path followed by "/".
                    obj = Resources.Load (path + "/" + subPath, Helper.GetSystemType (kind)); 
                }
            } catch (System.Exception e) { Log (e); }


            if (obj == null) {
                // The warning shows the first path tried, not the subfolder path.
                LogWarning ("Resource not found at: " + path); 
            }
            return obj;
        }
        return null;
    }

    /// <summary>
    /// objectType defaults to 0 here, not -1 as in LoadResource, so a name is always appended for
    /// enum-named kinds. The object is spawned at pos with no rotation, and null comes back when
    /// loading fails.
    /// </summary>
    public static UnityEngine.Object InstantiateFromResource (Vector3 pos, ObjectKinds kind, int objectType = 0) {
        UnityEngine.Object obj = LoadResource (kind, objectType);
        if (obj != null) {
            return Instantiate (obj, pos, Quaternion.identity); 
        }
        return null;
    }

    public static UnityEngine.Object InstantiateFromResource (Vector3 pos, string path, System.Type type = null) {
        UnityEngine.Object obj = LoadResource (path, type);
        if (obj != null) {
            return Instantiate (obj, pos, Quaternion.identity); 
        }
        return null;
    }

    /// <summary>
    /// Sets the layer on trans and every descendant; the ignore transform is skipped together with
    /// its whole subtree, since the recursion never enters it.
    /// </summary>
    public static void SetLayer (Transform trans,  int layer, Transform ignore=null) {
        if (trans != null) {
            trans.gameObject.layer = layer;
            foreach (Transform child in trans) {
                if (child != ignore) {
                    SetLayer (child, layer, ignore);
                }
            }
        }
    }

    /// <summary>
    /// Quadratic Bezier: time 0 gives start, 1 gives end, and 0.5 gives 0.25 start + 0.5 control +
    /// 0.25 end. time is not clamped, so values outside 0 to 1 extrapolate.
    /// </summary>
    public static Vector2 BezierCurve (Vector2 start, Vector2 control, Vector2 end, float time) {
        return ((1f - time) * (1f - time) * start) + (2f * time * (1f - time) * control) + (time * time * end);
    }

    public static Vector3 BezierCurve (Vector3 start, Vector3 control, Vector3 end, float time) {
        return ((1f - time) * (1f - time) * start) + (2f * time * (1f - time) * control) + (time * time * end);
    }

    /// <summary>
    /// IsDefined needs the exact member name; an unknown name returns defaultValue and warns
    /// through Debug.LogWarning directly, so unlike the Log helpers it also warns outside debug and
    /// editor builds.
    /// </summary>
    public static int StringEnumToInt (System.Type t, string s, int defaultValue = -1) {
        if (System.Enum.IsDefined (t, s)) {
            return (int)System.Enum.Parse (t, s);
        } else
            Debug.LogWarning ("Parse Error: " + s + " of type: " + t);
        return defaultValue;
    }

    /// <summary>
    /// T must be an enum type; the constraint alone also admits types such as int, for which
    /// Enum.GetValues throws.
    /// </summary>
    public static T[] GetEnumValues<T> () where T : IComparable, IFormattable, IConvertible {
        System.Array tValues = System.Enum.GetValues (typeof (T));
        return (T[])tValues;
    }

    /// <summary>
    /// The int[] cast holds only for enums whose underlying type is int.
    /// </summary>
    public static int[] GetEnumValuesAsInt<T> () where T : IComparable, IFormattable, IConvertible {
        System.Array tValues = System.Enum.GetValues (typeof (T));
        return (int[])tValues;
    }

    public static List<int> GetEnumValuesAsIntList<T> () where T : IComparable, IFormattable, IConvertible {
        List<int> values = new List<int> ();

        System.Array tValues = System.Enum.GetValues (typeof (T));
        int[] enumIntArray = (int[])tValues; 


        foreach (int value in enumIntArray) {
            values.Add (value);
        }
        return values;
    }

    /// <summary>
    /// Lists every type number for a kind; player shares the unit list, and kinds without a list
    /// give an empty array.
    /// </summary>
    public static int[] GetEnumValuesFromKind (ObjectKinds kind) {
        switch (kind) {

        case ObjectKinds.player:
        case ObjectKinds.unit:
            return Helper.GetEnumValuesAsInt<UnitTypes> ();

        case ObjectKinds.tower:
            return Helper.GetEnumValuesAsInt<TowerTypes> ();

        case ObjectKinds.skill:
            return Helper.GetEnumValuesAsInt<SkillTypes> ();

        case ObjectKinds.enemy:
            return Helper.GetEnumValuesAsInt<EnemyTypes> ();

        case ObjectKinds.map:
            return Helper.GetEnumValuesAsInt<MapTypes> ();
        default:
            return new int[0];
        }
    }

    #endregion

    #region  Level

    /// <summary>
    /// Splits levels into consecutive blocks of Settings.levelsPerWorld, one block per MapTypes
    /// value in value order; with 10 per world, level 15 fails the first check (15 &lt;= 10) and
    /// passes the second (15 &lt;= 20), giving the second map. Levels past the last block fall back
    /// to forest.
    /// </summary>
    public static MapTypes GetMapType (int level) {
        int[] mapValues = GetEnumValuesAsInt<MapTypes> ();

        for (int i = 0; i < mapValues.Length; i++) {
            if (level <= (i + 1) * Settings.levelsPerWorld) {
                return (MapTypes)mapValues [i];
            }
        }
        return MapTypes.forest;
    }

    /// <summary>
    /// Fixed blocks of ten: levels up to 10 give 1, 11 to 20 give 2, and so on, with 71 and above
    /// giving 8; zero and negative levels give 1.
    /// </summary>
    public static int GetMapLevel (int level) {

        if (level < 11) return 1;
        if (level < 21) return 2;
        if (level < 31) return 3;
        if (level < 41) return 4;
        if (level < 51) return 5;
        if (level < 61) return 6;
        if (level < 71) return 7;
        return 8;
    }

    /// <summary>
    /// Writes six uppercase hex digits, red first; alpha is dropped.
    /// </summary>
    public static string ColorToHex (Color32 color) {
        return color.r.ToString ("X2") + color.g.ToString ("X2") + color.b.ToString ("X2");
    }

    /// <summary>
    /// Null or empty returns Color's default, all zeros with alpha 0. Shorter input is left-padded
    /// with zeros, so "FF" becomes "0000FF", pure blue; only the first six characters are read, and
    /// non-hex characters make byte.Parse throw, which is not caught here. Otherwise alpha is 255.
    /// </summary>
    public static Color HexToColor (string hex) {
        if (hex == null || hex.Length == 0)
            return new Color ();

        hex = hex.PadLeft (6, '0');
        byte r = byte.Parse (hex.Substring (0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse (hex.Substring (2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse (hex.Substring (4, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32 (r, g, b, 255);
    }

    #endregion

    #region  UI

    /// <summary>
    /// Matches width when the screen is narrower than the reference resolution and height
    /// otherwise; e.g. a 1920x1080 reference (about 1.78) on a 4:3 screen (1.33) gives a multiplier
    /// near 1.33, so width is matched.
    /// </summary>
    public static void ScaleCanvas (Canvas canvas, UnityEngine.UI.CanvasScaler canvasScaler) {
        if (canvas == null || canvasScaler == null) {
            return;
        }
        float aspectMultiplier = GetAspectMultiplier (canvas, canvasScaler);
        if (aspectMultiplier > 1f) {//width is smaller than design
            canvasScaler.matchWidthOrHeight = 0f;//width
        } else {
            canvasScaler.matchWidthOrHeight = 1f;//height
        }
    }

    /// <summary>
    /// Reference aspect divided by the current pixel aspect; returns 1 when either argument is null
    /// or the reference ratio is not positive.
    /// </summary>
    public static float GetAspectMultiplier (Canvas canvas, UnityEngine.UI.CanvasScaler canvasScaler) {
        float multiplier = 1f;
        if (canvas != null && canvasScaler != null) {
            float aspectRatio = canvas.pixelRect.width / canvas.pixelRect.height;
            float referenceResolutionRatio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
            if (referenceResolutionRatio > 0f) {
                multiplier = referenceResolutionRatio / aspectRatio;
            }
        }
        return multiplier; 
    }





    /// <summary>
    /// Bounds around all renderers that have a sprite, always grown to include the transform's own
    /// position. The center is returned relative to trans.position while the size is in world
    /// units; e.g. trans at x 2 and a sprite spanning x 1 to 5 give width 4 and center x 3 - 2 = 1.
    /// </summary>
    public static Bounds GetSpriteBounds (Transform trans, SpriteRenderer[] renderers) {
        float minX = trans.position.x;
        float maxX = trans.position.x;
        float minY = trans.position.y;
        float maxY = trans.position.y;

        for (int i = 0; i < renderers.Length; i++) {
            if (renderers [i].sprite != null) {
                if (renderers [i].bounds.min.x < minX) {
                    minX = renderers [i].bounds.min.x;
                }
                if (renderers [i].bounds.max.x > maxX) {
                    maxX = renderers [i].bounds.max.x;
                }

                if (renderers [i].bounds.min.y < minY) {
                    minY = renderers [i].bounds.min.y;
                }
                if (renderers [i].bounds.max.y > maxY) {
                    maxY = renderers [i].bounds.max.y;
                }
            }
        }

        float width = Mathf.Abs(minX - maxX);
        float height = Mathf.Abs(minY - maxY);

        return new Bounds (-new Vector3(trans.position.x - (minX + (width * .5f)), trans.position.y - (minY + (height * .5f)), 0), new Vector2(width, height));

    }

    #endregion

    #region Math

    /// <summary>
    /// Returns the leading decimal digit by dividing by the power of ten at or just below the
    /// number, e.g. 4821 / 1000 = 4. Numbers under 10, including all negatives, are returned
    /// unchanged.
    /// </summary>
    public static int GetFirstDigit (int number) { 
        if (number < 10) {
            return number;
        }
        if (number < 100) {
            return number / 10;
        }
        if (number < 1000) {
            return number / 100;
        }
        if (number < 10000) {
            return number / 1000;
        }
        if (number < 100000) {
            return number / 10000;
        }
        if (number < 1000000) {
            return number / 100000;
        }
        if (number < 10000000) {
            return number / 1000000;
        }
        if (number < 100000000) {
            return number / 10000000;
        }
        if (number < 1000000000) {
            return number / 100000000;
        }
        return number / 1000000000;
    }

    #endregion
}
