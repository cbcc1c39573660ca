// Stand-in for NGUI (UI toolkit for Unity): buttons, toggles, inputs, pop-up lists, sounds, tweens and
// animation playback, only the members the game calls. They react to UICamera's messages.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    bool m_isEnabled = true;
    List<EventDelegate> m_onClick;
    WeakReference m_onClickOwner;

    // A disabled button takes no events (UICamera skips it).
    public bool isEnabled { get { return enabled && m_isEnabled; } set { m_isEnabled = value; } }
    public List<EventDelegate> onClick { get { return NGUITools.Own(this, ref m_onClickOwner, ref m_onClick); } }

    void OnClick()
    {
        if (!isEnabled) return;
        EventDelegate.Execute(onClick);
    }
}

// A check box; in a group (same group number, or the same radioButtonRoot) checking one unchecks the others.
public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> s_live = new List<UIToggle>();

    public int group;
    public Transform radioButtonRoot;
    public bool optionCanBeNone;
    public UIWidget activeSprite;   // the check mark: shown (alpha 1) while checked
    bool m_checked;
    List<EventDelegate> m_onChange;
    WeakReference m_onChangeOwner;

    public List<EventDelegate> onChange { get { return NGUITools.Own(this, ref m_onChangeOwner, ref m_onChange); } }
    public bool value { get { return m_checked; } set { Set(value); } }
    public bool isChecked { get { return m_checked; } set { Set(value); } }
    bool inGroup { get { return group != 0 || radioButtonRoot != null; } }

    void OnEnable() { if (!s_live.Contains(this)) s_live.Add(this); }
    void OnDisable() { s_live.Remove(this); }

    // A click flips it; a checked member of a group stays checked unless optionCanBeNone.
    void OnClick()
    {
        if (!enabled || (m_checked && inGroup && !optionCanBeNone)) return;
        Set(!m_checked);
    }

    void Set(bool state)
    {
        if (m_checked == state) return;
        m_checked = state;
        if (state && inGroup)
        {
            IEnumerable<UIToggle> others = radioButtonRoot != null ? radioButtonRoot.GetComponentsInChildren<UIToggle>(true) : s_live.ToArray();
            foreach (UIToggle t in others)
                if (t != this && t.m_checked && (radioButtonRoot != null ? t.radioButtonRoot == radioButtonRoot : t.group == group)) t.Set(false);
        }
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        EventDelegate.Execute(onChange);
    }
}

// A text field. The start program's "type <path> <text>" sets value, then calls Submit.
public class UIInput : MonoBehaviour
{
    public UILabel label;          // shows the text
    public int characterLimit;     // 0: none
    string m_value = "";
    List<EventDelegate> m_onSubmit, m_onChange;
    WeakReference m_onSubmitOwner, m_onChangeOwner;

    public List<EventDelegate> onSubmit { get { return NGUITools.Own(this, ref m_onSubmitOwner, ref m_onSubmit); } }
    public List<EventDelegate> onChange { get { return NGUITools.Own(this, ref m_onChangeOwner, ref m_onChange); } }

    public string value
    {
        get { return m_value; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == m_value) return;
            m_value = v;
            if (label != null) label.text = v;
            EventDelegate.Execute(onChange);
        }
    }
    public string text { get { return value; } set { this.value = value; } }

    // Selected = has the keyboard focus (UICamera.selectedObject).
    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set { if (value) UICamera.selectedObject = gameObject; else if (selected) UICamera.selectedObject = null; }
    }

    // The Enter key: runs onSubmit. False when the input is off.
    public bool Submit()
    {
        if (!enabled || !gameObject.activeInHierarchy) return false;
        EventDelegate.Execute(onSubmit);
        return true;
    }
}

public class UIPopupList : MonoBehaviour
{
    public delegate void LegacyEvent(string val);

    public UILabel textLabel;              // shows the selection
    public LegacyEvent onSelectionChange;
    string m_selection;
    List<string> m_items;
    List<EventDelegate> m_onChange;
    WeakReference m_itemsOwner, m_onChangeOwner;

    public List<string> items { get { return NGUITools.Own(this, ref m_itemsOwner, ref m_items); } }
    public List<EventDelegate> onChange { get { return NGUITools.Own(this, ref m_onChangeOwner, ref m_onChange); } }

    public string value
    {
        get { return m_selection; }
        set
        {
            if (m_selection == value) return;
            m_selection = value;
            if (textLabel != null) textLabel.text = value ?? "";
            onSelectionChange?.Invoke(value);
            EventDelegate.Execute(onChange);
        }
    }
    public string selection { get { return value; } set { this.value = value; } }

    // Nothing is drawn, so there is no drop-down: a click picks the next item (wrapping round).
    void OnClick()
    {
        if (!enabled || items.Count == 0) return;
        value = items[(items.IndexOf(m_selection) + 1) % items.Count];
    }
}

public class UIScrollBar : MonoBehaviour
{
    float m_value, m_size = 1f;
    public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
    public float barSize { get { return m_size; } set { m_size = Mathf.Clamp01(value); } }
}

public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;
    public float pitch = 1f;

    public void PlaySoundOnClick() { if (enabled) NGUITools.PlaySound(audioClip, volume, pitch); }
}

// Dragging turns the target round its vertical axis; a click calls a script function.
public class SpinWithMouse : MonoBehaviour
{
    public Transform target;
    public float speed = 1f;
    string m_script, m_onClick;

    public void SetScriptClick(string scriptName, string onClick) { m_script = scriptName; m_onClick = onClick; }

    void OnDrag(Vector2 delta)
    {
        Transform t = target != null ? target : transform;
        t.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * t.localRotation;
    }
    void OnClick()
    {
        if (!string.IsNullOrEmpty(m_script) && !string.IsNullOrEmpty(m_onClick))
            ScriptInstanceState.Instance.CallFunction(m_script, m_onClick);
    }
}

// Plays a position tween on tweenTarget (forward: from to to), then runs onFinished and the script
// function set by SetFinished.
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public float duration = 0.3f;
    public Vector3 from, to;
    public bool tweenPosition;     // move the target (set by OnTweenTargetPos)
    List<EventDelegate> m_onFinished;
    WeakReference m_onFinishedOwner;
    string m_script, m_function;
    float m_elapsed;
    bool m_forward, m_playing;

    public List<EventDelegate> onFinished { get { return NGUITools.Own(this, ref m_onFinishedOwner, ref m_onFinished); } }
    Transform target { get { return (tweenTarget != null ? tweenTarget : gameObject).transform; } }

    public void SetFinished(string scriptName, string function) { m_script = scriptName; m_function = function; }

    // Tween from the target's place to another object's place plus an offset.
    public void OnTweenTargetPos(GameObject goal, Vector3 offset)
    {
        if (goal == null) return;
        Transform t = target;
        from = t.localPosition;
        to = (t.parent != null ? t.parent.InverseTransformPoint(goal.transform.position) : goal.transform.position) + offset;
        tweenPosition = true;
    }
    public void OnTweenTargetPos(Vector3 fromPos, Vector3 toPos) { from = fromPos; to = toPos; tweenPosition = true; }

    public void Play(bool forward)
    {
        m_forward = forward;
        m_elapsed = 0f;
        m_playing = true;
        Apply(0f);
        if (duration <= 0f) Finish();
    }

    void Update()
    {
        if (!m_playing) return;
        m_elapsed += Time.deltaTime;
        Apply(Mathf.Clamp01(m_elapsed / duration));
        if (m_elapsed >= duration) Finish();
    }

    void Apply(float f)
    {
        if (tweenPosition) target.localPosition = Vector3.Lerp(from, to, m_forward ? f : 1f - f);
    }

    void Finish()
    {
        Apply(1f);
        m_playing = false;
        EventDelegate.Execute(onFinished);
        if (!string.IsNullOrEmpty(m_script) && !string.IsNullOrEmpty(m_function))
            ScriptInstanceState.Instance.CallFunction(m_script, m_function);
    }
}

// Plays one clip of an Animation and runs onFinished when the clip has run its length (at once,
// the next frame, when the clip is missing).
public class ActiveAnimation : MonoBehaviour
{
    List<EventDelegate> m_onFinished;
    WeakReference m_onFinishedOwner;
    float m_left;
    int m_dir = 1;
    bool m_running;

    public List<EventDelegate> onFinished { get { return NGUITools.Own(this, ref m_onFinishedOwner, ref m_onFinished); } }

    // Direction: Forward, Reverse, or Toggle (the opposite of the last play on this object).
    public static ActiveAnimation Play(Animation anim, string clipName, Game.UI.UICommon.AnimDirection playDirection)
    {
        if (anim == null || anim.gameObject == null) return null;
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>() ?? anim.gameObject.AddComponent<ActiveAnimation>();
        aa.Begin(anim, clipName, (int)playDirection);
        return aa;
    }

    void Begin(Animation anim, string clipName, int dir)
    {
        m_dir = dir == 0 ? -m_dir : dir;
        AnimationState state = string.IsNullOrEmpty(clipName) ? null : anim[clipName];
        m_left = 0f;
        if (state != null)
        {
            m_left = state.length;
            anim.Play(clipName);
            state.speed = m_dir;
            state.time = m_dir < 0 ? state.length : 0f;
        }
        m_running = true;
        enabled = true;
    }

    void Update()
    {
        if (!m_running) return;
        m_left -= Time.unscaledDeltaTime;
        if (m_left > 0f) return;
        m_running = false;
        EventDelegate.Execute(onFinished);
    }
}
