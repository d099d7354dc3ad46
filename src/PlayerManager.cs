using System;
using Assets.Scripts;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's progress, kept in PlayerPrefs as JSON. Newtonsoft.Json is used because the
/// engine's JsonUtility skips dictionaries.
/// </summary>
public class PlayerManager
{
    private const string ProfilePrefsKey = "PLAYER_PROFILE";

    private static PlayerManager _instance;

    public static PlayerManager Instance => _instance ?? (_instance = new PlayerManager());

    public GameSave Profile { get; private set; }

    private PlayerManager()
    {
        Profile = PlayerPrefs.HasKey(ProfilePrefsKey)
            ? JsonConvert.DeserializeObject<GameSave>(PlayerPrefs.GetString(ProfilePrefsKey))
            : new GameSave();
    }

    public void SaveGame()
    {
        PlayerPrefs.SetString(ProfilePrefsKey, JsonConvert.SerializeObject(Profile));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Keeps the best rank of the level as its stars, adds what that gains to StarsCount and
    /// unlocks the next level.
    /// </summary>
    public void OnLevelFinish(int levelId, int rank)
    {
        if (!Profile.Levels.TryGetValue(levelId, out LevelSave levelSave))
        {
            levelSave = new LevelSave { Id = levelId };
            Profile.Levels.Add(levelId, levelSave);
        }

        if (rank > levelSave.StarsClaimed)
        {
            Profile.StarsCount += rank - levelSave.StarsClaimed;
            levelSave.StarsClaimed = rank;
        }

        Profile.UnlockedMaxLevel = Math.Max(Profile.UnlockedMaxLevel, levelId + 1);
        SaveGame();
    }
}
