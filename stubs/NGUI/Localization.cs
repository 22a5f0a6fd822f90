// Stand-in for NGUI's Localization (key -> one text per language, filled row by row through AddCSV)
// and UILocalize (sets its UILabel's text from Localization on Start, OnEnable and language changes).
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static string[] mLanguages = new string[0];
    static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
    static string mLanguage = "";
    static int mIndex = -1;

    public static string language
    {
        get { return mLanguage; }
        set
        {
            mLanguage = value ?? "";
            mIndex = System.Array.IndexOf(mLanguages, mLanguage);
            foreach (UILocalize loc in UILocalize.live.ToArray()) if (loc != null) loc.Localize();
        }
    }

    // A row of the language table: the header row "KEY,lang1,lang2..." names the languages, any other row is key,text1,text2...
    public static void AddCSV(BetterList<string> values)
    {
        if (values[0] == "KEY")
        {
            mLanguages = new string[values.size - 1];
            for (int i = 1; i < values.size; i++) mLanguages[i - 1] = values[i];
            mIndex = System.Array.IndexOf(mLanguages, mLanguage);
            return;
        }
        string[] texts = new string[values.size - 1];
        for (int i = 1; i < values.size; i++) texts[i - 1] = values[i];
        mDictionary[values[0]] = texts;
    }

    // The text in the current language, else in the first language, else the key itself.
    public static string Get(string key)
    {
        string[] texts;
        if (key == null || !mDictionary.TryGetValue(key, out texts)) return key;
        if (mIndex >= 0 && mIndex < texts.Length && !string.IsNullOrEmpty(texts[mIndex])) return texts[mIndex];
        return texts.Length > 0 && !string.IsNullOrEmpty(texts[0]) ? texts[0] : key;
    }
}

public class UILocalize : MonoBehaviour
{
    internal static readonly List<UILocalize> live = new List<UILocalize>();

    public string key;
    bool mStarted = false;

    // As NGUI: with no key set, the label's own text is the key.
    public void Localize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null) return;
        if (string.IsNullOrEmpty(key)) key = label.text;
        if (!string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }

    protected void Start()
    {
        mStarted = true;
        Localize();
    }

    protected void OnEnable()
    {
        live.Add(this);
        if (mStarted) Localize();
    }

    protected void OnDisable() { live.Remove(this); }

    protected void OnDestroy() { live.Remove(this); }
}
