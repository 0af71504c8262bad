using System;
using System.IO;
using System.Linq;
using TaxiHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the program as a player starts it: temporary data and services folders, the host's
/// session and its commands, the printed screen. Script exceptions fail the test.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string Data, Services;
    readonly bool ownData, ownServices;
    readonly Session session;

    public Game(string data = null, string services = null, string player = "Player", int seed = 1)
    {
        ownData = data == null;
        ownServices = services == null;
        Data = data ?? NewFolder();
        Services = services ?? NewFolder();
        session = new Session(Data, Services, player);
        UnityEngine.Random.InitState(seed);
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "taxi-tests", Guid.NewGuid().ToString("N"))).FullName;
    }

    public void Run(params string[] lines)
    {
        foreach (string line in lines)
            session.Run(line);
    }

    public string Screen { get { return Session.Screen(); } }

    public string Text(string name)
    {
        return Session.Find(name).GetComponent<UILabel>().text;
    }

    public T Get<T>(string name) where T : Component
    {
        return Session.Find(name).GetComponent<T>();
    }

    /// <summary>The title's button, then the loading time of the town.</summary>
    public Game Town()
    {
        Run("click Start", "frames 240");
        return this;
    }

    /// <summary>Play from the menu; the first run's tutorial is read through.</summary>
    public Game NewRun()
    {
        Run("click Play", "frames 30");
        while (Session.Find("TutorialPanel").activeInHierarchy)
            Run("click TutorialNext");
        return this;
    }

    public bool Printed(string part)
    {
        return EngineHost.Printed.Any(l => l.Contains(part));
    }

    public void Dispose()
    {
        var errors = EngineHost.Errors.ToList();
        if (ownData)
            Directory.Delete(Data, true);
        if (ownServices)
            Directory.Delete(Services, true);
        Assert.Empty(errors);
    }
}
