/*
 * Sets up the new-player guide panel by looking up each child widget by name and storing it in a
 * field. It then groups those fields into parallel lists, so that one index picks matching widgets
 * from several lists. Corner lists use the order UpLeft, UpRight, DownLeft, DownRight, with Drop
 * as a fifth entry. Fight lists use left at index 0 and right at index 1. At the end, Init gathers
 * the arrows, dark overlay groups and multi-fight info into uiAllClose and hides them at once, so
 * the panel opens with no guide element showing.
 */
using Game.UI.UICommon;
using System.Collections.Generic;
using UnityEngine;



public class DlgNewHandBehaviour : XUIPanel
{
    /// 图片对象
    public IXUISprite uiSprite_Full;
    public IXUISprite uiSprite_UpLeft;
    public IXUISprite uiSprite_UpLeft1;

    /// 暗区
    public IXUISprite uiSprite_Dark_Left;
    public IXUISprite uiSprite_Dark_Right;
    public IXUISprite uiSprite_Dark_Up;
    public IXUISprite uiSprite_Dark_Down;
    /// 箭头
    public IXUIGroup uiGroup_Arrow;
    public IXUIGroup uiGroup_Arrow_Fight0;
    public IXUIGroup uiGroup_Arrow_UpRight;
    public IXUIGroup uiGroup_UpRight;
    public IXUIGroup uiGroup_Arrow_UpLeft;
    public IXUIGroup uiGroup_UpLeft;
    public IXUIGroup uiGroup_Arrow_DownRight;
    public IXUIGroup uiGroup_DownRight;
    public IXUIGroup uiGroup_Arrow_DownLeft;
    public IXUIGroup uiGroup_DownLeft;
    public IXUIGroup uiGroup_Arrow_Fight1;
    public IXUIGroup uiGroup_Arrow_Fight2;
    public IXUIGroup uiGroup_Arrow_Fight3;
    public IXUIGroup uiGroup_Mult_FightInfo;
    public IXUIGroup uiGroup_Arrow_Drop;
    public IXUIGroup uiGroup_Drop;
    public IXUISprite uiSprite_NextLeft;
    public IXUISprite uiSprite_NextRight;
    /// <summary>
    /// 战斗对话框
    /// </summary>
    public IXUIGroup uiGroup_LeftFight;
    public IXUIGroup uiGroup_FightRight;
    /// 暗区
    public IXUIGroup uiGroup_Dark_Left;
    public IXUIGroup uiGroup_Dark_Right;
    public IXUIGroup uiGroup_Dark_Up;
    public IXUIGroup uiGroup_Dark_Down;
    public IXUIGroup uiGroup_Sound;

    public IXUILabel uiUpRight_Desc;
    public IXUILabel uiUpLeft_Desc;
    public IXUILabel uiDownRight_Desc;
    public IXUILabel uiDownLeft_Desc;
    public IXUILabel uiMult_FightInfo_Desc;

    public IXUILabel uiDrop_Desc;

    public IXUILabel uiLabel_TextLeft;
    public IXUILabel uiLabel_TextRight;
    public IXUILabel uiLabel_Show_LeftName;
    public IXUILabel uiLabel_Show_Right;
    public IXUIPicture uiTexture_Show_LeftFight;
    public IXUIPicture uiTexture_Show_FightRight;

    /// <summary>
    /// Click-tip sprites, added to uiClickTip in Init in the same corner order as the first four
    /// Arrow_Pics entries.
    /// </summary>
    public IXUISprite uiClickTip_DownRight;
    public IXUISprite uiClickTip_UpLeft;
    public IXUISprite uiClickTip_UpRight;
    public IXUISprite uiClickTip_DownLeft;

    public IXUIButton uiButton_Skip; // 跳过
    /// <summary>
    /// Filled in Init in the order UpLeft, UpRight, DownLeft, DownRight, Drop; Arrow_Notes and
    /// Html_Notes are filled in the same order, so index 2 gives the down-left arrow, its note
    /// group and its description label.
    /// </summary>
    public List<IXUIGroup> Arrow_Pics = new List<IXUIGroup>();
    public List<IXUIGroup> Arrow_Notes = new List<IXUIGroup>();
    public List<IXUILabel> Html_Notes = new List<IXUILabel>();

    /// <summary>
    /// Two-entry lists, left at index 0 and right at index 1, kept parallel with Arrow_FightNotes,
    /// Next_FightNotes, Arrow_DlgHeroName and Arrow_DlgHeroHead.
    /// </summary>
    public List<IXUILabel> Html_FightNotes = new List<IXUILabel>();
    public List<IXUIGroup> Arrow_FightNotes = new List<IXUIGroup>();
    public List<IXUISprite> Next_FightNotes = new List<IXUISprite>();
    /// <summary>
    /// This four-slot initializer is replaced in Init by the array that FindXUIGroups returns, so
    /// later loops take their length from that result.
    /// </summary>
    public IXUIGroup[] Arrow_FightPics = new IXUIGroup[4];

    public List<IXUILabel> Arrow_DlgHeroName = new List<IXUILabel>();
    public List<IXUIPicture> Arrow_DlgHeroHead = new List<IXUIPicture>();


    /// <summary>
    /// Every widget that Init hides together; it holds the Arrow_Pics entries, the Arrow_FightPics
    /// entries, the four dark groups and the multi-fight info group.
    /// </summary>
    public  List<IXUIObject> uiAllClose = new List<IXUIObject>();


    /// <summary>
    /// Dark overlay sprites and groups are stored in the order Left, Right, Up, Down.
    /// </summary>
    public List<IXUISprite> uiUIDarkSprite = new List<IXUISprite>();
    public List<IXUIGroup> uiUIDarkGroup = new List<IXUIGroup>();
    public List<IXUISprite> uiClickTip = new List<IXUISprite>();

    public override void Init()
    {
        base.Init();
        XUIPanel pThis = this as XUIPanel;

        // Each lookup goes by the child's object name, so renaming a widget in the panel also
        // needs the matching string here to change.
        uiSprite_Full = pThis.FindXUISprite("Sprite_Full");
        uiSprite_UpLeft = pThis.FindXUISprite("Sprite_UpLeft");
        uiSprite_UpLeft1 = pThis.FindXUISprite("Sprite_UpLeft1");
        uiSprite_Dark_Left = pThis.FindXUISprite("Sprite_Dark_Left");
        uiSprite_Dark_Right = pThis.FindXUISprite("Sprite_Dark_Right");
        uiSprite_Dark_Up = pThis.FindXUISprite("Sprite_Dark_Up");
        uiSprite_Dark_Down = pThis.FindXUISprite("Sprite_Dark_Down");
        uiSprite_NextLeft = pThis.FindXUISprite("Sprite_NextLeft");
        uiSprite_NextRight = pThis.FindXUISprite("Sprite_NextRight");
        uiClickTip_DownRight = pThis.FindXUISprite("ClickTip_DownRight");
        uiClickTip_UpLeft = pThis.FindXUISprite("ClickTip_UpLeft");
        uiClickTip_UpRight = pThis.FindXUISprite("ClickTip_UpRight");
        uiClickTip_DownLeft = pThis.FindXUISprite("ClickTip_DownLeft");

        uiGroup_Arrow = pThis.FindXUIGroup("Group_Arrow");
        // The same prefix is also looked up one by one below for indices 1 to 3, so those groups
        // can be reached both through the array and through their own fields.
        Arrow_FightPics = pThis.FindXUIGroups("Group_Arrow_Fight", 0, 4);
        uiGroup_Arrow_UpRight = pThis.FindXUIGroup("Group_Arrow_UpRight");
        uiGroup_UpRight = pThis.FindXUIGroup("Group_UpRight");
        uiGroup_Arrow_UpLeft = pThis.FindXUIGroup("Group_Arrow_UpLeft");
        uiGroup_UpLeft = pThis.FindXUIGroup("Group_UpLeft");
        uiGroup_Arrow_DownRight = pThis.FindXUIGroup("Group_Arrow_DownRight");
        uiGroup_DownRight = pThis.FindXUIGroup("Group_DownRight");
        uiGroup_Arrow_DownLeft = pThis.FindXUIGroup("Group_Arrow_DownLeft");
        uiGroup_DownLeft = pThis.FindXUIGroup("Group_DownLeft");

        uiGroup_Arrow_Fight1 = pThis.FindXUIGroup("Group_Arrow_Fight1");
        uiGroup_Arrow_Fight2 = pThis.FindXUIGroup("Group_Arrow_Fight2");
        uiGroup_Arrow_Fight3 = pThis.FindXUIGroup("Group_Arrow_Fight3");
        uiGroup_Mult_FightInfo = pThis.FindXUIGroup("Group_Mult_FightInfo");
        uiGroup_Arrow_Drop = pThis.FindXUIGroup("Group_Arrow_Drop");
        uiGroup_Drop = pThis.FindXUIGroup("Group_Drop");

        uiGroup_LeftFight = pThis.FindXUIGroup("Group_LeftFight");
        uiGroup_FightRight = pThis.FindXUIGroup("Group_FightRight");
        uiGroup_Dark_Left = pThis.FindXUIGroup("Group_Dark_Left");
        uiGroup_Dark_Right = pThis.FindXUIGroup("Group_Dark_Right");
        uiGroup_Dark_Up = pThis.FindXUIGroup("Group_Dark_Up");
        uiGroup_Dark_Down = pThis.FindXUIGroup("Group_Dark_Down");
        uiGroup_Sound = pThis.FindXUIGroup("Group_Sound");
        uiUpRight_Desc = pThis.FindXUILabel("UpRight_Desc");
        uiUpLeft_Desc = pThis.FindXUILabel("UpLeft_Desc");
        uiDownRight_Desc = pThis.FindXUILabel("DownRight_Desc");
        uiDownLeft_Desc = pThis.FindXUILabel("DownLeft_Desc");
        uiMult_FightInfo_Desc = pThis.FindXUILabel("Mult_FightInfo_Desc");
        uiDrop_Desc = pThis.FindXUILabel("Drop_Desc");
        uiLabel_TextLeft = pThis.FindXUILabel("Label_TextLeft");
        uiLabel_TextRight = pThis.FindXUILabel("Label_TextRight");
        uiLabel_Show_LeftName = pThis.FindXUILabel("Label_Show_LeftName");
        uiLabel_Show_Right = pThis.FindXUILabel("Label_Show_Right");

        uiTexture_Show_LeftFight = pThis.FindXUIPicture("Texture_Show_LeftFight");
        uiTexture_Show_FightRight = pThis.FindXUIPicture("Texture_Show_FightRight");

        uiButton_Skip = pThis.FindXUIButton("Button_Skip");

        // The four dark sprites in Left, Right, Up, Down order.
        uiUIDarkSprite.Add(uiSprite_Dark_Left);
        uiUIDarkSprite.Add(uiSprite_Dark_Right);
        uiUIDarkSprite.Add(uiSprite_Dark_Up);
        uiUIDarkSprite.Add(uiSprite_Dark_Down);

        // The four dark groups in the same order as uiUIDarkSprite, so one index covers a side's
        // sprite and its group.
        uiUIDarkGroup.Add(uiGroup_Dark_Left);
        uiUIDarkGroup.Add(uiGroup_Dark_Right);
        uiUIDarkGroup.Add(uiGroup_Dark_Up);
        uiUIDarkGroup.Add(uiGroup_Dark_Down);

        // Arrow_Pics gets the four corners and then Drop, giving five entries with Drop at index
        // 4.
        Arrow_Pics.Add(uiGroup_Arrow_UpLeft);
        Arrow_Pics.Add(uiGroup_Arrow_UpRight);
        Arrow_Pics.Add(uiGroup_Arrow_DownLeft);
        Arrow_Pics.Add(uiGroup_Arrow_DownRight);
        Arrow_Pics.Add(uiGroup_Arrow_Drop);
        // Only the four corner notes go in here; the Drop note is appended after the click tips,
        // which still places it at index 4 to match Arrow_Pics.
        Arrow_Notes.Add(uiGroup_UpLeft);
        Arrow_Notes.Add(uiGroup_UpRight);
        Arrow_Notes.Add(uiGroup_DownLeft);
        Arrow_Notes.Add(uiGroup_DownRight);
       
        // Click tips get only the four corners, with no Drop entry, so their indices match only
        // the first four Arrow_Pics entries.
        uiClickTip.Add(uiClickTip_UpLeft);
        uiClickTip.Add(uiClickTip_UpRight);
        uiClickTip.Add(uiClickTip_DownLeft);
        uiClickTip.Add(uiClickTip_DownRight);

        // This puts the Drop note at index 4 of Arrow_Notes, next to Arrow_Pics[4] and
        // Html_Notes[4], which is appended below.
        Arrow_Notes.Add(uiGroup_Drop);
        Html_Notes.Add(uiUpLeft_Desc);
        Html_Notes.Add(uiUpRight_Desc);
        Html_Notes.Add(uiDownLeft_Desc);
        Html_Notes.Add(uiDownRight_Desc);
        Html_Notes.Add(uiDrop_Desc);

        // Left entries are added before right ones in every fight list, which keeps index 0 as
        // left and index 1 as right across all five lists.
        Arrow_FightNotes.Add(uiGroup_LeftFight);
        Arrow_FightNotes.Add(uiGroup_FightRight);
        Html_FightNotes.Add(uiLabel_TextLeft);
        Html_FightNotes.Add(uiLabel_TextRight);
        Next_FightNotes.Add(uiSprite_NextLeft);
        Next_FightNotes.Add(uiSprite_NextRight);
        Arrow_DlgHeroName.Add(uiLabel_Show_LeftName);
        Arrow_DlgHeroName.Add(uiLabel_Show_Right);
        Arrow_DlgHeroHead.Add(uiTexture_Show_LeftFight);
        Arrow_DlgHeroHead.Add(uiTexture_Show_FightRight);


        // uiAllClose gets Arrow_Pics first, then Arrow_FightPics; with five arrows and a
        // four-entry fight array, that is nine entries before the dark groups.
        for (int i = 0; i < Arrow_Pics.Count; ++i)
        { 
            uiAllClose.Add(Arrow_Pics[i]);
        }
        for (int i = 0; i < Arrow_FightPics.Length; ++i)
        {
            uiAllClose.Add(Arrow_FightPics[i]);
        }
        // The four dark groups and the multi-fight info group end the list, giving fourteen
        // entries when the fight array holds four.
        uiAllClose.Add(uiGroup_Dark_Left);
        uiAllClose.Add(uiGroup_Dark_Right);
        uiAllClose.Add(uiGroup_Dark_Up);
        uiAllClose.Add(uiGroup_Dark_Down);
        uiAllClose.Add(uiGroup_Mult_FightInfo);
        // Each collected widget is hidden at once through ImmediateVisible(false).
        for (int i = 0; i < uiAllClose.Count; ++i)
        {
            uiAllClose[i].ImmediateVisible(false);
        }

        // The two fight dialog groups and the full-screen sprite are hidden on their own here. The
        // dark sprites, click tips, next sprites and skip button are not touched by Init and keep
        // whatever visibility they had.
        uiGroup_LeftFight.ImmediateVisible(false);
        uiGroup_FightRight.ImmediateVisible(false);
        uiSprite_Full.ImmediateVisible(false);
        uiGroup_Mult_FightInfo.ImmediateVisible(false);

        

    }

    public void ShowNewHandGuide()
    {
    }
}
