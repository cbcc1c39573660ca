/*
 * Declares camera movement played by name on one target or on a list of targets, plus Stop.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.UI;

namespace Game.UI.UICommon
{
	public interface IXCameraMovement
	{
		#region Method
		void Play(GameObject target, string Name, bool bNext);

		void Play(List<GameObject> targets, string Name, bool bNext);

		void Stop();
		#endregion Method
	}
}
