/*
 * Exposes the UIAtlas on the same GameObject through IXUIAtlas, caching it in Awake and logging an
 * error when none is present.
 */
using UnityEngine;
using Game.UI.UICommon;

/// <summary>
/// Atlas mono component.
/// </summary>
[AddComponentMenu("XUI/ZZZ/XUIAtlas")]
public class XUIAtlas : MonoBehaviour, IXUIAtlas
{
    private UIAtlas m_uiAtlas = null;

    public UIAtlas atlas
    {
        get
        {
            return m_uiAtlas;
        }
    }

    private void Awake()
    {
        m_uiAtlas = GetComponent<UIAtlas>();
        if (null == m_uiAtlas)
        {
            Debug.LogError("null == m_uiAtlas");
        }
    }
}
