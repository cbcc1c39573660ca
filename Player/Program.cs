// The start: builds what the start scene holds (a main camera, the NGUI root with the UI camera
// and XUITool, the GamePortal object) and runs the engine stand-in's frame loop.
// Typed lines on stdin stand in for the touch screen and keyboard:
//   click <object path>        an NGUI click on that widget (the whole path must be active)
//   type <object path> <text>  an NGUI input's text, then submit
//   key <KeyCode>              a key pressed for one frame
//   tap <x> <y>                a finger down and up at that screen point
//   pinch <x> <y> <from> <to>  two fingers around (x, y) moving from one spread to another
//   swipe <x> <y> <dx> <dy>    a finger down at (x, y), moved by (dx, dy), then up
//   drag <object path> <dx> <dy>  an NGUI press on that widget, a drag by (dx, dy) over half a
//                              second, then the release (a drag of 0 0 is a long press)
//   dump                       each active UI object's path with its label text or sprite name
//   frames <n>                 wait n frames before the next line
//   quit
// Options: --frames <n> stops after n frames (default: none), --fps <n> frames a second.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

static class Program
{
    static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();
    static int s_wait;
    static KeyCode? s_release;
    static readonly Queue<Func<bool>> s_steps = new Queue<Func<bool>>(); // the first runs each frame until done

    static int Main(string[] args)
    {
        int maxFrames = 0;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--frames") maxFrames = int.Parse(args[i + 1]);
            if (args[i] == "--fps") EngineLoop.TargetFrameRate = int.Parse(args[i + 1]);
        }
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) s_lines.Enqueue(line);
        });
        reader.IsBackground = true;
        reader.Start();

        BuildStartScene();
        EngineLoop.AfterFrame += OnFrame;
        EngineLoop.Run(maxFrames);
        Console.WriteLine("Player: stopped after {0} frames", Time.frameCount);
        return 0;
    }

    static void BuildStartScene()
    {
        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<AudioSource>();
        main.AddComponent<XCameraMovement>();

        var root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        var uiCam = new GameObject("Camera");
        uiCam.transform.parent = root.transform;
        Camera cam = uiCam.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 1f;
        uiCam.AddComponent<UICamera>();
        uiCam.AddComponent<XUITool>();

        // The portal starts once its scene field is set, as a scene object does.
        var portal = new GameObject("GamePortal");
        portal.SetActive(false);
        portal.AddComponent<Game.GamePortal>().uiRoot = uiCam.transform;
        portal.SetActive(true);
    }

    static void OnFrame()
    {
        if (s_release.HasValue) { Input.ReleaseKey(s_release.Value); s_release = null; }
        if (s_steps.Count > 0) { if (s_steps.Peek()()) s_steps.Dequeue(); return; }
        if (s_wait > 0) { s_wait--; return; }
        if (!s_lines.TryDequeue(out string line)) return;
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            Run(words[0], words.Length > 1 ? words[1] : "");
        }
        catch (Exception e)
        {
            Console.WriteLine("Player: " + line + ": " + e.Message);
        }
    }

    static void Run(string command, string rest)
    {
        string text;
        switch (command)
        {
            case "quit":
                Application.Quit();
                break;
            case "frames":
                s_wait = int.Parse(rest);
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                Input.PressKey(key);
                s_release = key;
                break;
            case "tap":
                float[] t = Numbers(rest);
                Touches(Finger(0, t[0], t[1], TouchPhase.Began));
                Touches(Finger(0, t[0], t[1], TouchPhase.Ended));
                break;
            case "pinch":
                float[] p = Numbers(rest);
                for (int i = 0; i <= 6; i++)
                {
                    float half = (p[2] + (p[3] - p[2]) * i / 6f) / 2f;
                    TouchPhase phase = i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved;
                    Touches(Finger(0, p[0] - half, p[1], phase), Finger(1, p[0] + half, p[1], phase));
                }
                break;
            case "swipe":
                float[] w = Numbers(rest);
                for (int i = 0; i <= 6; i++)
                    Touches(Finger(0, w[0] + w[2] * i / 6f, w[1] + w[3] * i / 6f, i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved));
                break;
            case "drag":
                GameObject go = Find(rest, out text);
                float[] d = Numbers(text);
                float start = 0f, done = 0f;
                s_steps.Enqueue(() => { start = Time.unscaledTime; UICamera.Press(go, true); return true; });
                s_steps.Enqueue(() =>
                {
                    float share = Math.Min((Time.unscaledTime - start) / 0.5f, 1f);
                    UICamera.Drag(go, new Vector2(d[0], d[1]) * (share - done));
                    done = share;
                    return share >= 1f;
                });
                s_steps.Enqueue(() => { UICamera.Press(go, false); return true; });
                break;
            case "click":
                GameObject target = Find(rest, out text);
                if (text != "") throw new ArgumentException("no active object " + rest);
                Console.WriteLine("Player: click {0}: {1}", rest, UICamera.Click(target));
                break;
            case "type":
                UIInput input = Find(rest, out text).GetComponent<UIInput>();
                input.value = text;
                input.Submit();
                break;
            case "dump":
                GameObject ui = GameObject.Find("UI Root");
                if (ui != null) Dump(ui.transform, "UI Root");
                break;
            default:
                Console.WriteLine("Player: unknown command " + command);
                break;
        }
    }

    static float[] Numbers(string text)
    {
        return Array.ConvertAll(text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
    }

    static void Touches(params Touch[] list)
    {
        s_steps.Enqueue(() => { Input.SetTouches(list); return true; });
    }

    static Touch Finger(int id, float x, float y, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
    }

    // The active object at the longest start of the line that is a path as dump prints it (names
    // may hold spaces and '/'); the rest of the line is returned as text.
    static GameObject Find(string line, out string rest)
    {
        GameObject found = null;
        int end = 0;
        foreach (GameObject root in GameObject.FindObjectsOfType<GameObject>())
            if (root.transform.parent == null) Match(root.transform, root.name, line, ref found, ref end);
        if (found == null) throw new ArgumentException("no active object " + line);
        rest = line.Substring(end).Trim();
        return found;
    }

    static void Match(Transform t, string path, string line, ref GameObject found, ref int end)
    {
        if (!line.StartsWith(path) || (line.Length > path.Length && line[path.Length] != '/' && line[path.Length] != ' ')) return;
        if (path.Length > end) { found = t.gameObject; end = path.Length; }
        foreach (Transform c in t) if (c.gameObject.activeSelf) Match(c, path + "/" + c.name, line, ref found, ref end);
    }

    static void Dump(Transform t, string path)
    {
        if (!t.gameObject.activeInHierarchy) return;
        string text = "";
        UILabel label = t.GetComponent<UILabel>();
        UISprite sprite = t.GetComponent<UISprite>();
        if (label != null) text = " label=\"" + label.text + "\"";
        else if (sprite != null) text = " sprite=" + sprite.spriteName;
        Console.WriteLine("dump: " + path + text);
        foreach (Transform c in t) Dump(c, path + "/" + c.name);
    }
}
