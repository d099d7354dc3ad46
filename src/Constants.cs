/*
 * Shared values for the level code: Resources paths for level files, PlayerPrefs keys, the level
 * scene's build index, edge colors, star scaling steps, per-type volume multipliers and the hint
 * reward for watching an ad.
 */
using UnityEngine;

public class Constants
{
    public const string LevelNameUrlPart = "Levels/level_";
    public const string ResourcesLevelUrlPart = "/Resources/Levels/level_";
    public const string SelectedLevelPrefsKey = "SelectedLevelId";
    
    public const int LevelSceneBuildIndex = 1;

    public const string TotalLevelCountPrefsKey = "TtlLvlCount";

    public const string SoundPref = "SOUND_PREF";

    public static Color EdgeColorEnabled = Color.white;
    /// <summary>
    /// Alpha 42 of 255 leaves disabled edges white but mostly transparent.
    /// </summary>
    public static Color EdgeColorDisabled = new Color32(255,255,255,42);

    public const float StarMagnitudeScaleStep = 0.15f;
    /// <summary>
    /// This maximum equals three steps of 0.15.
    /// </summary>
    public const float MaxStarMagnitudeScale = 0.45f;

    //Volume multipliers by type
    public static float GlobalMusicVolume = 0.15f;
    public static float GlobalUiSoundVolume = 0.10f;
    public static float GlobalSoundVolume = 0.05f;

    public static float MutedSundsVolume = 0;

    public static int HintRewardForAd = 3;
}
