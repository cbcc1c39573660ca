// Stand-in for NGUI (UI toolkit for Unity): grids, tables, scroll views and centring, only the members the
// game calls. Layout really places children: UIGrid by cell size, UITable by each child's widget bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Cells of cellWidth by cellHeight from the grid's origin, right and down. Horizontal: maxPerLine
// cells a row, rows going down (scrolls vertically); Vertical: maxPerLine cells a column, columns
// going right. A dynamic grid (XUIList with DynamicPrefab) keeps a pool of MaxShowLine lines of
// rows and fills them with the MaxItemNum data items in view: XUIList.OnDynamic(dataIndex,
// rowIndex, IsDraging, position, isCaption) for each, OnDynamicClear for rows without data.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;                 // 0: no limit (one line)
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;
    public OnReposition onReposition;

    public bool DynamicPrefab;
    public bool EnableReposition = true;   // off: repositionNow waits
    public bool IsDraging;                 // set while the view scrolls: rows already showing their item are not refilled
    public int MaxShowLine, MaxItemNum, extShowLine;
    public int OldStartIndex = -1;
    public int CaptionIndex = -1;          // >= 0 with a caption offset: one caption line before the items
    public int CaptionItemNum;             // caption rows in the pool (after the item rows)
    public int SlideType;                  // 0 first slide, 1 between, 2 last, 3 everything in view

    Dictionary<int, int> m_captions;       // caption number -> items in its group, laid out in key order
    Dictionary<uint, int> m_offsets;       // extra length (pixels) of a data item's line
    WeakReference m_captionsOwner, m_offsetsOwner;
    int m_headLines, m_extra, m_slideIndex, m_cycleShow, m_cycleNum;
    Vector2 m_size;
    float m_lastScroll;

    public Dictionary<int, int> ListCaptionIndex
    {
        get { return NGUITools.Own(this, ref m_captionsOwner, ref m_captions); }
        set { m_captions = value ?? new Dictionary<int, int>(); m_captionsOwner = new WeakReference(this); }
    }
    Dictionary<uint, int> Offsets { get { return NGUITools.Own(this, ref m_offsetsOwner, ref m_offsets); } }

    // Size of the laid-out content.
    public Vector2 RelativeSize { get { return m_size; } }

    bool horizontal { get { return arrangement == Arrangement.Horizontal; } }
    int per { get { return Mathf.Max(1, maxPerLine); } }
    float lineSize { get { return horizontal ? cellHeight : cellWidth; } }
    bool dynamic { get { return DynamicPrefab && MaxItemNum > 0; } }
    UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
    float scrolled { get { UIPanel p = panel; return p == null ? 0f : horizontal ? p.scrolled.y : p.scrolled.x; } }

    void Start() { repositionNow = true; }

    void Update()
    {
        if (repositionNow && EnableReposition) { repositionNow = false; Reposition(); }
        else if (dynamic && scrolled != m_lastScroll) { IsDraging = true; Reposition(); }
    }

    // ---- line geometry (data index -> line and place in the line) ----
    void Locate(int index, out int line, out int col)
    {
        int start = 0, l = m_headLines;
        foreach (var g in ListCaptionIndex.OrderBy(k => k.Key))
        {
            l++;
            if (index < start + g.Value) { line = l + (index - start) / per; col = (index - start) % per; return; }
            l += (g.Value + per - 1) / per;
            start += g.Value;
        }
        line = l + (index - start) / per;
        col = (index - start) % per;
    }
    int CaptionLine(int number)
    {
        int l = m_headLines, n = 0;
        foreach (var g in ListCaptionIndex.OrderBy(k => k.Key))
        {
            if (n++ == number) return l;
            l += 1 + (g.Value + per - 1) / per;
        }
        return l;
    }
    int TotalLines()
    {
        if (MaxItemNum <= 0) return m_headLines + ListCaptionIndex.Count;
        Locate(MaxItemNum - 1, out int line, out int col);
        return Mathf.Max(line + 1, CaptionLine(ListCaptionIndex.Count));
    }
    float OffsetBefore(int line)
    {
        float sum = 0f;
        foreach (var kv in Offsets) { Locate((int)kv.Key, out int l, out int c); if (l < line) sum += kv.Value; }
        return sum;
    }
    Vector3 Place(int line, int col)
    {
        float along = line * lineSize + OffsetBefore(line);
        return horizontal ? new Vector3(col * cellWidth, -along, 0f) : new Vector3(along, -col * cellHeight, 0f);
    }
    static void Put(Transform t, Vector3 p) { if (t != null) t.localPosition = new Vector3(p.x, p.y, t.localPosition.z); }

    // ---- reposition ----
    public void Reposition(bool drag) { IsDraging = drag; Reposition(); }

    public void Reposition()
    {
        if (dynamic) RepositionDynamic();
        else RepositionStatic();
        onReposition?.Invoke();
    }

    void RepositionStatic()
    {
        var kids = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) kids.Add(t);
        }
        if (sorted) kids.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int n = kids.Count, line = maxPerLine > 0 ? maxPerLine : Mathf.Max(1, n);
        for (int i = 0; i < n; i++)
        {
            float along = (i / line) * lineSize, across = i % line;
            Put(kids[i], horizontal ? new Vector3(across * cellWidth, -along, 0f) : new Vector3(along, -across * cellHeight, 0f));
        }
        int lines = (n + line - 1) / line, inLine = Mathf.Min(n, line);
        m_size = horizontal ? new Vector2(inLine * cellWidth, lines * cellHeight) : new Vector2(lines * cellWidth, inLine * cellHeight);
    }

    Transform Row(XUIList list, int index)
    {
        if (list != null) return (list.GetItemByIndex(index) as Component)?.transform;
        return index < transform.childCount ? transform.GetChild(index) : null;
    }

    void RepositionDynamic()
    {
        XUIList list = GetComponent<XUIList>();
        int rows = (list != null ? list.Count : transform.childCount) - CaptionItemNum;
        int pool = MaxShowLine > 0 ? Mathf.Min(MaxShowLine * per, rows) : rows;
        float s = scrolled;
        m_lastScroll = s;
        if (pool <= 0) return;
        int shown = MaxShowLine > 0 ? MaxShowLine : (pool + per - 1) / per;
        int first = Mathf.Clamp(Mathf.FloorToInt(s / Mathf.Max(1f, lineSize)), 0, Mathf.Max(0, TotalLines() - shown));
        int start = 0;
        while (start < MaxItemNum - 1) { Locate(start, out int l, out int c); if (l >= first) break; start++; }
        if (IsDraging && start == OldStartIndex) return;
        OldStartIndex = start;
        for (int k = 0; k < pool; k++)
        {
            int index = start + k, row = index % pool;
            if (index >= MaxItemNum) { list?.OnDynamicClear(index, row, IsDraging); continue; }
            Locate(index, out int line, out int col);
            Vector3 p = Place(line, col);
            Transform t = Row(list, row);
            Put(t, p);
            if (t != null) p.z = t.localPosition.z;
            list?.OnDynamic(index, row, IsDraging, p, false);
        }
        for (int c = 0; c < CaptionItemNum && c < ListCaptionIndex.Count; c++)
        {
            int line = CaptionLine(c), row = rows + c;
            if (line < first || line >= first + shown) { list?.OnDynamicClear(c, row, IsDraging); continue; }
            Vector3 p = Place(line, 0);
            Put(Row(list, row), p);
            list?.OnDynamic(c, row, IsDraging, p, true);
        }
    }

    // ---- bounds: the content size of all MaxItemNum items (the callers have set the counts) ----
    public void UpdateBounds(bool init, bool captionOffset, bool captions)
    {
        m_headLines = captionOffset && CaptionIndex >= 0 ? 1 : 0;
        float along = TotalLines() * lineSize + m_extra + Offsets.Values.Sum();
        m_size = horizontal ? new Vector2(per * cellWidth, along) : new Vector2(along, per * cellHeight);
    }
    public void ExpandBounds(int lines, bool captionOffset, bool captions) { UpdateBounds(false, captionOffset || m_headLines > 0, captions); }
    public void JustifyBounds(int pixels) { m_extra += pixels; UpdateBounds(false, m_headLines > 0, false); }

    public void SetCellHeightOffsets(uint index, int offset) { Offsets[index] = offset; UpdateBounds(false, m_headLines > 0, false); }
    public void ClearCellOffsets() { Offsets.Clear(); m_extra = 0; }

    // ---- scrolling ----
    void ScrollTo(float pixels)
    {
        UIPanel p = panel;
        if (p == null) return;
        float d = pixels - scrolled;
        p.ScrollBy(horizontal ? new Vector2(0f, -d) : new Vector2(d, 0f));
    }
    public void JustifyPanelPosition(int pixels) { ScrollTo(scrolled + pixels); }

    public void InitPanelPosition()
    {
        panel?.ResetScroll();
        OldStartIndex = -1;
        m_slideIndex = 0;
        repositionNow = true;
    }

    // Scrolls so that the item's line is the first in view, then refills the rows.
    public void MoveToPos(int index, bool reposition)
    {
        Locate(Mathf.Max(0, index), out int line, out int col);
        ScrollTo(line * lineSize + OffsetBefore(line));
        if (reposition) Reposition(false);
    }
    public void MoveNextRow(int lines) { ScrollTo(scrolled + lines * lineSize); Reposition(false); }

    // ---- slides: item index at the start of the view, moved one page step at a time ----
    int SlideCount { get { return m_cycleNum > 0 ? m_cycleNum : MaxItemNum; } }
    int InView { get { return m_cycleShow > 0 ? m_cycleShow : Mathf.Max(1, (MaxShowLine - extShowLine) * per); } }
    int TypeAt(int index)
    {
        if (SlideCount <= InView) return 3;
        if (m_cycleNum > 0) return 1;
        return index <= 0 ? 0 : index >= SlideCount - InView ? 2 : 1;
    }
    public int GetInitSlideType() { return TypeAt(0); }

    public void SetSlidePos(int index)
    {
        m_slideIndex = Mathf.Clamp(index, 0, Mathf.Max(0, SlideCount - 1));
        SlideType = TypeAt(m_slideIndex);
        MoveToPos(m_cycleNum > 0 ? m_slideIndex % Mathf.Max(1, MaxItemNum) : m_slideIndex, true);
    }
    public void SetSlideIndex(int index, bool immediate) { SetSlideIndex(index, immediate, null, null); }
    public void SetSlideIndex(int index, bool immediate, string finishScriptName, string finishFunction)
    {
        SetSlidePos(index);
        GetComponent<XUIList>()?.OnSlide(m_slideIndex, SlideType, IsDraging);
        if (!string.IsNullOrEmpty(finishScriptName) && !string.IsNullOrEmpty(finishFunction))
            ScriptInstanceState.Instance.CallFunction(finishScriptName, finishFunction);
    }
    public void MoveSlideByIndex(int steps) { SetSlideIndex(m_slideIndex + steps, false); }

    // A cycle of numMax slides, showMax in view, starting at offsetIndex; moves wrap round.
    public void SetSlideCycle(int showMax, int numMax, int offsetIndex)
    {
        m_cycleShow = showMax;
        m_cycleNum = numMax;
        m_slideIndex = numMax > 0 ? ((offsetIndex % numMax) + numMax) % numMax : 0;
        SlideType = TypeAt(m_slideIndex);
    }
    public void MoveSlideCycleByIndex(int steps)
    {
        int n = Mathf.Max(1, m_cycleNum);
        SetSlideIndex(((m_slideIndex + steps) % n + n) % n, false);
    }
}

// Children laid out in rows of `columns` (0: one column), each cell as large as the biggest child
// widget bounds in its row and column, plus padding.
public class UITable : MonoBehaviour
{
    public delegate void OnReposition();

    public int columns;
    public Vector2 padding;
    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;
    public OnReposition onReposition;

    public Vector2 RelativeSize { get; private set; }

    void Start() { Reposition(); }
    void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

    public void Reposition()
    {
        var kids = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) kids.Add(t);
        }
        if (sorted) kids.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int cols = Mathf.Max(1, columns), rows = (kids.Count + cols - 1) / cols;
        var bounds = kids.Select(NGUIMath.CalculateRelativeWidgetBounds).ToList();
        var widths = new float[cols];
        var heights = new float[rows];
        for (int i = 0; i < kids.Count; i++)
        {
            widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x);
            heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y);
        }
        for (int i = 0; i < kids.Count; i++)
        {
            float x = padding.x, y = padding.y;
            for (int c = 0; c < i % cols; c++) x += widths[c] + 2f * padding.x;
            for (int r = 0; r < i / cols; r++) y += heights[r] + 2f * padding.y;
            Vector3 lp = kids[i].localPosition;
            kids[i].localPosition = new Vector3(x - bounds[i].min.x, -y - bounds[i].max.y, lp.z);
        }
        RelativeSize = new Vector2(widths.Sum() + 2f * padding.x * cols, heights.Sum() + 2f * padding.y * rows);
        onReposition?.Invoke();
    }
}

// Scrolling moves its panel (and the panel's clip region the other way).
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Vertical;
    public bool dynamicPrefab;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    // Back to where the content started.
    public void ResetPosition() { panel?.ResetScroll(); }

    // Scrolls the least distance that brings the child's widgets (or its origin) into view.
    public void RestrictWithinView(Transform child, bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        if (p == null || child == null) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
        Vector3 lo = p.transform.InverseTransformPoint(child.TransformPoint(b.min));
        Vector3 hi = p.transform.InverseTransformPoint(child.TransformPoint(b.max));
        Vector2 c = p.viewCenter;
        float hw = p.width / 2f, hh = p.height / 2f, dx = 0f, dy = 0f;
        if (horizontal) dx = Mathf.Min(lo.x, hi.x) < c.x - hw ? Mathf.Min(lo.x, hi.x) - (c.x - hw) : Mathf.Max(lo.x, hi.x) > c.x + hw ? Mathf.Max(lo.x, hi.x) - (c.x + hw) : 0f;
        if (vertical) dy = Mathf.Min(lo.y, hi.y) < c.y - hh ? Mathf.Min(lo.y, hi.y) - (c.y - hh) : Mathf.Max(lo.y, hi.y) > c.y + hh ? Mathf.Max(lo.y, hi.y) - (c.y + hh) : 0f;
        p.ScrollBy(new Vector2(dx, dy));
    }
}

// Scrolls the view so that a child sits at its centre (on the scroll view's axis).
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback();

    public OnCenterCallback onFinished;
    public GameObject centeredObject { get; private set; }
    bool m_done;

    // Once the first layout has run: centre on the child nearest the centre.
    void LateUpdate() { if (!m_done) { m_done = true; Recenter(); } }

    public void Recenter()
    {
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p == null) return;
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 lp = p.transform.InverseTransformPoint(t.position);
            float d = (new Vector2(lp.x, lp.y) - p.viewCenter).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = t; }
        }
        if (best != null) CenterOn(best);
    }

    public void CenterOn(Transform target)
    {
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p == null || target == null) return;
        m_done = true;
        Vector3 lp = p.transform.InverseTransformPoint(target.position);
        Vector2 d = new Vector2(lp.x, lp.y) - p.viewCenter;
        UIScrollView sv = p.GetComponent<UIScrollView>();
        if (sv != null && sv.movement == UIScrollView.Movement.Vertical) d.x = 0f;
        if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) d.y = 0f;
        p.ScrollBy(d);
        centeredObject = target.gameObject;
        onFinished?.Invoke();
    }
}
