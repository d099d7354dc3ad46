/*
 * Checks single rules by calling the level manager, its graph and edges and the builder directly
 * instead of playing whole levels. The rules are which moves are allowed, how rank and best time
 * follow from the finishing time, how an edge with two areas opens and closes, what the solver
 * counts and exports, and where hints come from in a level with parts. FinishIn uses reflection so
 * that a finishing time can be set, and if asked saved, without playing to the end.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules that the jobs rest on, through the real classes in the example's scenes.</summary>
public class RuleTests : TestScene
{
    private static void FinishIn(int seconds, bool save = false)
    {
        // ActualTime has no public setter, so reflection writes it; with save set, the private
        // SaveBestTime is then invoked on the same level.
        typeof(GameLevelManager).GetProperty(nameof(GameLevelManager.ActualTime)).SetValue(Level, seconds);
        if (save) typeof(GameLevelManager).GetMethod("SaveBestTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Level, null);
    }

    [Fact]
    public void MovesGoOnlyToUnlockedNeighboursOverEnabledEdges()
    {
        Play(1);
        Assert.True(Level.Graph.CanMoveToNode(0, 1));
        Assert.False(Level.Graph.CanMoveToNode(0, 2));

        var game = Play(2);
        game.Execute("skip");
        game.Execute("wait 1");
        // Star 5 of level 2 is still locked here, so the move from 4 to 5 is refused although an
        // edge joins them (edge 500 in BuilderTests).
        Assert.False(Level.Graph.CanMoveToNode(4, 5));

        Play(3);
        Assert.True(Level.Graph.CanMoveToNode(1, 2));
        // In level 3 the edge between stars 2 and 3 starts disabled, the same edge 3 that
        // StarTests sees opening later.
        Assert.False(Level.Graph.CanMoveToNode(2, 3));
    }

    [Fact]
    public void TheRankComesFromTheFirstLimitTheTimeIsUnder()
    {
        Play(1);
        Level.LvlData.RankLimits = new[] { 30, 60 };
        // Worked example with limits 30 and 60: 25 is under 30, giving rank 3; 30 is not under 30
        // but is under 60, giving 2; 90 is under neither, giving 1.
        FinishIn(25);
        Assert.Equal(3, Level.GetRank());
        FinishIn(30);
        Assert.Equal(2, Level.GetRank());
        FinishIn(90);
        Assert.Equal(1, Level.GetRank());
        // With no limits at all, every time gets rank 1.
        Level.LvlData.RankLimits = null;
        FinishIn(1);
        Assert.Equal(1, Level.GetRank());
    }

    [Fact]
    public void ASlowerFinishKeepsTheBestTime()
    {
        Play(1);
        // Best times saved in order 10, 20, 5: the 20 leaves 10 in place, and the 5 replaces it.
        FinishIn(10, true);
        FinishIn(20, true);
        Assert.Equal(10, Level.GetBestTime());
        FinishIn(5, true);
        Assert.Equal(5, Level.GetBestTime());
    }

    [Fact]
    public void AnEdgeWithTwoAreasOpensWhenBothHoldTheStarAndClosesOnTheFirstExit()
    {
        Play(3);
        var edge = Level.Graph.Edges[3];
        edge.RegisterMovableNode();
        // Trace: one Enable leaves the edge closed, and a second opens it. One Disable closes it
        // again. After a second Disable, a single Enable is not enough to reopen it.
        edge.Enable(2);
        Assert.True(edge.Disabled);
        edge.Enable(2);
        Assert.False(edge.Disabled);
        edge.Disable(2);
        Assert.True(edge.Disabled);
        edge.Disable(2);
        edge.Enable(2);
        Assert.True(edge.Disabled);
    }

    [Fact]
    public void TheSolverCountsSolutionsAndDeadEndsFiltersEndsAndStopsAtItsBudget()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 1");
        var whole = Builder.FindAndDisplaySolutions(10, null);
        // For the whole of level 1 the solver finds 5 solutions and 6 dead ends without hitting
        // its step budget.
        Assert.Equal((5, 6, false), (whole.SolutionsCount, whole.deadEndsCount, whole.MaxStepCountReached));

        builder.Execute("load 2");
        var part = Scenes.Get<Transform>(Builder, "_partsContainer").GetComponentsInChildren<PartScriptEd>()[0];
        // With its required end star 4, part 0 has 2 solutions (BuilderTests). With no required
        // end stars it has 4, because paths ending on other stars also count.
        part.RequiredEndNodeIds = new int[0];
        Assert.Equal(4, Builder.FindAndDisplaySolutions(10, part).SolutionsCount);
        // A step budget of 5 is too small for this part, so the result reports that the budget was
        // reached.
        Scenes.Set(Builder, "_maxStepCount", 5);
        Assert.True(Builder.FindAndDisplaySolutions(10, part).MaxStepCountReached);
    }

    [Fact]
    public void ExportedRankLimitsFollowTheWorkedExampleAndPartsAreSortedById()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 3");
        builder.Execute("addpart");
        builder.Execute("addpart");
        Scenes.Get<Transform>(Builder, "_nodesContainer").GetComponentsInChildren<NodeScriptEd>()[0].SetVisitRequirement(7);
        var parts = Scenes.Get<Transform>(Builder, "_partsContainer").GetComponentsInChildren<PartScriptEd>();
        // Giving the first part id 5 puts it after the part with id 1 in the export, which sorts
        // parts by id.
        parts[0].Id = 5;
        foreach (var part in parts) part.NodeIds = new[] { 0 };

        var data = Builder.GetLevelData();
        Assert.Equal(new[] { 23, 34, 999999 }, data.RankLimits);
        Assert.Equal(new[] { 1, 5 }, data.Parts.Select(p => p.Id));
    }

    [Fact]
    public void ABigLevelHintsFromThePartsSolutionsThenTheNextPartsEnterStar()
    {
        var game = Play(2);
        game.Execute("skip");
        game.Execute("wait 1");
        // At star 4 every part 0 solution has ended, since they all end at 4. The hint therefore
        // points to star 5, where part 1's solutions start, and from star 5 it follows part 1's
        // solutions to star 6.
        Walk(game, "0,1,2,3,2,4");
        game.Execute("hint");
        Assert.True(Hinted(5));
        game.Execute("click 5");
        game.Execute("hint");
        Assert.True(Hinted(6));
    }
}
