/*
 * A slider drawn as a filled toolkit sprite: value runs from 0 to 1 and is the sprite's fill
 * amount. Dragging across it moves the value by the dragged share of the widget's width. Init
 * must run first; without a sprite the value reads 0 and writes are ignored.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUISlider")]
public class XUISlider : XUIObject, IXUISlider
{
    private UISprite m_uiSpriteFill = null;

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

    /// <summary>
    /// A drag of 50 units across a 200 wide slider adds 0.25; the sprite clamps to 0..1.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (null != m_uiSpriteFill && m_uiSpriteFill.width > 0)
        {
            value = value + delta.x / m_uiSpriteFill.width;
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
