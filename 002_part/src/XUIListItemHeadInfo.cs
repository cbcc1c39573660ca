/*
 * Binds the widgets of an overhead info item in Init: monster HP bar and class icon, player name,
 * title and portrait, plus up to ten status icons with timers. It exposes them through read-only
 * properties. Init finds four groups by child name, then each widget by name under its group,
 * fetching components by type-name string and casting them to interfaces. Anything missing leaves
 * its field null and only logs. _Update only defers to the base class.
 */
using UnityEngine;
using Game.UI.UICommon;

/// <summary>
/// 头顶信息Item项.
/// </summary>
public class XUIListItemHeadInfo : XUIListItem, Game.UI.UICommon.IXUIObject, Game.UI.UICommon.IXUIListItem, Game.UI.UICommon.IXUIListItemHeadInfo
{
    /// <summary>
    /// Each group is the direct parent that Init searches for the widgets listed under it.
    /// </summary>
    public IXUIGroup m_Group_Monster;                       // 显示怪物血条，职业信息的Group
    public IXUIGroup m_Group_Player;                        // 显示玩家名称的Group
    public IXUIGroup m_Group_Top;                           // 显示Title与头像的Group
    public IXUIGroup m_Group_Status;                        // 显示Buff，debuff的Group
    public IXUIGroup m_Group_RewardTip;                     // 显示奖励Tip的Group

    public IXUIProgress m_ProgressBar_Hp;                   // 进度条
    public IXUISprite m_Sprite_Element;                     // 职业图标
    public IXUISprite m_Sprite_BG;                          // Title的背景
    public IXUILabel m_Label_Name;                          // 名字显示
    public IXUILabel m_Label_Title;                         // Title显示
    public IXUISprite m_Sprite_Title;                       // Title显示
    public IXUILabel m_Label_Sign;                          // 标记显示
    public IXUIPicture m_Texture_Head;                      // 头像
    public IXUILabel m_Label_RewardTime;                    // 奖励Tip

    /// <summary>
    /// Size 10 matches the loop in Init. Slot i binds the children "Label_Time" + i and
    /// "Texture_Status" + i, so slot 3 uses "Texture_Status3".
    /// </summary>
    public IXUIPicture[] m_Texture_Status = new IXUIPicture[10];             // Debuff，buff
    public IXUILabel[] m_Label_Time = new IXUILabel[10];                     // Debuff，buff剩余时间

    public IXUIGroup Group_Monster
    {
        get { return m_Group_Monster; }
    }

    public IXUIGroup Group_Player
    {
        get { return m_Group_Player; }
    }

    public IXUIGroup Group_Top
    {
        get { return m_Group_Top; }
    }

    public IXUIGroup Group_Status
    {
        get { return m_Group_Status; }
    }

    public IXUIProgress ProgressBar_Hp
    {
        get { return m_ProgressBar_Hp; }
    }

    public IXUISprite Sprite_Element
    {
        get { return m_Sprite_Element; }
    }

    public IXUISprite Sprite_BG
    {
        get { return m_Sprite_BG; }
    }

    public IXUILabel Label_Name
    {
        get { return m_Label_Name; }
    }

    public IXUILabel Label_Title
    {
        get { return m_Label_Title; }
    }

    public IXUISprite Sprite_Title
    {
        get { return m_Sprite_Title; }
    }
    public IXUILabel Label_Sign
    {
        get { return m_Label_Sign; }
    }
    public IXUIPicture Texture_Head
    {
        get { return m_Texture_Head; }
    }

    /// <summary>
    /// Returns the live array, so writing an element changes this item's binding.
    /// </summary>
    public IXUIPicture[] Texture_Status
    {
        get { return m_Texture_Status; }
    }

    public IXUILabel[] Label_Time
    {
        get { return m_Label_Time; }
    }

    public IXUILabel Label_RewardTime
    {
        get { return m_Label_RewardTime; }
    }

    /// <summary>
    /// Calls base.Init first, then looks up each child by name with FindChild. Fields are only
    /// written when a child is found, so a second Init keeps earlier bindings for children that are
    /// now missing.
    /// </summary>
    public override void Init()
    {
        base.Init();
        Transform temp1 = transform.FindChild("Group_Monster");
        if (null != temp1)
        {
            // GetComponent with a string finds a component by type name. The as cast yields null
            // when it does not implement the interface, which the check below logs like a missing
            // child.
            m_Group_Monster = temp1.GetComponent("XUIGroup") as IXUIGroup;
            {
                Transform temp = temp1.FindChild("ProgressBar_Hp");
                if (null != temp)
                {
                    m_ProgressBar_Hp = temp.GetComponent("XUIProgress") as IXUIProgress;
                }
                // This check sits outside the found branch, so it logs both when the child is
                // missing and when its component is missing or of the wrong type.
                if (null == m_ProgressBar_Hp) { Debug.Log("ProgressBar_Hp is null!"); }
            }
            {
                Transform temp = temp1.FindChild("Sprite_Element");
                if (null != temp)
                {
                    m_Sprite_Element = temp.GetComponent("XUISprite") as IXUISprite;
                }
                if (null == m_Sprite_Element) { Debug.Log("Sprite_Element is null!"); }
            }
        }
        // Runs whether or not the child was found, so a found child without an XUIGroup component
        // is still reported.
        if (null == m_Group_Monster) { Debug.Log("Group_Monster is null!"); }
        Transform temp2 = transform.FindChild("Group_Status");
        if (null != temp2)
        {
            m_Group_Status = temp2.GetComponent("XUIGroup") as IXUIGroup;
            // Each of the ten slots is looked up and logged on its own; a missing slot does not
            // stop the loop.
            for (int i = 0; i < 10; i++)
            {
                Transform temp = temp2.FindChild("Label_Time" + i);
                if (null != temp)
                {
                    m_Label_Time[i] = temp.GetComponent("XUILabel") as IXUILabel;
                } if (null == m_Label_Time[i]) { Debug.Log("Label_Time" + i + " is null!"); }
                Transform tempStatus = temp2.FindChild("Texture_Status" + i);
                if (null != tempStatus)
                {
                    m_Texture_Status[i] = tempStatus.GetComponent("XUIPicture") as IXUIPicture;
                }
                if (null == m_Texture_Status[i]) { Debug.Log("Texture_Status" + i + " is null!"); }
            }
        }
        if (null == m_Group_Status) { Debug.Log("Group_Status is null!"); }
        // This group holds only the name label.
        Transform temp3 = transform.FindChild("Group_Player");
        if (null != temp3)
        {
            m_Group_Player = temp3.GetComponent("XUIGroup") as IXUIGroup;
            Transform temp = temp3.FindChild("Label_Name");
            if (null != temp)
            {
                m_Label_Name = temp.GetComponent("XUILabel") as IXUILabel;
            }
            if (null == m_Label_Name) { Debug.Log("Label_Name is null!"); }
        }
        if (null == m_Group_Player) { Debug.Log("Group_Player is null!"); }
        // This group holds the title background, title label, title sprite, sign label and
        // portrait.
        Transform temp4 = transform.FindChild("Group_Top");
        if (null != temp4)
        {
            m_Group_Top = temp4.GetComponent("XUIGroup") as IXUIGroup;
            {
                Transform temp = temp4.FindChild("Sprite_BG");
                if (null != temp)
                {
                    m_Sprite_BG = temp.GetComponent("XUISprite") as IXUISprite;
                }
                if (null == m_Sprite_BG) { Debug.Log("Sprite_BG is null!"); }
            }

            {
                Transform temp = temp4.FindChild("Label_Title");
                if (null != temp)
                {
                    m_Label_Title = temp.GetComponent("XUILabel") as IXUILabel;
                }
                if (null == m_Label_Title) { Debug.Log("Label_Title is null!"); }
            }

            {
                Transform temp = temp4.FindChild("Sprite_Title");
                if (null != temp)
                {
                    m_Sprite_Title = temp.GetComponent("XUISprite") as IXUISprite;
                }
                if (null == m_Sprite_Title) { Debug.Log("Sprite_Title is null!"); }
            }
            {
                Transform temp = temp4.FindChild("Label_Sign");
                if (null != temp)
                {
                    m_Label_Sign = temp.GetComponent("XUILabel") as IXUILabel;
                }
                if (null == m_Label_Sign) { Debug.Log("Label_Sign is null!"); }
            }

            {
                Transform temp = temp4.FindChild("Texture_Head");
                if (null != temp)
                {
                    m_Texture_Head = temp.GetComponent("XUIPicture") as IXUIPicture;
                }
                if (null == m_Texture_Head) { Debug.Log("Texture_Head is null!"); }
            }
        }
        if (null == m_Group_Top) { Debug.Log("Group_Top is null!"); }
    }

    /// <summary>
    /// No per-frame work of its own; it only forwards to the base update.
    /// </summary>
    public override void _Update()
    {
        base._Update();
    }
}
