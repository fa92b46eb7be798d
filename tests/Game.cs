using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        RestoreStatics();
        Settings.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Settings.PersistentDataPath);
        Engine.Reset();
        UnityEngine.Random.InitState(1);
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

    #region Statics

    private static readonly List<(FieldInfo field, object value, object[] items)> statics = new List<(FieldInfo, object, object[])>();

    /// <summary>
    /// Each test is a new start of the program: the game's static fields (events the old scene's objects
    /// subscribed to, singletons, lists) go back to what they held before the first scene was loaded.
    /// </summary>
    private static void RestoreStatics()
    {
        if (statics.Count == 0)
        {
            foreach (Type type in typeof(GameScene).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsLiteral)
                    {
                        continue;
                    }
                    object value = field.GetValue(null);
                    object[] items = value is IList || value is IDictionary ? ((IEnumerable)value).Cast<object>().ToArray() : null;
                    statics.Add((field, value, items));
                }
            }
            return;
        }
        foreach (var (field, value, items) in statics)
        {
            if (!field.IsInitOnly)
            {
                field.SetValue(null, value);
            }
            if (value is IList list && !list.IsFixedSize)
            {
                list.Clear();
                foreach (object item in items)
                {
                    list.Add(item);
                }
            }
            else if (value is IDictionary dictionary)
            {
                dictionary.Clear();
                foreach (DictionaryEntry entry in items)
                {
                    dictionary[entry.Key] = entry.Value;
                }
            }
        }
    }

    #endregion
}
