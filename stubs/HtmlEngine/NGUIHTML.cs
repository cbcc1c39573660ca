// Stand-in for the HTML engine for NGUI: the NGUIHTML widget and its link component, only the
// members the game calls. Setting html stores the markup and marks it changed; the next Update
// rebuilds the child runs through the registered device.
using System.Collections.Generic;
using HTMLEngine;
using UnityEngine;

public class NGUIHTML : MonoBehaviour
{
    string m_html = "";
    readonly List<GameObject> m_parts = new List<GameObject>();

    public bool Change;
    // Alignment offsets of the laid-out text; without font measuring they stay 0.
    public int JustifyOffsetX;
    public int JustifyOffsetY;

    public string html
    {
        get { return m_html; }
        set { m_html = value ?? ""; Change = true; }
    }

    void Update()
    {
        if (Change) Render();
    }

    public void Render()
    {
        Change = false;
        foreach (GameObject go in m_parts) Destroy(go);
        m_parts.Clear();
        if (HtEngine.Device == null) return;
        List<HtRun> runs = HtEngine.Parse(m_html);
        for (int i = 0; i < runs.Count; i++) m_parts.Add(HtEngine.Device.CreateRun(transform, runs[i], i));
    }
}

// A link run: a click sends HtEngine.LinkFunctionName up the hierarchy with this object; hover
// and press tint the label.
public class NGUILinkText : MonoBehaviour
{
    public string linkText;
    Color m_color;
    bool m_saved;

    void OnClick()
    {
        gameObject.SendMessageUpwards(HtEngine.LinkFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }

    void OnPress(bool isPressed)
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null) return;
        Color o = Original(label);
        float f = HtEngine.LinkPressedFactor;
        label.color = isPressed ? new Color(o.r * f, o.g * f, o.b * f, o.a) : o;
    }

    // The label's colour before any tint.
    Color Original(UILabel label)
    {
        if (!m_saved) { m_color = label.color; m_saved = true; }
        return m_color;
    }
}
