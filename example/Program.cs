// The example host: does for the mod what BepInEx's loader and Unity's player loop and input do in the game.
// Reads one command a line (key, click, type, hover, mouse, show) and runs one frame after each.
using System;
using System.Globalization;
using AutoBuildingRepair;
using UnityEngine;
using UnityEngine.UI;

// The first argument, or English without one, becomes the language pref before the plugin exists,
// so it is set by the time the plugin's Awake runs.
PlayerPrefs.SetString("language", args.Length > 0 ? args[0] : "English");
new GameObject("BepInEx_Manager").AddComponent<Plugin>();

for (string line; (line = Console.ReadLine()) != null;)
{
    // Split into at most three words, so the third keeps its spaces: "type Field my base" gives
    // words[2] = "my base".
    string[] words = line.Trim().Split(' ', 3);
    GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
    KeyCode key = KeyCode.None;
    switch (words[0])
    {
        // Enum.TryParse ignores case, so "key f8" presses F8; any failed guard falls to default.
        case "key" when words.Length == 2 && Enum.TryParse(words[1], true, out key):
            break;
        case "click" when target?.GetComponent<Button>() is Button button:
            button.onClick.Invoke();
            break;
        case "type" when target?.GetComponent<InputField>() is InputField field:
            field.text = words.Length > 2 ? words[2] : "";
            field.onEndEdit.Invoke(field.text);
            break;
        case "hover" when target != null:
            PlayerLoop.Hover(target);
            break;
        case "mouse" when words.Length == 3 && float.TryParse(words[1], CultureInfo.InvariantCulture, out float x)
                                            && float.TryParse(words[2], CultureInfo.InvariantCulture, out float y):
            Input.mousePosition = new Vector3(x, y);
            break;
        case "show":
            break;
        default:
            Console.WriteLine($"cannot do: {line}");
            break;
    }
    // Every line runs one frame, even one that could not be done; a parsed key counts as down in
    // that frame only.
    PlayerLoop.RunFrame(key);
    if (words[0] == "show") Show();
}

static void Show()
{
    GameObject canvas = GameObject.Find("AutoRepairSettingsCanvas");
    if (canvas == null) Console.WriteLine("the menu is closed");
    else Print(canvas.transform, "");
}

// Depth-first over active children, skipping an inactive child's whole subtree; names join with
// "/" as GameObject.Find takes them, and a position prints only when not (0, 0).
static void Print(Transform parent, string path)
{
    for (int i = 0; i < parent.childCount; i++)
    {
        var child = (RectTransform)parent.GetChild(i);
        if (!child.gameObject.activeSelf) continue;
        string name = path + child.gameObject.name;
        string text = child.GetComponent<Text>()?.text;
        Vector2 at = child.anchoredPosition;
        Console.WriteLine(name + (text != null ? $"  \"{text}\"" : "") + (at.x != 0 || at.y != 0 ? $"  at {at}" : ""));
        Print(child, name + "/");
    }
}
