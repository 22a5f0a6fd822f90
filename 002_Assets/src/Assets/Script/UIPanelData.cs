/*
 * Serializable pairing of a name with a GameUI script reference.
 */
using UnityEngine;

[System.Serializable]
public class UIPanelData
{
    public string name;
    public GameUI script;
}
