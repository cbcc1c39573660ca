/*
 * Holds the state for the DlgNewHand overhead bubble and decides whether to show it. ShowNewHand
 * first stores the step, the anchor object and the pointer flag. When the step names a dialog and
 * DlgShow is negative, it checks that dialog before showing anything. Finally it refreshes the
 * bubble if it is already visible, or opens it.
 */
using Game.UI;
using Game.UI.UICommon;
using UnityEngine;
using DlgNewHand = Game.UI.DlgNewHand;

namespace Game.Logic
{
    public class DlgNewHand_ScriptData
    {
        private static DlgNewHand_ScriptData _instance = new DlgNewHand_ScriptData();
        public static DlgNewHand_ScriptData GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 头顶气泡
        /// </summary>
        public void ShowNewHand(DataNewHand newHand,IXUIObject anchorBtn,bool bPoint)
        {
            CurrentNewhand = newHand;
            bUIPoint = bPoint;
            refObject = anchorBtn;
            if (CurrentNewhand.ControlPath != "NULL" && CurrentNewhand.DlgShow < 0)
            {
                IXUIDlg2 dlg = Game.Common.Singleton<UIManager>.singleton.GetDlgByFullName(CurrentNewhand.ControlPath);
                // Hides the bubble when the target dialog is not visible or its ScriptVisibleTime
                // exceeds 0.01. The step and anchor stay overwritten, and refDlg keeps its
                // previous value.
                if (dlg != null && (!dlg.IsVisible() || dlg.ScriptVisibleTime > 0.01f))//验证是否关闭了再弹
                {
                    DlgNewHand.singleton.HideAll(true);
                    return;
                }
                refDlg = dlg;//在Show中用来控制可见
            }
            else
                refDlg = null;
            if (DlgNewHand.singleton.IsVisible())
            {
                DlgNewHand.singleton.Refresh();
            }
            else
            {
                DlgNewHand.singleton.SetVisible(true, "");
            }
        }
        public DataNewHand CurrentNewhand = null;
        public IXUIObject refObject = null;
        public IXUIDlg2 refDlg = null;
        public bool bUIPoint = false;
    }
}
