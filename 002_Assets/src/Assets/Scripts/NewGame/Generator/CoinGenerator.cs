/*
 * Spawns a timed sequence of UnitCoinGroup units, one per CoinData entry, starting once delayTime
 * has passed after OnStart. Each entry's time is the wait after that group before the next one,
 * and the generator ends after the last entry's wait.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CoinGenerator : GeneratorBase
{
    public List<CoinData> units = new List<CoinData>();

    [JsonIgnore]
    private string CoinUnit = "UnitCoinGroup";

    [JsonIgnore]
    private int generateCount = 0;

    public CoinGenerator()
        : base()
    {
        type = GeneratorType.Coin;
    }

    public override void OnStart()
    {
        base.OnStart();

        passTime = -delayTime;
        generateCount = 0;
        nextDelay = 0;
    }

    public override void OnUpdate()
    {
        passTime += GameTime.deltaTime;
        // Trace with two entries: the first group spawns at delayTime, the second spawns
        // units[0].time later, and OnGeneratorEnd runs units[1].time after that. An empty list
        // ends at delayTime.
        if (passTime >= nextDelay)
        {
            int id = GenerateUnit();
            if (id < 0)
            {
                AfterGenerate();
                return;
            }
            //生成coin
            UnitBase unit = SceneBuild.CreateUnit(CoinUnit, units[id].args);
            if (unit)
            {
                if (isFlip)
                {
                    unit.isLeft = !unit.isLeft;
                }
                // Units get the clip factor times the rule factor: clipK 1.5 with ruleK 2 passes
                // 3.
                unit.SetK(clipK * ruleK);
                unit.Play();
            }

            AfterGenerate();
        }
    }

    private void AfterGenerate()
    {
        passTime = 0;
        if (generateCount >= units.Count)
        {
            OnGeneratorEnd();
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
