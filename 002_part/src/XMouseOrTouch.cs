/*
 * Exposes NGUI's current touch or mouse event through the IXMouseOrTouch interface, reading
 * UICamera.currentTouch again on every property access.
 */
using UnityEngine;
using Game.UI.UICommon;

public class XMouseOrTouch : IXMouseOrTouch
{
    /// <summary>
    /// Callers must check this first, because every other property dereferences currentTouch and
    /// throws when no touch is active.
    /// </summary>
    public bool Validate
    {
        get { return UICamera.currentTouch != null; }
    }

    public Vector2 Pos
    {
        get { return UICamera.currentTouch.pos; }
    }

    public Vector2 Delta
    {
        get { return UICamera.currentTouch.delta; }
    }

    public Vector2 TotalDelta
    {
        get { return UICamera.currentTouch.totalDelta; }
    }

    public GameObject Current
    {
        get { return UICamera.currentTouch.current; }
    }

    public GameObject Pressed
    {
        get { return UICamera.currentTouch.pressed; }
    }

    public Camera PressedCam
    {
        get { return UICamera.currentTouch.pressedCam; }
    }
}
