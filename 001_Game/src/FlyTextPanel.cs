/*
 * Binds the fly-text panel's widgets. Init resolves each list and sprite through FindUIObject
 * using a path string, and logs any that come back null. Once the UIManager singleton reports
 * IsInitialized, Init hands off to EnsureUiReferences, which points each still-null list or sprite
 * at a component of the same type name fetched from UIManager and logs a warning naming the
 * missing widget. The FPS and fight-time labels are bound only in EnsureUiReferences, through
 * FindXUILabel, and the fight-time label is hidden there. Because the second pass is gated on
 * IsInitialized, a panel initialised before the manager keeps its null fields until
 * EnsureUiReferences is called again.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.UI.UICommon;

public class FlyTextPanel : XUIPanel
{
    #region COM
    /// <summary>
    /// Init assigns every field in this region except uiLabel_FPS and uiLabel_FightTime, which only
    /// EnsureUiReferences assigns.
    /// </summary>
    public IXUIList FlyTextSystemInfoList;
    public IXUIList uiList_FlyTextSystemInfoIcon;
    public IXUIList uiList_FlyTextSystemInfo2;
    public IXUIList FlyMapNameList;
    public IXUIList FlyTextCritList;
    public IXUIList FlyTextDamageList;
    public IXUIList FlyTextDotList;
    public IXUIList FlyTextExpList;
    public IXUIList FlyTextBcList;
    public IXUIList uiList_FlyTextAttrUp;
    public IXUIList uiList_FlyTextStatus;
    public IXUIList FlyTextBulletinList;
    public IXUISprite SpriteBgLine;
    public IXUISprite uiSprite_BulletinBG;
    public IXUILabel uiLabel_FPS;
    public IXUILabel uiLabel_FightTime;
    #endregion

    #region Component
    /// <summary>
    /// Second pass: lists and sprites already set by Init are left untouched and only null ones are
    /// re-pointed, so repeated calls do not replace widgets that were found.
    /// </summary>
    public void EnsureUiReferences()
    {
        if (null == FlyTextSystemInfoList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextSystemInfo------ is null. ");
            // The fallback is requested by type-name string, so a list field asks for "XUIList"
            // and a sprite field for "XUISprite"; the as-cast leaves the field null if the
            // returned component does not implement the interface.
            FlyTextSystemInfoList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == uiList_FlyTextSystemInfoIcon)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextSystemInfoIcon------ is null. ");
            uiList_FlyTextSystemInfoIcon = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == uiList_FlyTextSystemInfo2)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextSystemInfo2------ is null. ");
            uiList_FlyTextSystemInfo2 = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyMapNameList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyMapName------ is null. ");
            FlyMapNameList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyTextCritList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextCrit------ is null. ");
            FlyTextCritList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyTextDamageList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextDamage------ is null. ");
            FlyTextDamageList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyTextDotList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextDot------ is null. ");
            FlyTextDotList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyTextExpList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextExp------ is null. ");
            FlyTextExpList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == FlyTextBcList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextBC------ is null. ");
            FlyTextBcList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if(null == FlyTextBulletinList)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextBulletin------ is null. ");
            FlyTextBulletinList = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == uiList_FlyTextAttrUp)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextAttrUp------ is null. ");
            uiList_FlyTextAttrUp = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == uiList_FlyTextStatus)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : List_FlyTextStatus------ is null. ");
            uiList_FlyTextStatus = Singleton<UIManager>.singleton.GetComponent("XUIList") as IXUIList;
        }

        if (null == SpriteBgLine)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : Sprite_BGLine------ is null. ");
            SpriteBgLine = Singleton<UIManager>.singleton.GetComponent("XUISprite") as IXUISprite;
        }

        if (null == uiSprite_BulletinBG)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : Sprite_BulletinBG------ is null. ");
            uiSprite_BulletinBG = Singleton<UIManager>.singleton.GetComponent("XUISprite") as IXUISprite;
        }

        // Unlike the fields above, both labels are looked up again on every call, overwriting any
        // earlier value; Label_FPS has no fallback step and keeps whatever FindXUILabel returns.
        uiLabel_FPS = this.FindXUILabel("Label_FPS");
        uiLabel_FightTime = this.FindXUILabel("Label_FightTime");
        // The fight-time label gets the same UIManager fallback as the lists and sprites when
        // FindXUILabel finds nothing.
        if (null == uiLabel_FightTime)
        {
            XDebug.LogWarning("UI Resources and Code don't match! ------DlgFlyText : Label_FightTime------ is null. ");
            uiLabel_FightTime = Singleton<UIManager>.singleton.GetComponent("XUILabel") as IXUILabel;
        }
        // Runs after the fallback, so the label is hidden whichever object ended up in the field;
        // each call hides it again, so showing it has to come after the last call.
        uiLabel_FightTime.SetVisible(false);
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The base setup runs before any lookup. Every lookup below is independent, and a miss only
    /// logs with XDebug.Log and leaves the field null.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // A slash in the path names a widget nested under a sub-panel, e.g. List_FlyTextSystemInfo
        // under Panel_SystemInfo; the as-cast also yields null when the result is not an IXUIList.
        FlyTextSystemInfoList = this.FindUIObject("Panel_SystemInfo/List_FlyTextSystemInfo") as IXUIList;
        if (null == FlyTextSystemInfoList) {
            XDebug.Log("List_FlyTextSystemInfo is null!");
        }
        // This list and the map-name, crit, damage, dot and exp lists are looked up by bare name,
        // with no parent panel in the path.
        uiList_FlyTextSystemInfoIcon = this.FindUIObject("List_FlyTextSystemInfoIcon") as IXUIList;
        if (null == uiList_FlyTextSystemInfoIcon) {
            XDebug.Log("List_FlyTextSystemInfoIcon is null!");
        }
        uiList_FlyTextSystemInfo2 = this.FindUIObject("Panel_SystemInfo2/List_FlyTextSystemInfo2") as IXUIList;
        if (null == uiList_FlyTextSystemInfo2) {
            XDebug.Log("List_FlyTextSystemInfo2 is null!");
        }
        FlyMapNameList = this.FindUIObject("List_FlyMapName") as IXUIList;
        if (null == FlyMapNameList) {
            XDebug.Log("List_FlyMapName is null!");
        }
        FlyTextCritList = this.FindUIObject("List_FlyTextCrit") as IXUIList;
        if (null == FlyTextCritList) {
            XDebug.Log("List_FlyTextCrit is null!");
        }
        FlyTextDamageList = this.FindUIObject("List_FlyTextDamage") as IXUIList;
        if (null == FlyTextDamageList) {
            XDebug.Log("List_FlyTextDamage is null!");
        }
        FlyTextDotList = this.FindUIObject("List_FlyTextDot") as IXUIList;
        if (null == FlyTextDotList) {
            XDebug.Log("List_FlyTextDot is null!");
        }
        FlyTextExpList = this.FindUIObject("List_FlyTextExp") as IXUIList;
        if (null == FlyTextExpList) {
            XDebug.Log("List_FlyTextExp is null!");
        }
        // The broadcast, bulletin, attribute-up and status lists each sit under their own Panel_
        // parent, so moving one of those panels in the UI layout means changing the path here.
        FlyTextBcList = this.FindUIObject("Panel_BC/List_FlyTextBC") as IXUIList;
        if (null == FlyTextBcList) {
            XDebug.Log("List_FlyTextBC is null!");
        }
        FlyTextBulletinList = this.FindUIObject("Panel_Bulletin/List_FlyTextBulletin") as IXUIList;
        if (null == FlyTextBulletinList)
        {
            XDebug.Log("List_FlyTextBulletin is null!");
        }

        uiList_FlyTextAttrUp = this.FindUIObject("Panel_AttrUp/List_FlyTextAttrUp") as IXUIList;
        if (null == uiList_FlyTextAttrUp) {
            XDebug.Log("List_FlyTextAttrUp is null!");
        }
        uiList_FlyTextStatus = this.FindUIObject("Panel_Status/List_FlyTextStatus") as IXUIList;
        if (null == uiList_FlyTextStatus) {
            XDebug.Log("List_FlyTextStatus is null!");
        }
        SpriteBgLine = this.FindUIObject("Sprite_BGLine") as IXUISprite;
        if (null == SpriteBgLine) {
            XDebug.Log("Sprite_BGLine is null!");
        }

        // The bulletin background shares Panel_Bulletin with FlyTextBulletinList.
        uiSprite_BulletinBG = this.FindUIObject("Panel_Bulletin/Sprite_BulletinBG") as IXUISprite;
        if (null == uiSprite_BulletinBG)
        {
            XDebug.Log("Sprite_BulletinBG is null!");
        }

        // 防止UI资源和代码不匹配，导致产生NULL的COM
        if (Singleton<UIManager>.singleton.IsInitialized)
        {
            // Gated on IsInitialized because the fallback asks UIManager for components; before
            // that point, missing fields stay null.
            EnsureUiReferences();
        }
    }
    #endregion
}
