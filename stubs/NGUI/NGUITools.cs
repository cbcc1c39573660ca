// Stand-in for NGUI (UI toolkit for Unity): NGUITools, NGUIMath and EventDelegate, only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    static AudioSource s_audio;

    // Global volume for UI sounds (PlaySound scales by it).
    public static float soundVolume = 1f;

    // Activating also wakes children that were all switched off (as a recursive hide leaves them);
    // deactivating switches off the object itself.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (!state) { go.SetActive(false); return; }
        go.SetActive(true);
        Transform t = go.transform;
        bool anyOn = false;
        for (int i = 0; i < t.childCount; i++) anyOn |= t.GetChild(i).gameObject.activeSelf;
        if (!anyOn) for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, true);
    }

    public static void SetActiveSelf(GameObject go, bool state) { if (go != null) go.SetActive(state); }

    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null) return;
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
    }

    // The object's path of names separated by '/', starting below the UI camera's (or UIRoot's)
    // object, so a dialog's widget reads "DlgX/Group/Button"; outside the UI, from the scene root.
    public static string GetHierarchy(GameObject go)
    {
        if (go == null) return "";
        string path = go.name;
        for (Transform p = go.transform.parent; p != null; p = p.parent)
        {
            if (p.GetComponent<UICamera>() != null || p.GetComponent<UIRoot>() != null) break;
            path = p.name + "/" + path;
        }
        return path;
    }

    // True when child is parent itself or lies below it.
    public static bool IsChild(Transform parent, Transform child)
    {
        if (parent == null || child == null) return false;
        for (Transform t = child; t != null; t = t.parent) if (t == parent) return true;
        return false;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    // Plays a clip once through a shared audio source (on the first UI camera's object).
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f) return null;
        if (s_audio == null)
        {
            GameObject host = UICamera.list.Count > 0 ? UICamera.list[0].gameObject : new GameObject("NGUI Audio");
            s_audio = host.GetComponent<AudioSource>() ?? host.AddComponent<AudioSource>();
        }
        s_audio.pitch = pitch;
        s_audio.PlayOneShot(clip, volume);
        return s_audio;
    }

    // Instantiate copies a component member by member, so a copy would share its lists with the
    // original; each list getter calls this, and a copy takes its own list on first use.
    internal static List<T> Own<T>(object self, ref WeakReference owner, ref List<T> list)
    {
        if (owner == null || !ReferenceEquals(owner.Target, self))
        {
            owner = new WeakReference(self);
            list = list == null ? new List<T>() : new List<T>(list);
        }
        return list;
    }
    internal static Dictionary<K, V> Own<K, V>(object self, ref WeakReference owner, ref Dictionary<K, V> map)
    {
        if (owner == null || !ReferenceEquals(owner.Target, self))
        {
            owner = new WeakReference(self);
            map = map == null ? new Dictionary<K, V>() : new Dictionary<K, V>(map);
        }
        return map;
    }
}

public static class NGUIMath
{
    // Bounds of every active, enabled widget at or below t, in t's local space (widgets are
    // centred on their object: width by height).
    public static Bounds CalculateRelativeWidgetBounds(Transform t)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (t == null) return b;
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            float hw = w.width * 0.5f, hh = w.height * 0.5f;
            foreach (Vector3 corner in new[] { new Vector3(-hw, -hh, 0f), new Vector3(hw, hh, 0f) })
            {
                Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}

// A callback kept in a widget's event list (onSubmit, onChange, onFinished...).
public class EventDelegate
{
    public delegate void Callback();

    Callback m_callback;
    public bool oneShot;

    public EventDelegate(Callback call) { m_callback = call; }

    public bool Execute()
    {
        if (m_callback == null) return false;
        m_callback();
        return true;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    // The same callback is added only once.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null || callback == null) return null;
        foreach (EventDelegate d in list)
            if (d.m_callback != null && d.m_callback.Equals(callback)) { d.oneShot = oneShot; return d; }
        var ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    // Runs each callback in order; one-shot ones are removed after they run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }
}
