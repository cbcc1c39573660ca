/*
 * Binds a quest row in a list to its child widgets and exposes them through read-only properties.
 * Init must run before the properties are read. It calls the base setup, then looks up each named
 * direct child, fetches its XUILabel, XUIButton or XUIList component by type name, and casts it to
 * the matching interface. A child that is missing, or has no such component, leaves its field null
 * and only writes a log line, so callers of the properties must handle null.
 */
using UnityEngine;
using Game.UI.UICommon;

public class XUIListTaskItem : XUIListItem, IXUIObject, IXUIListItem, IXUIListTaskItem
{
    /// <summary>
    /// Filled by Init from the child named Label_Demand. The field is public, so other code can
    /// also replace it, and the property below returns whatever is stored here.
    /// </summary>
    public IXUILabel m_Label_Demand;
    public IXUILabel m_Label_Kind;
    public IXUILabel m_Label_Level;
    public IXUILabel m_Label_Award;
    public IXUILabel m_Label_Trace;
    public IXUIButton m_Button_Cancel;
    public IXUIButton m_Button_Seek;
    public IXUIList m_List_AwardItem;
    public IXUILabel Label_Kind
    {
        get
        {
            return m_Label_Kind;
        }
    }
    public IXUILabel Label_Level
    {
        get
        {
            return m_Label_Level;
        }
    }
    public IXUILabel Label_Demand
    {
        get
        {
            return m_Label_Demand;
        }
    }
    public IXUILabel Label_Award
    {
        get
        {
            return m_Label_Award;
        }
    }
    public IXUILabel Label_Trace
    {
        get
        {
            return m_Label_Trace;
        }
    }
    public IXUIButton Button_Cancel
    {
        get
        {
            return m_Button_Cancel;
        }
    }
    public IXUIButton Button_Seek
    {
        get
        {
            return m_Button_Seek;
        }
    }
    public IXUIList List_AwardItem
    {
        get
        {
            return m_List_AwardItem;
        }
    }
    /// <summary>
    /// Every lookup runs even when an earlier one fails, since each sits in its own block with its
    /// own t and a failure is only logged.
    /// </summary>
    public override void Init()
    {
        base.Init();
        {
            // FindChild matches an immediate child by name, so a label nested one level deeper is
            // not found, and m_Label_Demand keeps its previous value (null on a fresh row).
            Transform t = this.transform.FindChild("Label_Demand");
            if (null != t)
            {
                // GetComponent by string returns a Component; the as-cast yields null when that
                // component does not implement IXUILabel, which then reaches the log below.
                m_Label_Demand = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Demand)
            {
                Debug.Log("Label_Demand is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Label_Kind");
            if (null != t)
            {
                m_Label_Kind = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Kind)
            {
                Debug.Log("Label_Kind is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Label_Level");
            if (null != t)
            {
                m_Label_Level = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Level)
            {
                Debug.Log("Label_Level is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Label_Award");
            if (null != t)
            {
                m_Label_Award = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Award)
            {
                Debug.Log("Label_Award is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Label_Trace");
            if (null != t)
            {
                m_Label_Trace = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Trace)
            {
                Debug.Log("Label_Trace is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Button_Cancel");
            if (null != t)
            {
                m_Button_Cancel = t.GetComponent("XUIButton") as IXUIButton;
            }
            if (null == m_Button_Cancel)
            {
                Debug.Log("Button_Cancel is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Button_Seek");
            if (null != t)
            {
                m_Button_Seek = t.GetComponent("XUIButton") as IXUIButton;
            }
            if (null == m_Button_Seek)
            {
                Debug.Log("Button_Seek is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("List_AwardItem");
            if (null != t)
            {
                // Same pattern as the labels, but this child needs an XUIList component that
                // implements IXUIList.
                m_List_AwardItem = t.GetComponent("XUIList") as IXUIList;
            }
            if (null == m_List_AwardItem)
            {
                Debug.Log("List_AwardItem is null!");
            }
        }
    }
}
