/*
 * A progress bar drawn as a filled toolkit sprite: value runs from 0 (empty) to 1 (full) and is
 * the sprite's fill amount. The sprite is the one on this object, or else the first one below it
 * (the bar's foreground). Init must run first; without a sprite the value reads 0 and writes are
 * ignored.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUIProgress")]
public class XUIProgress : XUIObject, IXUIProgress
{
    protected UISprite m_uiSpriteFill = null;

    public float value
    {
        get
        {
            if (null != m_uiSpriteFill)
            {
                return m_uiSpriteFill.fillAmount;
            }
            return 0.0f;
        }
        set
        {
            if (null != m_uiSpriteFill)
            {
                m_uiSpriteFill.fillAmount = value;
            }
        }
    }

    public override void Init()
    {
        base.Init();

        m_uiSpriteFill = GetComponent<UISprite>();
        if (null == m_uiSpriteFill)
        {
            m_uiSpriteFill = GetComponentInChildren<UISprite>();
        }
        if (null == m_uiSpriteFill)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.Log("null == m_uiSpriteFill " + this.gameObject.name);
            }
        }
    }
}
