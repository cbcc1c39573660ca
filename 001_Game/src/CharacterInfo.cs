using UnityEngine;
using Game;
using Game.Common;
using Game.UI.UICommon;

/// <summary>
/// Head plate panel (DlgHeadInfo): one list whose items are the plates drawn over characters.
/// </summary>
public class CharacterInfo : XUIPanel
{
    #region COM
    public IXUIList HeadInfoList;
    #endregion

    #region Component
    /// <summary>
    /// Replaces a missing list with a spare component from the UI manager and logs a warning.
    /// </summary>
    public void EnsureUiReferences()
    {
        if (null == HeadInfoList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgHeadInfo : List_HeadInfo------ is null. ");
            HeadInfoList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }
    }
    #endregion

    #region Overrides
    public override void Init()
    {
        base.Init();

        HeadInfoList = this.FindUIObject("List_HeadInfo") as IXUIList;
        if (null == HeadInfoList) {
            XDebug.Log("List_HeadInfo is null!");
        }

        // 防止UI资源和代码不匹配，导致产生NULL的COM
        if (Singleton<UIManager>.singleton.IsInitialized)
        {
            EnsureUiReferences();
        }
    }
    #endregion
}
