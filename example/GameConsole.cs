/*
 * Plays the game from typed commands. The constructor registers the menu and level scenes, loads
 * the menu and runs one frame so the menu's Start can set its progress text. Execute turns each
 * command into a call on a scene object or into injected input. It then advances a fixed number of
 * frames, each FrameTime seconds long, and returns Screen's text. Lookups use FindObjectOfType
 * with ?., so a command aimed at an object missing from the current scene changes nothing but
 * still runs its frames.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part for the game: builds the menu and level scenes, turns typed commands
/// into input and frames, and prints what the screen shows.
/// </summary>
public class GameConsole
{
    /// <summary>
    /// Fifty frames a second. For example, "wait 1.5" runs Math.Round(1.5 / 0.02) = 75 frames.
    /// </summary>
    public const float FrameTime = 1 / 50f;
    /// <summary>
    /// Caps how long Click waits for the player to stop: 1000 frames, which is 20 seconds at
    /// FrameTime.
    /// </summary>
    private const int MaxMoveFrames = 1000;

    public const string Help = "commands: level N, click N, wait S, esc, hint, skip, continue, menu";

    public GameConsole()
    {
        Engine.Reset();
        Engine.RegisterScene(Scenes.MenuScene, Scenes.Menu);
        Engine.RegisterScene(Constants.LevelSceneBuildIndex, Scenes.Level);
        Engine.LoadScene(Scenes.MenuScene);
        Engine.Frame(FrameTime);
    }

    public string Execute(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "level" when words.Length == 2:
                // A menu has a button only for a level that has a file.
                int levelId = int.Parse(words[1]);
                // An id with no level resource is reported at once, and no frames run.
                if (Resources.Load(Constants.LevelNameUrlPart + levelId) == null) return "no level " + levelId + Environment.NewLine;
                // SelectLevel itself ignores a level above the highest unlocked one, and the menu
                // stays shown.
                Object.FindObjectOfType<MainMenuManager>()?.SelectLevel(levelId);
                Frames(2);
                break;
            case "click" when words.Length == 2:
                Click(int.Parse(words[1]));
                break;
            case "wait" when words.Length == 2:
                // InvariantCulture makes "0.5" parse with a dot on any system locale. The seconds
                // are rounded to whole frames, so "wait 0.5" runs 25 frames.
                Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime));
                break;
            case "esc":
                Engine.PressKey(KeyCode.Escape);
                Frames(1);
                break;
            case "hint":
                Object.FindObjectOfType<LevelMenuManager>()?.Hint();
                Frames(1);
                break;
            case "skip":
                Object.FindObjectOfType<LevelMenuManager>()?.SkipPreview();
                Frames(1);
                break;
            case "continue":
                Object.FindObjectOfType<TutorialScript>()?.Continue();
                Frames(1);
                break;
            case "menu":
                Object.FindObjectOfType<LevelMenuManager>()?.BackToMenu();
                Frames(2);
                break;
            default:
                return Help;
        }

        return Screen();
    }

    /// <summary>A left click at the star's screen point, then frames until the player stands still.</summary>
    private static void Click(int starId)
    {
        var glm = Object.FindObjectOfType<GameLevelManager>();
        // Nothing happens outside a level, or when the id names no star in the graph.
        if (glm == null || !glm.Graph.NodeComponents.TryGetValue(starId, out var star)) return;
        var player = Object.FindObjectOfType<PlayerScript>();
        // The star's world position is projected through the main camera to the screen point where
        // the click lands.
        Engine.Click(Camera.main.WorldToScreenPoint(star.transform.position));
        // One frame lets the click start a move before IsMoving is checked. After that, frames run
        // until the player stops, up to MaxMoveFrames.
        Frames(1);
        for (int i = 0; i < MaxMoveFrames && player != null && player.IsMoving(); i++) Frames(1);
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
    }

    /// <summary>
    /// The texts on the screen, then each shown star with its position, each shown edge (lit or dim,
    /// closed while its moving stars are away), the final picture and the star the player stands on.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        // FindGameObjectsWithTag returns only active objects, so hidden panels are left out. Empty
        // texts, such as the unset time and hints, are skipped.
        foreach (var text in GameObject.FindGameObjectsWithTag("Text").Select(go => go.GetComponent<TextMesh>().text))
        {
            if (text != "") screen.AppendLine(text);
        }
        var glm = Object.FindObjectOfType<GameLevelManager>();
        // On the menu, or before the graph has stars, only the texts are printed.
        if (glm?.Graph.NodeComponents == null) return screen.ToString();
        // Only active stars are listed, sorted by id so the listing stays the same from call to
        // call.
        foreach (var star in glm.Graph.NodeComponents.Values.Where(star => star.gameObject.activeInHierarchy).OrderBy(star => star.Id))
        {
            // The child indices follow StarPrefab: 0 is the label, 1 the enabled marker and 2 the
            // hint marker. A hidden label prints "-".
            var label = star.transform.GetChild(0).gameObject;
            screen.Append("star " + star.Id + ": " + (label.activeSelf ? label.GetComponent<TextMesh>().text : "-"));
            if (star.transform.GetChild(1).gameObject.activeSelf) screen.Append(" enabled");
            if (star.IsLocked()) screen.Append(" locked");
            if (star.transform.GetChild(2).gameObject.activeSelf) screen.Append(" hinted");
            var position = star.transform.position;
            // The 0.## format drops trailing zeros, so a position prints as (1.5, -2) rather than
            // (1.50, -2.00).
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, " at ({0:0.##}, {1:0.##})", position.x, position.y));
        }
        foreach (var edge in glm.Graph.Edges.Values.Where(edge => edge.gameObject.activeInHierarchy).OrderBy(edge => edge.Data.Id))
        {
            // An edge counts as lit only when its line's start color equals
            // Constants.EdgeColorEnabled exactly; any other color prints as dim.
            bool lit = edge.GetComponent<LineRenderer>().startColor.Equals(Constants.EdgeColorEnabled);
            screen.AppendLine("edge " + edge.Data.Id + ": " + edge.Data.Node1 + "-" + edge.Data.Node2
                + (lit ? " lit" : " dim") + (edge.Disabled ? " closed" : ""));
        }
        var finalPicture = Object.FindObjectOfType<LevelFinishComponent>();
        if (finalPicture != null) screen.AppendLine("final picture: " + finalPicture.transform.childCount + " lines");
        // The player's star is printed only while a PlayerScript exists in the scene.
        if (Object.FindObjectOfType<PlayerScript>() != null) screen.AppendLine("player on star " + glm.ActualNodeId);
        screen.AppendLine("camera at " + Camera.main.transform.position);
        return screen.ToString();
    }
}
