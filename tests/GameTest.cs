using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in this process, through the host's scenes and commands, with its own data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> StandInLog = new List<string>();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
        EngineHost.StandInLog = line => StandInLog.Add(line);
        EngineHost.Reset();
        UnityEngine.Random.InitState(7);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        Directory.Delete(DataFolder, true);
    }

    /// <summary>
    /// A player who has played before and took today's daily bonus.
    /// </summary>
    protected static void ReturningPlayer()
    {
        PlayerPrefs.SetInt("IsFirstPlay", 0);
        PlayerPrefs.SetString("DailyBonusTime", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    /// <summary>
    /// Saves a board to continue, given as rows from Upper to Lower with columns from Left to
    /// Right, in the game's own undo history format.
    /// </summary>
    protected static void SavedBoard(int score, params string[] rows)
    {
        int size = rows.Length;
        int[] levels = new int[size * size];
        for (int row = 0; row < size; row++)
        {
            string[] cells = rows[row].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < size; i++)
                levels[i * size + (size - 1 - row)] = cells[i] == "." ? 0 : int.Parse(cells[i]);
        }
        string snapshot = string.Join("-", levels);
        PlayerPrefs.SetString("UndoData", snapshot + "/" + snapshot);
        PlayerPrefs.SetString("PrevScoreData", score + "-" + score);
    }

    protected void Start()
    {
        GameHost.Start();
    }

    /// <summary>
    /// Starts and answers yes to continuing the saved board.
    /// </summary>
    protected void Continue()
    {
        Start();
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
    }

    protected void Restart()
    {
        PlayerPrefs.Save();
        EngineHost.Reset();
        Start();
    }

    protected static void Run(string command)
    {
        Assert.Null(GameHost.Execute(command));
    }

    protected static string Screen
    {
        get { return GameHost.Describe(); }
    }

    protected static string TextAt(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    protected static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    /// <summary>
    /// The board as rows from Upper to Lower, columns from Left to Right.
    /// </summary>
    protected static string[] Board
    {
        get
        {
            int size = PlayBoardController._sharedInstance.GetMapSize();
            string[] rows = new string[size];
            for (int j = size - 1; j >= 0; j--)
            {
                string[] cells = new string[size];
                for (int i = 0; i < size; i++)
                    cells[i] = GameHost.Level(i, j) == 0 ? "." : GameHost.Level(i, j).ToString();
                rows[size - 1 - j] = string.Join(" ", cells);
            }
            return rows;
        }
    }

    protected static int Buildings(int level)
    {
        int count = 0;
        foreach (string row in Board)
            foreach (string cell in row.Split(' '))
                count += cell == level.ToString() ? 1 : 0;
        return count;
    }

    protected static PlayerStatistics Stat
    {
        get { return GameDataManager.GetSharedInstance()._playerStat; }
    }
}
