/*
 * Builds the menu, level and builder scenes in code. Each builder creates GameObjects, adds
 * components and fills their serialized fields through reflection. The consoles register Menu,
 * Level and Builder with Engine as scene loaders. Prefabs are built as ordinary objects and then
 * handed to Engine.MakePrefab. Set and Get reach public or private instance fields declared on the
 * object's type or any base type. Screen texts are tagged Text so that GameConsole.Screen prints
 * them.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the scenes in code as the engine would load them: the objects, their components, and
/// their serialized fields, private ones set by reflection as the scene loader does.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// This must stay 0, because LevelMenuManager.BackToMenu loads scene 0 directly.
    /// </summary>
    public const int MenuScene = 0;

    public static void Menu()
    {
        var menu = new GameObject("Menu").AddComponent<MainMenuManager>();
        // The progress text starts empty; MainMenuManager.Start fills it in.
        Set(menu, "_progressText", Text("Progress", menu.gameObject, ""));
    }

    public static void Level()
    {
        // The MainMenuCamera tag is what lets Camera.main find this camera. GameConsole relies on
        // Camera.main both for clicks and for the camera line.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        var cameraController = camera.AddComponent<CameraController>();

        var graph = new GameObject("Graph");
        // The containers are children of Graph, and that transform is handed to CameraController
        // as _graphContainer.
        var nodes = Child("Nodes", graph);
        var edges = Child("Edges", graph);
        var paths = Child("Paths", graph);
        var graphComponent = graph.AddComponent<GraphComponent>();
        Set(graphComponent, "_nodePrefab", StarPrefab());
        Set(graphComponent, "_edgePrefab", Prefab("Edge", typeof(LineRenderer), typeof(EdgeComponent)));
        Set(graphComponent, "_pathPrefab", Prefab("Path", typeof(PathScript), typeof(PathWalker)));
        Set(graphComponent, "_pathColliderPrefab", PathAreaPrefab());
        Set(graphComponent, "_nodesContainer", nodes);
        Set(graphComponent, "_edgeContainer", edges);
        Set(graphComponent, "_pathsContainer", paths);
        // GameConsole.Screen compares each edge's start color with Constants.EdgeColorEnabled, so
        // the same constant is set here.
        Set(graphComponent, "_edgeEnabledColor", Constants.EdgeColorEnabled);
        Set(graphComponent, "_edgeDisabledColor", Constants.EdgeColorDisabled);

        var player = new GameObject("Player").AddComponent<PlayerScript>();
        Set(player, "_travelScale", 0.3f);
        Set(player, "_inNodeScale", 0.5f);

        var finalPicture = new GameObject("Final picture");
        // The final picture starts inactive. FindObjectOfType skips inactive objects, so Screen
        // prints no final-picture line until the picture is shown.
        finalPicture.SetActive(false);
        var levelFinish = finalPicture.AddComponent<LevelFinishComponent>();
        Set(levelFinish, "_edgePrefab", Prefab("Line", typeof(LineRenderer)));
        Set(levelFinish, "_edgeCoordinates", new Vector2[0]);
        Set(levelFinish, "_nodeContainer", nodes);
        Set(levelFinish, "_graphComponent", graphComponent);

        var explosions = new GameObject("Explosions");
        explosions.SetActive(false);
        var tutorial = Prefab("Tutorial", typeof(TutorialScript));
        Text("Tutorial text", tutorial, "Tutorial: visit each star exactly as often as its number says.");
        Engine.MakePrefab(tutorial);

        var glm = new GameObject("Level").AddComponent<GameLevelManager>();
        Set(glm, "_player", player);
        // Field names are matched exactly, so this spelling has to be the one GameLevelManager
        // declares.
        Set(glm, "_grahpComponent", graphComponent);
        Set(glm, "_explosionPrefab", Prefab("Explosion"));
        Set(glm, "_finishedLevel", levelFinish);
        Set(glm, "_cameraController", cameraController);
        Set(glm, "_edgesContainer", edges);
        Set(glm, "_nodeContainer", nodes);
        Set(glm, "_explosions", explosions);
        // All five tutorial slots hold the same prefab.
        Set(glm, "_tutorialScripts", new[] { tutorial, tutorial, tutorial, tutorial, tutorial });
        Set(glm, "_tutorialContainer", new GameObject("Tutorials").transform);
        Set(glm, "_playerMoveSound", new AudioClip("move"));
        Set(glm, "_backgroundMusic", new AudioClip("music"));
        Set(glm, "_failSound", new AudioClip("fail"));
        Set(glm, "_btnClickSound", new AudioClip("click"));
        Set(cameraController, "_graphContainer", graph.transform);
        Set(cameraController, "_glm", glm);

        var ads = glm.gameObject.AddComponent<AdsManager>();
        Set(ads, "_glm", glm);

        var panel = new GameObject("Panel");
        var levelMenu = panel.AddComponent<LevelMenuManager>();
        Set(levelMenu, "_glm", glm);
        Set(levelMenu, "_adsManager", ads);
        Set(levelMenu, "_timeText", Text("Time", panel, ""));
        Set(levelMenu, "_hintsText", Text("Hints", panel, ""));
        Set(levelMenu, "_pausePanel", Text("Pause panel", panel, "Paused").gameObject);
        var endText = Text("End panel", panel, "");
        Set(levelMenu, "_endPanel", endText.gameObject);
        Set(levelMenu, "_endText", endText);
        Set(levelMenu, "_skipPreviewPanel", Text("Skip preview panel", panel, "Skip preview").gameObject);
        // The panels are created active so their texts can be set, then hidden here. While hidden,
        // their texts stay out of Screen until LevelMenuManager shows them.
        foreach (var hidden in new[] { "_pausePanel", "_endPanel", "_skipPreviewPanel" })
        {
            Get<GameObject>(levelMenu, hidden).SetActive(false);
        }
    }

    public static void Builder()
    {
        var builderObject = new GameObject("Level builder");
        var builder = builderObject.AddComponent<LevelBuilder>();
        // The builder's Nodes and Edges containers are shared with the generator below, so both
        // work on the same objects.
        var nodes = Child("Nodes", builderObject).transform;
        var edges = Child("Edges", builderObject).transform;
        // One edge prefab serves both the builder and the generator.
        var edgePrefab = Prefab("Edge", typeof(EdgeScriptEd));
        var star = Prefab("Star", typeof(NodeScriptEd));
        var node = star.GetComponent<NodeScriptEd>();
        // Id is added before Visits, so they become the star's first and second TextMesh children,
        // the order BuilderConsole reads them in.
        Set(node, "_idTextMesh", Text("Id", star, ""));
        Set(node, "_visitsTextMesh", Text("Visits", star, ""));
        Engine.MakePrefab(star);

        Set(builder, "_nodePrefab", star);
        Set(builder, "_edgePrefab", edgePrefab);
        Set(builder, "_partPrefab", Prefab("Part", typeof(PartScriptEd)));
        Set(builder, "_pathPrefab", Prefab("Path", typeof(PathScript), typeof(PathWalker)));
        Set(builder, "_pathColliderPrefab", PathAreaPrefab());
        Set(builder, "_nodesContainer", nodes);
        Set(builder, "_edgesContainer", edges);
        Set(builder, "_finalGraphContainer", Child("Final graph", builderObject).transform);
        Set(builder, "_partsContainer", Child("Parts", builderObject).transform);
        Set(builder, "_pathsContainer", Child("Paths", builderObject).transform);

        var generator = builderObject.AddComponent<LevelGenerator>();
        Set(generator, "_blockedEdges", new Vector2[0]);
        Set(generator, "_minNodeRequirement", 1);
        Set(generator, "_maxNodeRequirement", 2);
        Set(generator, "_minEdgeCount", 4);
        Set(generator, "_maxEdgeCount", 7);
        Set(generator, "_edgesContainer", edges);
        Set(generator, "_nodesContainer", nodes);
        Set(generator, "_levelBuilder", builder);
        Set(generator, "_edgePrefab", edgePrefab);
        Set(generator, "_minDeadEndsCount", 3);
        Set(generator, "_maxIterations", 2000);
    }

    /// <summary>
    /// Set and Get both fail if no type in the chain declares the field. Get also fails when the
    /// stored value cannot be cast to T.
    /// </summary>
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    private static FieldInfo Field(object target, string name)
    {
        // The walk goes from the runtime type up through its base types, because GetField with
        // NonPublic does not return private fields declared on a base class. If no type declares
        // the name, type becomes null after object and the next GetField throws
        // NullReferenceException.
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null) return field;
        }
    }

    /// <summary>A star: NodeComponent, a collider for clicks, its label and its two markers.</summary>
    private static GameObject StarPrefab()
    {
        var star = new GameObject("Star");
        var node = star.AddComponent<NodeComponent>();
        // The collider gives the star a round clickable area with a radius of 0.5.
        star.AddComponent<CircleCollider2D>().radius = 0.5f;
        var label = Text("Label", star, "");
        // The label is tagged Star, not Text, so Screen's text loop skips it and the star lines
        // print it instead.
        label.gameObject.tag = "Star";
        Set(node, "_label", label);
        Set(node, "_enabledMarker", Child("Enabled", star));
        Set(node, "_hintMarker", Child("Hint", star));
        // Both markers start hidden. Screen's "enabled" and "hinted" flags read their active
        // state.
        Get<GameObject>(node, "_enabledMarker").SetActive(false);
        Get<GameObject>(node, "_hintMarker").SetActive(false);
        Engine.MakePrefab(star);
        return star;
    }

    private static GameObject PathAreaPrefab()
    {
        var area = Prefab("Path area", typeof(BoxCollider2D), typeof(MovingNodeTrigger));
        // As a trigger, the area raises the enter and exit events MovingNodeTrigger handles
        // without blocking stars.
        area.GetComponent<BoxCollider2D>().isTrigger = true;
        return area;
    }

    private static GameObject Prefab(string name, params System.Type[] components)
    {
        var prefab = new GameObject(name);
        var add = typeof(GameObject).GetMethod(nameof(GameObject.AddComponent));
        // The generic AddComponent is closed over each given type and invoked in array order, so
        // components are added in the order listed.
        foreach (var type in components) add.MakeGenericMethod(type).Invoke(prefab, null);
        Engine.MakePrefab(prefab);
        return prefab;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>A text on the screen (tagged Text, so the console prints it), with its renderer.</summary>
    private static TextMesh Text(string name, GameObject parent, string text)
    {
        var child = Child(name, parent);
        // The Text tag is what GameConsole.Screen searches for.
        child.tag = "Text";
        child.AddComponent<Renderer>();
        var mesh = child.AddComponent<TextMesh>();
        mesh.text = text;
        return mesh;
    }
}
