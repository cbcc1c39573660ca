/*
 * Dialog type whose fileName returns the inherited uiFileName when that is non-empty, and
 * otherwise "DlgBase168.UI".
 */
using Game.UI;
using Game;
using Game.UI.UICommon;

namespace Game.UI
{
	public class DlgBase168 : DlgBase<DlgBase168, XUIPanel>
	{
		public override string fileName
		{
			get
			{
				if (uiFileName.Length > 0)
					return uiFileName;
				return "DlgBase168.UI";
			}
		}
	}
}
