using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game's scene on the engine stand-in, as play/ does, with its own save folder.
/// </summary>
public static class Game
{
    /// <summary>
    /// A fresh install: empty save data, then _prepare (e.g. save data a returning player has), then the scene.
    /// </summary>
    public static void Start(Action _prepare = null)
    {
        Settings.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Settings.PersistentDataPath);
        Engine.Reset();
        Log.Echo = false;
        Log.Clear();
        _prepare?.Invoke();
        Engine.LoadScene(GameScene.Build);
        Engine.Run(0.5f);
    }

    /// <summary>A returning player: the tutorial is done, so the splash leads to the main menu.</summary>
    public static void StartReturning(Action _prepare = null)
    {
        Start(() =>
        {
            SaveData.SetFTUEComplete();
            _prepare?.Invoke();
        });
    }

    /// <summary>Runs typed commands, as a player would at the start's prompt; returns what they printed.</summary>
    public static string Do(params string[] _commands)
    {
        return string.Join("\n", _commands.Select(Engine.Command));
    }

    public static string Screen()
    {
        return Engine.Command("screen");
    }

    /// <summary>No exception was thrown by the game's code so far.</summary>
    public static void AssertNoExceptions()
    {
        Assert.True(Log.Exceptions.Count == 0, string.Join("\n", Log.Exceptions.Select(e => e.ToString())));
    }
}
