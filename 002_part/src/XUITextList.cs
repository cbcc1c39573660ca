/*
 * A scrolling list of text lines on the toolkit label of the same object: lines are added at the
 * end, and past MaxLines the oldest ones drop off. Init must run first; without a UILabel the
 * lines are kept but not shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUITextList")]
public class XUITextList : XUIObject, IXUITextList
{
    //最多显示行数
    public int MaxLines = 50;
    private UILabel m_uiLabel = null;
    private List<string> m_Lines = new List<string>();

    public void Add(string text)
    {
        m_Lines.Add(text ?? string.Empty);
        if (MaxLines > 0 && m_Lines.Count > MaxLines)
        {
            m_Lines.RemoveRange(0, m_Lines.Count - MaxLines);
        }
        Show();
    }

    public void Clear()
    {
        m_Lines.Clear();
        Show();
    }

    private void Show()
    {
        if (null != m_uiLabel)
        {
            m_uiLabel.text = string.Join("\n", m_Lines.ToArray());
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiLabel = GetComponent<UILabel>();
        if (null == m_uiLabel)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiLabel " + this.gameObject.name);
            }
        }
        Show();
    }
}
