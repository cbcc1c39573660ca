/*
 * Binds the single logo picture in Init and logs when it is missing. Once the UIManager singleton
 * is initialized, EnsureUiReferences replaces a null logo with an "XUIPicture" component fetched
 * from UIManager and logs a warning.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.UI.UICommon;

public class LogoPanel : XUIPanel
{
    #region COM
    public IXUIPicture LogoTexture;
    #endregion

    #region Component
    public void EnsureUiReferences()
    {
        if (null == LogoTexture)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgLogo : Texture_Logo------ is null. ");
            LogoTexture = Singleton<UIManager>.singleton.GetComponent("XUIPicture") as IXUIPicture;
        }
    }
    #endregion

    #region Overrides
    public override void Init()
    {
        base.Init();

        LogoTexture = FindUIObject("Texture_Logo") as IXUIPicture;
        if (null == LogoTexture) {
            XDebug.Log("Texture_Logo is null!");
        }

        // 防止UI资源和代码不匹配，导致产生NULL的COM
        if (Singleton<UIManager>.singleton.IsInitialized)
        {
            EnsureUiReferences();
        }
    }
    #endregion
}
