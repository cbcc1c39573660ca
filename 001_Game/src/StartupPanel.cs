/*
 * Binds the startup screen's 22 widgets in Init: sprites, labels, four groups, two progress bars,
 * three buttons and a key input. Each is resolved through FindUIObject with a path, cast to its
 * interface with as, and logged by name if the result is null. There is no EnsureUiReferences
 * pass, so a missing widget simply stays null.
 */
using UnityEngine;
using Game.Common;
using Game.UI.UICommon;

public class StartupPanel : XUIPanel
{
    #region COM
    public IXUISprite m_Sprite_CopLogo;
    public IXUISprite m_Sprite_Logo;
    public IXUISprite m_Sprite_Wait;
    public IXUILabel m_Label_ELVEVIO;
    public IXUILabel m_Label_Copyright;
    public IXUILabel m_Label_Vesion;
    public IXUILabel m_Label_Tip;
    public IXUILabel m_Label_Caption;
    public IXUILabel m_Label_Info;
    public IXUILabel m_Label_Install;
    public IXUILabel m_Label_Exp;
    public IXUILabel m_Label_Password_Reg;
    public IXUIGroup m_Group_Tip;
    public IXUIGroup m_Group_MessageBox;
    public IXUIGroup m_Group_UpdateInfo;
    public IXUIGroup m_Group_InputBox;
    public IXUIProgress m_ProgressBar_Tip;
    public IXUIProgress m_ProgressBar_Pro;
    public IXUIButton m_Button_OK;
    public IXUIButton m_Button_Enter;
    public IXUIButton m_Button_Key;
    public IXUIInput m_Input_Key;
    #endregion

    #region Overrides
    public override void Init()
    {
        base.Init();

        // The leading path segments are parent objects; for example, Sprite_CopLogo is found under
        // Anchor_BottomLeft.
        m_Sprite_CopLogo = FindUIObject("Anchor_BottomLeft/Sprite_CopLogo") as IXUISprite;
        if (null == m_Sprite_CopLogo)
        {
            XDebug.Log("Sprite_CopLogo is null!");
        }
        m_Sprite_Logo = FindUIObject("Sprite_Logo") as IXUISprite;
        if (null == m_Sprite_Logo)
        {
            XDebug.Log("Sprite_Logo is null!");
        }
        m_Sprite_Wait = FindUIObject("Sprite_Wait") as IXUISprite;
        if (null == m_Sprite_Wait)
        {
            XDebug.Log("Sprite_Wait is null!");
        }
        // Nested one level deeper, inside Sprite_CopLogo, so it resolves only if that sprite's
        // object exists at the path used above.
        m_Label_ELVEVIO = FindUIObject("Anchor_BottomLeft/Sprite_CopLogo/Label_ELVEVIO") as IXUILabel;
        if (null == m_Label_ELVEVIO)
        {
            XDebug.Log("Label_ELVEVIO is null!");
        }
        m_Label_Copyright = FindUIObject("Anchor_BottomRight/Label_Copyright") as IXUILabel;
        if (null == m_Label_Copyright)
        {
            XDebug.Log("Label_Copyright is null!");
        }
        m_Label_Vesion = FindUIObject("Anchor_BottomRight/Label_Vesion") as IXUILabel;
        if (null == m_Label_Vesion)
        {
            XDebug.Log("Label_Vesion is null!");
        }
        // The tip label is a child of ProgressBar_Tip, which itself sits in Group_Tip; the bar and
        // the group are bound separately below, and each lookup stands alone.
        m_Label_Tip = FindUIObject("Group_Tip/ProgressBar_Tip/Label_Tip") as IXUILabel;
        if (null == m_Label_Tip)
        {
            XDebug.Log("Label_Tip is null!");
        }
        // Caption, Info and Button_OK all come from Group_MessageBox.
        m_Label_Caption = FindUIObject("Group_MessageBox/Label_Caption") as IXUILabel;
        if (null == m_Label_Caption)
        {
            XDebug.Log("Label_Caption is null!");
        }
        m_Label_Info = FindUIObject("Group_MessageBox/Label_Info") as IXUILabel;
        if (null == m_Label_Info)
        {
            XDebug.Log("Label_Info is null!");
        }
        // Install, Exp, ProgressBar_Pro and Button_Enter belong to Group_UpdateInfo; Exp is nested
        // inside that progress bar.
        m_Label_Install = FindUIObject("Group_UpdateInfo/Label_Install") as IXUILabel;
        if (null == m_Label_Install)
        {
            XDebug.Log("Label_Install is null!");
        }
        m_Label_Exp = FindUIObject("Group_UpdateInfo/ProgressBar_Pro/Label_Exp") as IXUILabel;
        if (null == m_Label_Exp)
        {
            XDebug.Log("Label_Exp is null!");
        }
        // This label is a child of Input_Key, which is bound last as an IXUIInput.
        m_Label_Password_Reg = FindUIObject("Group_InputBox/Input_Key/Label_Password_Reg") as IXUILabel;
        if (null == m_Label_Password_Reg)
        {
            XDebug.Log("Label_Password_Reg is null!");
        }
        // The groups are bound after their children; order does not matter, since no lookup uses
        // an earlier result.
        m_Group_Tip = FindUIObject("Group_Tip") as IXUIGroup;
        if (null == m_Group_Tip)
        {
            XDebug.Log("Group_Tip is null!");
        }
        m_Group_MessageBox = FindUIObject("Group_MessageBox") as IXUIGroup;
        if (null == m_Group_MessageBox)
        {
            XDebug.Log("Group_MessageBox is null!");
        }
        m_Group_UpdateInfo = FindUIObject("Group_UpdateInfo") as IXUIGroup;
        if (null == m_Group_UpdateInfo)
        {
            XDebug.Log("Group_UpdateInfo is null!");
        }
        m_Group_InputBox = FindUIObject("Group_InputBox") as IXUIGroup;
        if (null == m_Group_InputBox)
        {
            XDebug.Log("Group_InputBox is null!");
        }
        // Each progress bar is looked up under its group; m_Label_Tip and m_Label_Exp above are
        // their children.
        m_ProgressBar_Tip = FindUIObject("Group_Tip/ProgressBar_Tip") as IXUIProgress;
        if (null == m_ProgressBar_Tip)
        {
            XDebug.Log("ProgressBar_Tip is null!");
        }
        m_ProgressBar_Pro = FindUIObject("Group_UpdateInfo/ProgressBar_Pro") as IXUIProgress;
        if (null == m_ProgressBar_Pro)
        {
            XDebug.Log("ProgressBar_Pro is null!");
        }
        // One button per group except Group_Tip, which has none among these paths.
        m_Button_OK = FindUIObject("Group_MessageBox/Button_OK") as IXUIButton;
        if (null == m_Button_OK)
        {
            XDebug.Log("Button_OK is null!");
        }
        m_Button_Enter = FindUIObject("Group_UpdateInfo/Button_Enter") as IXUIButton;
        if (null == m_Button_Enter)
        {
            XDebug.Log("Button_Enter is null!");
        }
        m_Button_Key = FindUIObject("Group_InputBox/Button_Key") as IXUIButton;
        if (null == m_Button_Key)
        {
            XDebug.Log("Button_Key is null!");
        }
        // The last lookup; this input is also the parent of m_Label_Password_Reg.
        m_Input_Key = FindUIObject("Group_InputBox/Input_Key") as IXUIInput;
        if (null == m_Input_Key)
        {
            XDebug.Log("Input_Key is null!");
        }
    }
    #endregion
}
