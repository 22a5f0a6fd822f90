/*
 * Spawns total units picked at random by weight, one every interval seconds once delayTime has
 * passed, and ends one interval after the last pick. GenerateUnit draws a weighted index and
 * limits how often the same entry can come up in a row. It tracks the previous pick in preUnit and
 * the length of the run in continuousCount.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RandomGenerator : GeneratorBase
{
    public List<RandomData> units = new List<RandomData>();
    public int total = 10;
    public float interval = 2;
    /// <summary>
    /// Longest run of the same entry allowed before GenerateUnit redraws.
    /// </summary>
    public int maxContinuous = 2;
    /// <summary>
    /// 总概率
    /// 不可共存上次的pre和next
    /// </summary>
    [JsonIgnore]
    public int totalProbability;

    [JsonIgnore]
    private int preUnit = -1;
    [JsonIgnore]
    private int nextUnit = -1;

    [JsonIgnore]
    private int generateCount = 0;
    [JsonIgnore]
    private int continuousCount = 0;

    public RandomGenerator()
        : base()
    {
        type = GeneratorType.Random;
    }

    public override void OnStart()
    {
        base.OnStart();

        generateCount = 0;
        totalProbability = 0;
        // Weights are summed on each start, so changes to units take effect on the next OnStart.
        for (int i = 0; i < units.Count; ++i)
        {
            totalProbability += units[i].probability;
        }
        preUnit = -1;
        nextUnit = -1;
        continuousCount = 0;
        nextDelay = 0;
    }

    public override void OnUpdate()
    {
        if (nextUnit >= 0)
        {
            return;
        }

        passTime += GameTime.deltaTime;
        if (passTime >= nextDelay)
        {
            if (generateCount >= total)
            {
                OnGeneratorEnd();
                return;
            }

            int id = GenerateUnit();
            if (id < 0)
            {
                // A failed pick still uses up one of the total slots and one interval.
                AfterGenerate();
                return;
            }

            // An entry with the default unit name spawns nothing, so it acts as an empty slot.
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
        nextDelay = interval;
        passTime = 0;
        ++generateCount;
    }

    /// <summary>
    /// 产生下一个单位
    /// </summary>
    /// <returns>单位ID</returns>
    public int GenerateUnit()
    {
        if (units.Count <= 0)
        {
            return -1;
        }
        if (generateCount >= total)
        {
            return -1;
        }

        int cnt = 3;
        while (true)
        {
            --cnt;
            bool retry = false;
            // Weighted draw: with weights 1 and 3 the sum is 4, rnd 0 picks entry 0, and rnd 1 to
            // 3 pick entry 1. If all weights are 0, rnd stays 0 and -1 is returned.
            int rnd = Random.Range(0, totalProbability);
            for (int i = 0; i < units.Count; ++i)
            {
                RandomData unit = units[i];
                rnd -= unit.probability;
                if (rnd < 0)
                {
                    if (i == preUnit)
                    {
                        ++continuousCount;
                        // cnt allows two redraws. With maxContinuous 2, a third pick of the same
                        // entry is redrawn, and the run count keeps rising on each redraw. After
                        // two redraws the repeat is returned anyway.
                        if (continuousCount > maxContinuous && cnt > 0)
                        {
                            retry = true;
                            break;
                        }
                    }
                    else
                    {
                        preUnit = i;
                        continuousCount = 1;
                    }
                    return i;
                }
            }
            if (!retry)
            {
                return -1;
            }
        }
    }
}
