using UnityEngine;

/// <summary>
/// Saved settings. Level is the highest unlocked level, 1 at first. RemoveAds is 1 once a
/// remove-ads purchase has saved it, else 0.
/// </summary>
public class Preferences
{
    public static readonly Preferences Instance = new Preferences();

    public int Level
    {
        get { return PlayerPrefs.GetInt("Level", 1); }
        set { PlayerPrefs.SetInt("Level", value); }
    }

    public int RemoveAds
    {
        get { return PlayerPrefs.GetInt("RemoveAds", 0); }
    }
}
