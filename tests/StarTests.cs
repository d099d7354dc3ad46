/*
 * Checks how stars behave: visit counting against VisitCountRequired and the NotImportant flag,
 * locked stars whose label counts down as the player moves, and a moving star in level 3 that
 * carries the player with it. While the moving star is inside its area edge 3 is lit, and the edge
 * closes again when it leaves. The first test calls NodeComponent directly, and the others go
 * through GameConsole and read the star and edge lines on the returned screen.
 */
using UnityEngine;
using Xunit;

/// <summary>The star's rules (NodeComponent) and the moving stars, through the level scene.</summary>
public class StarTests : TestScene
{
    [Fact]
    public void AStarIsFilledAtItsCountAndExceededOneVisitPast()
    {
        Play(1);
        var star = Star(1);
        // Star 1 of level 1 needs two visits: after one it is not filled, after two it is filled,
        // and a third both exceeds it and unfills it.
        star.VisitNode();
        Assert.False(star.IsAllRequirementsFilled());
        star.VisitNode();
        Assert.True(star.IsAllRequirementsFilled());
        Assert.False(star.IsNodeVisitCountExceded());
        star.VisitNode();
        Assert.True(star.IsNodeVisitCountExceded());
        Assert.False(star.IsAllRequirementsFilled());

        // A NotImportant star with a requirement of 1 counts as filled with no visit at all.
        star.Init(new NodeData { ID = 1, VisitCountRequired = 1, NotImportant = true });
        Assert.True(star.IsAllRequirementsFilled());
        Assert.False(star.IsNodeVisitCountExceded());
    }

    [Fact]
    public void ALockedStarIsRefusedAndItsLabelCountsDown()
    {
        var game = Play(2);
        game.Execute("skip");
        Assert.Contains("star 5: 5 locked", game.Execute("wait 1"));
        Assert.Contains("star 5: 4 locked", game.Execute("click 1"));
        // Walk skips its first id, so only stars 2 and 4 are clicked, which takes the label from 4
        // to 2. The click on the still locked star 5 is refused, and the label stays at 2.
        Walk(game, "1,2,4");
        Assert.Contains("star 5: 2 locked", game.Execute("click 5"));
        Assert.Equal(4, Level.ActualNodeId);
    }

    [Fact]
    public void AMovingStarOpensItsEdgeInsideTheAreaAndCarriesThePlayer()
    {
        var game = Play(3);
        var edge = Level.Graph.Edges[3];
        game.Execute("click 1");
        game.Execute("click 2");
        Vector3 before = Level.Graph.NodeComponents[2].transform.position;
        // Edge 3 is still disabled, so the click on star 3 is refused, while star 2 has moved and
        // the player has moved with it.
        game.Execute("click 3");
        Assert.Equal(2, Level.ActualNodeId);
        Assert.True(edge.Disabled);
        var player = Object.FindObjectOfType<PlayerScript>().transform;
        Assert.Equal(Star(2).transform.position, player.position);
        Assert.NotEqual(before, player.position);

        // After 2.5 seconds the moving star is inside its area and edge 3 is lit. Crossing it wins
        // the level, and 3 seconds later the edge is disabled again.
        Assert.Contains("edge 3: 2-3 lit" + System.Environment.NewLine, game.Execute("wait 2.5"));
        Assert.False(edge.Disabled);
        game.Execute("click 3");
        Assert.Equal(GameEndReason.SUCCESS, Level.EndReason);
        game.Execute("wait 3");
        Assert.True(edge.Disabled);
    }
}
