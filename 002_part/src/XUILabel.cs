/*
 * Wraps a toolkit label on the same object so game code and scripts can read and set its text,
 * tint and pivot, and type a text out letter by letter. Init must run first: it looks up the
 * UILabel, and every other member does nothing or returns a default while it is absent. A
 * typewriter text advances in _Update on real time, so it also runs while the game is paused,
 * and calls the given script function with the text's id once the last letter shows.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUILabel")]
public class XUILabel : XUIObject, IXUILabel
{
    /// <summary>
    /// Set in Init from the same GameObject; null when the object carries no UILabel.
    /// </summary>
    private UILabel m_uiLabel = null;

    //打字速度(每秒字数)
    public float TypewriterCharsPerSecond = 20f;
    /// <summary>
    /// Whole text while a typewriter text is being typed, null otherwise.
    /// </summary>
    private string m_TypewriterText = null;
    private float m_TypewriterShown = 0f;
    private string m_TypewriterId = null;
    private string m_TypewriterScript = null;
    private string m_TypewriterFunction = null;

    public float Alpha
    {
        set
        {
            if (null != m_uiLabel)
            {
                m_uiLabel.alpha = value;
            }
        }
        get
        {
            if (null != m_uiLabel)
            {
                return m_uiLabel.alpha;
            }
            return 0.0f;
        }
    }

    /// <summary>
    /// The alpha the label is drawn with: its own alpha times that of the panel it sits in.
    /// </summary>
    public float AlphaVar
    {
        get
        {
            if (null == m_uiLabel)
            {
                return 0.0f;
            }
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
            return (null != panel) ? m_uiLabel.alpha * panel.alpha : m_uiLabel.alpha;
        }
    }

    public Color Color
    {
        set
        {
            if (null != m_uiLabel)
            {
                m_uiLabel.color = value;
            }
        }
        get
        {
            if (null != m_uiLabel)
            {
                return m_uiLabel.color;
            }
            return Color.white;
        }
    }

    /// <summary>
    /// Reads any UIWidget on this object, as XUISprite does; zero when there is none.
    /// </summary>
    public override Vector2 RelativeSize
    {
        get
        {
            UIWidget pWidget = gameObject.GetComponent<UIWidget>();
            if (pWidget != null)
            {
                return new Vector2(pWidget.width, pWidget.height);
            }
            return Vector2.zero;
        }
    }

    public string GetText()
    {
        if (null != m_uiLabel)
        {
            return m_uiLabel.text;
        }
        return string.Empty;
    }

    /// <summary>
    /// Ends any typewriter text without its callback; the new text shows at once.
    /// </summary>
    public bool SetText(string strText)
    {
        if (null == m_uiLabel)
        {
            return false;
        }
        m_TypewriterText = null;
        m_uiLabel.text = strText;
        return true;
    }

    public int GetFontSize()
    {
        if (null != m_uiLabel)
        {
            return m_uiLabel.fontSize;
        }
        return 0;
    }

    /// <summary>
    /// Starts typing text from an empty label. Returns false, and shows nothing, for an empty
    /// text or a missing label; the script function is then not called either. A call with the id
    /// and text of the one typing or typed goes on with it and returns false.
    /// </summary>
    public bool SetTypewriterText(string id, string text, string callScriptName, string callScriptFunctionName)
    {
        if (null == m_uiLabel || string.IsNullOrEmpty(text) || (id == m_TypewriterId && text == (m_TypewriterText ?? m_uiLabel.text)))
        {
            return false;
        }
        m_TypewriterText = text;
        m_TypewriterShown = 0f;
        m_TypewriterId = id;
        m_TypewriterScript = callScriptName;
        m_TypewriterFunction = callScriptFunctionName;
        m_uiLabel.text = string.Empty;
        return true;
    }

    public bool IsTypewriteOver()
    {
        return null == m_TypewriterText;
    }

    // 直接打印完字符
    public void TypewriterTextEnd()
    {
        if (null == m_TypewriterText)
        {
            return;
        }
        m_TypewriterShown = m_TypewriterText.Length;
        UpdateTypewriter();
    }

    /// <summary>
    /// Shows as many letters as the time typed so far allows; with the whole text shown, the
    /// typing ends and the script function gets the id.
    /// </summary>
    private void UpdateTypewriter()
    {
        int count = Mathf.Min((int)m_TypewriterShown, m_TypewriterText.Length);
        m_uiLabel.text = m_TypewriterText.Substring(0, count);
        if (count < m_TypewriterText.Length)
        {
            return;
        }
        m_TypewriterText = null;
        if (!string.IsNullOrEmpty(m_TypewriterScript) && !string.IsNullOrEmpty(m_TypewriterFunction))
        {
            ScriptInstanceState.Instance.CallFunction(m_TypewriterScript, m_TypewriterFunction, typeof(string), m_TypewriterId);
        }
    }

    /// <summary>
    /// The pivot numbers follow the toolkit's order: 0 TopLeft, 1 Top, 2 TopRight, 3 Left, 4 Center,
    /// 5 Right, 6 BottomLeft, 7 Bottom, 8 BottomRight. Other numbers are ignored.
    /// </summary>
    public void SetLabelPivot(int pivot)
    {
        if (null != m_uiLabel && pivot >= 0 && pivot <= 8)
        {
            m_uiLabel.pivot = (UIWidget.Pivot)pivot;
        }
    }

    public override void _Update()
    {
        base._Update();
        if (null != m_TypewriterText && null != m_uiLabel)
        {
            m_TypewriterShown += Time.unscaledDeltaTime * TypewriterCharsPerSecond;
            UpdateTypewriter();
        }
    }

    /// <summary>
    /// base.Init runs first. A missing UILabel is logged unless the object's name is
    /// XUIObjectBase.UIProtectionName.
    /// </summary>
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
    }
}
