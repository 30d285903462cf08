/*
 * Gives enemies a random name for the HUD from a short list of upper-case names.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameUtils
{
    public List<string> names = new List<string> { "ZÉ FACÃO", "TONHO", "BIU", "NECO", "TIÃO", "DIDA" };

    public string GetMeAName()
    {
        return names[Random.Range(0, names.Count)];
    }
}
