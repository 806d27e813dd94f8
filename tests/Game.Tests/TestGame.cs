using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host, in a data folder of its own and with a seeded Random, and
/// runs the host's typed commands as a player would.
/// </summary>
public sealed class TestGame : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter console = Console.Out;
    public readonly StringWriter Log = new StringWriter();

    public TestGame(int seed = 1, Action<TestGame> beforeStart = null)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Console.SetOut(Log);
        GameHost.Out = Log;
        UnityEngine.Random.InitState(seed);
        beforeStart?.Invoke(this);
        GameHost.Start();
    }

    /// <summary> Runs the commands and returns what the game printed meanwhile. </summary>
    public string Run(params string[] commands)
    {
        int from = Log.GetStringBuilder().Length;
        foreach (string command in commands)
            GameHost.Run(command);
        return Log.ToString().Substring(from);
    }

    public string Screen() { return Run("screen"); }

    public static GameObject Find(string name) { return GameHost.Find(name); }

    public static T Find<T>(string name) where T : Component { return GameHost.Find(name).GetComponent<T>(); }

    public static GameManager Game { get { return GameManager.instance; } }

    public static PlayerController Player { get { return GameManager.instance.playerController; } }

    /// <summary> Marks both tutorials as done, so the game starts without them. </summary>
    public static void SkipTutorials()
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("Tutorial1", true);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("Tutorial2", true);
    }

    /// <summary> A flag or number stored as the game stores it. </summary>
    public static void Pref(string key, int value) { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(key, value); }

    public void Dispose()
    {
        Engine.Shutdown();
        Engine.Reset();
        Console.SetOut(console);
        GameHost.Out = console;
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}
