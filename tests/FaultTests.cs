/*
 * Pins three behaviours: a hint follows the player's path by comparing whole star ids, ShowHint
 * spends nothing and lights no star when the hint count is zero, and the generator's edge count
 * can reach _maxEdgeCount but never passes it. The generator test sets private fields through
 * Scenes.Set and samples 30 runs, so that the highest count in the range turns up at least once.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Faults that gave wrong results; each test failed before its mend. The visits label that
/// LevelGenerator writes is checked in BuilderTests.GenerateMakesALevelThatTheSolverAccepts.
/// </summary>
public class FaultTests : TestScene
{
    [Fact]
    public void AHintFollowsThePlayersPathByWholeStarIds()
    {
        var game = Play(1);
        game.Execute("click 1");
        // The path so far is "0,1". By whole ids only the second solution matches, so its next
        // star is 2. The first one begins "0,12", which matches "0,1" as text, and it would point
        // to star 3.
        Level.LvlData.Solutions[0].Solutions = new[] { "0,12,3,1,2", "0,1,2,1,3" };
        game.Execute("hint");
        Assert.True(Hinted(2));
        Assert.False(Hinted(3));
    }

    [Fact]
    public void WithNoHintsLeftShowHintGivesNone()
    {
        Play(1);
        PlayerManager.Instance.Profile.HintsCount = 0;
        Assert.False(Level.ShowHint());
        // Both checks together show that the refused hint neither lights a star nor pushes the
        // count below zero.
        Assert.DoesNotContain(Level.Graph.NodeComponents.Keys, Hinted);
        Assert.Equal(0, PlayerManager.Instance.Profile.HintsCount);
    }

    [Fact]
    public void TheGeneratorMakesUpToMaxEdgeCountEdges()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 1");
        var generator = Object.FindObjectOfType<LevelGenerator>();
        Scenes.Set(generator, "_minEdgeCount", 4);
        Scenes.Set(generator, "_maxEdgeCount", 5);
        Scenes.Set(generator, "_maxIterations", 1);
        var edges = Scenes.Get<Transform>(Builder, "_edgesContainer");
        var counts = Enumerable.Range(0, 30).Select(_ =>
        {
            builder.Execute("generate");
            return edges.childCount;
        }).ToList();
        // With bounds 4 and 5, a count of 5 must turn up among the 30 runs and 6 never, so the
        // upper bound is included.
        Assert.Contains(5, counts);
        Assert.DoesNotContain(6, counts);
    }
}
