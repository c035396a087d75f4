// Shared start for the tests: a fresh engine world running the example's scenes, saved data in a temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    const BindingFlags kAny = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static string DataPath;

    public static StatePersister Sp => Toolbox.Instance.statePersister;
    public static UIManager Ui => UnityEngine.Object.FindObjectOfType<UIManager>();
    public static GameManager Gm => Ui.gameManager;
    public static List<List<EnemyController>> Lanes => Get<List<List<EnemyController>>>(Gm, "_arrayOfDirections");

    // Splash scene, then "Main" as NextSceneLoader loads it; tutorialPassed is set before the scripts start.
    public static void Start(bool tutorialPassed = true)
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Load(tutorialPassed);
    }

    // The app quit and started again on the same saved data; servers sets up the stand-ins' state first.
    public static void Restart(Action servers = null)
    {
        EngineHost.Quit();
        Load(true, servers);
    }

    static void Load(bool tutorialPassed, Action servers = null)
    {
        EngineHost.Reset();
        EngineHost.Echo = false;
        EngineHost.PersistentDataPath = DataPath;
        servers?.Invoke();
        MainScene.Register();
        EngineHost.LoadScene("Splash");
        for (int i = 0; i < 120 && UnityEngine.Object.FindObjectOfType<StatePersister>() == null; i++)
        {
            EngineHost.Frame();
        }
        UnityEngine.Object.FindObjectOfType<StatePersister>().tutorialPassed = tutorialPassed;
        EngineHost.Run(0.5f);
    }

    public static void Do(string command, string arg = "")
    {
        Program.Command(command, arg);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, kAny).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, kAny).SetValue(target, value);
    }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, kAny).Invoke(target, args);
    }

    // An enemy of the round placed at slot 0 of its lane, as a turn does.
    public static EnemyController Place(EnemyController.EnemyDirection lane)
    {
        return (EnemyController)Call(Gm, "PlaceEnemyAt", lane, false);
    }

    public static void NoExceptions()
    {
        Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
    }
}
