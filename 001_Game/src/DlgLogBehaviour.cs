/*
 * Caches the log panel's HTML description, close button and info group, looked up by child name
 * after the base panel initialises.
 */
using Game.UI.UICommon;
using UnityEngine;
public class DlgLogBehaviour : XUIPanel
{
    public IXUIHtml htmlDesc;
    public IXUIButton closeButton;
    public IXUIGroup infoGroup;

    public override void Init()
    {
        base.Init();

        htmlDesc = FindXUIHtml("Html_Desc");
        closeButton = FindXUIButton("Button_Close");
        infoGroup = FindXUIGroup("Group_Info");
    }
}
