using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static like the engine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh scene and a fresh PlayerPrefs folder, as on a first start.
/// </summary>
public abstract class TestScene : IDisposable
{
    private readonly string _prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

    protected TestScene()
    {
        Application.persistentDataPath = _prefsFolder;
        Restart();
    }

    /// <summary>As a new start of the program: the saved progress is read again.</summary>
    protected static void Restart()
    {
        typeof(PlayerManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = Application.persistentDataPath;
    }

    public void Dispose()
    {
        if (Directory.Exists(_prefsFolder)) Directory.Delete(_prefsFolder, true);
    }

    protected static GameLevelManager Level => Object.FindObjectOfType<GameLevelManager>();

    protected static LevelBuilder Builder => Object.FindObjectOfType<LevelBuilder>();

    protected static NodeComponent Star(int id) => Level.Graph.NodeComponents[id];

    protected static bool Hinted(int id) => Star(id).transform.GetChild(2).gameObject.activeSelf;

    /// <summary>Starts the game with the given levels unlocked, then opens the level.</summary>
    protected static GameConsole Play(int levelId, int unlockedMaxLevel = 3)
    {
        PlayerManager.Instance.Profile.UnlockedMaxLevel = unlockedMaxLevel;
        var game = new GameConsole();
        game.Execute("level " + levelId);
        game.Execute("continue");
        return game;
    }

    protected static void Walk(GameConsole game, string path)
    {
        foreach (var id in path.Split(',').Skip(1)) game.Execute("click " + id);
    }
}
