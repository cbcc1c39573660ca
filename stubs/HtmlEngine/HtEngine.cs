// Stand-in for the HTML engine for NGUI (HTMLEngine: HtEngine, HtColor, the Unity logger and the
// NGUI device): only the members the game calls. Markup is split into text and link runs by line
// (<br>, <p> and newlines break lines; other tags are dropped; entities decoded); the registered
// device turns the runs into NGUI labels. No fonts are measured: there is no layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace HTMLEngine
{
    public enum HtLogLevel { Debug, Info, Warning, Error }

    public struct HtColor
    {
        public byte R, G, B, A;
        public HtColor(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }

        // "#RGB", "#RRGGBB" or "#RRGGBBAA".
        public static HtColor Parse(string text)
        {
            string h = (text ?? "").Trim().TrimStart('#');
            if (h.Length == 3) h = string.Concat(h[0], h[0], h[1], h[1], h[2], h[2]);
            if (h.Length == 6) h += "FF";
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                throw new FormatException("not a colour: " + text);
            return new HtColor((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }

    public abstract class HtLogger
    {
        public abstract void Log(HtLogLevel level, string message);
    }

    // One piece of text on a line; Link is the href of the <a> around it, or null.
    public class HtRun
    {
        public string Text;
        public string Link;
    }

    // Makes the visual object of a run under the HTML widget.
    public abstract class HtDevice
    {
        public abstract GameObject CreateRun(Transform parent, HtRun run, int index);
    }

    public static class HtEngine
    {
        public static HtLogger Logger { get; private set; }
        public static HtDevice Device { get; private set; }
        public static HtColor LinkHoverColor = new HtColor(255, 0, 0, 255);
        public static float LinkPressedFactor = 0.5f;
        // The message a clicked link sends up its hierarchy, with the link's object.
        public static string LinkFunctionName = "onLinkClicked";

        public static void RegisterLogger(HtLogger logger) { Logger = logger; }
        public static void RegisterDevice(HtDevice device) { Device = device; }

        public static void Log(HtLogLevel level, string message) { if (Logger != null) Logger.Log(level, message); }

        static readonly Regex s_token = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|[^<]+|<", RegexOptions.Compiled);
        static readonly Regex s_href = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static List<HtRun> Parse(string html)
        {
            var runs = new List<HtRun>();
            string link = null;
            var text = new StringBuilder();
            Action flush = () =>
            {
                if (text.Length > 0) runs.Add(new HtRun { Text = text.ToString(), Link = link });
                text.Clear();
            };
            foreach (Match m in s_token.Matches((html ?? "").Replace("\r", "")))
            {
                if (!m.Groups[2].Success)
                {
                    string[] parts = WebUtility.HtmlDecode(m.Value).Replace('\u00A0', ' ').Split('\n');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i > 0) flush();
                        text.Append(parts[i]);
                    }
                    continue;
                }
                bool close = m.Groups[1].Length > 0;
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "br":
                    case "p":
                        flush(); break;
                    case "a":
                        flush();
                        if (close) { link = null; break; }
                        Match h = s_href.Match(m.Groups[3].Value);
                        link = h.Success ? h.Groups[1].Value + h.Groups[2].Value + h.Groups[3].Value : "";
                        break;
                }
            }
            if (link != null) Log(HtLogLevel.Warning, "<a> not closed in: " + html);
            flush();
            return runs;
        }
    }
}

namespace HTMLEngine.Unity3D
{
    public class Unity3DLogger : HtLogger
    {
        public override void Log(HtLogLevel level, string message)
        {
            if (level == HtLogLevel.Error) Debug.LogError(message);
            else if (level == HtLogLevel.Warning) Debug.LogWarning(message);
            else Debug.Log(message);
        }
    }
}

namespace HTMLEngine.NGUI
{
    // Each run becomes a child with a UILabel; a link run also gets an NGUILinkText.
    public class NGUIDevice : HtDevice
    {
        public override GameObject CreateRun(Transform parent, HtRun run, int index)
        {
            var go = new GameObject((run.Link != null ? "link" : "text") + index);
            go.transform.parent = parent;
            go.layer = parent.gameObject.layer;
            go.AddComponent<UILabel>().text = run.Text;
            if (run.Link != null) go.AddComponent<NGUILinkText>().linkText = run.Link;
            return go;
        }
    }
}
