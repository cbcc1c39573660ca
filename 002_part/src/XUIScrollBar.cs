/*
 * Wraps a toolkit scroll bar on the same object: value is the position (0..1), size the share of
 * the content in view (0..1). Init must run first; without a UIScrollBar both read 0 and writes
 * are ignored.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUIScrollBar")]
public class XUIScrollBar : XUIObject, IXUIScrollBar
{
    private UIScrollBar m_uiScrollBar = null;

    public float value
    {
        get
        {
            if (null != m_uiScrollBar)
            {
                return m_uiScrollBar.value;
            }
            return 0.0f;
        }
        set
        {
            if (null != m_uiScrollBar)
            {
                m_uiScrollBar.value = value;
            }
        }
    }

    public float size
    {
        get
        {
            if (null != m_uiScrollBar)
            {
                return m_uiScrollBar.barSize;
            }
            return 0.0f;
        }
        set
        {
            if (null != m_uiScrollBar)
            {
                m_uiScrollBar.barSize = value;
            }
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiScrollBar = GetComponent<UIScrollBar>();
        if (null == m_uiScrollBar)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiScrollBar " + this.gameObject.name);
            }
        }
    }
}
