/*
 * Base class for interface elements that shows and hides its GameObject in one of two ways:
 * through UIManager, or, when VisbleHideMode is set, by moving it a million units along local z.
 * Callers only record the wanted visibility in m_ThisVisible. The owner's per-frame _Update call
 * then compares it with m_LastVisible, applies the change, plays an open clip and raises
 * UIEventManager events. Hiding can be held back for 0.5 seconds so a close clip can play first.
 * Sounds load through AssetBundleManager tasks, and LoadedSoundHandler plays each one as a
 * one-shot once it arrives.
 */
using UnityEngine;
using Game;
using Game.Common;
using System;

public abstract class XUIObjectBase : MonoBehaviour, Game.UI.UICommon.IXUIObject
{
    #region Variable

    public string m_ScriptState = string.Empty;
    public Game.UI.UICommon.IXUIObject m_parent;
    GameObject Game.UI.UICommon.IXUIObject.gameObject => base.gameObject;

    public Vector3 CloseUIPos = new Vector3(10000f, 0, 0f);

    #region 属性
    public string ScriptState
    {
        get
        {
            return m_ScriptState;
        }
        set
        {
            m_ScriptState = value;
        }
    }

    public virtual Game.UI.UICommon.IXUIObject parent
    {
        get { return m_parent; }
        set { m_parent = value; }
    }
    public string GetName()
    {
        return gameObject.name;
    }
    public virtual Vector2 RealSize
    {
        get
        {
            Vector2 size = Vector2.zero;
            // lossyScale is the world scale, so nested parents' scales are multiplied in;
            // RelativeSize below uses only this transform's own scale.
            size.x = transform.lossyScale.x;
            size.y = transform.lossyScale.y;
            return size;
        }
    }
    public virtual Vector2 RelativeSize
    {
        get
        {
            Vector2 size = Vector2.zero;
            size.x = transform.localScale.x;
            size.y = transform.localScale.y;
            return size;
        }
    }

    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }
    private string m_Name = string.Empty;

    public bool VisbleHideMode
    {
        get { return bVisibleHideMode; }
        set { bVisibleHideMode = value; }
    }

    // 是否以Visible方式隐藏,否为DestroyObj方式
    private bool bVisibleHideMode = false;
    public static string UIProtectionName = "UIProtection";
    #endregion

    // 上次的可见性
    private bool m_LastVisible = true;
    // 这次的可见性
    private bool m_ThisVisible = true;

    private float m_fCurDelayHideTime = 0.0f;
    private bool m_bNeedDelayHide = false;

    private bool m_bCanVisible = true;

    private bool m_bAwake = false;
    private bool m_bNeedInit = true;

    #region 动画音效
    private Animation m_Animaiton = new Animation();
    private AudioSource m_AudioSource = null;
    private string m_SoundPath = string.Empty;
    private uint m_SoundLoadTask = 0;
    #endregion

    #endregion

    #region 公共函数
    public virtual Game.UI.UICommon.IXUIObject GetUIObject(string strName)
    {
        // The name may be a direct child's name or a slash path; null is returned if the child is
        // missing or carries no XUIObjectBase.
        Transform target = transform.FindChild(strName);
        if (null != target)
        {
            return target.GetComponent<XUIObjectBase>();
        }
        return null;
    }

    public virtual void Init()
    {
    }

    public virtual bool IsMouseIn()
    {
        return false;
    }

    /// <summary>
    /// In hide mode, visibility is read from the z position that SetHide shifts, so a hidden
    /// element (z around 1,000,000) reports false; otherwise the recorded wish is returned, even
    /// before _Update has applied it.
    /// </summary>
    public bool IsVisible()
    {
        if (bVisibleHideMode)
        {
            if (gameObject.transform.localPosition.z < 9999.0f)
                return true;
            else
                return false;
        }

        return m_ThisVisible;
    }

    protected virtual void OnAwake()
    { }

    public virtual void OnFocus()
    {
        if (parent != null)
        {
            parent.OnFocus();
        }
    }

    protected virtual void OnPress(bool isPress)
    {
        OnFocus();
    }

    protected virtual void OnStart()
    {
        Name = gameObject.name;
    }

    /// <summary>
    /// When SetCanVisible(false) was called, every request is dropped, including hides.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (!m_bCanVisible)
        {
            return;
        }

        SetDelayVisible(visible);

        //触发关闭界面事件
        if (!visible)
        {
            // The close-pre event fires at once, even when the real hide waits for a close
            // animation in _Update.
            Game.Common.Singleton<Game.UIEventManager>.singleton.OnUIObjectClosePre(this);
        }
    }

    /// <summary>
    /// Check variants call SetVisible only on a real change, so no close event or sound fires twice
    /// for a visibility that is already in place.
    /// </summary>
    public void SetVisibleCheck(bool visible)
    {
        if (visible)
        {
            if (!IsVisible()) SetVisible(visible);
        }
        else
        {
            if (IsVisible()) SetVisible(visible);
        }
    }

    public void SetVisibleSound(bool visible)
    {
        SetVisible(visible);

        if (visible)
        {
            Singleton<UIManager>.singleton.uiTool.PlaySoundOnClick(gameObject);
        }
    }

    public void SetVisibleCheckSound(bool visible)
    {
        if (visible)
        {
            if (!IsVisible())
            {
                SetVisible(visible);
                Singleton<UIManager>.singleton.uiTool.PlaySoundOnClick(gameObject);
            }
        }
        else
        {
            if (IsVisible())
            {
                SetVisible(visible);
            }
        }
    }

    /// <summary>
    /// Applies the change in this call instead of waiting for _Update; in hide mode
    /// DoSetVisibleDirectly has already moved the object. m_LastVisible is still left unequal, so
    /// the next _Update still plays the open clip and raises the events.
    /// </summary>
    public void ImmediateVisible(bool visible)
    {
        DoSetVisibleDirectly(visible);

        if(!bVisibleHideMode)
            Game.Common.Singleton<UIManager>.singleton.SetVisible(gameObject, m_ThisVisible);
    }

	private void DoSetVisibleDirectly( bool visible )
	{
        m_ThisVisible = visible;
        // Forcing m_LastVisible to the opposite value makes the next _Update always treat this as
        // a change, even when the value is unchanged.
        m_LastVisible = !m_ThisVisible;

		if ( !m_bAwake )
		{
			// If this runs before Awake, Awake must not overwrite the chosen value with
			// activeSelf; Awake resets the flag to true afterwards.
			m_bNeedInit = false;
		}

		// hide in cross-level
		if ( bVisibleHideMode )
		{
			SetHide ( !m_ThisVisible );
		}
	}

    //去掉动画和音效ClosetedUI
    public void SetIgnoreInput(bool visible)
    {
        // Same as a direct set, but it also cancels a pending delayed hide so that the countdown
        // in _Update cannot hide the object later.
        DoSetVisibleDirectly(visible);

        m_fCurDelayHideTime = 0f;
        m_bNeedDelayHide = false;
    }

    public void SetDelayVisibleCheck(bool visible)
    {
        if (visible)
        {
            if (!IsVisible()) SetDelayVisible(visible);
        }
        else
        {
            if (IsVisible()) SetDelayVisible(visible);
        }
    }

    public void SetDelayVisibleCheckSound(bool visible)
    {
        if (visible)
        {
            if (!IsVisible()) SetDelayVisibleSound(visible);
        }
        else
        {
            if (IsVisible()) SetDelayVisibleSound(visible);
        }
    }

    public void SetDelayVisibleSound(bool visible)
    {
        SetDelayVisible(visible);

        if (visible)
        {
            Singleton<UIManager>.singleton.uiTool.PlaySoundOnClick(gameObject);
        }
    }

    /// <summary>
    /// Showing cancels any pending delayed hide first. Hiding with an Animation component looks for
    /// a "close_&lt;name&gt;" clip, then a "close" clip, plays it and leaves the real hide to
    /// _Update after 0.5 seconds. With no such clip, or no component, it hides at once.
    /// </summary>
    public void SetDelayVisible(bool visible)
    {
        if (visible)
        {
            if (m_bNeedDelayHide)
            {
                m_bNeedDelayHide = false;
                m_fCurDelayHideTime = 0f;
                m_ThisVisible = false;
            }
            DoSetVisibleDirectly(visible);
        }
        else
        {
            // 有动画的情况
            if (null != m_Animaiton)
            {
                // While a delayed hide is already pending, repeated hide requests do nothing, so
                // the countdown is not restarted.
                if (!m_bNeedDelayHide)
                {
                    // 这个名字太长，复用了
                    string clipName = "close_" + gameObject.name;
                    AnimationState beCloseAS = m_Animaiton[clipName];
                    AnimationState closeAS = m_Animaiton["close"];
                    m_fCurDelayHideTime = 0.5f;
                    m_bNeedDelayHide = true;
                    if (null != beCloseAS)
                    {
                        Singleton<UIManager>.singleton.Play(m_Animaiton, clipName, Game.UI.UICommon.AnimDirection.Forward);
                    }
                    else if (null != closeAS)
                    {
                        Singleton<UIManager>.singleton.Play(m_Animaiton, "close", Game.UI.UICommon.AnimDirection.Forward);
                    }
                    else
                    {
                        DoSetVisibleDirectly(visible);

                        m_fCurDelayHideTime = 0f;
                        m_bNeedDelayHide = false;
                    }
                }
            }
            else
            {
                DoSetVisibleDirectly(visible);

                m_fCurDelayHideTime = 0f;
            }
        }
    }

    // 使用动画隐藏物体
    public void PlayObjectAnim(bool visible)
    {
        if (null != m_Animaiton)
        {
            string prefix = "open_";
            if (!visible)
            {
                prefix = "close_";
            }
            string clipName = prefix + gameObject.name;
            AnimationState beCloseAS = m_Animaiton[clipName];
            // The fallback clip is named by the bare prefix ("open_" or "close_"), unlike
            // "open"/"close" used by SetDelayVisible and _Update. No hiding or delay happens here,
            // only playback.
            AnimationState closeAS = m_Animaiton[prefix];

            if (null != beCloseAS)
            {
                Singleton<UIManager>.singleton.Play(m_Animaiton, clipName, Game.UI.UICommon.AnimDirection.Forward);
            }
            else if (null != closeAS)
            {
                Singleton<UIManager>.singleton.Play(m_Animaiton, prefix, Game.UI.UICommon.AnimDirection.Forward);
            }
        }
    }

    /// <summary>
    /// Moves the object a million units on local z instead of deactivating it. The 99999 threshold
    /// stops the shift from being applied twice: hiding at z 0 gives 1,000,000, a second hide
    /// leaves it there, and showing brings it back to 0.
    /// </summary>
    public void SetHide(bool bHide)
    {
        if (!bHide)
        {
            if (gameObject.transform.localPosition.z > 99999.0f)
            {
                gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, -1000000.0f);
            }
        }
        else
        {
            if (gameObject.transform.localPosition.z < 99999.0f)
                gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, 1000000.0f);
        }
    }

    public void SetLocalPos(Vector3 vPos)
    {
        gameObject.transform.localPosition = vPos;
    }

    public void SetLocalScale(Vector3 vScale)
    {
        gameObject.transform.localScale = vScale;
    }

    public Vector3 GetLocalPos()
    {
        return gameObject.transform.localPosition;
    }

    public Animation GetAnim()
    {
        Animation anim = gameObject.GetComponent<Animation>();
        if (anim != null)
        {
            return anim;
        }
        return null;
    }

    public void PlayAnim(string Name)
    {
        Animation anim = gameObject.GetComponent<Animation>();
        if (anim != null)
        {
            anim.Stop();
            AnimationState clip = anim[Name];
            if (clip != null)
            {
                anim.Play(Name);
            }
        }
    }

    public void PlayAnim()
    {
        if (gameObject.GetComponent<Animation>() != null)
        {
            gameObject.GetComponent<Animation>().Play();
        }
    }

    public Vector3 GetPos()
    {
        return transform.position;
    }

    public void SetPos(Vector3 vPos)
    {
        gameObject.transform.position = vPos;
    }

    public void SetCanVisible(bool bCan)
    {
        m_bCanVisible = bCan;
    }

    #region 动画与音效
    /// <summary>
    /// The literal names "NULL" and "null" mean no sound.
    /// </summary>
    public void PlaySound(string name, bool bImmediate, float audibleRadius)
    {
        if ("NULL" == name || "null" == name)
        {
            return;
        }
        if (UserSettings.Instance.MuteSound)
        {
            return;
        }

        // The same name is reloaded only when bImmediate is true. A new name stops the current
        // clip and cancels its pending load before queueing the next one.
        if (bImmediate || m_SoundPath != name)
        {
            m_SoundPath = name;

            StopSound();

            if (m_AudioSource == null)
            {
                // An AudioSource is reused if present, otherwise added once and kept in
                // m_AudioSource.
                m_AudioSource = gameObject.GetComponent<AudioSource>();
                if (m_AudioSource == null)
                {
                    m_AudioSource = gameObject.AddComponent<AudioSource>();
                }
            }
            if (m_AudioSource != null)
            {
                m_AudioSource.minDistance = audibleRadius;
                if (null != name && name.Length > 0)
                {
                    m_SoundLoadTask = AssetBundleManager.Instance.AddTask(name, LoadedSoundHandler);
                }
            }
        }
    }

    public void StopSound()
    {
        if (m_AudioSource != null)
        {
            m_AudioSource.Stop();
            m_AudioSource.clip = null;
        }
        if (m_SoundLoadTask != 0)
        {
            AssetBundleManager.Instance.RemoveTaskCallback(m_SoundLoadTask, LoadedSoundHandler);
            m_SoundLoadTask = 0;
        }
    }

    /// <summary>
    /// Runs when the asset task completes. Mute is checked again because the setting may have
    /// changed while loading, and assets that are not an AudioClip are ignored.
    /// </summary>
    public void LoadedSoundHandler(UnityEngine.Object srcObj)
    {
        if (UserSettings.Instance.MuteSound)
        {
            return;
        }

        if (null == srcObj)
        {
            return;
        }

        AudioClip clip = srcObj as AudioClip;
        if (null == clip)
        {
            return;
        }

        if (m_AudioSource != null)
        {
            m_AudioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Not Unity's Update message; some owner must call it every frame for delayed hides and
    /// visibility changes to take effect.
    /// </summary>
    public virtual void _Update()
    {

        if (m_bNeedDelayHide)
        {
            m_fCurDelayHideTime -= Time.deltaTime;
            // Example: with 0.5 seconds left and frames of about 0.016 seconds, the hide happens
            // after roughly 31 frames, once fewer than 0.01 seconds remain.
            if (m_fCurDelayHideTime < 0.01f)
            {
                DoSetVisibleDirectly(false);
                m_bNeedDelayHide = false;
                m_fCurDelayHideTime = 0f;
            }
        }

        if (m_ThisVisible != m_LastVisible)
        {
            if (bVisibleHideMode)
            {
                SetHide(!m_ThisVisible);
            }
            else
                Singleton<UIManager>.singleton.SetVisible(gameObject, m_ThisVisible);

            if (m_ThisVisible)
            {
                #region Play动画 搜索关键字"OnOpen"
                // Clips set to play automatically are left to Unity; otherwise "open_<name>" is
                // preferred over "open".
                if (null!=m_Animaiton &&  !m_Animaiton.playAutomatically)
                {
                    // 这个名字太长，复用了
                    string clipName = "open_" + gameObject.name;
                    AnimationState beOpenAS = m_Animaiton[clipName];
                    AnimationState openAS = m_Animaiton["open"];
                    if (null != beOpenAS)
                    {
                        Singleton<UIManager>.singleton.Play(m_Animaiton, clipName, Game.UI.UICommon.AnimDirection.Forward);
                    }
                    else if (null != openAS)
                    {
                        Singleton<UIManager>.singleton.Play(m_Animaiton, "open", Game.UI.UICommon.AnimDirection.Forward);
                    }
                }
                #endregion

            }

            // Recording the applied state here means the same change is not reapplied on later
            // frames.
            m_LastVisible = m_ThisVisible;

            if (m_ThisVisible)
            {
                Singleton<UIEventManager>.singleton.OnUIObjectShow(this);
            }
            else
                Singleton<UIEventManager>.singleton.OnUIObjectOpen(this);
        }
    }

    void Awake()
    {
        m_bAwake = true;

        // Takes the start visibility from activeSelf only when no visibility was set before Awake.
        if ( m_bNeedInit )
        {
            m_ThisVisible = gameObject.activeSelf;
            m_LastVisible = m_ThisVisible;
        }
        m_bNeedInit = true;

        OnAwake();

        // Replaces the placeholder created in the field initializer with the real component, or
        // null if there is none; null sends later hides down the immediate path.
        m_Animaiton = gameObject.GetComponent<Animation>();
        Name = gameObject.name;

    }
    void Start()
    {
        OnStart();
    }

    #endregion

    /// <summary>
    /// Drops references and cancels a pending sound load so LoadedSoundHandler is not called on
    /// this object after unloading.
    /// </summary>
    public virtual void UnLoad()
    {
        m_Animaiton = null;
        m_parent = null;
        if (m_SoundLoadTask != 0)
        {
            AssetBundleManager.Instance.RemoveTaskCallback(m_SoundLoadTask, LoadedSoundHandler);
            m_SoundLoadTask = 0;
        }
        m_SoundPath = string.Empty;
        m_AudioSource = null;
    }
    #endregion
}
