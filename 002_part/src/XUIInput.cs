/*
 * Wraps an NGUI UIInput so code and scripts can read and set its text, select it and react to
 * submitted or changed text. Init caches the UIInput and subscribes OnInputSubmit and
 * OnInputChanged to its onSubmit and onChange lists, so these events arrive only after Init has
 * run. The text and selection accessors look the
 * component up again on each call. Without a UIInput they do nothing or return empty. Events go
 * first to the registered delegate, then to a script function. Any true result sets
 * XUITool.IsEventProcessed.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUIInput")]
public class XUIInput : XUIObject, IXUIObject, IXUIInput
{

	InputOnSubmitEventHandler m_eventHandlerInputOnSubmit;
    InputOnChangeEventHandler m_eventHandlerInputOnChange;
    string  m_strInputOnSubmit;
    string  m_strInputOnChange;
    /// <summary>
    /// Cached by Init; only SetEnable reads this field.
    /// </summary>
    UIInput m_uiInput;

    public void SetEnable(bool bEnable)
    {
        // Before Init, or without a UIInput, the call does nothing.
        if (null != m_uiInput)
        {
            m_uiInput.enabled = bEnable;
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiInput = GetComponent<UIInput>();

        if (null != m_uiInput)
        {
            EventDelegate.Add(m_uiInput.onSubmit, OnInputSubmit);
            EventDelegate.Add(m_uiInput.onChange, OnInputChanged);
        }
        else
        {
            Debug.Log("null == m_uiInput");
        }

        base.OnAwake();
    }
    
    public string GetText()
    {
        UIInput input = GetComponent<UIInput>();

        if (null != input)
        {
            return input.text;
        }

        // A missing UIInput and an empty field both yield an empty string.
        return string.Empty;
    }

    public void SetText(string strText)
    {
        UIInput input = GetComponent<UIInput>();

        if (null != input)
        {
            input.text = strText;
        }
    }

	public void SetSelected(bool selected)
	{
		UIInput input = GetComponent<UIInput>();
		
		if (null != input)
		{
			input.selected = selected;
		}
	}

	public void SetOnFocus(bool bOnFocus)
	{
		UIInput input = GetComponent<UIInput>();
		
		if (null != input)
		{
			// Same effect as SetSelected; both set the selected flag.
			input.selected = bOnFocus;
		}
	}

    public void RegisterInputOnChange(InputOnChangeEventHandler eventHandler)
    {
        // Replaces any earlier delegate; only one is kept per event.
        m_eventHandlerInputOnChange = eventHandler;
    }

    public void RegisterInputOnSubmit(InputOnSubmitEventHandler eventHandler)
    {
        m_eventHandlerInputOnSubmit = eventHandler;
    }

	public void RegisterInputOnSubmit(string eventHandler)
	{
		// A registered name replaces the default "__On<name>InputSubmit" script function.
		m_strInputOnSubmit = eventHandler;
	}

    public void RegisterInputOnChange(string eventHandler)
    {
        m_strInputOnChange = eventHandler;
    }

    private void OnInputChanged()
    {
        // Reset so the flag reflects only this event.
        XUITool.IsEventProcessed = false;

        if (null != m_eventHandlerInputOnChange)
        {
            if (
                m_eventHandlerInputOnChange(this)
                )
            {
                XUITool.IsEventProcessed = true;
            }
        }

        // An object named "Chat" defaults to "__OnChatInputChanged". The script is called even
        // when the delegate returned true, so both may run.
        string methodName = "__On" + name + "InputChanged";
        if (null == m_strInputOnChange)
        {
            if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                methodName,
                typeof(IXUIObject),
                this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
        else
        {
            if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                m_strInputOnChange,
                typeof(IXUIObject),
                this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
    }

	private void OnInputSubmit()
	{
		XUITool.IsEventProcessed = false;
		
		if (null != m_eventHandlerInputOnSubmit)
		{
			if (
                m_eventHandlerInputOnSubmit(this)
                )
			{
				XUITool.IsEventProcessed = true;
			}
		}
		
		// An object named "Chat" defaults to "__OnChatInputSubmit".
		string methodName = "__On" + name + "InputSubmit";
        if (null == m_strInputOnSubmit)
        {
            if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                methodName,
                typeof(IXUIObject),
                this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
        else
        {
            // Script functions receive this object typed as IXUIObject, not IXUIInput.
            if (ScriptInstanceState.Instance.CallFunction(ScriptState,
                m_strInputOnSubmit,
                typeof(IXUIObject),
                this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
	}
}
