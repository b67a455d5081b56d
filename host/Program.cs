using System;
using UnityEngine;

/// <summary>
/// Starts the game and reads the player's commands, one a line, until the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameHost.Start();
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
