/*
 * An empty dialog type built on DlgBase and paired with XuiPanelView.
 */
using Game.UI;
using UnityEngine;

namespace Game.UI
{
    public class PanelDialog : DlgBase<PanelDialog, XuiPanelView>
    {
    }
}
