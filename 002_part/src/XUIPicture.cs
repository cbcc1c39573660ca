/*
 * Wraps a toolkit texture on the same object so game code and scripts can load a picture by path,
 * tint it, cut a part of it out (UV rectangle) and receive its clicks. Init must run first: it
 * looks up the UITexture, and every other member does nothing or returns a default while it is
 * absent. Pictures load through XUITool's load queue; a newer request cancels the one still
 * pending, so the last path asked for is the one shown.
 */
using UnityEngine;
using System;
using Game.UI.UICommon;
using Game;
using Game.Common;

[AddComponentMenu("XUI/XUIPicture")]
public class XUIPicture : XUIObject, IXUIPicture
{
    private UITexture m_uiTexture = null;

    private PictureClickEventHandler m_pictureClickEventHandler = null;
    /// <summary>
    /// Script function name; when null, "__On&lt;object name&gt;Click" is called.
    /// </summary>
    private string m_pictureScriptOnClick = null;

    private string m_strTextureFile = string.Empty;
    private uint m_TextureLoadTask = 0;
    /// <summary>
    /// False from a load request until its picture has arrived.
    /// </summary>
    private bool m_bTextureComplete = true;

    public float Alpha
    {
        get
        {
            if (null != m_uiTexture)
            {
                return m_uiTexture.alpha;
            }
            return 0.0f;
        }
        set
        {
            if (null != m_uiTexture)
            {
                m_uiTexture.alpha = value;
            }
        }
    }

    public Color Color
    {
        get
        {
            if (null != m_uiTexture)
            {
                return m_uiTexture.color;
            }
            return Color.white;
        }
        set
        {
            if (null != m_uiTexture)
            {
                m_uiTexture.color = value;
            }
        }
    }

    public string TextureFile
    {
        get
        {
            return m_strTextureFile;
        }
        set
        {
            SetTexture(value);
        }
    }

    public Rect UVRect
    {
        get
        {
            if (null != m_uiTexture)
            {
                return m_uiTexture.uvRect;
            }
            return new Rect(0f, 0f, 1f, 1f);
        }
        set
        {
            if (null != m_uiTexture)
            {
                m_uiTexture.uvRect = value;
            }
        }
    }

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
    /// Cancels a pending load and shows no picture.
    /// </summary>
    public void Clear()
    {
        CancelLoad();
        m_strTextureFile = string.Empty;
        if (null != m_uiTexture)
        {
            m_uiTexture.mainTexture = null;
        }
    }

    public void RegisterPictureClickEventHandler(PictureClickEventHandler eventHandler)
    {
        m_pictureClickEventHandler = eventHandler;
    }

    public void RegisterPictureClickEventHandler(string eventHandler)
    {
        m_pictureScriptOnClick = eventHandler;
    }

    /// <summary>
    /// Queues the picture; true once it is queued, not when it shows. False for an empty path, a
    /// missing texture widget, or a load the queue refused.
    /// </summary>
    public bool SetTexture(string texturePath)
    {
        return LoadTexture(texturePath, false);
    }

    /// <summary>
    /// As SetTexture, through the loader's immediate queue.
    /// </summary>
    public bool SetTextureImmediate(string texturePath)
    {
        return LoadTexture(texturePath, true);
    }

    private bool LoadTexture(string texturePath, bool bImmediate)
    {
        if (null == m_uiTexture || string.IsNullOrEmpty(texturePath) || null == XUITool.Instance)
        {
            return false;
        }
        // The same picture already shown or on its way is not asked for again.
        if (texturePath == m_strTextureFile && (!m_bTextureComplete || null != m_uiTexture.mainTexture))
        {
            return true;
        }
        CancelLoad();
        m_strTextureFile = texturePath;
        m_bTextureComplete = false;
        m_TextureLoadTask = XUITool.Instance.AddLoadTask(texturePath, OnLoadTextureFinished, bImmediate);
        if (0 == m_TextureLoadTask)
        {
            m_bTextureComplete = true;
            return false;
        }
        return true;
    }

    private void CancelLoad()
    {
        if (0 != m_TextureLoadTask && null != XUITool.Instance)
        {
            XUITool.Instance.RemoveLoadTask(m_TextureLoadTask, OnLoadTextureFinished);
        }
        m_TextureLoadTask = 0;
        m_bTextureComplete = true;
    }

    /// <summary>
    /// A null object leaves the picture as it was; an object that is not a Texture is logged.
    /// </summary>
    private void OnLoadTextureFinished(UnityEngine.Object obj)
    {
        m_TextureLoadTask = 0;
        m_bTextureComplete = true;
        if (null == obj)
        {
            return;
        }
        Texture texture = obj as Texture;
        if (null == texture)
        {
            Debug.LogError("null == texture " + m_strTextureFile);
            return;
        }
        if (null != m_uiTexture)
        {
            m_uiTexture.mainTexture = texture;
        }
    }

    public bool IsTextureCompalte()
    {
        return m_bTextureComplete;
    }

    public void SetTexture(Texture texture)
    {
        CancelLoad();
        m_strTextureFile = string.Empty;
        if (null != m_uiTexture)
        {
            m_uiTexture.mainTexture = texture;
        }
    }

    /// <summary>
    /// Cuts out a window of the widget's size at (PosX, PosY) texels; Inv is one over the texture
    /// size. For example (256, 0, 1/1024) on a 128 by 128 widget gives the rectangle (0.25, 0,
    /// 0.125, 0.125).
    /// </summary>
    public void MakeUVRect(float PosX, float PoxY, float Inv)
    {
        if (null == m_uiTexture)
        {
            return;
        }
        UVRect = new Rect(PosX * Inv, PoxY * Inv, m_uiTexture.width * Inv, m_uiTexture.height * Inv);
    }

    /// <summary>
    /// 0 clears the mask; any other type darkens the picture to black, as the list items mark
    /// grey pictures.
    /// </summary>
    public void SetTextureMask(int maskType)
    {
        Color = (0 == maskType) ? Color.white : Color.black;
    }

    public void SetTextureMaterial(Material material)
    {
        if (null != m_uiTexture)
        {
            m_uiTexture.material = material;
        }
    }

    /// <summary>
    /// The int casts truncate toward zero, as in XUISprite.MakeWidget.
    /// </summary>
    public void MakeWidget(float fX, float fY)
    {
        UIWidget pWidget = gameObject.GetComponent<UIWidget>();
        if (pWidget != null)
        {
            pWidget.width = (int)fX;
            pWidget.height = (int)fY;
        }
    }

    /// <summary>
    /// Does nothing while the dialog named Dlg_ScreenBox is visible. Otherwise the flag is
    /// cleared, the delegate runs, then one script function.
    /// </summary>
    void OnClick()
    {
        if (Singleton<UIManager>.singleton.IsVisible("Dlg_ScreenBox"))
        {
            return;
        }

        XUITool.IsEventProcessed = false;
        if (m_pictureClickEventHandler != null)
        {
            if (m_pictureClickEventHandler(this))
            {
                XUITool.IsEventProcessed = true;
            }
        }

        string funcName = (null == m_pictureScriptOnClick) ? "__On" + name + "Click" : m_pictureScriptOnClick;
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, funcName, typeof(IXUIObject), this))
        {
            XUITool.IsEventProcessed = true;
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiTexture = GetComponent<UITexture>();
        if (null == m_uiTexture)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiTexture " + this.gameObject.name);
            }
        }
    }

    /// <summary>
    /// Cancels a pending load so its callback does not reach an unloaded widget.
    /// </summary>
    public override void UnLoad()
    {
        CancelLoad();
        base.UnLoad();
    }
}
