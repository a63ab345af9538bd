/*
 * Checks the rules the gameplay jobs depend on: when TimerSystem tasks run, how often they repeat,
 * how tasks are replaced and deleted by id, which ids are handed out, and how StaticData saves and
 * loads a PlayerInfo. The timer tests get the timer after a scene reload and move time only with
 * Play's wait command, so each expected count is read against those waits.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// The rules the jobs rest on: the timer system and the save file.
/// </summary>
[Collection("game")]
public class RuleTests
{
    /// <summary>
    /// Reloads the scene before returning the TimerSystem singleton that the tasks are added to.
    /// </summary>
    private static TimerSystem Timer()
    {
        Play.Load();
        return MonoSingleton<TimerSystem>.Instance;
    }

    /// <summary>
    /// Each row is one second written in its unit, so a single-run task is not yet due at 0.95
    /// seconds, is due by 1.05 and does not run again.
    /// </summary>
    [Theory]
    [InlineData(1000f, PETimeUnity.MillisSecond)]
    [InlineData(1f, PETimeUnity.Second)]
    [InlineData(1f / 60, PETimeUnity.Minute)]
    [InlineData(1f / 3600, PETimeUnity.Hour)]
    [InlineData(1f / 86400, PETimeUnity.Day)]
    public void TimeTasksFallDueAfterTheirDelayInItsUnit(float delay, PETimeUnity unit)
    {
        TimerSystem timer = Timer();
        int runs = 0;
        timer.AddTimeTask(() => runs++, delay, 1, false, unit);
        Play.Do("wait 0.95");
        Assert.Equal(0, runs);
        Play.Do("wait 0.1");
        Assert.Equal(1, runs);
        Play.Do("wait 2");
        Assert.Equal(1, runs);
    }

    [Fact]
    public void TimeTasksRepeatTheirCountAndZeroForEver()
    {
        TimerSystem timer = Timer();
        int three = 0;
        int ever = 0;
        // Count 3 stops after three runs, while count 0 keeps repeating: every 0.5 seconds over
        // 5.1 seconds gives 10.
        timer.AddTimeTask(() => three++, 0.5f, 3);
        timer.AddTimeTask(() => ever++, 0.5f, 0);
        Play.Do("wait 5.1");
        Assert.Equal(3, three);
        Assert.Equal(10, ever);
    }

    [Fact]
    public void TimeTasksAreReplacedAndDeletedByIdOnly()
    {
        TimerSystem timer = Timer();
        List<string> runs = new List<string>();
        int replaced = timer.AddTimeTask(() => runs.Add("old"), 0.5f);
        int deleted = timer.AddTimeTask(() => runs.Add("deleted"), 0.5f);
        // The replaced task keeps its id but takes the new action and the 1-second delay, so
        // nothing runs by 0.6 and only "new" by 1.1; the unknown id 999 makes both calls return
        // false.
        Assert.True(timer.ReplaceTimeTask(replaced, () => runs.Add("new"), 1f));
        Assert.True(timer.DeleteTimeTask(deleted));
        Assert.False(timer.ReplaceTimeTask(999, () => runs.Add("unknown"), 0.1f));
        Assert.False(timer.DeleteTimeTask(999));
        Play.Do("wait 0.6");
        Assert.Empty(runs);
        Play.Do("wait 0.5");
        Assert.Equal(new[] { "new" }, runs);
    }

    [Fact]
    public void ALiveIdIsNotHandedOutAgain()
    {
        TimerSystem timer = Timer();
        int live = timer.AddTimeTask(() => { }, 10f);
        int done = timer.AddTimeTask(() => { }, 0.1f);
        Play.Do("wait 0.2");
        List<int> ids = new List<int>();
        for (int i = 0; i < 5; i++)
        {
            ids.Add(timer.AddFrameTask(() => { }, 100));
        }
        Assert.DoesNotContain(live, ids);
        // The five frame-task ids are all distinct, and none reuses the id of the time task that
        // is still pending.
        Assert.Equal(5 + 1, new HashSet<int>(ids) { live }.Count);
        Assert.NotEqual(live, done);
    }

    [Fact]
    public void FrameTasksRunOnTheirFramesAndCanBeReplacedOrDeleted()
    {
        TimerSystem timer = Timer();
        List<int> frames = new List<int>();
        int start = UnityEngine.Time.frameCount;
        timer.AddFrameTask(() => frames.Add(UnityEngine.Time.frameCount), 3, 2);
        int replaced = timer.AddFrameTask(() => frames.Add(-1), 2);
        int deleted = timer.AddFrameTask(() => frames.Add(-2), 2);
        Assert.True(timer.ReplaceFrameTask(replaced, () => frames.Add(-3), 4));
        Assert.True(timer.DeleteFrameTask(deleted));
        Assert.False(timer.DeleteFrameTask(999));
        Play.Do("wait 0.2");
        // Delay 3 with count 2 runs at start+3 and start+6; the replaced task's new 4-frame delay
        // puts -3 between them, and the deleted task never runs.
        Assert.Equal(new[] { start + 3, -3, start + 6 }, frames);
    }

    [Fact]
    public void ATaskThatDeletesItselfLeavesTheNextOne()
    {
        TimerSystem timer = Timer();
        List<string> runs = new List<string>();
        int time = 0;
        int frame = 0;
        time = timer.AddTimeTask(() => runs.Add("time " + timer.DeleteTimeTask(time)), 0.1f);
        timer.AddTimeTask(() => runs.Add("next time"), 0.1f);
        frame = timer.AddFrameTask(() => runs.Add("frame " + timer.DeleteFrameTask(frame)), 2);
        timer.AddFrameTask(() => runs.Add("next frame"), 2);
        Play.Do("wait 0.2");
        // A task that deletes itself while running gets true, and the task added after it still
        // runs; the expected order has both frame tasks before both time tasks.
        Assert.Equal(new[] { "frame True", "next frame", "time True", "next time" }, runs);
    }

    [Fact]
    public void ThePlayerInfoIsSavedAndLoaded()
    {
        StaticData data = Singleton2<StaticData>.Instance;
        string file = Path.Combine(Play.NewFolder(), "save.json");
        // A missing or empty file loads as null, and a saved record reads back with all nine
        // fields equal.
        Assert.Null(data.LoadPlayerInfo(file));
        File.WriteAllText(file, "");
        Assert.Null(data.LoadPlayerInfo(file));
        data.SavePlayerInfo(file, new PlayerInfo { FileVersion = 0.5f, Gold = 7, Exp = 2, Grade = 3, Level = 4, Score = 50, BestScore = 60, SmokeBallCount = 1, HeavyBallCount = 2 });
        PlayerInfo info = data.LoadPlayerInfo(file);
        Assert.Equal((0.5f, 7, 2, 3, 4, 50, 60, 1, 2), (info.FileVersion, info.Gold, info.Exp, info.Grade, info.Level, info.Score, info.BestScore, info.SmokeBallCount, info.HeavyBallCount));
    }
}
