/*
 * Acts as a single scene-wide service between game code and the widget toolkit. Awake stores the
 * instance behind the static Instance property, makes its own object UICamera's generic event
 * receiver, keeps the parent UIRoot across scene loads and configures the HTML text engine. Asset
 * loading goes through callbacks that game code installs with the Set...Handler methods; until
 * those are installed, the add calls log an error and return 0. Generic click, press and drag
 * messages reach this object and are passed on as the pressed object's hierarchy path to the
 * installed IXUIEventHandler. The class also holds the static IsEventProcessed flag that widgets
 * clear and set while handling input, plus helpers for tweens, animations, cameras and touches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.UI.UICommon;

[AddComponentMenu("XUI/ZZZ/XUITool")]
public class XUITool : MonoBehaviour, IXUITool
{

    /// <summary>
    /// Installed together by SetAddLoadTaskEventHandler; AddLoadTask chooses between them using its
    /// bImmediate argument.
    /// </summary>
    AddLoadTaskEventHandler m_eventHandlerAddLoadTask = null;
    AddLoadTaskEventHandler m_eventHandlerAddLoadTaskImmediate = null;
    RemoveLoadTaskEventHandler m_eventHandlerRemoveLoadTask = null;
    AddLoadHeadTaskEventHandler m_eventHandlerAddLoadHeadTask = null;
    RemoveLoadHeadTaskEventHandler m_eventHandlerRemoveLoadHeadTask = null;
    /// <summary>
    /// Receives generic click, press, drag and list-item add notifications; all of these are
    /// skipped while it is null.
    /// </summary>
    IXUIEventHandler m_uiEventHandler = null;
    private ShowTipsEventHandler m_showTipEventHandler = null;
    /// <summary>
    /// Shared by every Play call. A later delegate Play replaces this field but leaves the script
    /// pair from an earlier string Play in place, so OnFinished runs both.
    /// </summary>
    private PlayAnimFinishHandler m_eventHandlerPlayAnimFinish = null;
    private string m_eventHandlerScriptName = null;
    private string m_eventHandlerScriptPlayAnimFinish = null;
    public List<EventDelegate> onAnimFinished = new List<EventDelegate>();

    string m_spriteNameCached = string.Empty;
  

    /// <summary>
    /// Set in Awake. Instance is null before then, and a second XUITool would overwrite it.
    /// </summary>
    static XUITool s_instance;
    private UIRoot m_uiRootComponent = null;
    XMouseOrTouch m_mouseOrTouch = new XMouseOrTouch();

    /// <summary>
    /// Only the name SpinWithMouse is recognised; any other componentName adds nothing. The added
    /// component receives the script name and the click function name.
    /// </summary>
    public void AddComponentByString(GameObject go, string componentName, string scriptName, string scriptOnClick)
    {
        if (componentName == "SpinWithMouse")
        {
            SpinWithMouse uiSpinMouse = go.AddComponent<SpinWithMouse>();
            if (uiSpinMouse != null)
            {
                uiSpinMouse.SetScriptClick(scriptName, scriptOnClick);
            }
        }
    }

    /// <summary>
    /// 当前鼠标指向的组件
    /// </summary>
    public GameObject HoveredObject
    {
        get
        {
            // After Awake the generic handler is this tool's own object, so hovering over it
            // counts as hovering over nothing.
            if (UICamera.hoveredObject == UICamera.genericEventHandler) return null;
            return UICamera.hoveredObject;
        }
    }

    /// <summary>
    /// 逻辑高度
    /// </summary>
    public int ManualHeight
    {
        get
        {
            if (null != m_uiRootComponent)
            {
                return m_uiRootComponent.manualHeight;
            }
            // Fallback value returned when Awake found no UIRoot on the parent.
            return 1536;
        }
    }

    public ShowTipsEventHandler TipsEventHandler
    {
        get
        {
            return m_showTipEventHandler;
        }
    }

    public bool IsInputHasFocus
    {
        get
        {
            return UICamera.inputHasFocus;
        }
    }

    public void SetUIEventFallThrough(GameObject obj)
    {
        UICamera.fallThrough = obj;
    }

    public void SetUIEventGenericHandler(IXUIEventHandler uiEventHandler)
    {
        m_uiEventHandler = uiEventHandler;
    }

    public void SetUIEventGenericTarget(GameObject obj)
    {
        UICamera.genericEventHandler = obj;
    }

    public void SetUITipEventHandler(ShowTipsEventHandler eventHandler)
    {
        m_showTipEventHandler = eventHandler;
    }

    /// <summary>
    /// Shared by all widgets. Each input handler clears it, then sets it when a delegate or script
    /// function reports handling the event, so it describes only the most recent event.
    /// </summary>
    public static bool m_IsEventProcessed = false;
    public static bool IsEventProcessed
    {
        get
        {
            return m_IsEventProcessed;
        }
        set
        {
            m_IsEventProcessed = value;
        }
    }

    /// <summary>
    /// 获得UI对象的类型
    /// </summary>
    /// <param name="name">脚本中声明的UI对象类型</param>
    /// <returns></returns>
    public System.Type GetUIType(string name)
    {
        // Type.GetType with a name that is not assembly-qualified searches only the calling
        // assembly and mscorlib, and returns null when nothing matches.
        Type vType = Type.GetType(name);
        return vType;
    }

    public static XUITool Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// 隐藏或显示UI
    /// </summary>
    /// <param name="obj">目标对象</param>
    /// <param name="state">是否显示</param>
    public void SetActive(GameObject obj, bool state)
    {
        SetActive(obj, state, false);
    }

    /// <summary>
    /// With bRecurse the toolkit's recursive SetActive is used; otherwise only the object's own
    /// active state changes.
    /// </summary>
    public void SetActive(GameObject obj, bool state, bool bRecurse)
    {
        if (bRecurse)
        {
            NGUITools.SetActive(obj, state);
        }
        else
        {
            NGUITools.SetActiveSelf(obj, state);
        }
    }

    public int GetRenderQueue(GameObject go)
    {
        UIPanel uiPanel = go.GetComponent<UIPanel>();
        if (uiPanel != null)
        {
            return uiPanel.currentRenderQueue;
        }
        // Fallback returned for objects without a UIPanel.
        return 3000;
    }
    public void SetDepth(GameObject go, int nDepth)
    {
        UIPanel uiPanel = go.GetComponent<UIPanel>();
        if (uiPanel != null)
        {
            uiPanel.depth = nDepth;
        }
    }

    public void SetLayer(GameObject go, int layer)
    {
        NGUITools.SetLayer(go, layer);
    }

    public void SetAddLoadTaskEventHandler(AddLoadTaskEventHandler eventHandler, AddLoadTaskEventHandler eventHandlerImmediate)
    {
        m_eventHandlerAddLoadTask = eventHandler;
        m_eventHandlerAddLoadTaskImmediate = eventHandlerImmediate;
    }

    public void SetRemoveLoadTaskEventHandler(RemoveLoadTaskEventHandler eventHandler)
    {
        m_eventHandlerRemoveLoadTask = eventHandler;
    }

    /// <summary>
    /// Returns the task id from the installed loader; pass it, with the same callback, to
    /// RemoveLoadTask. When the handler for the requested mode is not installed, an error is logged
    /// and 0 is returned. An immediate request never falls back to the queued loader.
    /// </summary>
    public uint AddLoadTask(string strUIFile, Action<UnityEngine.Object> eventHandler, bool bImmediate)
    {
        if (bImmediate)
        {
            if (m_eventHandlerAddLoadTaskImmediate != null)
            {
                return m_eventHandlerAddLoadTaskImmediate(strUIFile, eventHandler);
            }
            else
            {
                Debug.LogError("null == m_eventHandlerLoadUIAsyn");
                return 0;
            }
        }
        if (m_eventHandlerAddLoadTask != null)
        {
            return m_eventHandlerAddLoadTask(strUIFile, eventHandler);
        }
        else
        {
            Debug.LogError("null == m_eventHandlerLoadUIAsyn");
            return 0;
        }
    }

    /// <summary>
    /// Does nothing when no remove handler is installed.
    /// </summary>
    public void RemoveLoadTask(uint taskId, Action<UnityEngine.Object> eventHandler)
    {
        if (m_eventHandlerRemoveLoadTask != null)
        {
            m_eventHandlerRemoveLoadTask(taskId, eventHandler);
        }
    }

    public void SetAddLoadHeadTaskEventHandler(AddLoadHeadTaskEventHandler eventHandler)
    {
        m_eventHandlerAddLoadHeadTask = eventHandler;
    }

    public void SetRemoveLoadHeadTaskEventHandler(RemoveLoadHeadTaskEventHandler eventHandler)
    {
        m_eventHandlerRemoveLoadHeadTask = eventHandler;
    }

    /// <summary>
    /// A separate queue with its own add and remove handlers, used like AddLoadTask but without an
    /// immediate mode.
    /// </summary>
    public uint AddLoadHeadTask(string strUIFile, Action<UnityEngine.Object> eventHandler)
    {
        if (m_eventHandlerAddLoadHeadTask != null)
        {
            return m_eventHandlerAddLoadHeadTask(strUIFile, eventHandler);
        }
        else
        {
            Debug.LogError("null == m_eventHandlerLoadUIAsyn");
            return 0;
        }
    }

    public void RemoveLoadHeadTask(uint taskId, Action<UnityEngine.Object> eventHandler)
    {
        if (m_eventHandlerRemoveLoadHeadTask != null)
        {
            m_eventHandlerRemoveLoadHeadTask(taskId, eventHandler);
        }
    }

    public void SetCursor(string strSpriteName)
    {

    }

    public void SetCursor(string strSprite, string strAtlas)
    {
 
    }

    /// <summary>
    /// 获取点击或者移动位置等
    /// </summary>
    /// <returns></returns>
    public IXMouseOrTouch GetMouseOrTouch()
    {
        // Returns null rather than the stored object while its Validate property is false.
        if (m_mouseOrTouch.Validate)
        {
            return m_mouseOrTouch;
        }
        return null;
    }

    /// <summary>
    /// 获取UI摄像机
    /// </summary>
    /// <returns></returns>
    public Camera GetUICamera()
    {
        return UICamera.currentCamera;
    }

    public Camera GetUIMainCamera()
    {
        return UICamera.FindCameraForName("Camera");
    }

    public Camera GetUITopCamera()
    {
        return UICamera.FindCameraForName("Camera_Top");
    }


    /// <summary>
    /// 获取全路径
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public string GetHierarchy(GameObject obj)
    {
        return NGUITools.GetHierarchy(obj);
    }

    /// <summary>
    /// 缓动动画
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="forward"></param>
    /// <param name="scriptName"></param>
    /// <param name="onFinish"></param>
    public void PlayTween(GameObject obj, bool forward, string scriptName, string onFinish)
    {
        // The script finish target is set before Play starts the tween. Objects without a
        // UIPlayTween are ignored.
        UIPlayTween uiPlayTween = obj.GetComponent<UIPlayTween>();
        if (uiPlayTween != null)
        {
            uiPlayTween.SetFinished(scriptName, onFinish);
            uiPlayTween.Play(forward);
        }
    }

    /// <summary>
    /// 设置缓动动画的目标位置
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="target"></param>
    /// <param name="offsetPos"></param>
    public void OnTweenTargetPos(GameObject obj, GameObject target, Vector3 offsetPos)
    {
        UIPlayTween uiPlayTween = obj.GetComponent<UIPlayTween>();
        if (uiPlayTween != null)
        {
            uiPlayTween.OnTweenTargetPos(target, offsetPos);
        }
    }
    /// <summary>
    /// 设置缓动动画的目标位置
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    public void OnTweenTargetPos(GameObject obj, Vector3 from, Vector3 to)
    {
        UIPlayTween uiPlayTween = obj.GetComponent<UIPlayTween>();
        if (uiPlayTween != null)
        {
            uiPlayTween.OnTweenTargetPos(from, to);
        }
    }

    public int GetActiveHeight()
    {
        return m_uiRootComponent.activeHeight;
    }


    /// <summary>
    /// 设置动画播放完成后执行事件
    /// </summary>
    /// <param name="eventHandler"></param>
    public void SetPlayAnimFinishEventHandler(PlayAnimFinishHandler eventHandler)
    {
        m_eventHandlerPlayAnimFinish = eventHandler;
    }

    public void SetPlayAnimFinishEventHandler(string scriptName,string eventHandler)
    {
        m_eventHandlerScriptName = scriptName;
        m_eventHandlerScriptPlayAnimFinish = eventHandler;
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="anim"></param>
    /// <param name="clipName"></param>
    /// <param name="direction"></param>
    /// <param name="onFinish"></param>
    public void Play(Animation anim, string clipName, AnimDirection direction, PlayAnimFinishHandler onFinish)
    {
        // Replaces the delegate for every later finish, including that of any animation started
        // earlier that is still running.
        SetPlayAnimFinishEventHandler(onFinish);

        // ActiveAnimation.Play can return null, and OnFinished is then not attached. The true
        // argument makes OnFinished a one-shot delegate that is removed after it fires.
        ActiveAnimation aa = ActiveAnimation.Play(anim, clipName, direction);
        if (aa)
        {
            EventDelegate.Add(aa.onFinished, OnFinished, true);
        }
    }
    public void Play(Animation anim, string clipName, AnimDirection direction, string scriptName,string onFinish)
    {
        SetPlayAnimFinishEventHandler(scriptName, onFinish);

        ActiveAnimation aa = ActiveAnimation.Play(anim, clipName, direction);
        if (aa)
        {
            EventDelegate.Add(aa.onFinished, OnFinished, true);
        }
    }

    /// <summary>
    /// Runs the current delegate, then the script function if both the script name and the function
    /// name are set. Neither is cleared here.
    /// </summary>
    void OnFinished()
    {
        if (m_eventHandlerPlayAnimFinish != null)
        {
            m_eventHandlerPlayAnimFinish();
        }
        if (m_eventHandlerScriptName != null && m_eventHandlerScriptPlayAnimFinish != null)
        {
            ScriptInstanceState.Instance.CallFunction(m_eventHandlerScriptName, m_eventHandlerScriptPlayAnimFinish);
        }
        
    }

    /// <summary>
    /// UI是否对于点击
    /// </summary>
    public bool IsAnyTouchInUI()
    {
        // First pass: any active touch over an object not tagged MainCamera or GameController
        // counts as a UI touch.
        for (int i = 0, imax = UICamera.activeTouches.Count; i < imax; ++i)
        {
            UICamera.MouseOrTouch touch = UICamera.activeTouches[i];

            if (null == touch.current ||
                touch.current.CompareTag("MainCamera") ||
                touch.current.CompareTag("GameController"))
            {
                continue;
            }

            return true;
        }

        // Second pass over the mouse buttons. Buttons over nothing or over the fall-through object
        // are skipped, then the same tag test applies. False means every pointer is either idle or
        // over objects with one of those tags.
        for (int i = 0; i < UICamera.mMouse.Length; ++i)
        {
            if (UICamera.mMouse[i].current != UICamera.fallThrough && null != UICamera.mMouse[i].current)
            {
                if (UICamera.mMouse[i].current.CompareTag("MainCamera") ||
                    UICamera.mMouse[i].current.CompareTag("GameController"))
                {
                    continue;
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 是否检测相机视野,限制坐标
    /// </summary>
    /// <param name="bEnable"></param>
    public void EnabelCheckCamera(bool bEnable)
    {
        // Sets a static toolkit flag, so it affects every UIAnchor at once.
        UIAnchor.bEnabelCheckCamera = bEnable;
    }

    public bool IsMouseInDlg(Transform t)
    {
        // True when the hovered object is t itself or lies under t in the hierarchy.
        return null != UICamera.hoveredObject && NGUITools.IsChild(t, UICamera.hoveredObject.gameObject.transform);
    }

    /// <summary>
    /// List items announce themselves here so the generic handler can hear of them.
    /// </summary>
    public void OnUIListItemAdd(IXUIListItem uiListItem)
    {
        if (m_uiEventHandler != null)
        {
            m_uiEventHandler.OnUIObjectAdd(uiListItem);
        }
    }

    /// <summary>
    /// Hands the loaded atlas and m_spriteNameCached to UICursor; an object that is not a UIAtlas
    /// is logged and ignored.
    /// </summary>
    void OnLoadAtlasFinished(UnityEngine.Object obj)
    {
        UIAtlas uiAtlas = obj as UIAtlas;
        if (null == uiAtlas)
        {
            Debug.LogError("null == uiAtlas");
            return;
        }

        UICursor.Set(uiAtlas, m_spriteNameCached);
    }

    public void SetEventProcessed(bool b)
    {
        UICamera.currentTouch.pressed = null;
    }

    public void OpenNaverCafe(bool isLeft,int heightPer)
    {
        Debug.Log("OpenNaverCafe");
    }

    /// <summary>
    /// Must run before anything reads Instance. The parent object must carry a UIRoot, which
    /// ManualHeight and GetActiveHeight read.
    /// </summary>
    void Awake()
    {
        s_instance = this;
        //注册一个通用的script
        UICamera.genericEventHandler = gameObject;
        

        /// <summary>
        ///需要获取UIRoot的总高度
        /// </summary>
        m_uiRootComponent = transform.parent.gameObject.GetComponent<UIRoot>();

        // Keeps the UIRoot's object alive across scene loads.
        DontDestroyOnLoad(m_uiRootComponent);

        //对HTML路径的拓展
        HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
        // Routes HTML text rendering through NGUI and sets the link hover colour, the pressed-link
        // factor and the name of the function that clicked links call.
        HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
        HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtColor.Parse("#FF4444");
        HTMLEngine.HtEngine.LinkPressedFactor = 0.5f;
        HTMLEngine.HtEngine.LinkFunctionName = "onLinkClicked";
    }

    public void SetSoundVolume(float f)
    {
        // Global volume for toolkit UI sounds.
        NGUITools.soundVolume = f;
    }

    public void PlaySoundOnClick(GameObject go)
    {
        // Only objects with a UIButtonSound play anything.
        UIButtonSound uiButtonSound = go.GetComponent<UIButtonSound>();
        if (uiButtonSound != null)
        {
            uiButtonSound.PlaySoundOnClick();
        }
    }

    /// <summary>
    /// Reached for events that UICamera sends to its generic handler, which is this object after
    /// Awake. The handler receives the hierarchy path of the currently pressed object, not the
    /// object itself; OnDrag and OnPress below do the same.
    /// </summary>
    void OnClick()
    {
        if (m_uiEventHandler != null)
        {
            string strHierarchy = NGUITools.GetHierarchy(UICamera.currentTouch.pressed);
            m_uiEventHandler.OnClick(strHierarchy);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (m_uiEventHandler != null)
        {
            string strHierarchy = NGUITools.GetHierarchy(UICamera.currentTouch.pressed);
            m_uiEventHandler.OnDrag(strHierarchy, delta);
        }
    }

    void OnPress(bool bPressdown)
    {
        if (m_uiEventHandler != null)
        {
            string strHierarchy = NGUITools.GetHierarchy(UICamera.currentTouch.pressed);
            m_uiEventHandler.OnPress(strHierarchy, bPressdown);
        }
    }
}
