/*
 * Drives the level builder without a frame loop. The constructor loads the builder scene and finds
 * its LevelBuilder and LevelGenerator. Execute splits a typed line into words and makes one
 * builder or generator call. It returns any command output followed by a listing of the scene read
 * back from the builder's containers. The builder's private fields, such as the containers and the
 * level id, are read and written by reflection through Scenes.Get and Scenes.Set.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does the editor's part for the level builder: builds the builder scene, calls the builder's
/// public methods for typed commands, and prints the scene. Frames don't run in the editor.
/// </summary>
public class BuilderConsole
{
    /// <summary>
    /// Returned for an unknown first word, for an empty line, and for a known command with the
    /// wrong word count, such as "load" alone.
    /// </summary>
    public const string Help = "commands: load N, id N, addnode, addpart, solve, generate [P], save";

    private readonly LevelBuilder _builder;
    private readonly LevelGenerator _generator;

    public BuilderConsole()
    {
        Engine.Reset();
        // The builder scene is registered under index 0 and loaded before the lookups below, which
        // find the components that Scenes.Builder created.
        Engine.RegisterScene(0, Scenes.Builder);
        Engine.LoadScene(0);
        _builder = Object.FindObjectOfType<LevelBuilder>();
        _generator = Object.FindObjectOfType<LevelGenerator>();
    }

    public string Execute(string command)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. An empty line gives no words, so
        // FirstOrDefault returns null and control falls to the default Help.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var output = new StringBuilder();
        switch (words.FirstOrDefault())
        {
            case "load" when words.Length == 2:
                // int.Parse throws on a non-number; Program catches the exception and prints it,
                // and the session goes on.
                _builder.SetLevelId(int.Parse(words[1]));
                _builder.LoadLevel();
                break;
            case "id" when words.Length == 2:
                _builder.SetLevelId(int.Parse(words[1]));
                break;
            case "addnode":
                _builder.AddNode();
                break;
            case "addpart":
                _builder.AddPart();
                break;
            case "solve":
                foreach (var solution in _builder.FindSolutionsForAllLevelParts())
                {
                    output.AppendLine("part " + solution.PartId + ": " + solution);
                }
                break;
            case "generate" when words.Length <= 2:
                // With an id, this takes the first part in the parts container whose Id matches,
                // or null if none does. Without an id the part is null. If the container holds no
                // parts, the lambda never runs, so a non-numeric id does not throw here.
                var part = words.Length == 2 ? Parts().FirstOrDefault(p => p.Id == int.Parse(words[1])) : null;
                // The generator's _part field is overwritten on every generate, so a previous
                // choice never carries over.
                Scenes.Set(_generator, "_part", part);
                _generator.GenerateLevel();
                break;
            case "save":
                // The file name is the builder's private _levelId. For example, id 7 gives
                // dataPath + ResourcesLevelUrlPart + "7.json".
                var path = Application.dataPath + Constants.ResourcesLevelUrlPart + Scenes.Get<int>(_builder, "_levelId") + ".json";
                File.WriteAllText(path, JsonUtility.ToJson(_builder.GetLevelData(), true));
                output.AppendLine("saved " + path);
                break;
            default:
                return Help;
        }

        // Command output comes first, followed by the full scene listing after every successful
        // command.
        return output + Scene();
    }

    /// <summary>
    /// Parts are the PartScriptEd components found anywhere under the builder's _partsContainer.
    /// </summary>
    private PartScriptEd[] Parts() => Container("_partsContainer").GetComponentsInChildren<PartScriptEd>();

    private Transform Container(string field) => Scenes.Get<Transform>(_builder, field);

    /// <summary>Each star, edge, part and path of the builder scene.</summary>
    private string Scene()
    {
        var scene = new StringBuilder();
        foreach (var star in Container("_nodesContainer").GetComponentsInChildren<NodeScriptEd>())
        {
            var labels = star.GetComponentsInChildren<TextMesh>();
            // Index 0 is the Id text and index 1 is the Visits text, because Scenes.Builder adds
            // the star's children in that order.
            scene.AppendLine("star " + star.Id + ": id label " + labels[0].text + ", visits label " + labels[1].text);
        }
        foreach (var edge in Container("_edgesContainer").GetComponentsInChildren<EdgeScriptEd>())
        {
            scene.AppendLine("edge " + edge.Id + ": " + edge.Node1.Id + "-" + edge.Node2.Id);
        }
        foreach (var part in Parts())
        {
            // A part whose NodeIds is null prints an empty star list instead of throwing.
            scene.AppendLine("part " + part.Id + ": stars " + string.Join(",", part.NodeIds ?? new int[0]) + ", enter star "
                             + part.EnterNodeId + ", required visits " + part.RequiredStarsVisitToUnlock);
        }
        foreach (var walker in Container("_pathsContainer").GetComponentsInChildren<PathWalker>())
        {
            scene.AppendLine("path: star " + walker.targetNodeId + ", " + walker.mode);
        }
        return scene.ToString();
    }
}
