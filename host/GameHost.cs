// The engine's part of running the game: starts it, turns the player's typed commands into input
// for the frame loop, and describes what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class GameHost
{
    /// <summary>
    /// Frames run after each command, so that slides, spawns and popups have settled.
    /// </summary>
    const float SettleTime = 0.5f;

    public const string Help = "commands: up | down | left | right | e | back | swipe upper|lower|left|right | tap <i> <j>\n"
        + "  click <path> | buttons | gui <title> | pause | resume | wait <seconds> | scene <name> | quit";

    static bool _registered;

    /// <summary>
    /// Loads the first scene and runs until the play scene is up and the player is signed in.
    /// </summary>
    public static void Start(string firstScene = "StartScene")
    {
        if (!_registered)
        {
            Scenes.Register();
            _registered = true;
        }
        EngineHost.LoadScene(firstScene);
        EngineHost.RunSeconds(1.5f);
    }

    /// <summary>
    /// Runs one command; returns a message for the player, or null.
    /// </summary>
    public static string Execute(string command)
    {
        string[] words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return null;
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0].ToLowerInvariant())
        {
            case "up":
                PressKey(KeyCode.UpArrow);
                break;
            case "down":
                PressKey(KeyCode.DownArrow);
                break;
            case "left":
                PressKey(KeyCode.LeftArrow);
                break;
            case "right":
                PressKey(KeyCode.RightArrow);
                break;
            case "e":
                PressKey(KeyCode.E);
                break;
            case "back":
                PressKey(KeyCode.Escape);
                break;
            case "swipe":
                if (!Swipe(argument))
                    return "swipe upper, lower, left or right";
                break;
            case "tap":
                return Tap(argument);
            case "click":
                return Click(argument);
            case "buttons":
                return Buttons();
            case "gui":
                EngineHost.PressGuiButton(argument);
                EngineHost.Frame();
                break;
            case "pause":
                EngineHost.SendPause(true);
                break;
            case "resume":
                EngineHost.SendPause(false);
                break;
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    return "wait <seconds>";
                EngineHost.RunSeconds(seconds);
                return null;
            case "scene":
                UnityEngine.SceneManagement.SceneManager.LoadScene(argument);
                break;
            case "quit":
                Application.Quit();
                return null;
            default:
                return Help;
        }
        EngineHost.RunSeconds(SettleTime);
        return null;
    }

    static void PressKey(KeyCode key)
    {
        Input.FeedKey(key, true);
        EngineHost.Frame();
        Input.FeedKey(key, false);
        EngineHost.Frame();
    }

    /// <summary>
    /// Presses on the board and drags diagonally, as a finger does: up-left is Upper, down-left
    /// Left, up-right Right and down-right Lower.
    /// </summary>
    static bool Swipe(string direction)
    {
        Dictionary<string, Vector3> steps = new Dictionary<string, Vector3>
        {
            { "upper", new Vector3(-20f, 20f, 0f) },
            { "left", new Vector3(-20f, -20f, 0f) },
            { "right", new Vector3(20f, 20f, 0f) },
            { "lower", new Vector3(20f, -20f, 0f) }
        };
        Vector3 step;
        if (!steps.TryGetValue(direction.ToLowerInvariant(), out step))
            return false;
        Vector3 position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Input.FeedMouse(position, true, false);
        PlaySceneManager._sharedInstance.PointerDown();
        EngineHost.Frame();
        for (int i = 0; i < 5; i++)
        {
            position = position + step;
            Input.FeedMouse(position, false, false);
            PlaySceneManager._sharedInstance.OnDrag();
            EngineHost.Frame();
        }
        Input.FeedMouse(position, false, true);
        PlaySceneManager._sharedInstance.PointerUp();
        EngineHost.Frame();
        return true;
    }

    static string Tap(string argument)
    {
        GameObject tile = GameObject.Find("PlayBoard/TileAnchor/Tile_" + argument.Replace(' ', '_'));
        if (tile == null)
            return "no tile " + argument;
        Vector3 position = Camera.main.WorldToScreenPoint(tile.transform.position);
        Input.FeedMouse(position, true, false);
        EngineHost.Frame();
        Input.FeedMouse(position, false, true);
        EngineHost.Frame();
        EngineHost.RunSeconds(SettleTime);
        return null;
    }

    static string Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Button button = go == null ? null : go.GetComponent<Button>();
        if (button == null)
            return "no button on screen at " + path;
        bool pressed = false;
        try
        {
            pressed = button.Press();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        EngineHost.RunSeconds(SettleTime);
        return pressed ? null : path + " can't be pressed now";
    }

    static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }

    static string Buttons()
    {
        StringBuilder text = new StringBuilder();
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (button.isActiveAndEnabled)
                text.AppendLine(PathOf(button.transform) + (button.interactable ? string.Empty : " (not interactable)"));
        }
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// The board, level by tile (rows from Upper to Lower, columns from Left to Right), the music,
    /// and the text of every UI object on screen.
    /// </summary>
    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        if (PlayBoardController._sharedInstance != null)
        {
            int size = PlayBoardController._sharedInstance.GetMapSize();
            text.AppendLine("board " + size + "x" + size + " (rows: Upper at the top; columns: Left to Right)");
            for (int j = size - 1; j >= 0; j--)
            {
                for (int i = 0; i < size; i++)
                {
                    int level = Level(i, j);
                    text.Append(level == 0 ? "   ." : level.ToString().PadLeft(4));
                }
                text.AppendLine();
            }
        }
        GameObject audioManager = GameObject.Find("AudioManager");
        if (audioManager != null)
        {
            foreach (AudioSource source in audioManager.GetComponentsInChildren<AudioSource>())
            {
                if (source.isPlaying)
                    text.AppendLine("music: " + source.clip.name + (source.mute ? " (muted)" : string.Empty));
            }
        }
        foreach (Text label in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (label.enabled && label.text.Length > 0)
                text.AppendLine(PathOf(label.transform) + ": " + label.text.Replace("\n", " "));
        }
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// The level of the building on tile i,j; 0 when the tile is empty.
    /// </summary>
    public static int Level(int i, int j)
    {
        GameObject tile = GameObject.Find("PlayBoard/TileAnchor/Tile_" + i + "_" + j);
        BuildingController building = tile == null ? null : tile.GetComponent<TileController>().GetBuilding();
        return building == null ? 0 : building.GetLevel();
    }
}
