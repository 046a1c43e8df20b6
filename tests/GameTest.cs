using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-ins keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh, as example/ does, with its own save folder, and reads what it logs.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string SaveFolder = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Console.SetOut(Log);
        GameScenes.Start(SaveFolder);
    }

    public void Dispose() => Directory.Delete(SaveFolder, true);

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 10000 && !condition(); i++) Engine.Frame();
        Assert.True(condition());
    }

    protected static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string TextOf(string name) => Get<Text>(name).text;
    protected static bool Active(string name) => Find(name).activeInHierarchy;
    protected static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    protected static void Named(string name) => Run("type UsernameField " + name, "click SaveButton");

    /// <summary>Play, a second player, and the countdown to the round's scene.</summary>
    protected static void StartRound()
    {
        Named("Alice");
        Run("click Play", "wait 0.1", "join Bob");
        Until(() => Engine.Scene == "GamePlay");
    }
}
