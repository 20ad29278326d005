using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent. Gives the scripts' English texts in the chosen language (saved in PlayerPrefs),
/// wrapped in the language's font tag when it needs its own font. The data is
/// Resources/Localization.json: Languages [{Name, Font}] and Strings, each an array with one text
/// per language, English first.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager intance;

    private List<string> fonts = new List<string>();
    private Dictionary<string, List<string>> strings = new Dictionary<string, List<string>>();

    public int currentLanguageIndex
    {
        get { return PlayerPrefs.GetInt("LanguageIndex", 0); }
        private set { PlayerPrefs.SetInt("LanguageIndex", value); }
    }

    void Awake()
    {
        if (intance == null)
        {
            intance = this;
            DontDestroyOnLoad(gameObject);
            LoadData();
        }
    }

    void LoadData()
    {
        JSONObject data = new JSONObject(Resources.Load<TextAsset>("Localization").text);
        foreach (JSONObject language in data.GetField("Languages").list)
        {
            fonts.Add(language.GetField("Font").MyStr);
        }
        foreach (JSONObject texts in data.GetField("Strings").list)
        {
            List<string> values = new List<string>();
            foreach (JSONObject text in texts.list)
            {
                values.Add(text.MyStr);
            }
            strings[values[0]] = values;
        }
    }

    public void setupLanguage(int index)
    {
        currentLanguageIndex = index;
    }

    /// <summary>
    /// The text in the current language; an unknown text is returned as it is.
    /// </summary>
    public string getStringWithFont(string english)
    {
        int index = currentLanguageIndex;
        List<string> values;
        if (index <= 0 || !strings.TryGetValue(english, out values))
            return english;
        if (string.IsNullOrEmpty(fonts[index]))
            return values[index];
        return "<font=" + fonts[index] + ">" + values[index] + "</font>";
    }
}
