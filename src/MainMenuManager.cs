using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu scene: opens an unlocked level and shows the stars won and the highest unlocked level.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    [SerializeField] private TextMesh _progressText;

    private void Start()
    {
        GameSave profile = PlayerManager.Instance.Profile;
        _progressText.text = "Stars: " + profile.StarsCount + "  Unlocked up to level " + profile.UnlockedMaxLevel;
    }

    /// <summary>
    /// A level above the highest unlocked one stays shut.
    /// </summary>
    public void SelectLevel(int levelId)
    {
        if (levelId > PlayerManager.Instance.Profile.UnlockedMaxLevel)
        {
            return;
        }

        PlayerPrefs.SetInt(Constants.SelectedLevelPrefsKey, levelId);
        SceneManager.LoadScene(Constants.LevelSceneBuildIndex);
    }
}
