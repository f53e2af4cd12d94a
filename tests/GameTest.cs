using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on empty saved data, drives the example's scenes as the host does, and fails
/// if a script threw on the way.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Scenes.Install();
        PlayerPrefs.DeleteAll();
        Engine.Errors.Clear();
        Engine.Release();
        SplashScreen.isNormalLevel = true;
        LevelSelectScreen.LevelMode = "";
        LevelSelectScreen.LevelNumber = 0;
        LevelSelectScreen.FuelIsEmpty = LevelSelectScreen.ShowFuelEmpty = LevelSelectScreen.NotEnoughStars = false;
        CameraTouchOrbit.CurrentVehicleIndex = 0;
        HUD.TutorialObjectCounter = 0;
    }

    public void Dispose() => Assert.Empty(Engine.Errors);

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Host.Command(line);
    }

    /// <summary>What the lines print.</summary>
    protected static string Printed(params string[] lines)
    {
        TextWriter before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Do(lines);
        }
        finally
        {
            Console.SetOut(before);
        }
        return output.ToString();
    }

    protected static GameObject Obj(string name) => Engine.Find(name);
    protected static T Get<T>(string name) => Engine.Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<tk2dTextMesh>(name).text;
    protected static bool Shown(string name) => Engine.Find(name).activeInHierarchy;
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
