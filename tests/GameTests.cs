/*
 * Plays the game through GameConsole commands (level, continue, click, hint, wait, esc, skip,
 * menu) and checks the returned screen text together with the resulting GameLevelManager, camera,
 * player profile and PlayerPrefs. Play from TestScene opens a level with levels up to 3 unlocked
 * and continues past its opening screen. The first test and the lock test use a bare GameConsole
 * so that the menu's own unlock rules apply. wait advances the game clock by the given seconds, so
 * timers, camera moves and end screens are read after it.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The game's jobs, through the example's scenes and commands.</summary>
public class GameTests : TestScene
{
    [Fact]
    public void Level1FromTheMenuToAWinIsSavedForTheNextStart()
    {
        var game = new GameConsole();
        // Level 1 opens on its tutorial screen in the PAUSED state, so continue is needed before
        // clicks and hints count.
        Assert.Contains("Tutorial", game.Execute("level 1"));
        Assert.Equal(GameState.PAUSED, Level.State);
        game.Execute("continue");
        Assert.Equal(GameState.STARTED, Level.State);
        game.Execute("hint");
        Assert.True(Hinted(1));
        Walk(game, Level.LvlData.Solutions[0].Solutions[0]);
        // The end screen is read after two seconds of game time.
        string screen = game.Execute("wait 2");

        Assert.Equal(GameEndReason.SUCCESS, Level.EndReason);
        Assert.Equal(Level.LvlData.FinalCameraPosition, Camera.main.transform.position);
        // On a first win the best time equals the run's own time, so ActualTime appears twice.
        Assert.Contains("Level complete! Rank: 3  Time: " + Level.ActualTime + "  Best time: " + Level.ActualTime, screen);
        Assert.Contains("final picture: " + Level.LvlData.FinalGraph.Edges.Length + " lines", screen);
        int time = Level.ActualTime;
        // Dropping the PlayerManager instance makes the checks below read the profile back from
        // what the win saved.
        Restart();
        // Level 3 is still locked, so the menu shows the saved stars and shows that the win
        // unlocked level 2.
        Assert.Contains("Stars: 3  Unlocked up to level 2", new GameConsole().Execute("level 3"));
        Assert.Equal(2, PlayerManager.Instance.Profile.HintsCount);
        // The best time is stored under PLAYER_TIME_ followed by the level id and survives the
        // restart.
        Assert.Equal(time, PlayerPrefs.GetInt("PLAYER_TIME_1"));
    }

    [Fact]
    public void OneVisitTooManyDestroysTheStarThenBackToTheMenu()
    {
        var game = Play(1);
        // Walk skips the starting star 0, so this clicks stars 3, 1 and 3, and the second visit to
        // star 3 is the one too many.
        Walk(game, "0,3,1,3");
        string screen = game.Execute("wait 1");
        Assert.Contains("A star was destroyed!", screen);
        Assert.DoesNotContain("star 0:", screen);
        Assert.Equal(GameEndReason.STAR_DESTROYED, Level.EndReason);

        game.Execute("menu");
        Assert.NotNull(Object.FindObjectOfType<MainMenuManager>());
        // Going back to the menu leaves no GameLevelManager in the scene.
        Assert.Null(Level);
    }

    [Fact]
    public void EscapePausesTheClockAndResumesIt()
    {
        var game = Play(1);
        game.Execute("wait 1");
        Assert.Contains("Paused", game.Execute("esc"));
        game.Execute("wait 2");
        game.Execute("click 1");
        // Trace: wait 1 makes the time 1, and the pause holds it at 1 through wait 2 while the
        // click is ignored. After esc resumes the game, wait 2 brings the time to 3.
        Assert.Equal(1, Level.ActualTime);
        Assert.Equal(0, Level.ActualNodeId);

        Assert.DoesNotContain("Paused", game.Execute("esc"));
        game.Execute("wait 2");
        Assert.Equal(3, Level.ActualTime);
    }

    [Fact]
    public void WithNoHintsLeftTheHintButtonPlaysAnAdThatRewardsOnlyWhenFinished()
    {
        var game = Play(1);
        PlayerManager.Instance.Profile.HintsCount = 0;
        // NextResult sets how the next ad ends. A skipped ad grants nothing, and a finished one
        // grants Constants.HintRewardForAd. Either way the game goes back to STARTED, and the
        // reward lights no star.
        Advertisement.NextResult = ShowResult.Skipped;
        game.Execute("hint");
        Assert.Equal(0, PlayerManager.Instance.Profile.HintsCount);
        Assert.Equal(GameState.STARTED, Level.State);

        Advertisement.NextResult = ShowResult.Finished;
        Assert.Contains("Hints: " + Constants.HintRewardForAd, game.Execute("hint"));
        Assert.Equal(GameState.STARTED, Level.State);
        Assert.DoesNotContain(Level.Graph.NodeComponents.Keys, Hinted);
    }

    [Fact]
    public void AClickOnAStarThatIsNotANeighbourDoesNothing()
    {
        var game = Play(1);
        // In level 1, star 2 is not next to star 0, so the player stays on 0 and the visit count
        // stays at the starting visit of 1.
        Assert.Contains("player on star 0", game.Execute("click 2"));
        Assert.Equal(1, Level.VisitCount);
    }

    [Fact]
    public void ALockedLevelStaysShutAndAnUnlockedOneOpens()
    {
        var game = new GameConsole();
        // A fresh profile opens only level 1: level 2 leaves no level manager, and level 4 has no
        // data.
        game.Execute("level 2");
        Assert.Null(Level);
        Assert.StartsWith("no level 4", game.Execute("level 4"));
        game.Execute("level 1");
        Assert.Equal(1, Level.LvlData.Id);
    }

    [Fact]
    public void BigLevelTourSkipThenTheSecondPartOpensAndTheCameraMovesThere()
    {
        var game = Play(2);
        Assert.Contains("Skip preview", game.Execute("wait 0.5"));
        // Half a second into level 2's opening tour the camera is at (4, 1.5, -10) and the skip
        // button is shown.
        Assert.Equal(new Vector3(4, 1.5f, -10), Camera.main.transform.position);
        game.Execute("skip");
        Assert.DoesNotContain("Skip preview", game.Execute("wait 1"));
        Assert.Equal(GameState.STARTED, Level.State);
        Assert.Equal(new Vector3(-4, 0, -10), Camera.main.transform.position);

        Walk(game, "0,1,2,3,2");
        // Star 5 stays locked until enough moves are made. The click on star 4 counts its label
        // down to 1 and unlocks it, and entering star 5 moves the camera back to (4, 1.5, -10).
        Assert.True(Star(5).IsLocked());
        Assert.Contains("star 5: 1", game.Execute("click 4"));
        Assert.False(Star(5).IsLocked());
        game.Execute("click 5");
        game.Execute("wait 2");
        Assert.Equal(new Vector3(4, 1.5f, -10), Camera.main.transform.position);
    }
}
