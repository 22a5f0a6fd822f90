/*
 * One weighted pick for RandomGenerator: unit name, its args and weight.
 */
using UnityEngine;

public class RandomData
{
    public string name = UnitBase.gDefaultUnitName;
    public string args = string.Empty;
    public int probability = 1;
}
