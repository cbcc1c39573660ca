// Stand-in for NGUI (UI toolkit for Unity): UICamera, the event dispatcher, only the members the game calls.
// Nothing is drawn, so nothing is hit-tested: the start program names the widget and calls
// Press/Click/Drag, which deliver NGUI's messages (OnPress, OnSelect, OnClick, OnDoubleClick,
// OnDrag) to the widget's object and to genericEventHandler, with currentTouch set meanwhile.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // A pointer: the mouse or one finger.
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;   // the object under the pointer
        public GameObject pressed;   // the object the press began on (null: press cancelled)
        public Camera pressedCam;
        public bool dragStarted;
    }

    internal static readonly List<UICamera> list = new List<UICamera>();
    public static readonly List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
    public static MouseOrTouch[] mMouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };

    // Set while an event is being delivered, null otherwise.
    public static MouseOrTouch currentTouch;
    public static GameObject genericEventHandler;
    public static GameObject fallThrough;
    public static float doubleClickTime = 0.25f;

    static GameObject s_hovered;
    static GameObject s_selected;
    static Camera s_currentCamera;
    static GameObject s_lastClick;
    static float s_lastClickTime = -1f;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    void Awake() { if (!list.Contains(this)) list.Add(this); }
    void OnDestroy() { list.Remove(this); }

    // The object under the pointer; over nothing, the generic handler's (or fall-through) object.
    public static GameObject hoveredObject
    {
        get { return s_hovered != null ? s_hovered : (genericEventHandler != null ? genericEventHandler : fallThrough); }
        set { s_hovered = value; }
    }

    // The object with keyboard focus; changing it sends OnSelect(false) and OnSelect(true).
    public static GameObject selectedObject
    {
        get { return s_selected; }
        set
        {
            if (s_selected == value) return;
            GameObject old = s_selected;
            s_selected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    // True while an enabled text input has the focus.
    public static bool inputHasFocus
    {
        get
        {
            if (s_selected == null || !s_selected.activeInHierarchy) return false;
            UIInput input = s_selected.GetComponent<UIInput>();
            return input != null && input.enabled;
        }
    }

    // The camera of the event being delivered, else the first active UI camera.
    public static Camera currentCamera
    {
        get
        {
            if (s_currentCamera != null) return s_currentCamera;
            foreach (UICamera c in list) if (c != null && c.isActiveAndEnabled && c.cachedCamera != null) return c.cachedCamera;
            return null;
        }
        set { s_currentCamera = value; }
    }

    // The camera of the UI camera object with that name ("Camera", "Camera_Top").
    public static Camera FindCameraForName(string name)
    {
        foreach (UICamera c in list) if (c != null && c.name == name) return c.cachedCamera;
        return null;
    }

    // Sends a message to the object and a copy to the generic handler.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go)
            genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // A widget takes events while it is active and not a disabled button.
    static bool CanReceive(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIButton b = go.GetComponent<UIButton>();
        return b == null || b.isEnabled;
    }

    static MouseOrTouch Begin(MouseOrTouch t)
    {
        MouseOrTouch prev = currentTouch;
        currentTouch = t;
        s_currentCamera = t.pressedCam;
        s_hovered = t.current;
        return prev;
    }
    static void End(MouseOrTouch prev)
    {
        currentTouch = prev;
        if (prev == null) { s_currentCamera = null; s_hovered = null; }
    }

    static MouseOrTouch Find(GameObject go)
    {
        foreach (MouseOrTouch t in activeTouches) if (t.pressed == go || t.current == go) return t;
        return null;
    }

    // Press (true) or release (false) on a widget; a null object means the fall-through object.
    // Returns false when the widget cannot take it (inactive, a disabled button, not pressed).
    public static bool Press(GameObject go, bool isPressed)
    {
        if (go == null) go = fallThrough;
        if (!isPressed)
        {
            MouseOrTouch t = Find(go);
            if (t == null) return false;
            Release(t, false);
            return true;
        }
        if (!CanReceive(go)) return false;
        Camera cam = currentCamera;
        Vector2 pos = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        var touch = new MouseOrTouch { current = go, pressed = go, pos = pos, pressedCam = cam };
        activeTouches.Add(touch);
        MouseOrTouch prev = Begin(touch);
        selectedObject = go;
        Notify(go, "OnPress", true);
        End(prev);
        return true;
    }

    // A tap: press, release and, unless a handler cancelled the press, OnClick (and OnDoubleClick
    // when the same widget was clicked within doubleClickTime).
    public static bool Click(GameObject go)
    {
        if (go == null) go = fallThrough;
        if (!Press(go, true)) return false;
        Release(Find(go), true);
        return true;
    }

    // A drag by delta pixels: on a widget held by Press it moves that touch; otherwise it is a
    // whole gesture (press, drag, release, no click).
    public static bool Drag(GameObject go, Vector2 delta)
    {
        if (go == null) go = fallThrough;
        MouseOrTouch t = Find(go);
        bool gesture = t == null;
        if (gesture)
        {
            if (!Press(go, true)) return false;
            t = Find(go);
        }
        t.pos += delta;
        t.delta = delta;
        t.totalDelta += delta;
        t.dragStarted = true;
        MouseOrTouch prev = Begin(t);
        if (t.pressed != null) Notify(t.pressed, "OnDrag", delta);
        End(prev);
        if (gesture) Release(t, false);
        return true;
    }

    static void Release(MouseOrTouch t, bool click)
    {
        if (t == null) return;
        MouseOrTouch prev = Begin(t);
        GameObject go = t.pressed;
        if (go != null)
        {
            Notify(go, "OnPress", false);
            if (click && !t.dragStarted && t.pressed == go && go == t.current && go.activeInHierarchy)
            {
                Notify(go, "OnClick", null);
                float now = Time.realtimeSinceStartup;
                if (s_lastClick == go && now - s_lastClickTime < doubleClickTime) Notify(go, "OnDoubleClick", null);
                s_lastClick = go;
                s_lastClickTime = now;
            }
        }
        activeTouches.Remove(t);
        End(prev);
    }
}
