/*
 * A plain container of widgets. It gathers the labels below it so their texts can be set by
 * name, and steers the toolkit panel and scroll view on its own object: clip region and dragging.
 * Init must run first; it collects the labels (including inactive ones).
 */
using UnityEngine;
using System.Collections.Generic;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUIGroup")]
public class XUIGroup : XUIObject, IXUIGroup
{
    private List<IXUILabel> m_listXUILabel = new List<IXUILabel>();

    public List<IXUILabel> Labels
    {
        get
        {
            return m_listXUILabel;
        }
    }

    /// <summary>
    /// Turns the scroll view on this object on or off; nothing happens without one.
    /// </summary>
    public void EnableDraggablePanel(bool active)
    {
        UIScrollView scrollView = GetComponent<UIScrollView>();
        if (null != scrollView)
        {
            scrollView.enabled = active;
        }
    }

    public void SetPanelClipRange(float centerX, float centerY, float sizeX, float sizeY)
    {
        UIPanel uiPanel = GetComponent<UIPanel>();
        if (null != uiPanel)
        {
            uiPanel.clipRange = new Vector4(centerX, centerY, sizeX, sizeY);
        }
    }

    /// <summary>
    /// Sets the first label below the group whose object is named strID; false when none is.
    /// </summary>
    public bool SetText(string strID, string text)
    {
        foreach (IXUILabel uiLabel in m_listXUILabel)
        {
            if (uiLabel.Name == strID)
            {
                return uiLabel.SetText(text);
            }
        }
        return false;
    }

    /// <summary>
    /// The material at index among those of the first renderer below the group, or null.
    /// </summary>
    public Material GetMaterialByIndex(int index)
    {
        Renderer renderer = GetComponentInChildren<Renderer>();
        if (null == renderer)
        {
            return null;
        }
        Material[] materials = renderer.materials;
        if (index < 0 || index >= materials.Length)
        {
            return null;
        }
        return materials[index];
    }

    public override void Init()
    {
        base.Init();

        m_listXUILabel.Clear();
        foreach (XUILabel uiLabel in GetComponentsInChildren<XUILabel>(true))
        {
            uiLabel.Name = uiLabel.gameObject.name;
            m_listXUILabel.Add(uiLabel);
        }
    }
}
