/*
 * Wraps a toolkit sprite on the same object so game code and scripts can swap its image, tint it,
 * grey it out, drive its frame animation and receive its input. Init must run first: it looks up
 * the UISprite and UISpriteAnimation components, and every other member does nothing or returns a
 * default while those are absent. Atlas changes go through XUITool's load queue, and the wanted
 * sprite name is held until the atlas arrives. Click, press and drag each clear
 * XUITool.IsEventProcessed, then let a typed delegate and a named script function handle the
 * event, and either one can set the flag to true.
 */
using UnityEngine;
using System;
using Game.UI.UICommon;
using Game;
using Game.Common;


[AddComponentMenu("XUI/XUISprite")]
public class XUISprite : XUIObject, IXUISprite
{
    /// <summary>
    /// Set in Init from the same GameObject. It is null when the object carries no UISprite, and
    /// most members then do nothing.
    /// </summary>
    private UISprite m_uiSprite = null;
    /// <summary>
    /// Optional; without it PlayFlash, StopFlash and SetSpriteAnimName return false.
    /// </summary>
    private UISpriteAnimation m_uiSpriteAnimation = null;

    private SpriteClickEventHandler m_spriteClickEventHandler = null;
    private SpritePressEventHandler m_spritePressEventHandler = null;
    private SpriteDragEventHandler m_spriteDragEventHandler = null;

    /// <summary>
    /// Script function names. When the click or press name is null, a default name built from the
    /// object name is used instead; drag has no default.
    /// </summary>
    private string m_spriteScriptOnClick = null;
    private string m_spriteScriptOnPress = null;
    private string m_spriteScriptDrag = null;
    /// <summary>
    /// Written by SetSprite(sprite, atlas) and read only when the load callback fires, so the name
    /// applied is whatever the most recent call stored.
    /// </summary>
    private string m_spriteNameCached = string.Empty;


    /// <summary>
    /// Returns the XUIAtlas component on the sprite's current atlas object, or null when either the
    /// sprite or its atlas is missing.
    /// </summary>
    public IXUIAtlas uiAtlas
    {
        get
        {
            if (null != m_uiSprite)
            {
                if (null == m_uiSprite.atlas)
                {
                    return null;
                }
                return m_uiSprite.atlas.GetComponent<XUIAtlas>();
            }
            return null;
        }
    }

    public float Alpha
    {
        set
        {
            if (null != m_uiSprite)
            {
                m_uiSprite.alpha = value;
            }
        }
        get
        {
            if (null != m_uiSprite)
            {
                return m_uiSprite.alpha;
            }
            return 0.0f;
        }
    }

    public Color Color
    {
        set
        {
            if (null != m_uiSprite)
            {
                m_uiSprite.color = value;
            }
        }
        get
        {
            if (null != m_uiSprite)
            {
                return m_uiSprite.color;
            }
            return Color.white;
        }
    }

    public string spriteName
    {
        get
        {
            if (null != m_uiSprite)
            {
                return m_uiSprite.spriteName;
            }
            return null;
        }
    }

    /// <summary>
    /// Reads any UIWidget on this object rather than m_uiSprite, so it works even if Init found no
    /// sprite; it gives zero when there is no widget.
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

    /// <summary>
    /// Returns true once the load is queued, not when the image changes. The atlas is requested
    /// through XUITool's non-immediate path, and OnLoadAtlasFinished later assigns it together with
    /// the cached name.
    /// </summary>
    public bool SetSprite(string strSprite, string strAtlas)
    {
        if (null == m_uiSprite)
        {
            return false;
        }

        XUITool.Instance.AddLoadTask(strAtlas, OnLoadAtlasFinished, false);
        m_spriteNameCached = strSprite;
        return true;
    }

    /// <summary>
    /// A null object is ignored silently, while an object that is not a UIAtlas is logged. The
    /// sprite is checked again because it is read at callback time.
    /// </summary>
    private void OnLoadAtlasFinished(UnityEngine.Object obj)
    {
        if (null == obj)
        {
            return;
        }

        UIAtlas uiAtlas = obj as UIAtlas;
        if (null == uiAtlas)
        {
            Debug.LogError("null == uiAtlas");
            return;
        }

        if (null != m_uiSprite)
        {
            m_uiSprite.atlas = uiAtlas;
            m_uiSprite.spriteName = m_spriteNameCached;
        }
    }

    /// <summary>
    /// Switches to a sprite within the current atlas. The name is assigned only when it differs, so
    /// repeating the same name leaves the widget untouched.
    /// </summary>
    public bool SetSprite(string strSpriteName)
    {
        if (null == m_uiSprite)
        {
            return false;
        }

        if (strSpriteName != m_uiSprite.spriteName)
        {
            m_uiSprite.spriteName = strSpriteName;
        }
        return true;
    }

    public bool SetColor(Color color)
    {
        if (null == m_uiSprite)
        {
            return false;
        }
        m_uiSprite.color = color;
        return true;
    }

    /// <summary>
    /// Restarts the frame animation from its first frame on every call, even if it is already
    /// running; bLoop decides whether it repeats.
    /// </summary>
    public bool PlayFlash(bool bLoop)
    {
        if (null == m_uiSpriteAnimation)
        {
            return false;
        }

        m_uiSpriteAnimation.loop = bLoop;
        m_uiSpriteAnimation.ResetToBeginning();
        m_uiSpriteAnimation.enabled = true;
        return true;
    }

    public bool StopFlash()
    {
        if (null == m_uiSpriteAnimation)
        {
            return false;
        }

        m_uiSpriteAnimation.enabled = false;
        return true;
    }
    /// <summary>
    /// Sets the animation's frame-name prefix and ties visibility to it. An empty or null prefix
    /// stops the animation and hides the sprite's GameObject; any other prefix starts a looping
    /// animation and shows the object. Both components are required, otherwise nothing changes and
    /// false is returned.
    /// </summary>
    public bool SetSpriteAnimName(string name)
    {
        if (m_uiSprite == null)
        {
            return false;
        }

        if (null == m_uiSpriteAnimation)
        {
            return false;
        }

        m_uiSpriteAnimation.namePrefix = name;

        if (string.IsNullOrEmpty(name))
        {
            StopFlash();
            m_uiSprite.gameObject.SetActive(false);
        }
        else
        {
            PlayFlash(true);
            m_uiSprite.gameObject.SetActive(true);
        }
        return true;
    }

    /// <summary>
    /// Toggles input through the collider and shows the state as white when enabled and grey when
    /// disabled. Any earlier tint is overwritten, and the colour still changes when there is no
    /// collider.
    /// </summary>
    public void SetEnable(bool bEnable)
    {
        Collider collider = GetComponent<Collider>();
        if (null != collider)
        {
            collider.enabled = bEnable;
        }

        Color = bEnable ? Color.white : Color.grey;
    }

    /// <summary>
    /// Width of the current sprite's entry in its atlas, unlike the widget size from RelativeSize;
    /// 0 when the sprite or its atlas entry is missing.
    /// </summary>
    public int GetAtlasSpriteWidth()
    {
        if (m_uiSprite != null)
        {
            UISpriteData uiSprite = m_uiSprite.GetAtlasSprite();
            if (uiSprite != null)
            {
                return uiSprite.width;
            }
        }
        return 0;
    }

    /// <summary>
    /// No clamping here; the value goes straight to the sprite.
    /// </summary>
    public void SetFillAmount(float value)
    {
        if (m_uiSprite != null)
        {
            m_uiSprite.fillAmount = value;
        }
    }

    /// <summary>
    /// Each event has one slot, so registering replaces any earlier name or delegate.
    /// </summary>
    public void RegisterSpriteClickEventHandler(string eventHandler)
    {
        m_spriteScriptOnClick = eventHandler;
    }

    public void RegisterSpritePressEventHandler(string eventHandler)
    {
        m_spriteScriptOnPress = eventHandler;
    }

    public void RegisterSpriteClickEventHandler(SpriteClickEventHandler eventHandler)
    {
        m_spriteClickEventHandler = eventHandler;
    }

    public void RegisterSpritePressEventHandler(SpritePressEventHandler eventHandler)
    {
        m_spritePressEventHandler = eventHandler;
    }

    public void RegisterSpriteDragEventHandler(SpriteDragEventHandler eventHandler)
    {
        m_spriteDragEventHandler = eventHandler;
    }

    /// <summary>
    /// Does nothing while the dialog named Dlg_ScreenBox is visible, and leaves IsEventProcessed as
    /// the previous event set it. Otherwise the flag is cleared, the delegate runs, then exactly
    /// one script function runs: the registered name, or "__On&lt;object name&gt;Click". For
    /// example, an object named Buy with no registered name calls __OnBuyClick.
    /// </summary>
    void OnClick()
    {
        if (Singleton<UIManager>.singleton.IsVisible("Dlg_ScreenBox"))
        {
            return;
        }

        XUITool.IsEventProcessed = false;
        if (m_spriteClickEventHandler != null)
        {
            if (m_spriteClickEventHandler(this))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = "__On" + name + "Click";

        if (null == m_spriteScriptOnClick)
        {
            if (ScriptInstanceState.Instance.CallFunction(ScriptState, funcName,typeof(IXUIObject), this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
        else
        {
            if (ScriptInstanceState.Instance.CallFunction(ScriptState, m_spriteScriptOnClick, typeof(IXUIObject), this))
            {
                XUITool.IsEventProcessed = true;
            }
        }
    }

    /// <summary>
    /// Same order as OnClick but with no dialog check: clear the flag, let XUIObject handle the
    /// press, run the delegate, then call one script function with this object and the pressed
    /// state.
    /// </summary>
    protected override void OnPress(bool isPressed)
    {
        XUITool.IsEventProcessed = false;
        base.OnPress(isPressed);
        if (m_spritePressEventHandler != null)
        {
            if (m_spritePressEventHandler(isPressed))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = "__On" + name + "Press";

        if (null == m_spriteScriptOnPress)
        {
            if (ScriptInstanceState.Instance.CallFunction2(ScriptState, funcName, typeof(IXUIObject), this, typeof(bool),isPressed))
            {
                XUITool.IsEventProcessed = true;
            }
        }
        else
        {
            if (ScriptInstanceState.Instance.CallFunction2(ScriptState, m_spriteScriptOnPress, typeof(IXUIObject), this, typeof(bool), isPressed))
            {
                XUITool.IsEventProcessed = true;
            }
        }
    }

    /// <summary>
    /// Drag reaches a script only when a name was registered; unlike click and press, there is no
    /// default function name.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        XUITool.IsEventProcessed = false;
        if (m_spriteDragEventHandler != null)
        {
            if (m_spriteDragEventHandler(delta))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        if (null != m_spriteScriptDrag)
        {
            if(ScriptInstanceState.Instance.CallFunction2(ScriptState, m_spriteScriptDrag, typeof(IXUIObject), this, typeof(Vector2), delta))
            {
                XUITool.IsEventProcessed = true;
            }
        }
    }

    /// <summary>
    /// The int casts truncate toward zero, so 120.9 by 40.5 becomes 120 by 40.
    /// </summary>
    public void MakeWidget(float fX, float fY)
    {
        UIWidget pWidget = gameObject.GetComponent<UIWidget>();
        if (pWidget != null)
        {
            int iRealW = (int)fX;
            int iRealH = (int)fY;
            pWidget.width = iRealW;
            pWidget.height = iRealH;
        }
    }

    public void RegisterSpriteDragEventHandler(string eventHandler)
    {
        m_spriteScriptDrag = eventHandler;
    }

    /// <summary>
    /// base.Init runs first. A missing UISprite is logged unless the object's name is
    /// XUIObjectBase.UIProtectionName; a missing UISpriteAnimation is not logged.
    /// </summary>
    public override void Init()
    {
        base.Init();

        m_uiSprite = GetComponent<UISprite>();
        if (null == m_uiSprite)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiSprite " + this.gameObject.name);
            }
        }
        m_uiSpriteAnimation = GetComponent<UISpriteAnimation>();
    }
}
