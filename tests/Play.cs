using System;
using System.Diagnostics;
using System.IO;
using LanreBex;
using UniRx.Async;
using Xunit;

/// <summary>What the test classes share: a game on a data folder, frames until a condition or a task, a tap on a map cell.
/// (Not named Game: a type of that name would hide the namespace Game.Managers that ShopTests uses.)</summary>
internal static class Play
{
    internal static string NewDir() => Directory.CreateTempSubdirectory("game").FullName;

    /// <summary>Starts a game on dir.</summary>
    internal static Main Start(string dir, out Player p)
    {
        p = new Player(dir);
        p.Start();
        return EnterManager.main;
    }

    /// <summary>Starts a new game in a new data folder.</summary>
    internal static Main Start(out Player p) => Start(NewDir(), out p);

    /// <summary>Starts the game on dir again, 10 frames on.</summary>
    internal static Player Restart(string dir)
    {
        Start(dir, out var p);
        p.Frames(10);
        return p;
    }

    /// <summary>A new game saved past its tutorial at the shrine level given, then started again on that save.</summary>
    internal static Player AfterTutorial(out string dir, int level = 1)
    {
        dir = NewDir();
        Start(dir, out _);
        TutorialManager.tutorialStep = TutorialManager.STEP_ALL_FINISHED;
        FlagManager.SetTutorialStep(TutorialManager.STEP_ALL_FINISHED);
        FlagManager.CheckAndSaveSync();
        BaseInfoManager.SetLevel(level);
        BaseInfoManager.CheckAndSaveSync();
        return Restart(dir);
    }

    /// <summary>
    /// Runs frames until cond holds, and asserts that it does: at most seconds of game time, and at least
    /// 5 s of the clock when it does not (saves and loads complete on the clock, not by frames).
    /// </summary>
    internal static void Until(Player p, Func<bool> cond, int seconds = 67)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 0; !cond() && (i < seconds * 60 || clock.ElapsedMilliseconds < 5000); i++) p.Frames(1);
        Assert.True(cond());
    }

    /// <summary>Runs frames until the task is done, then returns or throws as it did.</summary>
    internal static void Run(Player p, UniTask task)
    {
        var a = task.GetAwaiter();
        Until(p, () => a.IsCompleted, 10);
        a.GetResult();
    }

    internal static T Run<T>(Player p, UniTask<T> task)
    {
        var a = task.GetAwaiter();
        Until(p, () => a.IsCompleted, 10);
        return a.GetResult();
    }

    /// <summary>A tap on the screen point over map cell (x, y, z), then the frames given.</summary>
    internal static void Tap(Player p, Main main, int x, int y, int z, int frames = 0)
    {
        var w = Main.MapToWorld(x, y, z, 0);
        var c = main.mainCamera.transform.position;
        p.Tap(540 + (w.x - c.x) * main.pixelsPerUnit, 960 + (w.y - c.y) * main.pixelsPerUnit);
        p.Frames(frames);
    }

    /// <summary>A click on the active object NAME (it must exist), then the frames given.</summary>
    internal static void Click(Player p, string name, int frames = 15)
    {
        Assert.True(p.Click(name), name);
        p.Frames(frames);
    }

    internal static void Put(Main main, string key, int x, int y, int z, int pbi = 0) => main.PutMapObject(MapObjects.mapObjects[key], x, y, z, 0, pbi);
}
