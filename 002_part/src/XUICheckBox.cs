/*
 * Wraps a toolkit toggle on the same object so game code and scripts can check it, caption it,
 * group it with others (radio buttons) and receive its clicks and check changes. Init must run
 * first: it looks up the UIToggle and subscribes to its changes, and members that need it do
 * nothing while it is absent. Handlers run in the same order as the other widgets': clear
 * XUITool.IsEventProcessed, the typed delegate, then a named script function. A box that is off
 * takes clicks only to show its click tip.
 */
using UnityEngine;
using Game.UI.UICommon;
using Game;
using Game.Common;

[AddComponentMenu("XUI/XUICheckBox")]
public class XUICheckBox : XUIObject, IXUICheckBox
{
    private UIToggle m_uiToggle = null;
    private UILabel m_uiLabelCaption = null;
    private UISprite m_uiSpriteBG = null;

    private CheckBoxOnCheckEventHandler m_checkEventHandler = null;
    private CheckBoxOnClickEventHandler m_clickEventHandler = null;
    /// <summary>
    /// Script function names. When null, "__On&lt;object name&gt;Check" or "...Click" is called.
    /// </summary>
    private string m_checkScriptHandler = null;
    private string m_clickScriptHandler = null;

    private bool m_bEnable = true;
    private string m_strClickTip = null;

    public bool bChecked
    {
        get
        {
            if (null != m_uiToggle)
            {
                return m_uiToggle.value;
            }
            return false;
        }
        set
        {
            if (null != m_uiToggle)
            {
                m_uiToggle.value = value;
            }
        }
    }

    public void RegisterOnCheckEventHandler(CheckBoxOnCheckEventHandler handler)
    {
        m_checkEventHandler = handler;
    }

    public void RegisterOnClickEventHandler(CheckBoxOnClickEventHandler handler)
    {
        m_clickEventHandler = handler;
    }

    public void RegisterOnCheckEventHandler(string handler)
    {
        m_checkScriptHandler = handler;
    }

    public void RegisterOnClickEventHandler(string handler)
    {
        m_clickScriptHandler = handler;
    }

    public void SetCaption(string text)
    {
        if (null != m_uiLabelCaption)
        {
            m_uiLabelCaption.text = text;
        }
    }

    /// <summary>
    /// Off: the toggle no longer flips on clicks and the background turns grey.
    /// </summary>
    public void SetEnable(bool enable)
    {
        m_bEnable = enable;
        if (null != m_uiToggle)
        {
            m_uiToggle.enabled = enable;
        }
        SetEnableBG(enable);
    }

    public void SetEnableBG(bool enable)
    {
        if (null != m_uiSpriteBG)
        {
            m_uiSpriteBG.color = enable ? Color.white : Color.grey;
        }
    }

    /// <summary>
    /// Boxes given the same root object act as one radio group.
    /// </summary>
    public void SetRadioButtonRoot(IXUIObject uiObject)
    {
        if (null != m_uiToggle)
        {
            m_uiToggle.radioButtonRoot = (null != uiObject) ? uiObject.gameObject.transform : null;
        }
    }

    public void SetClickTip(string tip)
    {
        m_strClickTip = tip;
    }

    /// <summary>
    /// Does nothing while the dialog named Dlg_ScreenBox is visible; a box that is off only shows
    /// its click tip.
    /// </summary>
    void OnClick()
    {
        if (Singleton<UIManager>.singleton.IsVisible("Dlg_ScreenBox"))
        {
            return;
        }

        if (!m_bEnable)
        {
            if (!string.IsNullOrEmpty(m_strClickTip) && null != XUITool.Instance && null != XUITool.Instance.TipsEventHandler)
            {
                XUITool.Instance.TipsEventHandler(m_strClickTip);
            }
            return;
        }

        XUITool.IsEventProcessed = false;
        if (m_clickEventHandler != null)
        {
            if (m_clickEventHandler(this))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = (null == m_clickScriptHandler) ? "__On" + name + "Click" : m_clickScriptHandler;
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, funcName, typeof(IXUIObject), this))
        {
            XUITool.IsEventProcessed = true;
        }
    }

    /// <summary>
    /// Runs on every change of the toggle, by click or by code, including a radio partner being
    /// unchecked.
    /// </summary>
    private void OnCheckChanged()
    {
        XUITool.IsEventProcessed = false;
        if (m_checkEventHandler != null)
        {
            if (m_checkEventHandler(this))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = (null == m_checkScriptHandler) ? "__On" + name + "Check" : m_checkScriptHandler;
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, funcName, typeof(IXUIObject), this))
        {
            XUITool.IsEventProcessed = true;
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiToggle = GetComponent<UIToggle>();
        if (null != m_uiToggle)
        {
            EventDelegate.Add(m_uiToggle.onChange, OnCheckChanged);
        }
        else if (XUIObjectBase.UIProtectionName != this.transform.name)
        {
            Debug.Log("null == m_uiToggle " + this.gameObject.name);
        }
        m_uiLabelCaption = GetComponentInChildren<UILabel>();
        m_uiSpriteBG = GetComponent<UISprite>();
    }
}
