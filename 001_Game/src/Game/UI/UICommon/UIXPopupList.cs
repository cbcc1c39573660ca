using UnityEngine;

namespace Game.UI.UICommon
{
	/// <param name='selectedIndex'>
	/// Selected index.
	/// </param>
	/// <param name='data'>
	/// Data.
	/// </param>
	public delegate void PopupListSelectEventHanler(short selectedIndex, object data);
}
