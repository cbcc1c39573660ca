// Stand-in for iTween (tweening library): only the members the game calls (MoveTo, RotateBy,
// Stop, EaseType). Each tween is a component on the moved object that interpolates it every frame:
// moves follow a Catmull-Rom curve through the path nodes; RotateBy turns by x/y/z revolutions.
// Arguments are read case-insensitively; when it ends, "oncomplete" is sent to the object.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Launch copies the arguments with lowercased keys onto a new component; Update counts the delay
/// down, Begin takes the start values once, and each later frame eases the progress and Apply sets
/// the position or rotation until Complete removes the component and sends the callback. Unlike
/// iTween, it reads only the arguments used here: "speed", "islocal", "ignoretimescale", "onstart"
/// and "onupdate" are ignored. So the duration always comes from "time" (1 s when absent), moves
/// are in world space, and the clock is Time.deltaTime, which stops while timeScale is 0.
/// </summary>
public class iTween : MonoBehaviour
{
    // The order matters: data files store the number (CameraMovement's default 21 is linear).
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic, punch
    }
    public enum LoopType { none, loop, pingPong }

    string m_kind;
    Hashtable m_args;
    float m_time, m_delay, m_elapsed;
    EaseType m_ease;
    LoopType m_loop;
    bool m_begun, m_reverse, m_stopped;
    Vector3[] m_path;
    Vector3 m_rotFrom, m_rotBy;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, new Hashtable { { "position", position }, { "time", time } });
    }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotate", args); }

    // Ends every tween on the object, without callbacks.
    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) { t.m_stopped = true; Destroy(t); }
    }

    // A new tween replaces a running one of the same kind on the object.
    static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.m_kind == kind) { old.m_stopped = true; Destroy(old); }
        var a = new Hashtable();
        foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        iTween t = target.AddComponent<iTween>();
        t.m_kind = kind;
        t.m_args = a;
        t.m_time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
        t.m_delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        t.m_ease = Parse(a["easetype"], EaseType.easeOutExpo);
        t.m_loop = Parse(a["looptype"], LoopType.none);
    }

    static T Parse<T>(object v, T fallback) where T : struct, Enum
    {
        if (v is T e) return e;
        return v != null && Enum.TryParse(v.ToString(), true, out T r) ? r : fallback;
    }

    void Update()
    {
        if (m_stopped || m_args == null) return;
        if (!m_begun)
        {
            m_delay -= Time.deltaTime;
            if (m_delay > 0f) return;
            Begin();
        }
        m_elapsed += Time.deltaTime;
        float p = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        float u = Ease(m_ease, p);
        Apply(m_reverse ? 1f - u : u);
        if (p < 1f) return;
        m_elapsed = 0f;
        if (m_loop == LoopType.pingPong) m_reverse = !m_reverse;
        else if (m_loop == LoopType.none) Complete();
    }

    // Start values are taken when the delay is over.
    void Begin()
    {
        m_begun = true;
        if (m_kind == "move")
        {
            Vector3[] nodes = m_args["path"] is Transform[] ts ? Array.ConvertAll(ts, x => x.position)
                : m_args["path"] as Vector3[] ?? new[] { Point(m_args["position"]) };
            Vector3 here = transform.position;
            m_path = nodes.Length > 0 && nodes[0] == here ? nodes : Prepend(here, nodes);
        }
        else
        {
            m_rotFrom = transform.localEulerAngles;
            Vector3 amount = m_args.ContainsKey("amount") ? (Vector3)m_args["amount"] : Vector3.zero;
            if (m_args.ContainsKey("x")) amount.x = Convert.ToSingle(m_args["x"]);
            if (m_args.ContainsKey("y")) amount.y = Convert.ToSingle(m_args["y"]);
            if (m_args.ContainsKey("z")) amount.z = Convert.ToSingle(m_args["z"]);
            m_rotBy = amount * 360f;
        }
    }

    static Vector3 Point(object v) { return v is Transform t ? t.position : v is Vector3 p ? p : Vector3.zero; }
    static Vector3[] Prepend(Vector3 first, Vector3[] rest)
    {
        var r = new Vector3[rest.Length + 1];
        r[0] = first;
        rest.CopyTo(r, 1);
        return r;
    }

    void Apply(float u)
    {
        if (m_kind != "move") { transform.localEulerAngles = m_rotFrom + m_rotBy * u; return; }
        transform.position = PathPoint(m_path, u);
        object look = m_args["looktarget"];
        if (look != null) LookAxis(Point(look));
        else if (m_args["orienttopath"] is bool o && o && u < 1f) LookAxis(PathPoint(m_path, Mathf.Min(u + 0.01f, 1f)));
    }

    // Looks at the point, turning only about "axis" when one is given.
    void LookAxis(Vector3 point)
    {
        if (point == transform.position) return;
        Vector3 before = transform.eulerAngles;
        transform.LookAt(point);
        Vector3 e = transform.eulerAngles;
        switch (m_args["axis"] as string)
        {
            case "x": transform.eulerAngles = new Vector3(e.x, before.y, before.z); break;
            case "y": transform.eulerAngles = new Vector3(before.x, e.y, before.z); break;
            case "z": transform.eulerAngles = new Vector3(before.x, before.y, e.z); break;
        }
    }

    void Complete()
    {
        m_stopped = true;
        Destroy(this);
        if (m_args["oncomplete"] is string method)
        {
            GameObject to = m_args["oncompletetarget"] as GameObject ?? gameObject;
            to.SendMessage(method, m_args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    // Catmull-Rom through the nodes, the segments sharing u evenly; ends are extrapolated.
    static Vector3 PathPoint(Vector3[] n, float u)
    {
        if (n.Length == 1) return n[0];
        int segs = n.Length - 1;
        float f = u * segs;
        int i = Mathf.Clamp(Mathf.FloorToInt(f), 0, segs - 1);
        float s = f - i;
        Vector3 p1 = n[i], p2 = n[i + 1];
        Vector3 p0 = i > 0 ? n[i - 1] : p1 * 2f - p2;
        Vector3 p3 = i + 2 < n.Length ? n[i + 2] : p2 * 2f - p1;
        return 0.5f * (2f * p1 + (p2 - p0) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (s * s) + (3f * p1 - p0 - 3f * p2 + p3) * (s * s * s));
    }

    // Progress 0..1 to eased 0..1 (back, elastic and spring overshoot).
    static float Ease(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.linear: return t;
            case EaseType.spring: return t + Mathf.Sin(t * Mathf.PI * 2.5f) * Mathf.Pow(1f - t, 2.2f) * 0.5f;
            case EaseType.punch: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t) * Mathf.Cos(t * Mathf.PI * 6f);
        }
        string name = e.ToString();
        Func<float, float> f = In(name.Substring(name.StartsWith("easeInOut") ? 9 : name.StartsWith("easeOut") ? 7 : 6));
        if (name.StartsWith("easeInOut")) return t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f;
        if (name.StartsWith("easeOut")) return 1f - f(1f - t);
        return f(t);
    }

    // The "ease in" curve of each family; out and in-out are made from it.
    static Func<float, float> In(string family)
    {
        switch (family)
        {
            case "Quad": return t => t * t;
            case "Cubic": return t => t * t * t;
            case "Quart": return t => t * t * t * t;
            case "Quint": return t => t * t * t * t * t;
            case "Sine": return t => 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "Expo": return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "Circ": return t => 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case "Back": return t => t * t * (2.70158f * t - 1.70158f);
            case "Elastic": return t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            default: return t => 1f - BounceOut(1f - t);
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
