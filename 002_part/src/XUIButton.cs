/*
 * Wraps a toolkit button on the same object so game code and scripts can caption it, enable or
 * grey it out and receive its clicks and presses. Init must run first: it looks up the UIButton,
 * the caption label below it and the background sprite, and members that need one of them do
 * nothing while it is absent. Click and press each clear XUITool.IsEventProcessed, then let a
 * typed delegate and a named script function handle the event, and either one can set the flag
 * to true. A button switched off with its background still on takes clicks only to show its
 * click tip.
 */
using UnityEngine;
using Game.UI.UICommon;
using Game;
using Game.Common;

[AddComponentMenu("XUI/XUIButton")]
public class XUIButton : XUIObject, IXUIButton
{
    private UIButton m_uiButton = null;
    /// <summary>
    /// First label under the button; SetCaption writes it.
    /// </summary>
    private UILabel m_uiLabelCaption = null;
    /// <summary>
    /// The button's own sprite, tinted grey while the button is off.
    /// </summary>
    private UISprite m_uiSpriteBG = null;

    private ButtonClickEventHandler m_buttonClickEventHandler = null;
    private ButtonPressEventHandler m_buttonPressEventHandler = null;
    /// <summary>
    /// Script function names. When null, "__On&lt;object name&gt;Click" or "...Press" is called.
    /// </summary>
    private string m_buttonScriptOnClick = null;
    private string m_buttonScriptOnPress = null;

    private bool m_bEnable = true;
    //不可用时点击的提示
    private string m_strClickTip = null;

    public void RegisterClickEventHandler(ButtonClickEventHandler eventHandler)
    {
        m_buttonClickEventHandler = eventHandler;
    }

    public void RegisterPressEventHandler(ButtonPressEventHandler eventHandler)
    {
        m_buttonPressEventHandler = eventHandler;
    }

    public void RegisterClickEventHandler(string eventHandler)
    {
        m_buttonScriptOnClick = eventHandler;
    }

    public void RegisterPressEventHandler(string eventHandler)
    {
        m_buttonScriptOnPress = eventHandler;
    }

    public void SetCaption(string strCaption)
    {
        if (null != m_uiLabelCaption)
        {
            m_uiLabelCaption.text = strCaption;
        }
    }

    /// <summary>
    /// Off: the toolkit button takes no events and the background turns grey.
    /// </summary>
    public void SetEnable(bool bEnable)
    {
        SetEnableBG(bEnable, false);
    }

    /// <summary>
    /// With bEnableBG the button still takes clicks while off, so the click tip can show.
    /// </summary>
    public void SetEnableBG(bool bEnable, bool bEnableBG)
    {
        m_bEnable = bEnable;
        if (null != m_uiButton)
        {
            m_uiButton.isEnabled = bEnable || bEnableBG;
        }
        if (null != m_uiSpriteBG)
        {
            m_uiSpriteBG.color = bEnable ? Color.white : Color.grey;
        }
    }

    public void SetClickTip(string strTip)
    {
        m_strClickTip = strTip;
    }

    /// <summary>
    /// Shows the sprite named mark on the child "Sprite_Mark" (a badge such as "new"); an empty
    /// mark hides the child.
    /// </summary>
    public void SetButtonMark(string mark)
    {
        Transform child = transform.FindChild("Sprite_Mark");
        if (null == child)
        {
            return;
        }
        UISprite uiSprite = child.GetComponent<UISprite>();
        if (null != uiSprite && !string.IsNullOrEmpty(mark))
        {
            uiSprite.spriteName = mark;
        }
        child.gameObject.SetActive(!string.IsNullOrEmpty(mark));
    }

    /// <summary>
    /// Does nothing while the dialog named Dlg_ScreenBox is visible. A button that is off only
    /// hands its click tip to the tool's tip handler. Otherwise the flag is cleared, the delegate
    /// runs, then one script function: the registered name, or "__On&lt;object name&gt;Click".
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
        if (m_buttonClickEventHandler != null)
        {
            if (m_buttonClickEventHandler(this))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = (null == m_buttonScriptOnClick) ? "__On" + name + "Click" : m_buttonScriptOnClick;
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, funcName, typeof(IXUIObject), this))
        {
            XUITool.IsEventProcessed = true;
        }
    }

    /// <summary>
    /// Same order as OnClick, without the dialog check: clear the flag, let XUIObject handle the
    /// press, run the delegate, then one script function with this object and the pressed state.
    /// </summary>
    protected override void OnPress(bool isPressed)
    {
        XUITool.IsEventProcessed = false;
        base.OnPress(isPressed);
        if (!m_bEnable)
        {
            return;
        }
        if (m_buttonPressEventHandler != null)
        {
            if (m_buttonPressEventHandler(isPressed))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = (null == m_buttonScriptOnPress) ? "__On" + name + "Press" : m_buttonScriptOnPress;
        if (ScriptInstanceState.Instance.CallFunction2(ScriptState, funcName, typeof(IXUIObject), this, typeof(bool), isPressed))
        {
            XUITool.IsEventProcessed = true;
        }
    }

    /// <summary>
    /// base.Init runs first. A missing UIButton is logged unless the object's name is
    /// XUIObjectBase.UIProtectionName.
    /// </summary>
    public override void Init()
    {
        base.Init();

        m_uiButton = GetComponent<UIButton>();
        if (null == m_uiButton)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiButton " + this.gameObject.name);
            }
        }
        m_uiLabelCaption = GetComponentInChildren<UILabel>();
        m_uiSpriteBG = GetComponent<UISprite>();
    }
}
