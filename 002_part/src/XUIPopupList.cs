/*
 * Wraps a UIPopupList on the same GameObject, keeping its entry strings, optional per-entry data
 * and one selection callback. Init must run first: it finds the UIPopupList, routes its
 * selection-change notice to OnSelectionChange and empties the data map. Until then, the members
 * return null, -1 or false. When the user picks an entry, the registered handler receives the
 * selected index, and its return value sets XUITool.IsEventProcessed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game.UI.UICommon;

#region 组件包装
[AddComponentMenu("XUI/XUIPopupList")]
// 组件包装
public class XUIPopupList : XUIObject, IXUIObject, IXUIPopupList
{
    private UIPopupList m_uiPopupList;
    private PopupListSelectEventHanler m_popuiListSelectEventHandler;
    /// <summary>
    /// Keyed by entry text. Only entries added with a data object appear here, so entries from the
    /// plain AddItem have no data.
    /// </summary>
    private Dictionary<string, PopupListItem> m_dicPopupListItem = new Dictionary<string, PopupListItem>();

    public XUIPopupList()
        : base()
    { }
    #region IXUIPopupList
    public string Selection
    {
        get
        {
            if (null == m_uiPopupList)
            {
                return null;
            }
            return m_uiPopupList.value;
        }
        set
        {
            if (null != m_uiPopupList)
            {
                m_uiPopupList.value = value;
            }
        }
    }

    public short SelectedIndex
    {
        get
        {
            if (null == m_uiPopupList)
            {
                return -1;
            }

            // Linear scan comparing each entry with the current selection. With items A, B, C and
            // C selected, the result is 2; it is -1 when nothing matches.
            short index = 0;
            foreach (string itemContent in m_uiPopupList.items)
            {
                 if (itemContent.Equals(m_uiPopupList.selection) == true)
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        set
        {
            if (null == m_uiPopupList)
            {
                return;
            }

            int index = (int)value;
            // Out-of-range indexes, including -1, are ignored and the selection is left unchanged.
            if ((0 <= index) && (index < m_uiPopupList.items.Count))
            {
                m_uiPopupList.value = m_uiPopupList.items[index];
            }
        }
    }

    public bool AddItem(string strItem, int nID)
    {
        return true;
    }

    public bool AddItem(string strItem)
    {
        if (null == m_uiPopupList)
        {
            return false;
        }

        // Entry texts must be unique because the data map is keyed by text; a duplicate is logged
        // and rejected.
        if (true == m_uiPopupList.items.Contains(strItem))
        {
            Debug.LogError("m_uiPopupList.items.Contains(strItem) == true");
            return false;
        }

        m_uiPopupList.items.Add(strItem);

        return true;
    }

    public bool AddItem(string strItem, object data)
    {
        if (null == m_uiPopupList)
        {
            return false;
        }

        if (true == m_uiPopupList.items.Contains(strItem))
        {
            Debug.LogError("m_uiPopupList.items.Contains(strItem) == true. strItem = " + strItem);
            return false;
        }

        m_uiPopupList.items.Add(strItem);

        PopupListItem popupListItem = new PopupListItem();
        popupListItem.Data = data;
        // The new entry is last, so its index is Count - 1: adding C after A and B stores Index 2.
        popupListItem.Index = m_uiPopupList.items.Count - 1;

        m_dicPopupListItem[strItem] = popupListItem;

        return true;
    }

    public object GetDataByIndex(int index)
    {
        if (0 == m_dicPopupListItem.Count)
        {
            return null;
        }

        // Walks the map values until one has the requested Index, which costs one pass over the
        // entries that have data.
        foreach (PopupListItem popupListItem in m_dicPopupListItem.Values)
        {
            if (index == popupListItem.Index)
            {
                return popupListItem.Data;
            }
        }

        return null;
    }

	public void SetText(string text)
	{
		if (null != m_uiPopupList && null != m_uiPopupList.textLabel)
		{
			// Writes the label directly, without changing the selected value or the items.
			m_uiPopupList.textLabel.text = text;
		}
	}

    public void Clear()
    {
        if (null == m_uiPopupList)
        {
            return;
        }

        // Both collections are cleared together so that stored indexes do not refer to removed
        // entries; with no UIPopupList, neither is touched.
        m_uiPopupList.items.Clear();
        m_dicPopupListItem.Clear();
    }

    public void RegisterPopupListSelectEventHandler(PopupListSelectEventHanler eventHandler)
    {
        // Only one handler is kept: registering again replaces it, and null turns the callback
        // off.
        m_popuiListSelectEventHandler = eventHandler;
    }

    public override void Init()
    {
        base.Init();
        m_uiPopupList = GetComponent<UIPopupList>();
        if (null == m_uiPopupList)
        {
            // An object named UIProtectionName may lack the list without an error; any other
            // object logs one.
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.LogError("null == m_uiPopupList");
            }
        }

        if (null == m_uiPopupList)
        {
            return;
        }

        // Assigning rather than adding replaces any callback previously set on the UIPopupList.
        m_uiPopupList.onSelectionChange = this.OnSelectionChange;
        m_dicPopupListItem.Clear();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    #endregion

    /// <summary>
    /// PopupList 选择响应函数
    /// </summary>
    /// <param name="strItem">选择项</param>
    private void OnSelectionChange(string strItem)
    {
        if (null != m_popuiListSelectEventHandler)
        {
            // The handler returns nothing, so the event counts as processed once it has run. It
            // gets SelectedIndex and that entry's data, not the text.
            XUITool.IsEventProcessed = false;

            short index = this.SelectedIndex;
            m_popuiListSelectEventHandler(index, GetDataByIndex(index));
            XUITool.IsEventProcessed = true;
        }
    }

    /// <summary>
    /// Holds one entry's data and list position; AddItem sets only Index and Data.
    /// </summary>
    private class PopupListItem
    {
        private string m_strItemContent;
        private int m_nID;
        private int m_nIndex;
        private object m_Data;

        public string ItemContent
        {
            get
            {
                return m_strItemContent;
            }
            set
            {
                m_strItemContent = value;
            }
        }

        public int ID
        {
            get
            {
                return m_nID;
            }
            set
            {
                m_nID = value;
            }
        }

        public int Index
        {
            get
            {
                return m_nIndex;
            }
            set
            {
                m_nIndex = value;
            }
        }

        public object Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }
    }
}
#endregion
