using Timers;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level scene's panel: the time and the hints left, the pause, end and skip-preview panels,
/// and the buttons.
/// </summary>
public class LevelMenuManager : MonoBehaviour
{
    [SerializeField] private GameLevelManager _glm;
    [SerializeField] private AdsManager _adsManager;
    [SerializeField] private TextMesh _timeText;
    [SerializeField] private TextMesh _hintsText;
    [SerializeField] private GameObject _pausePanel;
    [SerializeField] private GameObject _endPanel;
    [SerializeField] private TextMesh _endText;
    [SerializeField] private GameObject _skipPreviewPanel;

    /// <summary>
    /// Subscribes before GameLevelManager.Start invokes the events.
    /// </summary>
    private void Awake()
    {
        _glm.OnStartGame += ShowTimeAndHints;
        _glm.OnTimeChange += ShowTimeAndHints;
        _glm.OnGameStateChanged += OnGameStateChanged;
        _glm.OnHintsRecieved += OnHintsRecieved;
    }

    private void ShowTimeAndHints()
    {
        _timeText.text = "Time: " + _glm.ActualTime;
        _hintsText.text = "Hints: " + PlayerManager.Instance.Profile.HintsCount;
    }

    private void OnGameStateChanged()
    {
        _pausePanel.SetActive(_glm.State == GameState.PAUSED);
        if (_glm.State == GameState.ENDED)
        {
            TimersManager.SetTimer(this, _glm.LvlData.MenuDelayAfterFinish, ShowEndPanel);
        }
    }

    private void ShowEndPanel()
    {
        _endPanel.SetActive(true);
        if (_glm.EndReason == GameEndReason.SUCCESS)
        {
            _endText.text = "Level complete! Rank: " + _glm.GetRank() + "  Time: " + _glm.ActualTime
                            + "  Best time: " + _glm.GetBestTime();
        }
        else
        {
            _endText.text = "A star was destroyed!";
        }
    }

    /// <summary>
    /// The ad's reward does not resume the game by itself, so it resumes here.
    /// </summary>
    private void OnHintsRecieved()
    {
        ShowTimeAndHints();
        _glm.ResumeGame();
    }

    public void DisplaySkipPreviewPanel()
    {
        _skipPreviewPanel.SetActive(true);
    }

    public void HideSkipPreviewPanel()
    {
        _skipPreviewPanel.SetActive(false);
    }

    public void SkipPreview()
    {
        _glm.PlayBtnClickSound();
        _glm.GetComponent<BigLevelScript>().SkipPreview();
    }

    /// <summary>
    /// With no hints left, a ready ad earns more.
    /// </summary>
    public void Hint()
    {
        _glm.PlayBtnClickSound();
        if (_glm.CanShowHint())
        {
            _glm.ShowHint();
            ShowTimeAndHints();
        }
        else if (_adsManager.IsAdReady())
        {
            _glm.PauseForAdvertisment();
            _adsManager.ShowRewardedAd();
        }
    }

    public void BackToMenu()
    {
        _glm.PlayBtnClickSound();
        SceneManager.LoadScene(0);
    }
}
