/*
 * Wraps an NGUIHTML component so a rich-text panel can show markup, optionally refresh child
 * labels named "time" with the current clock, and report link clicks. Awake and Init both look up
 * the sibling NGUIHTML and flag it to re-render when it already holds markup. onLinkClicked
 * records the clicked object's link text as the link ID. It then offers the click to the
 * registered code handler and after that to a script function. Either one returning true sets
 * XUITool.IsEventProcessed.
 */
using UnityEngine;
using Game.UI.UICommon;
using System;

[AddComponentMenu("XUI/XUIHtml")]
public class XUIHtml : XUIObject, IXUIObject, IXUIHtml
{
    public UILabel m_LastLinkText;
    public UIScrollBar m_ScrollBar;
    NGUIHTML m_Html;
    /// <summary>
    /// Set only by SetHtmlText; while true, FixedUpdate rewrites the "time" labels on every physics
    /// step.
    /// </summary>
    bool m_UpdateTime = false;

    HtmlClickEventHandler m_HtmlClickEventHandler;
    string m_HtmlScriptOnClick;
    string m_LinkID;
    public string GetLinkID()
    {
        return m_LinkID;
    }
    public override void Init()
    {
        base.Init();
        
        m_Html = GetComponent<NGUIHTML>();
        // Only non-empty markup sets the re-render flag; empty markup leaves it untouched.
        if (m_Html != null && m_Html.html.Length > 0)
        {
            m_Html.Change = true;
        }
    }

    /// <summary>
    /// Runs from XUIObjectBase's Awake, so the base still takes the start visibility and the
    /// animation component.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        m_Html = GetComponent<NGUIHTML>();
        if (m_Html != null && m_Html.html.Length > 0)
        {
            m_Html.Change = true;
        }
    }

    public void FixedUpdate()
    {
        if (m_UpdateTime)
        {
            // Only direct children are scanned, and every direct child named "time" gets the same
            // value.
            foreach (Transform t in transform)
            {
                if (t.name == "time")
                {
                    UILabel lb = t.GetComponent<UILabel>();
                    if (lb != null)
                    {
                        DateTime d = System.DateTime.Now;
                        // D2 and D3 pad with zeros, so 9:05:03 and 7 ms renders as "09:05:03.007".
                        lb.text = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", d.Hour, d.Minute, d.Second, d.Millisecond);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain form: shows the markup without refreshing "time" labels.
    /// </summary>
    public void SetHtmlText(string text)
    {
        SetHtmlText(text, false);
    }

    public void SetHtmlText(string text, bool updateTime)
    {
        m_UpdateTime = updateTime;

        // Identical markup is not reassigned, but updateTime is applied either way.
        if (text != m_Html.html)
        {
            m_Html.html = text;
        }
    }

    public int GetJustifyOffsetX()
    {
        if (m_Html != null)
        {
            return m_Html.JustifyOffsetX;
        }
        return 0;
    }
    public int GetJustifyOffsetY()
    {
        if (m_Html != null)
        {
            return m_Html.JustifyOffsetY;
        }
        return 0;
    }

    public void ResetPanelPosition()
    {
        if (m_Html != null)
        {
            // Only the immediate parent is checked; without a UIScrollView there, the call does
            // nothing.
            UIScrollView sc = transform.parent.GetComponent<UIScrollView>();
            if (sc != null)
            {
                sc.ResetPosition();
            }
        }
    }

    public void RegisterHtmlClickEventHandler(HtmlClickEventHandler eventHandler)
    {
        // Replaces any earlier code handler; only one is kept.
        m_HtmlClickEventHandler = eventHandler;
    }

    public void RegisterHtmlClickEventHandler(string scriptHandler)
    {
        // A registered name replaces the default "__On<name>Click" script function.
        m_HtmlScriptOnClick = scriptHandler;
    }

    public void onLinkClicked(GameObject senderGo)
    {
        // Cleared first, so a sender without NGUILinkText leaves the ID empty.
        m_LinkID = string.Empty;

        NGUILinkText s = senderGo.GetComponent<NGUILinkText>();
        if (s != null)
        {
            UnityEngine.Debug.Log(s.linkText);

            if (m_LastLinkText != null)
            {
                m_LastLinkText.text = "Last Link Text: [FFFF00]" + s.linkText + "[-]";
            }

            // Reset so the flag reflects only this click.
            XUITool.IsEventProcessed = false;

            m_LinkID = s.linkText;

            // m_LinkID is assigned before the code handler runs, so GetLinkID inside it and in
            // the script function returns the new ID.
            if (null != m_HtmlClickEventHandler)
            {
                if (m_HtmlClickEventHandler(this))
                {
                    XUITool.IsEventProcessed = true;
                }
            }

            // Built from the GameObject name, so an object named "Chat" calls "__OnChatClick". The
            // script runs even when the code handler returned true.
            string methodName = "__On" + name + "Click";
            if (null == m_HtmlScriptOnClick)
            {
                if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                    methodName,
                    typeof(IXUIHtml),
                    this))
                {
                    XUITool.IsEventProcessed = true;
                }
            }
            else
            {
                if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                    m_HtmlScriptOnClick,
                    typeof(IXUIHtml),
                    this))
                {
                    XUITool.IsEventProcessed = true;
                }
            }
        }
    }
}
