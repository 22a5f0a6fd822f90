/*
 * One CoinGenerator entry: args for a coin group and the wait after it.
 */
using UnityEngine;

public class CoinData
{
    public float time;
    public string args = string.Empty;
}
