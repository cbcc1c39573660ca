/*
 * Read-only access to the current and pressed objects, the pressed camera, the position, and the
 * per-step and total deltas.
 */
using UnityEngine;
using Game.UI;
using Game.ImageEffect;

namespace Game.UI.UICommon
{
	public interface IXMouseOrTouch
	{
		UnityEngine.GameObject Current { get; }
		Vector2 Delta { get; }
		Vector2 Pos{ get; }
		UnityEngine.GameObject Pressed { get; }
		Camera PressedCam { get; }
		Vector2 TotalDelta { get; }
	}
}
