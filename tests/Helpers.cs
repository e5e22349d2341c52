using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the start as a player would: each test builds a fresh scene (Start.Build clears the engine, the
/// stand-ins and the game's static state) and types commands.
/// </summary>
static class Game
{
    /// <summary>Builds the scene and runs the boot frames; with a nick, logs in as Pilot1.</summary>
    public static void Boot(bool login = true, int players = 30, bool downloaded = false)
    {
        Start.Build(players, downloaded);
        Start.Run("frames 30");
        if (login)
            Do("type Pilot1", "press Return");
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands)
            Start.Run(c);
    }

    /// <summary>Runs the commands and returns what the game logged meanwhile.</summary>
    public static string Log(params string[] commands)
    {
        TextWriter old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { Do(commands); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }

    public static Transform Gui(string path)
    {
        return GameObject.Find("GUI").transform.Find(path);
    }

    public static string Text(string path)
    {
        return Gui(path).GetComponent<SpriteText>().Text;
    }

    /// <summary>A panel is shown when it is active and at its place (hidden ones are moved 100 to the right).</summary>
    public static bool Shown(string path)
    {
        Transform t = Gui(path);
        return t != null && t.gameObject.activeInHierarchy && t.localPosition.x < 50;
    }

    public static GameState State
    {
        get { return GameController.instance.gameState; }
    }
}
