// The host's part of the engine: starts the engine stand-in, loads the scenes that Scenes.cs builds
// and turns typed commands into frames, key presses and clicks.
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player
{
    public const float FrameTime = 1f / 30f;

    public Player(string playerPrefsPath = null)
    {
        if (playerPrefsPath != null)
            PlayerPrefs.path = playerPrefsPath;
        Engine.Start(typeof(Loading).Assembly, new Scenes().Build);
    }

    public bool HasQuit => Engine.quit;

    public static void Main()
    {
        var player = new Player();
        string line;
        while (!player.HasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(player.Execute(line));
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "wait" when words.Length == 2:
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime); i > 0 && !HasQuit; i--)
                    Engine.Frame(FrameTime);
                return "";
            case "press" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Input.keys.Add(key);
                Engine.Frame(FrameTime);
                Input.keys.Clear();
                return "";
            case "click" when words.Length == 2:
                GameObject target = GameObject.Find(words[1]);
                if (target?.GetComponent<Button>() == null)
                    return $"no button {words[1]}\n";
                Input.mouse = true;
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                Engine.Frame(FrameTime);
                Input.mouse = false;
                return "";
            case "set" when words.Length == 3:
                return Set(words[1], words[2]);
            case "show":
                return Show();
            default:
                return "commands: wait SECONDS, press KEY, click BUTTON, set OBJECT.FIELD VALUE, show, quit\n";
        }
    }

    /// <summary>The inspector's part: sets a public field of a component on the named object.</summary>
    private static string Set(string path, string value)
    {
        int dot = path.LastIndexOf('.');
        GameObject target = dot > 0 ? GameObject.Find(path.Substring(0, dot)) : null;
        foreach (Component c in target?.components ?? new())
        {
            var field = c.GetType().GetField(path.Substring(dot + 1));
            if (field == null)
                continue;
            field.SetValue(c, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            return $"{path} = {value}\n";
        }
        return $"no field {path}\n";
    }

    /// <summary>The screen: the state line, then every visible text and button.</summary>
    public string Show()
    {
        var screen = new StringBuilder();
        AudioSource music = SingletonBehaviour<SoundSystem>.Instance?.GetComponent<AudioSource>();
        GameObject canvas = SingletonBehaviour<UISystem>.Instance?.GetActiveCanvas();
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "scene {0} | canvas {1} | time scale {2} | cursor {3} | music {4} at {5:0.##}",
            SceneManager.GetActiveScene().buildIndex, canvas?.name ?? "-", Time.timeScale, Cursor.visible ? "visible" : "hidden",
            music?.clip?.name ?? "-", music?.volume ?? 0f));
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            ShowTree(root, screen);
        return screen.ToString();
    }

    private static void ShowTree(GameObject go, StringBuilder screen)
    {
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (!go.activeSelf || (group != null && group.alpha <= 0f))
            return;
        TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
        if (text != null && text.canvasRenderer.GetAlpha() > 0f)
            screen.AppendLine($"{go.name}: {text.text.Replace(" <br>", "<br>").Replace("<br>", " ")}");
        Button button = go.GetComponent<Button>();
        if (button != null)
            screen.AppendLine($"[{go.name}]{(button.interactable ? "" : " (off)")}");
        for (int i = 0; i < go.transform.childCount; i++)
            ShowTree(go.transform.GetChild(i).gameObject, screen);
    }
}
