// The start: it registers the game's scenes, loads the first one as the engine would, runs frames
// and carries out the typed commands (click, down, up, type, drag, key, tap, wait, screen, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
    public static TextWriter Out = Console.Out;

    /// <summary> Forgets any earlier run, then loads "Boot", which loads "Main". </summary>
    public static void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex >= 0)
            Engine.Shutdown();
        Engine.Reset();
        SceneManager.AddScene("Boot", BootScene.Create);
        SceneManager.AddScene("Main", MainScene.Create);
        SceneManager.LoadScene("Boot");
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary> The first active object of that name in the scene, else the first inactive one. </summary>
    public static GameObject Find(string name)
    {
        List<GameObject> all = Engine.Objects.FindAll(g => g.name == name);
        return all.Find(g => g.activeInHierarchy) ?? all.FirstOrDefault();
    }

    /// <summary> Carries out one command; false for quit. </summary>
    public static bool Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        string[] typed = arg.Split(new[] { ' ' }, 2); // for "type": the field's name, then the text
        string name = parts[0] == "type" ? typed[0] : arg;
        GameObject go = null;
        if (parts[0] == "click" || parts[0] == "down" || parts[0] == "up" || parts[0] == "type")
        {
            go = Find(name);
            if (go == null || !go.activeInHierarchy)
            {
                Out.WriteLine(go == null ? "no object named " + name : name + " is not shown");
                return true;
            }
        }
        var data = new PointerEventData(null);
        switch (parts[0])
        {
            case "click":
                // A tap: the pointer enters, presses, lets go and clicks, as on a touch screen.
                Button button = go.GetComponent<Button>();
                if (button != null && !button.interactable)
                {
                    Out.WriteLine(arg + " cannot be clicked");
                    break;
                }
                foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
                foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                foreach (IPointerExitHandler h in go.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
                break;
            case "down":
                foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
                foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                break;
            case "up":
                foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                foreach (IPointerExitHandler h in go.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
                break;
            case "type":
                InputField field = go.GetComponent<InputField>();
                if (field == null)
                    Out.WriteLine(name + " is not a field");
                else
                    field.text = typed.Length > 1 ? typed[1] : "";
                break;
            case "drag":
                // A press that moves the pointer up by that many pixels over 0.5 s, then lets go.
                float dy = float.Parse(arg, CultureInfo.InvariantCulture);
                Vector3 start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Input.SetMousePosition(start);
                Input.SetMouseButton(true);
                for (int i = 1; i <= 30; i++)
                {
                    Engine.Frame();
                    Input.SetMousePosition(start + Vector3.up * (dy * i / 30f));
                }
                Input.SetMouseButton(false);
                Engine.Frame();
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Engine.Frame();
                break;
            case "tap":
                Input.SetMouseButton(true);
                Engine.Frame();
                Input.SetMouseButton(false);
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "screen":
                PrintScreen();
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Out.WriteLine("unknown command: " + parts[0]);
                break;
        }
        return !Application.isQuitting;
    }

    /// <summary> Prints the shown panels, every visible text and the buttons that can be clicked. </summary>
    public static void PrintScreen()
    {
        List<GameObject> shown = Engine.Objects.FindAll(g => g.activeInHierarchy);
        Out.WriteLine("== panels: " + string.Join(", ", shown.Where(g => g.name.StartsWith("panel_") || g.name.StartsWith("popup_")).Select(g => g.name)));
        foreach (GameObject g in shown)
        {
            foreach (Component c in g.GetComponents<Component>())
            {
                string text = c is Text t && t.enabled ? t.text : c is TMP_Text tmp && tmp.enabled ? tmp.text : null;
                if (!string.IsNullOrEmpty(text))
                    Out.WriteLine("  " + g.name + ": " + text);
            }
        }
        Out.WriteLine("== buttons: " + string.Join(", ", shown.Where(g => g.GetComponent<Button>() != null && g.GetComponent<Button>().interactable).Select(g => g.name)));
    }
}
