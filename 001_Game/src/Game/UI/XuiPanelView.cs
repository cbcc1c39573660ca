/*
 * An empty panel view type, paired with a dialog in PanelDialog.
 */
using UnityEngine;
using Game.UI.UICommon;

namespace Game.UI
{
    public class XuiPanelView : XUIPanel
    {
    }
}
