/*
 * Loads a CSV with KEY, en and zh columns into one dictionary per language and mirrors every row
 * into Localization. Text lookups come from the current language, with English as the fallback.
 */
using System;
using System.Collections.Generic;

public class GameConfig_Language : ConfigBase
{
    public GameConfig_Language ()
    {
        file = "Config/language";
        type = "csv";
    }

    public Dictionary<string, string> defaultLanguage;	
    public Dictionary<string, string> nowLanguage;	

    public Dictionary<string, Dictionary<string, string> > langs = new Dictionary<string, Dictionary<string, string> >();

    public override void Init(string data)
    {
        List<Dictionary<string, object>> rows = CSVReader.Read(data);

        Dictionary<string, string> en = new Dictionary<string, string>();
        Dictionary<string, string> zh = new Dictionary<string, string>();

        // The first AddCSV call sends the header row, naming the key column and the two language
        // columns before any entries are added.
        Localization.language = string.Empty;
        BetterList<string> str = new BetterList<string>();
        str.Add("KEY");
        str.Add("en");
        str.Add("zh");
        Localization.AddCSV(str);

        for (int i = 0; i < rows.Count; i++)
        {
            string key = Convert.ToString(rows[i]["KEY"]);
            if (string.IsNullOrEmpty(key)) 
            {
                continue;
            }

            // A key repeated in the CSV makes Add throw here.
            en.Add(key, ConvertString(rows[i]["en"]));
            zh.Add(key, ConvertString(rows[i]["zh"]));

            str.Clear();
            str.Add(key);
            str.Add(en[key]);
            str.Add(zh[key]);
            Localization.AddCSV (str);
        }

        langs.Add("en", en);
        langs.Add("zh", zh);

        defaultLanguage = en;

        SwitchLanguage("en");
    }

    public string ConvertString(object strObj)
    {
        return Convert.ToString(strObj);
    }

    /// <summary>
    /// Returns empty before Init has chosen a language. Otherwise it checks the current language,
    /// then English, then returns the key itself, so a key missing from both tables comes back
    /// unchanged.
    /// </summary>
    public string GetString(string key)
    {
        if(nowLanguage == null) {
            return string.Empty;
        }

        string val = null;
        nowLanguage.TryGetValue(key, out val);
        if (val != null)
        {
            return val;
        }

        defaultLanguage.TryGetValue(key, out val);
        if (val == null)
        {
            return key;
        }

        return val;
    }

    /// <summary>
    /// An unknown code returns false and leaves both nowLanguage and Localization.language
    /// unchanged.
    /// </summary>
    public bool SwitchLanguage(string lang)
    {
        Dictionary<string, string> tmp = null;

        langs.TryGetValue(lang, out tmp);

        if (tmp == null)
        {
            return false;
        }

        nowLanguage = tmp;
        Localization.language = lang;

        return true;
    }

}
