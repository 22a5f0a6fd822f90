/*
 * Base for the timed generator clips that GameRule runs. Subclasses are loaded from JSON and keep
 * their runtime state in JsonIgnore fields. OnStart resets that state and OnUpdate runs each
 * frame. OnGeneratorEnd either calls the notify set by the owner or asks GameRule to move on. On
 * its own, a Null-type generator only waits delayTime and then ends.
 */
using UnityEngine;
using LitJson;

public class GeneratorBase
{
    public enum GeneratorType
    {
        Null,
        Serial,
        Random,
        Coin,
    }

    public delegate void GeneratorEndNotify();

    public GeneratorType type;

    public bool allowFlip = false;
    public float clipK = 1f;

    public float delayTime = 0f;
    [JsonIgnore]
    public GeneratorEndNotify notify;

    //实时数据
    [JsonIgnore]
    protected float ruleK = 1f;

    [JsonIgnore]
    protected float lastCallTime = 0;
    
    [JsonIgnore]
    public bool isFlip = false;

    [JsonIgnore]
    protected float nextDelay = 0;
    [JsonIgnore]
    protected float passTime = 0;

    public void SetRuleK(float k)
    {
        ruleK = k;
    }

    public virtual void OnStart()
    {
        // passTime counts up from -delayTime, so nothing happens until delayTime seconds of game
        // time have passed.
        passTime = -delayTime;
        if (allowFlip)
        {
            // About half of the starts mirror the clip when flipping is allowed. Otherwise isFlip
            // keeps its current value.
            isFlip = Random.Range(0f, 1f) > 0.5f;
        }
    }

    public virtual void OnUpdate()
    {
        passTime += GameTime.deltaTime;
        if (passTime >= 0)
        {
            OnGeneratorEnd();
        }
    }

    public virtual void OnGeneratorEnd()
    {
        if (notify != null)
        {
            notify();
        }
        else
        {
            GameRule.Instance.MoveNext();
        }
    }

    public static GeneratorBase Create(GeneratorType type)
    {
        GeneratorBase gen = null;
        switch (type)
        {
            case GeneratorType.Random:
                gen = new RandomGenerator();
                break;
            case GeneratorType.Serial:
                gen = new SerialGenerator();
                break;
            case GeneratorType.Coin:
                gen = new CoinGenerator();
                break;
            case GeneratorType.Null:
                gen = new GeneratorBase();
                break;
        }
        if (gen != null)
        {
            // Reassigned so the returned object carries the requested type. A value not listed in
            // the switch yields null.
            gen.type = type;
        }
        return gen;
    }

    public static GeneratorBase Load(GeneratorType type, string data)
    {
        switch (type)
        {
            case GeneratorType.Random:
                return JsonMapper.ToObject<RandomGenerator>(data);
            case GeneratorType.Serial:
                return JsonMapper.ToObject<SerialGenerator>(data);
            case GeneratorType.Coin:
                return JsonMapper.ToObject<CoinGenerator>(data);
        }
        // Null and any unlisted type get a plain GeneratorBase with default fields, which waits
        // zero seconds and ends on its first update.
        return new GeneratorBase();
    }

    public static void RegisterJsonMapper()
    {
        // Inside rule JSON, each generator is written as a type number and a file name. The
        // importer loads that file from Rule/ and parses it as the matching subclass.
        JsonMapper.RegisterImporter<JsonData, GeneratorBase>(data =>
        {
            GeneratorType type = (GeneratorType)(int)data["type"];
            string file = (string)data["file"];
			string str = GameUtils.LoadDataFromFile("Rule/" + file, "json", false);
			return Load(type, str);
        });
    }
}
