using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's singletons live once per process, so every test runs in this one collection.
[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection
{
}

/// <summary>
/// Loads the example's scene afresh and plays typed commands, as a user of the example would.
/// </summary>
public static class Play
{
    public static readonly StringWriter Log = new StringWriter();

    static Play()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", NewFolder());
        Console.SetOut(Log);
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ballmerge-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static PlayerInfo Info
    {
        get { return Singleton2<GameData>.Instance.PlayerInfo; }
    }

    public static BattleManager Battle
    {
        get { return MonoSingleton<BattleManager>.Instance; }
    }

    // Save values and ball levels are set after this and before the first command.
    public static void Load()
    {
        Singleton2<CubeManager>.Instance.CleanAllCube();
        Log.GetStringBuilder().Clear();
        Scene.Build();
    }

    // Every ball dropped from now on has this level.
    public static void Levels(int level)
    {
        Battle.numMin = level;
        Battle.numMax = level + 1;
    }

    public static string Do(params string[] commands)
    {
        return string.Join("\n", commands.Select(Host.Do));
    }

    public static string Show()
    {
        return Host.Do("show");
    }

    public static List<Cube> Balls
    {
        get { return Singleton2<CubeManager>.Instance.GetCubeList().Where(c => c.gameObject.activeInHierarchy).ToList(); }
    }

    // Balls in play, not the one waiting at the top.
    public static List<Cube> Dropped
    {
        get { return Balls.Where(c => !c.rbody.isKinematic).ToList(); }
    }

    // Runs the example as its own process, with its save folder and typed commands.
    public static string Run(string folder, string commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "Example.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["PERSISTENT_DATA_PATH"] = folder;
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(commands);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
