/*
 * Declares a connecting dialog whose panel data only runs the base panel setup, while the dialog's
 * own Init, handler registration and Reset do nothing.
 */
using UnityEngine;
using Game.UI.UICommon;

public class LoadingDialogData : XUIPanel
{
    public override void Init()
	{
		base.Init ();
    }
}

namespace Game.UI
{
    public class LoadingDialog :DlgBase<LoadingDialog,LoadingDialogData> 
    {
        public override string fileName
        {
            // Fixed layout file name the dialog reports through its base type.
            get { return "DlgConnect.UI"; }
        }
        public override void Init()
        {

        }
        public override void RegisterEventHandlers()
        {
           
        }
       
        public override void Reset()
        {
            
        }
       
    }
}
