/*
 * Keeps localized strings in memory and serves them by key, currently for English and German. Init
 * loads both languages from the translation CSV, chooses the startup language from save data, then
 * runs setTextProcedure once and clears it. Lookups fall back to the key's own name with its first
 * letter raised. Changing the language makes any open settings, main menu or info window redraw
 * its text.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class TextManager : MonoBehaviour {
    /// <summary>
    /// Maps each language to a table from text key to text.
    /// </summary>
    static Dictionary<SystemLanguage, Dictionary<TextTypes, string>> textTable = new Dictionary<SystemLanguage, Dictionary<TextTypes, string>>();
    public static SystemLanguage language = SystemLanguage.English;

    public static bool init {
        get; private set;
    }

    public static Procedure setTextProcedure {
        get; set;
    }

    /// <summary>
    /// Both tables must be loaded before SetStartupLanguage runs, because SetLanguage has open
    /// windows call SetText right away.
    /// </summary>
    public static void Init() {
        if (init) return;

        LoadText(SystemLanguage.English);
        LoadText(SystemLanguage.German);
        SetStartupLanguage();

        if (setTextProcedure != null) {
            setTextProcedure();
            setTextProcedure = null;
        }

        init = true;
    }

    static void SetStartupLanguage() {
        if (DataManager.saveData != null && DataManager.saveData.gameSettings != null) {
            // A true lang setting means English and false means German. Without save data the
            // language stays English.
            if (DataManager.saveData.gameSettings.lang) {
                SetLanguage(SystemLanguage.English);
            }
            else {
                SetLanguage(SystemLanguage.German);
            }
        }
    }

    public static string GetText(TextTypes key) {
        string text;

        // Indexes by the current language, so that language must have been loaded before any
        // lookup.
        if (textTable[language].TryGetValue(key, out text)) {
            return text;
        }
        else {
            Helper.LogWarning("Missing Text for key: " + key);
            return Helper.UppercaseFirst(key.ToString());
        }
    }

    public static string GetText(string stringKey) {
        int key = -1;

        try {
            // A name that is not in TextTypes only logs the parse error. The key stays −1, which
            // leads to the fallback below.
            key = (int)Enum.Parse(typeof(TextTypes), stringKey);
        }
        catch (Exception e) {
            Helper.LogWarning(e.Message);
        }

        if (key >= 0) {
            return GetText((TextTypes)key);
        }
        else {
            Helper.LogWarning("Missing Text for key: " + stringKey);
            return Helper.UppercaseFirst(stringKey);
        }
    }

    public static void LoadText(SystemLanguage lang) {
        // The CSV column is the language name with its first letter lowered, so
        // SystemLanguage.English reads the "english" column.
        string langString = Helper.LowercaseFirst(lang.ToString());
        List<Dictionary<string, object>> data = CSVReader.Read(Settings.textTranslationFile);

        // If the file yields no rows, any table already loaded for this language is kept as it is.
        if (data.Count > 0) {
            // init table
            if (!textTable.ContainsKey(lang)) {
                textTable.Add(lang, new Dictionary<TextTypes, string>());
            }
            else {
                textTable[lang].Clear();
            }

            for (int i = 0; i < data.Count; i++) {
                TextTypes key;
                string text;

                // Rows with an id that is not a TextTypes value, or with an empty text in this
                // language, are skipped. Those keys then hit the GetText fallback.
                if (data[i] != null && data[i].TryGetEnum("id", out key) && data[i].TryGetTyped(langString, out text) && !string.IsNullOrEmpty(text)) {
                    textTable[lang].TryAdd(key, text.Trim());
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the requested language is already active, so windows are not redrawn for
    /// no change.
    /// </summary>
    public static void ChangeLanguage(bool english) {
        if (english && language != SystemLanguage.English) {
            SetLanguage(SystemLanguage.English);
        }
        else if (!english && language != SystemLanguage.German) {
            SetLanguage(SystemLanguage.German);
        }
    }

    static void SetLanguage(SystemLanguage lang) {
        language = lang;

        if (SettingsWindow.instance != null) {
            SettingsWindow.instance.SetText();
        }

        if (MainMenu.instance != null) {
            MainMenu.instance.SetText();
        }

        if (InfoWindow.instance != null) {
            InfoWindow.instance.SetText();
        }
    }
}
