/*
 * A slider: a progress bar (a filled toolkit sprite, value 0 to 1) that a drag across it moves by
 * the dragged share of the widget's width.
 */
using UnityEngine;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUISlider")]
public class XUISlider : XUIProgress, IXUISlider
{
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
}
