/*
 * Dialog type whose fileName returns the inherited uiFileName when that holds at least one
 * character, and otherwise falls back to the fixed resource name "DlgBase218.UI".
 */
using Game.UI;
using Game;
using Game.UI.UICommon;

namespace Game.UI
{
    public class DlgBase218 : DlgBase<DlgBase218, XUIPanel>
    {
        public override string fileName
        {
            get
            {
                if (uiFileName.Length > 0)
                    return uiFileName;
                return "DlgBase218.UI";
            }
        }
    }
}
