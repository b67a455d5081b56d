using System;
using UnityEngine;

/// <summary>
/// Starts the game (or the scene named on the command line) and reads the player's commands, one a
/// line, until the game quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameHost.Start(args.Length > 0 ? args[0] : "StartScene");
        Console.WriteLine(GameHost.Help);
        Console.WriteLine(GameHost.Describe());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string message = GameHost.Execute(line);
            if (message != null)
                Console.WriteLine(message);
            if (!EngineHost.QuitRequested)
                Console.WriteLine(GameHost.Describe());
        }
        PlayerPrefs.Save();
    }
}
