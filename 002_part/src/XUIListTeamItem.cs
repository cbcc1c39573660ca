/*
 * Binds a party-member row to its level and name labels, portrait picture and leader sprite. Init
 * runs the base setup, then finds each direct child by name and casts its component to the
 * interface. A missing child is logged and its field stays null, so the properties may return
 * null.
 */
using UnityEngine;
using Game.UI.UICommon;

public class XUIListTeamItem : XUIListItem, IXUIObject, IXUIListItem, IXUIListTeamItem
{
    public IXUILabel m_Label_Level;
    public IXUILabel m_Label_Name;
    public IXUIPicture m_Texture_TeamMember;
    public IXUISprite m_Sprite_LeaderLogo;
    public IXUILabel Label_Name
    {
        get
        {
            return m_Label_Name;
        }
    }
    public IXUILabel Label_Level
    {
        get
        {
            return m_Label_Level;
        }
    }
    /// <summary>
    /// Returns the picture found on the child named Texture_TeamMember; the property name and the
    /// child name differ, so the prefab must keep the child name used in Init.
    /// </summary>
    public IXUIPicture Picture_Model
    {
        get
        {
            return m_Texture_TeamMember;
        }
    }
    /// <summary>
    /// Backed by the child Sprite_LeaderLogo, found under that name in Init.
    /// </summary>
    public IXUISprite Sprite_Leader
    {
        get
        {
            return m_Sprite_LeaderLogo;
        }
    }
    public override void Init()
    {
        base.Init();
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
            Transform t = this.transform.FindChild("Label_Name");
            if (null != t)
            {
                m_Label_Name = t.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Name)
            {
                Debug.Log("Label_Name is null!");
            }
        }
        {
            Transform t = this.transform.FindChild("Texture_TeamMember");
            if (null != t)
            {
                m_Texture_TeamMember = t.GetComponent("XUIPicture") as IXUIPicture;
            }
            if (null == m_Texture_TeamMember)
            {
                Debug.Log("Texture_TeamMember is null!");
            }
        }
        {
            // Looked up last; if this child is absent, the three earlier widgets are still bound.
            Transform t = this.transform.FindChild("Sprite_LeaderLogo");
            if (null != t)
            {
                m_Sprite_LeaderLogo = t.GetComponent("XUISprite") as IXUISprite;
            }
            if (null == m_Sprite_LeaderLogo)
            {
                Debug.Log("Sprite_LeaderLogo is null!");
            }
        }
    }
}
