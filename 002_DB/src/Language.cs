/*
 * Loads a language configuration from a JSON text asset and answers locale questions from it:
 * which configured locale matches the device language, what display name a locale has, and which
 * locale to use for localization and for chat. Initialize must run before any other member,
 * because every getter and lookup reads the deserialized configuration. On a first run it also
 * sets the I2 localization language from the device and stores a default translator locale in
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class Language
{
    public class Data
    {
        public string locale;
        public string display;
        public SystemLanguage language;
    }
    public class Configuration
    {
        public List<Data> languages;
        public List<string> localization;
        public List<string> communication;
        public List<string> translator;
    }

    public const string TRANSLATOR_LOCALE = "Translator Locale";
    private Configuration m_Configuration;

    /// <summary>
    /// Created on first access to Instance; the private constructor means Instance is the only way
    /// to obtain one.
    /// </summary>
    private static Language m_Instance;
    private Language(){}
    public static Language Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new Language();
            return m_Instance;
        }
    }

    public List<string> Localization
    {
        get
        {
            return m_Configuration.localization;
        }
    }

    public List<string> Communication
    {
        get
        {
            return m_Configuration.communication;
        }
    }

    public List<string> Translator
    {
        get
        {
            return m_Configuration.translator;
        }
    }

    public void Initialize()
    {
        var asset= AssetManager.Instance.Load("TextAsset/Language/Language") as TextAsset;
        // Each call replaces the whole configuration with a freshly deserialized one.
        m_Configuration = JsonReader.Deserialize<Language.Configuration>(asset.text);
        // The language is chosen from the device only while no saved I2 language preference
        // exists, so a stored choice is never overridden here.
        if(!PlayerPrefs.HasKey("I2 Language"))
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = Instance.GetLocalizationLanguage();
        }

        // The default "en" is written only once; an existing translator locale is left as it is.
        if(!PlayerPrefs.HasKey(TRANSLATOR_LOCALE))
        {
            PlayerPrefs.SetString(TRANSLATOR_LOCALE, "en");
        }
    }

    public string GetLanguageName(string locale)
    {
        // Linear search in configuration order; the first entry with that locale wins, and an
        // unknown locale yields an empty string.
        for(int i = 0, count = m_Configuration.languages.Count; i < count; i++)
        {
            if(m_Configuration.languages[i].locale == locale)
            {
               return m_Configuration.languages[i].display;
            }
        }
        return string.Empty;
    }

    public string GetSystemLanguage()
    {
        // The first configured entry whose SystemLanguage equals the device language supplies the
        // locale; with no match the result is empty.
        for(int i = 0, count = m_Configuration.languages.Count; i < count; i++)
        {
            if(m_Configuration.languages[i].language == Application.systemLanguage)
            {
                return m_Configuration.languages[i].locale;
            }
        }

        //no match
        return string.Empty;
    }
    /// <summary>
    /// chat type all
    /// </summary>
    public string GetAllianceLanguage()
    {
        string systemLan = GetSystemLanguage();
        // A device language with no configured entry falls back to the "all" chat channel.
        if (string.IsNullOrEmpty(systemLan))
            return "all";
        return systemLan;
    }

    public string GetLocalizationLanguage()
    {
        string systemLan = GetSystemLanguage();
        // The device locale is used only if it is also listed for localization; otherwise the
        // result is "en".
        if (Localization.Contains(systemLan))
            return systemLan;
        return "en";
    }
}
