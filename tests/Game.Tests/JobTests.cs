/*
 * Plays the game through a freshly built scene and typed host commands, one test for each gameplay
 * job. Each test sets save values and ball levels right after Play.Load, moves time on with "wait"
 * commands, then checks the "show" text, the captured log or the live objects. Drop and Held carry
 * most tests: Drop releases the waiting ball and picks the next ball's level, and Held finds the
 * one ball waiting at the top. The "game" collection keeps these tests from running in parallel,
 * since they share the singletons.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, played through the example's scene with its commands.
/// </summary>
[Collection("game")]
public class JobTests
{
    // Drops the waiting ball where it is, sets the level of the ball after it, lets it settle.
    private static void Drop(int next, float settle = 2)
    {
        Play.Do("press 300", "release");
        // Set after the release, so the ball just let go keeps its level and only the ball spawned
        // next takes next; NoRoomForTheNextBallFails relies on this to get a held level 21 ball.
        Play.Levels(next);
        Play.Do("wait " + settle);
    }

    private static Cube Held()
    {
        // Single throws unless exactly one ball matches; the exact height check passes over any
        // other kinematic ball and keeps only the one at the spawn origin's height.
        return Object.FindObjectsOfType<Cube>().Single(c => c.rbody != null && c.rbody.isKinematic && c.transform.position.y == Play.Battle.map1.origin.position.y);
    }

    [Fact]
    public void LaunchShowsTheSaveAndAWaitingBall()
    {
        Play.Load();
        // Load clears the log first, so these lines come from this scene build.
        Assert.Contains("ad: splash", Play.Log.ToString());
        Assert.Contains("ad: banner", Play.Log.ToString());
        PlayerInfo info = Play.Info;
        (info.Score, info.BestScore, info.Grade, info.Exp, info.Level, info.SmokeBallCount, info.HeavyBallCount) = (3, 7, 2, 3, 2, 0, 2);
        string show = Play.Do("wait 1", "show");
        Assert.Contains("score 3  best 7  grade 2 -> 3  bar 0.20  gold " + info.Gold, show);
        Assert.Contains("smoke AD  heavy X2", show);
        Assert.Contains("barrier: level 9 ball_512_color closed", show);
        // No level range was set, so the regex lets the waiting ball be level 1 or 2; it waits at
        // x 0, height 8.
        Assert.Matches("held ball: level [12] ball_[24]_color at \\(0.00, 8.00", show);
    }

    [Fact]
    public void SavesAreCreatedReadBackOrReplaced()
    {
        // A missing file and a zero-length file both get a new save with 100 gold, version 0.5 is
        // read back with its 55 gold, and version 0.4 is replaced by a new save with 100 gold.
        foreach ((string save, string gold) in new[] { (null, "100"), ("0.5", "55"), ("0.4", "100"), ("", "100") })
        {
            string folder = Play.NewFolder();
            string file = Path.Combine(folder, "persistentInfo.json");
            if (save != null)
            {
                File.WriteAllText(file, save.Length == 0 ? "" : "{\"FileVersion\":" + save + ",\"Gold\":55,\"Grade\":1,\"Level\":1}");
            }
            // A separate process reads PERSISTENT_DATA_PATH at its own start, while this process
            // fixed its folder once in Play's static constructor.
            string output = Play.Run(folder, "wait 1\nshow\n");
            Assert.Contains("gold " + gold + "\n", output);
            Assert.Contains("\"Gold\":" + gold + ",", File.ReadAllText(file));
            Assert.Contains("\"FileVersion\":0.5,", File.ReadAllText(file));
        }
    }

    [Fact]
    public void AimMovesTheBallWithinTheWallsAndReleaseDropsIt()
    {
        Play.Load();
        Play.Levels(1);
        Play.Do("wait 0.5", "press 300");
        Cube ball = Held();
        Assert.True(Play.Battle.indicate.gameObject.activeSelf);
        Play.Do("drag 420");
        Assert.Equal(1f, ball.transform.position.x, 3);
        Assert.Equal(1f, Play.Battle.indicate.position.x, 3);
        Play.Do("drag 900");
        // The far drag to 900 leaves the ball at 1.9, so the aim is bounded.
        Assert.Equal(1.9f, ball.transform.position.x, 3);
        Play.Do("release", "wait 0.3");
        Assert.False(ball.rbody.isKinematic);
        Assert.True(ball.transform.position.y < 8);
        Assert.False(Play.Battle.indicate.gameObject.activeSelf);
        Assert.DoesNotContain("held", Play.Show());
        Play.Do("wait 0.15");
        // A new ball is waiting at the top 0.45 seconds after release.
        Assert.NotSame(ball, Held());
    }

    [Fact]
    public void ABallOverABallOfAnotherLevelIsNotReleased()
    {
        Play.Load();
        Play.Levels(16);
        Play.Do("wait 0.5");
        // Only 0.45 seconds after it falls, the level-16 ball is still near the top, so this
        // release is refused and the level-15 ball stays held.
        Drop(15, 0.45f);
        Play.Do("press 300", "release", "wait 0.1");
        Cube held = Held();
        Assert.Equal(15, held.levelNum);
        Play.Do("wait 2", "press 300", "release", "wait 0.1");
        Assert.False(held.rbody.isKinematic);
    }

    [Fact]
    public void TwoBallsOfOneLevelMerge()
    {
        Play.Load();
        (Play.Info.Score, Play.Info.BestScore, Play.Info.Exp, Play.Info.Grade) = (5, 5, 0, 1);
        Play.Levels(1);
        Play.Do("wait 0.5");
        Drop(1);
        Play.Do("press 300", "release");
        // Polls for at most 60 steps of 0.05 seconds and stops as soon as a level 2 ball exists.
        for (int i = 0; i < 60 && !Play.Balls.Any(c => c.levelNum == 2); i++)
        {
            Play.Do("wait 0.05");
        }
        Cube merged = Play.Balls.Single(c => c.levelNum == 2);
        Assert.NotEmpty(Object.FindObjectsOfType<DestroyMe>());
        Assert.Contains("sound: ball_boom", Play.Log.ToString());
        string show = Play.Do("wait 1", "show");
        // The merge adds 1 to the score, best follows it, and Exp 1 at grade 1 shows a bar of
        // 0.10.
        Assert.Contains("score 6  best 6  grade 1 -> 2  bar 0.10", show);
        Assert.Contains("ball: level 2 ball_4_color", show);
        Assert.Equal(Play.Battle.GetColor(2), merged.GetComponent<MeshRenderer>().materials[1].color);
        PlayerInfo saved = Singleton2<StaticData>.Instance.LoadPlayerInfo(Singleton2<StaticData>.Instance.ArchiveFilePath);
        Assert.Equal((6, 6, 1), (saved.Score, saved.BestScore, saved.Exp));
    }

    [Fact]
    public void EnoughExperienceRaisesTheGrade()
    {
        Play.Load();
        (Play.Info.Grade, Play.Info.Exp) = (1, Singleton2<StaticData>.Instance.GetScore(1) - 1);
        Play.Levels(1);
        Play.Do("wait 0.5");
        Drop(1);
        Play.Do("press 300", "release");
        for (int i = 0; i < 60 && !Play.Battle.isPause; i++)
        {
            Play.Do("wait 0.05");
        }
        string show = Play.Show();
        // Exp one short of GetScore(1), plus one merge, lifts grade 1 to 2, and the bar restarts
        // at 0.00.
        Assert.Contains("grade 2 -> 3  bar 0.00", show);
        Assert.Contains("panels: GamePanel, OverPanel (victory)", show);
        // Button.Click refuses while the button is inactive, disabled or under a CanvasGroup that
        // doesn't block raycasts, so bg answers only once the hint shows two seconds later.
        Assert.Equal("bg takes no click now", Play.Do("click bg"));
        Assert.Contains("OverPanel (hint)", Play.Do("wait 2", "show"));
        Play.Do("click bg");
        Assert.Contains("panels: GamePanel\n", Play.Show());
        Assert.False(Play.Battle.isPause);
    }

    [Theory]
    [InlineData("adBtn")]
    [InlineData("giveUp")]
    public void NoRoomForTheNextBallFails(string choice)
    {
        Play.Load();
        Play.Info.Level = 30;
        Play.Levels(20);
        // A ball this big, still near the top, leaves no room for the next one.
        Play.Do("wait 0.5");
        Drop(21, 0.5f);
        Assert.Contains("OverPanel (failure)", Play.Show());
        Assert.Contains("OverPanel (adBtn, giveUp)", Play.Do("wait 2", "show"));
        int score = Play.Info.Score;
        Play.Do("click " + choice);
        string show = Play.Do("wait 0.5", "show");
        Assert.Contains("panels: GamePanel\n", show);
        Assert.Empty(Play.Dropped);
        Assert.Contains("held ball: level 21", show);
        // Either choice clears the dropped balls and keeps the level and the score as they were.
        Assert.Equal((30, score), (Play.Info.Level, Play.Info.Score));
    }

    [Fact]
    public void ABallOfTheBarriersLevelOpensItToTheNextScene()
    {
        Play.Load();
        Play.Info.Level = 1;
        Play.Levels(1);
        Play.Do("wait 0.5", "press 300", "drag 120", "release");
        Play.Levels(8);
        Play.Do("wait 2");
        Cube small = Play.Dropped.Single();
        Drop(8);
        Assert.True(Play.Battle.isPause);
        Play.Do("wait 2");
        Assert.Equal(2, Singleton2<StaticData>.Instance.LoadPlayerInfo(Singleton2<StaticData>.Instance.ArchiveFilePath).Level);
        Assert.True(Play.Battle.map1.upAisle.gameObject.activeSelf);
        string show = Play.Do("wait 3", "show");
        // After three more seconds the camera sits at y -9.80 and the waiting ball at y -4.80,
        // 12.8 below its old height of 8, with a new closed barrier.
        Assert.Contains("camera y -9.80", show);
        Assert.Contains("barrier: level 9 ball_512_color closed", show);
        Assert.Contains("held ball: level 8 ball_256_color at (0.00, -4.80", show);
        Assert.DoesNotContain("level 8 ball_256_color at (0.00, -2", show);
        Assert.True(small.transform.position.y < -12.8f);
        Assert.Single(Object.FindObjectsOfType<SceneObjItem>());
        Assert.True(Play.Battle.map1.upWall.gameObject.activeSelf);
        Assert.False(Play.Battle.isPause);
    }

    [Fact]
    public void TheSmokeBallUpgradesTheBallItHits()
    {
        Play.Load();
        Play.Info.SmokeBallCount = 1;
        Play.Levels(1);
        Play.Do("wait 0.5");
        Drop(1);
        // Using the one smoke ball leaves a count of zero, shown as AD, and puts a level 0 joker
        // in hand.
        string show = Play.Do("click leftProp", "show");
        Assert.Contains("smoke AD", show);
        Assert.Contains("held joker: level 0", show);
        Play.Do("press 300", "release", "wait 2");
        Assert.Equal(2, Play.Dropped.Single().levelNum);
        Assert.DoesNotContain("joker", Play.Show());
        // Clicking at zero plays the rewarded ad and grants one smoke ball.
        Assert.Contains("smoke X1", Play.Do("click leftProp", "show"));
        Assert.Contains("ad: rewarded dj_video", Play.Log.ToString());
    }

    [Fact]
    public void TheShuffleBallPushesTheBallsApart()
    {
        Play.Load();
        (Play.Info.HeavyBallCount, Play.Info.Level) = (2, 30);
        // A pile high enough for the shuffle ball to reach within its second.
        Play.Levels(16);
        Play.Do("wait 0.5");
        Drop(15);
        Drop(14);
        Drop(13);
        // The first Drop(1) releases the level-13 ball and the second releases the only dropped
        // level-1 ball, while another level-1 ball waits.
        Drop(1);
        Drop(1);
        Cube ball = Play.Dropped.Single(c => c.levelNum == 1);
        Assert.Contains("heavy X1", Play.Do("click rightProp", "show"));
        Play.Do("press 300", "drag 340", "release", "wait 0.85");
        Assert.DoesNotContain("shuffle", Play.Show());
        // Within 0.85 seconds the shuffle ball is gone and the level-1 ball has been pushed left
        // of -0.2.
        Assert.True(ball.transform.position.x < -0.2f);
        // A second one taken within the first one's second stays in hand.
        Assert.Contains("held shuffle ball", Play.Do("click rightProp", "wait 0.5", "show"));
    }

    [Fact]
    public void RestartAsksFirstThenRestartsTheLevel()
    {
        Play.Load();
        Play.Levels(1);
        Play.Do("wait 0.5");
        Drop(1);
        Assert.Contains("panels: GamePanel, ReopenPanel", Play.Do("click startAgainBtn", "show"));
        Assert.True(Play.Battle.isPause);
        Play.Do("click backBtn");
        Assert.False(Play.Battle.isPause);
        Assert.Single(Play.Dropped);
        // Confirming shows an interstitial ad, clears the dropped balls and leaves a level-1 ball
        // waiting.
        Play.Do("click startAgainBtn", "click confirm");
        Assert.Contains("ad: interstitial restart_game", Play.Log.ToString());
        string show = Play.Show();
        Assert.Contains("panels: GamePanel\n", show);
        Assert.Empty(Play.Dropped);
        Assert.Contains("held ball: level 1", show);
        Play.Do("press 300", "release", "wait 0.5");
        Assert.Single(Play.Dropped);
    }

    [Fact]
    public void SettingsPauseUntilClosed()
    {
        Play.Load();
        Assert.Contains("panels: GamePanel, SetPanel", Play.Do("wait 0.5", "click setBtn", "show"));
        Play.Do("press 300", "release", "wait 0.5");
        Assert.Empty(Play.Dropped);
        Play.Do("click close");
        Assert.Contains("panels: GamePanel\n", Play.Show());
        Play.Do("press 300", "release", "wait 0.5");
        Assert.Single(Play.Dropped);
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        string output = Play.Run(Play.NewFolder(), "wait 0.5\nkey escape\npress 300\nrelease\nwait 0.5\nshow\nclick no\nshow\nkey escape\nclick yes\nshow\n");
        Assert.Contains("ad: interstitial exit_game", output);
        string[] shows = output.Split("score ").Skip(1).ToArray();
        // Three show commands give only two answers, because nothing answers the show after yes.
        Assert.Equal(2, shows.Length);
        Assert.Contains("panels: GamePanel, ExitPanel\n", shows[0]);
        Assert.Contains("held ball", shows[0]);
        Assert.DoesNotContain("\nball:", shows[0]);
        Assert.Contains("panels: GamePanel\n", shows[1]);
    }
}
