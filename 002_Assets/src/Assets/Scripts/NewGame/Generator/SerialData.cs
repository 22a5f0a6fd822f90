/*
 * One SerialGenerator step: unit name, its args and the wait after it.
 */
using UnityEngine;

public class SerialData
{
    public float time;
    public string name = UnitBase.gDefaultUnitName;
    public string args = string.Empty;
}
