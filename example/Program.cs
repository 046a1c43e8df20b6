/*
 * Starts the game, then hands each console line to Commands.Run. Run turns a verb into a button
 * click, typed text, a key, a network event or a trigger hit, then advances one frame. An
 * exception from any command is printed and the loop carries on. The loop ends at end of input, at
 * quit, or once the application has quit.
 */
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads MainMenu, then reads typed commands, one a line. Each command is followed by one frame
/// of 0.02 s; wait runs as many frames as its time takes.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScenes.Start();
        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try { Commands.Run(line); }
            catch (Exception e) { Console.WriteLine("Can't run \"" + line + "\": " + e.Message); }
        }
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        // Splits into at most three parts so the last keeps its spaces: "type UsernameField Big
        // Bob" gives words[2] = "Big Bob".
        var words = line.Trim().Split(' ', 3);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // Find sees only objects active in the hierarchy, so a button inside a hidden
                // panel is reported as missing.
                var button = Find(arg)?.GetComponent<Button>();
                if (button == null) Console.WriteLine("No active button " + arg);
                else if (!button.interactable) Console.WriteLine(arg + " is not interactable");
                else button.onClick.Invoke();
                break;
            case "type":
                Find(arg).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "key":
                Engine.Hold(Enum.Parse<KeyCode>(arg));
                break;
            case "wait":
                // Runs one frame fewer than Engine.Frames returns, since the Frame after the
                // switch supplies the last one.
                for (int i = Engine.Frames(float.Parse(arg)); i > 1; i--) Engine.Frame();
                break;
            case "join":
                PhotonNetwork.CurrentRoom.Join(arg);
                break;
            case "leave":
                PhotonNetwork.CurrentRoom.Leave(arg);
                break;
            case "hit":
                // Without a second name, words[2] throws and Main prints the error; each side gets
                // the other's collider.
                GameObject a = Find(arg), b = Find(words[2]);
                a.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
                b.SendMessage("OnTriggerEnter", a.GetComponent<Collider>());
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("Commands: click NAME, type NAME TEXT, key NAME, wait SECONDS, join NAME, leave NAME, hit A B, show, quit");
                // Returns before the frame, so an unknown word does not advance time.
                return;
        }
        Engine.Frame();
    }

    /// <summary>
    /// With duplicate names, the first active match in Engine.Objects wins.
    /// </summary>
    static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    static void Show()
    {
        Console.WriteLine("Scene " + Engine.Scene);
        foreach (var o in Engine.Objects.Where(o => o.transform.parent == null)) Show(o, "");
    }

    static void Show(GameObject o, string indent)
    {
        // An inactive object is skipped together with all its children.
        if (!o.activeSelf) return;
        string line = indent + o.name;
        var text = o.GetComponent<Text>();
        var input = o.GetComponent<InputField>();
        var button = o.GetComponent<Button>();
        var image = o.GetComponent<Image>();
        if (text != null && text.enabled) line += " \"" + text.text.Replace("\n", " ") + "\"";
        if (input != null) line += " [input: " + input.text + "]";
        if (button != null) line += button.interactable ? " (button)" : " (button, not interactable)";
        if (image != null) line += " fill " + image.fillAmount.ToString("0.00");
        Console.WriteLine(line);
        for (int i = 0; i < o.transform.childCount; i++) Show(o.transform.GetChild(i).gameObject, indent + "  ");
    }
}
