using UnityEngine;

namespace Game.UI.UICommon
{
    // Checkbox
	/// <summary>
	/// Raises the check box on check event.
	/// </summary>
	/// <param name="checkBox">Check box.</param>
	public delegate bool CheckBoxOnCheckEventHandler(IXUICheckBox checkBox);

	/// <summary>
	/// Raises the check box on click event.
	/// </summary>
	/// <param name="checkBox">Check box.</param>
	public delegate bool CheckBoxOnClickEventHandler(IXUICheckBox checkBox);

}
