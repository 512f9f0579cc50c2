/*
 * Serializable data for one effect, filled key by key from effect config text. It holds strength,
 * random factor, use limits, an upgrade count, an image and five mood-banded text lists.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class SelfCareObjectEffectDefinition
{
    public string name = string.Empty;
    public float strength = 1.0f;
    public bool canRepeat;
    public float randomFactor;

    /// <summary>
    /// These defaults stay whenever the config omits the key.
    /// </summary>
    public int numEffectiveUses = 5;
    public float timeEffectiveUses = 5.0f;
    public int usesToNextUpgrade;
    
    public Sprite image;

    /// <summary>
    /// The lists start empty so the parser can add lines without null checks.
    /// </summary>
    public List<string> veryGoodMoodText = new List<string>();
    public List<string> goodMoodText = new List<string>();
    public List<string> neutralMoodText = new List<string>();
    public List<string> badMoodText = new List<string>();
    public List<string> veryBadMoodText = new List<string>();
}
