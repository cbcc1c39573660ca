// Stand-in for NGUI (UI toolkit for Unity): the root, panels and widgets, only the members the game calls.
// Nothing is drawn: widgets hold their values (size, colour, text, sprite) for the game to read.
using System;
using System.Collections.Generic;
using UnityEngine;

// Scales its object so that activeHeight UI units span the screen height (2 world units).
public class UIRoot : MonoBehaviour
{
    public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

    public Scaling scalingStyle = Scaling.FixedSize;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.PixelPerfect) return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
            return Mathf.Max(2, manualHeight);
        }
    }
    // Width in UI units at the screen's aspect.
    public float activeWidth { get { return activeHeight * (float)Screen.width / Mathf.Max(1, Screen.height); } }

    void Awake() { UpdateScale(); }
    void Update() { UpdateScale(); }
    void UpdateScale() { float s = 2f / activeHeight; transform.localScale = new Vector3(s, s, s); }
}

public class UIPanel : MonoBehaviour
{
    public int depth;
    public int startingRenderQueue = 3000;
    public float alpha = 1f;
    // Clip region in the panel's space: centre x, y and size z (width), w (height); zero size: no clipping.
    public Vector4 clipRange;
    // Set when the panel's size should be read again (the panel size is always computed here).
    public bool Resized;

    bool m_started;
    Vector3 m_startPos;
    Vector4 m_startClip;

    // Panels draw in depth order, each after the ones below.
    public int currentRenderQueue { get { return startingRenderQueue + depth; } }

    // The clip size, or the screen in UI units when the panel does not clip.
    public float width
    {
        get
        {
            if (clipRange.z > 0f) return clipRange.z;
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            return root != null ? root.activeWidth : Screen.width;
        }
    }
    public float height
    {
        get
        {
            if (clipRange.w > 0f) return clipRange.w;
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            return root != null ? root.activeHeight : Screen.height;
        }
    }

    void Awake() { Capture(); }
    void Capture() { if (m_started) return; m_started = true; m_startPos = transform.localPosition; m_startClip = clipRange; }

    // How far the content has scrolled: y down, x right (positive when later items come into view).
    internal Vector2 scrolled
    {
        get { Capture(); Vector3 p = transform.localPosition; return new Vector2(m_startPos.x - p.x, p.y - m_startPos.y); }
    }

    // Scrolls the content by d (panel space): the panel moves by -d and its clip region by +d, so the
    // view shows what lay d away.
    internal void ScrollBy(Vector2 d)
    {
        Capture();
        transform.localPosition -= new Vector3(d.x, d.y, 0f);
        clipRange = new Vector4(clipRange.x + d.x, clipRange.y + d.y, clipRange.z, clipRange.w);
    }
    internal void ResetScroll()
    {
        Capture();
        transform.localPosition = m_startPos;
        clipRange = m_startClip;
    }
    // Centre of the view in the panel's space.
    internal Vector2 viewCenter { get { return new Vector2(clipRange.x, clipRange.y); } }
}

// Stays at one side of the screen (in the UIRoot's space).
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    // When on, anchored points are kept inside the screen.
    public static bool bEnabelCheckCamera = true;

    public Side side = Side.Center;
    public Vector2 relativeOffset;
    public Vector2 pixelOffset;

    void Update()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root == null || root.transform == transform) return;
        float w = root.activeWidth, h = root.activeHeight;
        float sx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? -0.5f : side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 0.5f : 0f;
        float sy = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? -0.5f : side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 0.5f : 0f;
        var p = new Vector3((sx + relativeOffset.x) * w + pixelOffset.x, (sy + relativeOffset.y) * h + pixelOffset.y, 0f);
        if (bEnabelCheckCamera) { p.x = Mathf.Clamp(p.x, -w / 2f, w / 2f); p.y = Mathf.Clamp(p.y, -h / 2f, h / 2f); }
        Vector3 world = root.transform.TransformPoint(p);
        Vector3 local = transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
        transform.localPosition = new Vector3(local.x, local.y, transform.localPosition.z);
    }
}

// A rectangle of width by height UI units centred on its object.
public class UIWidget : MonoBehaviour
{
    int m_width = 100, m_height = 100;
    Color m_color = Color.white;
    public int depth;
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public Pivot pivot = Pivot.Center;

    public int width { get { return m_width; } set { m_width = Mathf.Max(2, value); } }
    public int height { get { return m_height; } set { m_height = Mathf.Max(2, value); } }
    public Color color { get { return m_color; } set { m_color = value; } }
    public float alpha { get { return m_color.a; } set { m_color.a = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
    string m_text = "";
    public string text { get { return m_text; } set { m_text = value ?? ""; } }
    public int fontSize = 20;
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
    public Material material { get; set; }
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UISpriteData
{
    public string name = "";
    public int width;
}

// A sprite sheet: the list of its sprites by name.
public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in spriteList) if (s.name == name) return s;
        return null;
    }
    public List<string> GetListOfSprites(string match)
    {
        var names = new List<string>();
        foreach (UISpriteData s in spriteList) if (string.IsNullOrEmpty(match) || s.name.StartsWith(match, StringComparison.Ordinal)) names.Add(s.name);
        return names;
    }
}

public class UISprite : UIWidget
{
    float m_fill = 1f;
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; } = "";
    public float fillAmount { get { return m_fill; } set { m_fill = Mathf.Clamp01(value); } }

    public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }
}

// Steps its sprite through the atlas sprites whose names start with namePrefix.
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public bool loop = true;
    string m_prefix = "";
    List<string> m_frames;
    int m_index;
    float m_delta;
    bool m_active = true;

    public string namePrefix { get { return m_prefix; } set { if (m_prefix != value) { m_prefix = value ?? ""; m_frames = null; } } }

    void Rebuild()
    {
        if (m_frames != null) return;
        UISprite sprite = GetComponent<UISprite>();
        m_frames = sprite != null && sprite.atlas != null ? sprite.atlas.GetListOfSprites(m_prefix) : new List<string>();
        m_frames.Sort(string.CompareOrdinal);
    }

    public void ResetToBeginning()
    {
        m_frames = null;
        Rebuild();
        m_active = true;
        m_index = 0;
        m_delta = 0f;
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && m_frames.Count > 0) sprite.spriteName = m_frames[0];
    }

    void Update()
    {
        Rebuild();
        if (!m_active || m_frames.Count < 2 || framesPerSecond <= 0) return;
        m_delta += Time.deltaTime;
        float step = 1f / framesPerSecond;
        while (m_delta >= step && m_active)
        {
            m_delta -= step;
            if (++m_index >= m_frames.Count)
            {
                if (loop) m_index = 0;
                else { m_index = m_frames.Count - 1; m_active = false; }
            }
        }
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null) sprite.spriteName = m_frames[m_index];
    }
}

// The pointer's sprite.
public class UICursor : MonoBehaviour
{
    static UICursor s_instance;
    public static UIAtlas atlas { get; private set; }
    public static string spriteName { get; private set; }

    void Awake() { s_instance = this; }

    public static void Set(UIAtlas a, string sprite)
    {
        atlas = a;
        spriteName = sprite;
        UISprite s = s_instance != null ? s_instance.GetComponent<UISprite>() : null;
        if (s != null) { s.atlas = a; s.spriteName = sprite; }
    }
}
