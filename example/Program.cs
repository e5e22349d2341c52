using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Example [--players N] [--downloaded] [--debug] [commands-file]: builds the scene and runs the commands, one a
/// line, from the file or standard input ('#' starts a comment line). Ends at Application.Quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int players = 30;
        bool downloaded = false, debug = false;
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--players" && i + 1 < args.Length) players = int.Parse(args[++i]);
            else if (args[i] == "--downloaded") downloaded = true;
            else if (args[i] == "--debug") debug = true;
            else file = args[i];
        }
        Start.Build(players, downloaded, debug);
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Start.Run(line);
            if (EngineHost.QuitRequested)
            {
                Console.WriteLine("(the game quit)");
                break;
            }
        }
        return 0;
    }
}
