/*
 * Runs one level. It reads the selected level's JSON from Resources, builds the graph through
 * GraphComponent, places the player on node 0 and turns clicks on nodes into player moves. Each
 * arrival comes back through PlayerMoveEnded, which counts visits, extends the comma-separated
 * path and checks whether the node's visit limit is exceeded or every node's requirements are met.
 * It then either ends the level or selects the new node. A one-second looping timer drives
 * ActualTime; pausing, ad pauses and the level's end freeze it, and it sets the rank and the
 * stored best time. Hints compare the recorded path with the level's stored solutions for the
 * current part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EazyTools.SoundManager;
using Timers;
using UnityEngine;

public class GameLevelManager : MonoBehaviour
{
    [SerializeField] private PlayerScript _player;
    [SerializeField] private GraphComponent _grahpComponent;
    [SerializeField] private GameObject _explosionPrefab;
    [SerializeField] private LevelFinishComponent _finishedLevel;
    [SerializeField] private CameraController _cameraController;
    [SerializeField] private GameObject _edgesContainer;
    [SerializeField] private GameObject _nodeContainer;
    [SerializeField] private GameObject _explosions;
    [SerializeField] private GameObject[] _tutorialScripts;

    [SerializeField] private AudioClip _playerMoveSound;
    [SerializeField] private AudioClip _backgroundMusic;
    [SerializeField] private AudioClip _failSound;
    [SerializeField] private AudioClip _btnClickSound;

    [SerializeField] private Transform _tutorialContainer;

    /// <summary>
    /// Raised by ChangeGameState only when the state really changes, and directly at the end of
    /// EndGame.
    /// </summary>
    public Action OnGameStateChanged;

    public Action OnPlayerMovedToTarget;

    public Action OnTimeChange;

    public Action OnLevelLoadFinish;

    public Action OnHintsRecieved;

    public Action OnStartGame;
    
    /// <summary>
    /// Seconds played, one per tick of the looping timer started in StartGame.
    /// </summary>
    public int ActualTime { get; private set; }

    public LevelData LvlData { get; private set; }

    /// <summary>
    /// Counts arrivals, including the starting node counted once by StartGame.
    /// </summary>
    public int VisitCount { get; private set; }

    public GameState State { get; private set; }

    public GameEndReason? EndReason { get; private set; }

    /// <summary>
    /// Set to the destination when a move begins, not when it ends.
    /// </summary>
    public int ActualNodeId { get; private set; }

    public GraphComponent Graph => _grahpComponent;

    private bool _playerMoving;

    private const float finalLevelCameraTravelTime = 1.5f;

    public GameLevelManager()
    {
        State = GameState.STARTED;
        EndReason = null;
        ActualNodeId = 0;
    }

    private void Start()
    {
        SoundManager.PlayMusic(_backgroundMusic, SoundManager.globalMusicVolume, true, false);

        // LvlData must be loaded first, since every step below reads it.
        LoadLevel();
        _finishedLevel.Init(LvlData);
        _grahpComponent.LoadGraph(LvlData, _player, this);
        // Needs NodeComponents, so the graph is loaded first; ActualNodeId is still 0 here.
        InitPlayerPosition();
        _player.PlayerMoveEnded += PlayerMoveEnded;

        _grahpComponent.DisableAllNodes();

        // Levels with parts get a BigLevelScript and are not started here.
        if (IsBigLevel())
        {
            AddBigLevelScript();
        }
        else
        {
            StartGame();
        }

        // For ordinary levels this runs after StartGame, so a tutorial's pause also pauses the
        // timer just started.
        ShowTutorialIfNeeded();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles only between STARTED and PAUSED; AdPause and ENDED ignore it.
            switch (State)
            {
                case GameState.STARTED:
                    PauseGame(); break;
                case GameState.PAUSED:
                    ResumeGame(); break;
                default: break;
            }
        }
        
        if(!Input.GetMouseButtonDown(0)) {  return; }
        // Clicks count only while playing and between moves, so no node can be picked mid-travel.
        if(State != GameState.STARTED || _playerMoving) { return; }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Takes a 2D ray hit within 100 units; objects without a NodeComponent are ignored.
        RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 100.0f);

        if (hit && hit.transform != null)
        {  
            NodeComponent clickedNodeComponent = hit.transform.GetComponent<NodeComponent>();
            if (clickedNodeComponent != null)
            {
                NodeClicked(clickedNodeComponent.Id);
            }
        }
    }

    private void OnDestroy()
    {
        // Clears the AddTime timer registered in StartGame.
        TimersManager.ClearTimer(AddTime);
    }

    public void StartGame()
    {
        OnStartGame();

        ChangeGameState(GameState.STARTED);
        // Treats the starting node as the first arrival: it counts a visit, marks the node
        // visited, starts the path and selects the node.
        PlayerMoveEnded();
        
        TimersManager.SetLoopableTimer(this, 1.0f, AddTime);

        OnLevelLoadFinish?.Invoke();
    }

    public void ShowTutorialIfNeeded()
    {
        GameObject tutorialInstance;
        // Level ids map to positions in _tutorialScripts: 1 to 0, 11 to 1, 2 to 2, 29 to 3 and 37
        // to 4; any other level gets no tutorial.
        if (LvlData.Id == 1)
        {
            tutorialInstance = Instantiate(_tutorialScripts[0], _tutorialContainer);
            tutorialInstance.GetComponent<TutorialScript>().Init(this);
        }
        else if (LvlData.Id == 11)
        {
            tutorialInstance = Instantiate(_tutorialScripts[1], _tutorialContainer);
            tutorialInstance.GetComponent<TutorialScript>().Init(this);
        }
        else if (LvlData.Id == 2)
        {
            tutorialInstance = Instantiate(_tutorialScripts[2], _tutorialContainer);
            tutorialInstance.GetComponent<TutorialScript>().Init(this);
        }
        else if (LvlData.Id == 29)
        {
            tutorialInstance = Instantiate(_tutorialScripts[3], _tutorialContainer);
            tutorialInstance.GetComponent<TutorialScript>().Init(this);
        }
        else if (LvlData.Id == 37)
        {
            tutorialInstance = Instantiate(_tutorialScripts[4], _tutorialContainer);
            tutorialInstance.GetComponent<TutorialScript>().Init(this);
        }
    }

    private bool IsBigLevel()
    {
        return LvlData.Parts != null && LvlData.Parts.Length > 0;
    }

    private void AddBigLevelScript()
    {
        _bigLevelScript = gameObject.AddComponent<BigLevelScript>();
        _bigLevelScript.Init(this, _cameraController);
    }

    private void InitPlayerPosition()
    {
        _player.transform.position = _grahpComponent.NodeComponents[ActualNodeId].transform.position;
    }

    private void LoadLevel()
    {
        // Without a stored selection, level 0 is loaded; the resource name is the level prefix
        // followed by the id.
        int selectedLevelId = 0;
        if (PlayerPrefs.HasKey(Constants.SelectedLevelPrefsKey))
        {
            selectedLevelId = PlayerPrefs.GetInt(Constants.SelectedLevelPrefsKey);
        }

        var textAsset = (TextAsset)Resources.Load(Constants.LevelNameUrlPart + selectedLevelId);
        LvlData = JsonUtility.FromJson<LevelData>(textAsset.text);
    }

    public void PauseGame()
    {
        ChangeGameState(GameState.PAUSED);
        TimersManager.SetPaused(AddTime, true);
    }

    public void PauseForAdvertisment()
    {
        ChangeGameState(GameState.AdPause);
        TimersManager.SetPaused(AddTime, true);
    }

    public void ResumeGame()
    {
        ChangeGameState(GameState.STARTED);
        TimersManager.SetPaused(AddTime, false);
    }

    public void ChangeGameState(GameState newState)
    {
        // Setting the same state again raises no event.
        if (State == newState) return;
        State = newState;
        OnGameStateChanged?.Invoke();
    }

    public void PlayerMoveEnded()
    {
        // Incremented before locked nodes are told, so they see a total that includes this
        // arrival.
        VisitCount++;
        DisplayLockedRequiredVisits();
        _playerMoving = false;
        // The visit is recorded before ShouldGameEnd, so reaching a node's limit on this arrival
        // can end the level.
        _grahpComponent.PlayerMovedToNode(ActualNodeId);
        UpdatePlayerPath();
        OnPlayerMovedToTarget?.Invoke();

        if (ShouldGameEnd())
        {
            EndGame();
        }
        else
        {
            // Only a continuing game re-selects the node, enabling its neighbours for the next
            // click.
            _grahpComponent.NodeSelected(ActualNodeId);
        }
    }

    private void DisplayLockedRequiredVisits()
    {
        IEnumerable<NodeComponent> nodes = Graph.NodeComponents.Values
            .Where(node => node.IsLocked());
        foreach (NodeComponent node in nodes)
        {
            node.TotalStarsVisitCountChanged(VisitCount);
        }
    }

    public int GetRank()
    {
        // Ranks count down from 3. With RankLimits [30, 60], 20 s gives 3, 45 s gives 2 and 70 s
        // falls through to 1; with no limits the rank is 1.
        int rank = 3;
        if (LvlData.RankLimits != null && LvlData.RankLimits.Length > 0)
        {
            foreach (int limit in LvlData.RankLimits)
            {
                if (ActualTime < limit)
                {
                    return rank;
                }
                rank--;
            }
        }

        return 1;
    }

    private bool ShouldGameEnd()
    {
        return _grahpComponent.IsNodeVisitCountExceded(ActualNodeId)
               || _grahpComponent.IsAllNodesRequirementsFilled();
    }

    private void EndGame()
    {
        // The two checks are independent. If both hold, the success branch runs second and its
        // SUCCESS replaces STAR_DESTROYED.
        if (_grahpComponent.IsNodeVisitCountExceded(ActualNodeId))
        {
            _explosions.SetActive(true);
            SoundManager.PlaySound(_failSound);
            _nodeContainer.SetActive(false);
            EndReason = GameEndReason.STAR_DESTROYED;
            TimersManager.SetPaused(AddTime, true);
        }

        if (_grahpComponent.IsAllNodesRequirementsFilled())
        {
            SaveBestTime();
            _finishedLevel.Activate();
            foreach (NodeComponent nodeComponent in _grahpComponent.NodeComponents.Values)
            {
                nodeComponent.LevelFinished();
            }
            EndReason = GameEndReason.SUCCESS;
            TimersManager.SetPaused(AddTime, true);
            if (LvlData.ShouldCameraMoveAfterFinish)
            {
                _cameraController.MoveCameraTo(LvlData.FinalCameraPosition, 
                    LvlData.FinalCameraRotation, LvlData.FinalGraphScale, 
                    finalLevelCameraTravelTime);
            }
        }

        // Set directly rather than through ChangeGameState, so the event below is raised
        // explicitly.
        State = GameState.ENDED;
        // Only a successful finish is reported, together with its rank.
        if (EndReason == GameEndReason.SUCCESS)
        {
            PlayerManager.Instance.OnLevelFinish(LvlData.Id, GetRank());
        }

        HideLevel();

        OnGameStateChanged();
    }

    private void SaveBestTime()
    {
        string key = "PLAYER_TIME_" + LvlData.Id;
        // MaxValue stands for no stored time, so a first finish is saved.
        int bestTime = Int32.MaxValue;
        if (PlayerPrefs.HasKey(key))
        {
            bestTime = PlayerPrefs.GetInt(key);
        }

        if (ActualTime < bestTime)
        {
            PlayerPrefs.SetInt("PLAYER_TIME_" + LvlData.Id, ActualTime);
        }
    }

    public int GetBestTime()
    {
        // PlayerPrefs.GetInt returns 0 when no time has been saved for this level.
        return PlayerPrefs.GetInt("PLAYER_TIME_" + LvlData.Id);
    }

    private void NodeClicked(int nodeId)
    {
        // Moves only to an unlocked neighbour joined by an enabled edge.
        if (_grahpComponent.CanMoveToNode(ActualNodeId, nodeId))
        {
            MovePlayer(nodeId);
        }
    }

    private void MovePlayer(int nodeId)
    {
        _playerMoving = true;
        // Set before the move starts, so PlayerMoveEnded works with the destination when the
        // player arrives.
        ActualNodeId = nodeId;

        SoundManager.PlaySound(_playerMoveSound);
        _player.MoveTo(_grahpComponent.NodeComponents[nodeId]);
    }

    private void HideLevel()
    {
        _grahpComponent.DisableAllNodes();
        _edgesContainer.SetActive(false);
        _player.gameObject.SetActive(false);
    }

    private void AddTime()
    {
        ActualTime++;
        OnTimeChange?.Invoke();
    }

    public void PlayBtnClickSound()
    {
        SoundManager.PlayUISound(_btnClickSound, SoundManager.globalUISoundsVolume);
    }

    /// <summary>
    /// Takes one hint only when it suggests a move; with none left it gives no hint and returns
    /// false.
    /// </summary>
    public bool ShowHint()
    {
        if (PlayerManager.Instance.Profile.HintsCount <= 0)
        {
            return false;
        }

        // Null means no solution entry for the current part; the method then reports true but
        // keeps the hint count.
        string[] solutions = GetSolutionsForActualLevelPart();
        if (solutions == null)
        {
            Debug.Log("NULL SOLUTIONS");
            return true;
        }

        string playersSolution = GetSolutionForPlayer(solutions);
        // No stored solution continues the player's path, so no hint is spent.
        if (playersSolution == string.Empty)
        {
            Debug.Log("No possible solution, I am sorry bro...");
            return false;
        }

        int nodeIdToHint = GetSuggestedNodeId(playersSolution);
        // The hint is spent and saved before the node is highlighted.
        PlayerManager.Instance.Profile.HintsCount--;
        PlayerManager.Instance.SaveGame();
        _grahpComponent.NodeComponents[nodeIdToHint].SuggestMove();
        return true;
    }

    private int GetSuggestedNodeId(string solution)
    {
        string[] solutionNodes = solution.Split(',');
        string[] playerPath = _playerPath.Split(',');
        // On a level with parts, once the path covers the whole solution the hint points to a
        // part's enter node. That part is indexed by the script's part id, without the minus one
        // used by GetActualLevelPartId.
        if (_bigLevelScript != null && playerPath.Length >= solutionNodes.Length)
        {
            return LvlData.Parts[_bigLevelScript.GetActualPartId()].EnterNodeId;
        }

        // Returns the id after the path: path "0,3" has length 2, so for solution "0,3,5,7" the
        // hint is solutionNodes[2], which is 5.
        return Int32.Parse(solutionNodes[playerPath.Length]);
    }

    private bool IsInPartEndingNode()
    {
        return true;
    }

    /// <summary>
    /// The first solution that starts with the player's path, matched by whole ids.
    /// </summary>
    private string GetSolutionForPlayer(string[] solutions)
    {
        foreach (string solution in solutions)
        {
            // With trailing commas, path "0,1" does not match solution "0,12,3", because "0,12,3,"
            // does not start with "0,1,".
            if ((solution + ",").StartsWith(_playerPath + ","))
            {
                return solution;
            }
        }

        return string.Empty;
    }

    private string[] GetSolutionsForActualLevelPart()
    {
        int partId = GetActualLevelPartId();
        foreach (LevelSolutionData solutionData in LvlData.Solutions)
        {

            if (solutionData.PartId == partId)
            {
                return solutionData.Solutions;
            }
        }

        return null;
    }

    private int GetActualLevelPartId()
    {
        if (_bigLevelScript != null)
        {
            // Solution entries use part ids one below the script's value; ordinary levels use part
            // 0.
            return _bigLevelScript.GetActualPartId() - 1;
        }

        return 0;
    }

    /// <summary>
    /// Comma-separated ids of the nodes reached in the current part, such as "0,3,5"; null or empty
    /// before the first arrival.
    /// </summary>
    private string _playerPath;
    private void UpdatePlayerPath()
    {
        if (_playerPath == null || _playerPath == string.Empty)
        {
            _playerPath += ActualNodeId;
        }
        else
        {
            _playerPath += "," + ActualNodeId;
        }
    }

    private BigLevelScript _bigLevelScript;
    public void OnMovedToNextPart()
    {
        // Restarts the path from the current node, so hints for the new part match solutions that
        // begin there.
        _playerPath = string.Empty;
        UpdatePlayerPath();
    }

    public bool CanShowHint()
    {
        return PlayerManager.Instance.Profile.HintsCount > 0;
    }

    public void AfterAdFinished()
    {
        // Leaves the ad pause whatever the ad's outcome.
        ResumeGame();
    }

    public void AfterAdFinishedSuccessfully()
    {
        // Adds the ad reward to the hint count and saves before notifying listeners.
        PlayerManager.Instance.Profile.HintsCount += Constants.HintRewardForAd;
        PlayerManager.Instance.SaveGame();
        OnHintsRecieved();
    }
}
