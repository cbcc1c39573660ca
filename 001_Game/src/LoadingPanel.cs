/*
 * Binds the loading screen's background and logo pictures, tip label and progress bar by their
 * paths in Init, logging each one that is not found. There is no fallback pass, so a missing
 * widget stays null.
 */
using UnityEngine;
using Game.Common;
using Game.UI.UICommon;

public class LoadingPanel : XUIPanel
{
    #region COM
    public IXUIPicture m_Texture_Back;
    public IXUIPicture m_Texture_Logo;
    public IXUILabel m_Label_Tip;
    public IXUIProgress m_ProgressBar;
    #endregion

    #region Overrides
    public override void Init()
    {
        base.Init();

        // The background is at the top level, while the logo, tip and bar sit under Anchor_
        // parents.
        m_Texture_Back = FindUIObject("Texture_Back") as IXUIPicture;
        if (null == m_Texture_Back)
        {
            Debug.Log("Texture_Back is null!");
        }
        m_Texture_Logo = FindUIObject("Anchor_LeftTop/Texture_Logo") as IXUIPicture;
        if (null == m_Texture_Logo)
        {
            Debug.Log("Texture_Logo is null!");
        }
        m_Label_Tip = FindUIObject("Anchor_Bottom/Label_Tip") as IXUILabel;
        if (null == m_Label_Tip)
        {
            Debug.Log("Label_Tip is null!");
        }
        m_ProgressBar = FindUIObject("Anchor_Bottom/ProgressBar") as IXUIProgress;
        if (null == m_ProgressBar)
        {
            Debug.Log("ProgressBar is null!");
        }
    }
    #endregion
}
