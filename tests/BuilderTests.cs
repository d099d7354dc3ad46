/*
 * Drives the level builder through BuilderConsole text commands (load, solve, save, id, generate,
 * addnode, addpart) and checks both the printed output and the LevelBuilder found in the scene.
 * Each test loads a shipped level first, because the later commands act on whatever level is
 * loaded. The save test then opens the saved file in the game through Play, so the builder's
 * output and the game's level loading meet in one test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level builder's jobs, through the example's builder scene and commands.</summary>
public class BuilderTests : TestScene
{
    [Fact]
    public void LoadAShippedLevelAndSolveEachPart()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 2");
        // A level id with no file leaves the loaded level in the scene.
        Assert.Contains("edge 500: 4-5", builder.Execute("load 4"));
        string output = builder.Execute("solve");
        // The solve output has one line per level part, and FindSolutionsForAllLevelParts below
        // returns the same results as a list indexed by part.
        Assert.Contains("part 0: Solutions: 2, DeadEnds: 4", output);
        Assert.Contains("part 1: Solutions: 8, DeadEnds: 16", output);

        var solutions = Builder.FindSolutionsForAllLevelParts();
        // A solution is a comma-separated list of star ids: every solution of part 0 must start at
        // star 0 and end at star 4, and every one of part 1 must start at star 5.
        Assert.All(solutions[0].Solutions, s => Assert.Matches("^0,.*,4$", s));
        Assert.All(solutions[1].Solutions, s => Assert.StartsWith("5,", s));
    }

    [Fact]
    public void ASavedLevelIsPlayedToAWinAlongItsFirstSolution()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 1");
        // With id 9 the save writes 9.json under the resources folder, which Play(9, 9) then opens
        // with levels up to 9 unlocked; the finally deletes the file so no later test finds a
        // level 9.
        builder.Execute("id 9");
        string path = Application.dataPath + Constants.ResourcesLevelUrlPart + "9.json";
        try
        {
            Assert.Contains("saved " + path, builder.Execute("save"));
            var game = Play(9, 9);
            // Walking the first solution stored in the saved data must end in SUCCESS, so the
            // builder's solver and the game's win check have to agree.
            Walk(game, Level.LvlData.Solutions[0].Solutions[0]);
            Assert.Equal(GameEndReason.SUCCESS, Level.EndReason);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void GenerateMakesALevelThatTheSolverAccepts()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 2");
        string output = builder.Execute("generate 1");
        // After generate 1, the solver's part at index 1 must be solvable but not trivial: 1 to 20
        // solutions and at least 3 dead ends.
        var part = Builder.FindSolutionsForAllLevelParts()[1];
        Assert.InRange(part.SolutionsCount, 1, 20);
        Assert.True(part.deadEndsCount >= 3);
        // Each star keeps its id on its first label and shows its new visits on the second.
        foreach (var star in Scenes.Get<Transform>(Builder, "_nodesContainer").GetComponentsInChildren<NodeScriptEd>())
        {
            // The trailing newline makes the match exact, so a visits label of 1 cannot be matched
            // by a line that shows 12.
            Assert.Contains($"star {star.Id}: id label {star.Id}, visits label {star.VisitCountRequired}\n", output);
        }
    }

    [Fact]
    public void AddAStarAndAPartWithIdsOneAboveTheLast()
    {
        var builder = new BuilderConsole();
        builder.Execute("load 2");
        // Level 2 is expected to hand out star id 11 and part id 2, and the new part starts with
        // no stars and enter star 0.
        Assert.Contains("star 11: id label 11", builder.Execute("addnode"));
        Assert.Contains("part 2: stars , enter star 0", builder.Execute("addpart"));
    }
}
