/*
 * Spawns a fixed list of units in order, where each SerialData time is the wait after that unit,
 * and can run a CoinGenerator alongside. OnStart rolls whether the coin track runs and redirects
 * its end to a flag. The generator ends only after both its own list and the coin track are
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SerialGenerator : GeneratorBase
{
    public List<SerialData> units = new List<SerialData>();

    /// <summary>
    /// 出现金币概率
    /// </summary>
    public float coinPCT = 1f;
    /// <summary>
    /// 金币遍历
    /// </summary>
    public CoinGenerator coin = new CoinGenerator();

    [JsonIgnore]
    private int nextUnit = -1;

    [JsonIgnore]
    private int generateCount = 0;

    [JsonIgnore]
    private bool isCoinEnd = false;
    [JsonIgnore]
    private bool isBaseEnd = false;
    [JsonIgnore]
    private bool isShowCoin = false;

    public SerialGenerator()
        : base()
    {
        type = GeneratorType.Serial;
    }

    public override void OnStart()
    {
        base.OnStart();

        generateCount = 0;
        nextDelay = 0;
        nextUnit = -1;

        // A coinPCT of 0 never runs the coins, and 0.3 runs them on about three starts in ten.
        isShowCoin = Random.Range(0f, 1f) < coinPCT;
        if (isShowCoin)
        {
            isCoinEnd = false;
            coin.OnStart();
            // The coins take this clip's flip so they mirror together with the units.
            coin.isFlip = isFlip;
            // The coin track's end only sets a flag instead of advancing GameRule.
            coin.notify = () =>
            {
                isCoinEnd = true;
            };
        }
        else
        {
            //若无金币，金币立即结束
            isCoinEnd = true;
        }

        isBaseEnd = false;
    }

    public override void OnUpdate()
    {
        // Coins advance first, so a coin track that ends this frame lets a finished list end in
        // the same frame.
        if (isShowCoin)
            coin.OnUpdate();

        if (isBaseEnd)
        {
            if (isCoinEnd)
            {
                OnGeneratorEnd();
            }
            return;
        }

        if (nextUnit >= 0)
        {
            return;
        }

        passTime += GameTime.deltaTime;
        if (passTime >= nextDelay)
        {
            int id = GenerateUnit();
            if (id < 0)
            {
                AfterGenerate();
                return;
            }

            // An entry with the default name spawns nothing and works as a pause lasting its time.
            UnitBase unit = SceneBuild.CreateUnit(units[id].name, units[id].args);
            if (unit)
            {
                if (isFlip)
                {
                    unit.isLeft = !unit.isLeft;
                }
                unit.SetK(clipK * ruleK);
                unit.Play();
            }

            nextUnit = -1;
            AfterGenerate();
        }
    }

    private void AfterGenerate()
    {
        passTime = 0;
        // After the last wait the list is done. If the coins are still running, the end waits for
        // OnUpdate to see isCoinEnd.
        if (generateCount >= units.Count)
        {
            isBaseEnd = true;
            if (isCoinEnd)
            {
                OnGeneratorEnd();
            }
            return;
        }
        nextDelay = units[generateCount].time;
        ++generateCount;
    }

    /// <summary>
    /// 产生下一个单位
    /// </summary>
    /// <returns>单位ID</returns>
    public int GenerateUnit()
    {
        if (generateCount >= units.Count)
        {
            return -1;
        }
        return generateCount;
    }
}
