using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A test of the game as the host runs it: a fresh save folder, the host's start and its commands.</summary>
public abstract class HostTest : IDisposable
{
    protected readonly string saves = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    readonly string home = Environment.GetEnvironmentVariable("HOME");

    protected HostTest()
    {
        // The home folder too (the user's Documents, where the test report goes) is the test's own.
        Environment.SetEnvironmentVariable("HOME", saves);
        Application.persistentDataPath = saves;
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
        EngineHost.printLog = false;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", home);
        Directory.Delete(saves, true);
    }

    /// <summary>Points Application.dataPath at a copy of the shipped data in the test's own folder, for a test that writes it.</summary>
    protected string CopyTheData()
    {
        string data = Path.Combine(saves, "data");
        foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Resources"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(Application.dataPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Application.dataPath = data;
        return data;
    }

    protected static GameHost Run()
    {
        GameHost host = new GameHost();
        host.Start();
        return host;
    }

    /// <summary>A new game's run into the valley, where the story's ways part.</summary>
    protected static GameHost InTheValley()
    {
        GameHost host = Run();
        Click(host, "New Game");
        Click(host, "Follow the scent into the valley.");
        Click(host, "Continue");
        return host;
    }

    /// <summary>The number of the first clickable whose line on the screen ends with the text.</summary>
    protected static string NumberOf(GameHost host, string text)
    {
        return NumberIn(host.Screen().Split('\n').First(l => l.StartsWith("[") && l.TrimEnd().EndsWith(text)));
    }

    /// <summary>Runs the steps and returns what they logged of the given types, each message with its stack.</summary>
    protected static List<string> Logged(Action steps, params LogType[] types)
    {
        List<string> logged = new List<string>();
        Application.LogCallback log = (message, stack, type) => { if (types.Contains(type)) logged.Add(message + stack); };
        Application.logMessageReceived += log;
        try { steps(); }
        finally { Application.logMessageReceived -= log; }
        return logged;
    }

    /// <summary>The number of the clickable that a line of the screen lists, "[N] ...".</summary>
    protected static string NumberIn(string line)
    {
        return line.Substring(1, line.IndexOf(']') - 1);
    }

    /// <summary>Clicks the clickable whose line on the screen ends with the text.</summary>
    protected static void Click(GameHost host, string text)
    {
        Assert.True(host.Command(NumberOf(host, text)));
    }
}
