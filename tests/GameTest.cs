using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh in a folder of its own, with unpaced frames, and drives it
/// with the example's commands; the log is captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    private readonly string _folder = Directory.CreateTempSubdirectory("game-test").FullName;
    protected readonly StringWriter Log = new StringWriter();
    protected Host Host;

    protected GameTest()
    {
        Directory.SetCurrentDirectory(_folder);
        Console.SetOut(Log);
        Engine.Paced = false;
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Starts the game, after writing the given saved prefs.</summary>
    protected Host Start(params (string Key, object Value)[] prefs)
    {
        Engine.Restart();
        foreach (var (key, value) in prefs)
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, value.ToString());
        PlayerPrefs.Save();
        return Host = new Host();
    }

    protected void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
    }

    protected string Show() => Host.Show();

    /// <summary>Starts a run, plays the given seconds and crashes into an obstacle.</summary>
    protected void PlayAndCrash(float seconds = 2) => Run("drag 100", "wait " + seconds, "hit obstacle", "wait 1");

    protected static GameObject Find(string name) => Engine._objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    public void Dispose()
    {
        Console.SetOut(_console);
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(_folder, true);
        Assert.Empty(Engine.Errors);
    }
}
