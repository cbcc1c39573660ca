/*
 * Manages the life cycle of one script-driven UI dialog type. Each subclass has one static
 * instance, which loads its prefab (through UIManager by default, or from Resources), places it
 * under UIManager's UI root and binds to a panel component of type V. Prepared, meaning a panel is
 * bound, gates most steps. Shows and hides go through SetDelayVisible, which may first hide a
 * parent dialog or play a close clip and lets _Update apply the change later; SetVisible then
 * informs the script, UIManager and the parent bookkeeping. UnLoad only marks the dialog, and
 * RealUnload destroys the panel 30 seconds later unless it is shown again.
 */
namespace Game.UI
{
    using Game.Common;
    using Game.UI.UICommon;
    using log4net;
    using System;
    using UnityEngine;

    /// <summary>
    /// T must be the subclass itself so each dialog type gets its own static instance; V is the
    /// exact panel component type that InstantiateUI requires and that the binding methods cast to.
    /// </summary>
    public abstract class DlgBase<T, V> : IXUIDlg2
        where T : IXUIDlg2, new()
        where V : XUIPanel
    {
        /// <summary>
        /// Created during type initialization, which runs the constructor and so may register the
        /// dialog with UIManager as soon as the subclass's statics are first touched; the locked
        /// null check in singleton only re-creates it if it is ever null.
        /// </summary>
        private static T mInstance = new T();
        private static object syncRoot = new object();
        protected static readonly ILog log = LogManager.GetLogger(typeof(DlgBase<T, V>));

        /// <summary>
        /// Set when a refresh or a show arrives before the panel can take it; _Init replays it as
        /// OnShow once the panel is bound and the dialog is visible.
        /// </summary>
        private bool m_bNeedRefresh;
        /// <summary>
        /// Id of the pending asynchronous load; 0 means none, and UnLoad uses a nonzero value to
        /// cancel the task.
        /// </summary>
        private uint m_LoadTaskId;
        private float m_fDepthZ;
        /// <summary>
        /// Built in Load as the file name without extension plus _Script; an empty value skips the
        /// script calls that check for it.
        /// </summary>
        private string m_ScriptName;
        private bool bVisible;

        public static T singleton
        {
            get
            {
                if (mInstance == null)
                {
                    lock (syncRoot)
                    {
                        if (mInstance == null)
                        {
                            mInstance = new T();
                        }
                    }
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Order matters here: pending unload first, then the delayed visibility change, then the
        /// queued close notification, so a close queued by the SetVisible below reaches UIManager
        /// in the same frame. Any exception is logged with the file name instead of propagating.
        /// </summary>
        public void _Update()
        {
            try
            {
                // Unloads only if UnLoad was requested more than 30 seconds ago, or not at all;
                // see RealUnload.
                this.RealUnload(false);
                // Values at or below 0.1 mean no pending change. Starting from 0.5, the change
                // fires on the first frame the timer drops below 0.1, about 0.4 seconds later, and
                // the timer is then reset to 0.
                if (this.m_fDelayTime > 0.1f)
                {
                    this.m_fDelayTime -= Time.deltaTime;
                    if (this.m_fDelayTime < 0.1f)
                    {
                        // A deferred hide of the dialog that owns the running close clip ends that
                        // clip's marker here, even if the finish callback has not run yet.
                        if (!this.bDelayVisible && (Singleton<UIManager>.singleton.PlayFileName == this.fileName))
                        {
                            Singleton<UIManager>.singleton.IsPlayCloseAnim = false;
                            Singleton<UIManager>.singleton.PlayFileName = string.Empty;
                        }
                        // m_DelayParentDlg is passed on so OnAutoClose sees the same parent name
                        // as the original request.
                        this.SetVisible(this.bDelayVisible, this.m_DelayParentDlg);
                        this.m_DelayParentDlg = string.Empty;
                        this.m_fDelayTime = 0f;
                    }
                }
                // Set on a hide by SetVisible or SetDelayVisible; consumed once here so
                // UIManager's OnDlgClose comes after the script has been told.
                if (this.bDelayExeDlgClose)
                {
                    Singleton<UIManager>.singleton.OnDlgClose(this);
                    this.bDelayExeDlgClose = false;
                }
                if (this.IsVisible() && this.Prepared)
                {
                    // SetVisible starts this at 0.4 for a shown, prepared dialog, so the script
                    // visibility calls below repeat about 0.3 seconds after the show.
                    if (this.scriptVisibleTimer > 0.1f)
                    {
                        this.scriptVisibleTimer -= Time.deltaTime;
                        if (this.scriptVisibleTimer < 0.1f)
                        {
                            // The script's SetVisible runs here only if SetVisible has not already
                            // made it; bLoadedSetVisible then blocks repeats, while
                            // SetControlVisible runs each time the timer expires.
                            if (!this.bLoadedSetVisible)
                            {
                                if (this.m_ScriptName != string.Empty)
                                {
                                    ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "SetVisible", typeof(bool), true);
                                }
                                this.bLoadedSetVisible = true;
                            }
                            if (dataUi != null)
                            {
                                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "SetControlVisible", typeof(bool), true, typeof(DataUI), dataUi);
                            }
                            this.scriptVisibleTimer = 0f;
                        }
                    }
                    // Panel update, subclass Update and script Update run only while visible and
                    // prepared; the script Update can be switched off with EanbleScriptUpdate.
                    this.m_XUIPanel._Update();
                    this.Update();
                    if (this.IsScriptUpdating)
                    {
                        ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "Update");
                    }
                }
            }
            catch (Exception exception)
            {
                string message = string.Format("UI {0} Update Exception: {1}", this.fileName, exception.ToString());
                UnityEngine.Debug.LogError(message);
                log.Error(message);
            }
        }

        /// <summary>
        /// InitDataUi runs before any subclass constructor body, so fileName comes from the
        /// override while uiFileName is still empty. Only a dialog for which InitDataUi leaves
        /// initDataUI true is registered with UIManager.
        /// </summary>
        public DlgBase()
        {
            this.InitDataUi();
            if (this.initDataUI)
            {
                Singleton<UIManager>.singleton.RegisterDlg(this);
            }
        }

        /// <summary>
        /// Panel-side entry point: stores the panel cast to V and runs the shared setup in _Init.
        /// </summary>
        public void _Init(XUIPanel iXUIPanel)
        {
            this.m_XUIPanel = iXUIPanel as V;
            this._Init();
        }

        /// <summary>
        /// Like _Init(XUIPanel), but returns false for a panel that is not a V, marks the dialog
        /// loaded so Load will not fetch the prefab again, and links the panel back to this dialog.
        /// </summary>
        public bool BindReverse(IXUIPanel iXUIPanel)
        {
            V local = iXUIPanel as V;
            if (null == local)
            {
                return false;
            }
            this.bLoaded = true;
            this.m_XUIPanel = local;
            (this.m_XUIPanel as XUIPanel).uiDlgInterface = this;
            this._Init();
            return true;
        }

        /// <summary>
        /// Strips the extension from fileName and looks the rest up as a DataUI code name. Example:
        /// DlgBase3.UI gives DlgBase3; a found record sets uiFileName to its Name plus .UI,
        /// otherwise a key containing DlgBase turns registration off. An empty fileName gives an
        /// empty key and leaves initDataUI true.
        /// </summary>
        public virtual void InitDataUi()
        {
            string str = string.Empty;
            int index = this.fileName.IndexOf('.');
            if (index > 0)
            {
                str = this.fileName.Substring(0, index);
            }
            else
            {
                str = this.fileName;
            }
            this.initDataUI = true;
            this.dataUi = DataUIManager.GetInstance().FindUIByCodeName(str);
            if (this.dataUi != null)
            {
                this.uiFileName = this.dataUi.Name + ".UI";
            }
            else if (str.IndexOf("DlgBase") != -1)
            {
                this.initDataUI = false;
            }
        }

        /// <summary>
        /// Order: panel Init, depth and z from DataUI, subclass Init, event handlers, then the
        /// panel takes the visibility SetVisible recorded while unloaded, so a show requested
        /// before loading finished still applies.
        /// </summary>
        private void _Init()
        {
            this.m_XUIPanel.Init();
            if (this._DataUI != null)
            {
                this.SetDepthZ(this._DataUI.SortOrder);
                this.SetDepth(this._DataUI.Depth);
            }
            this.Init();
            this.RegisterEventHandlers();
            this.Panel.SetVisible(this.bVisible, this.ImmediateVisible);
            // The script is initialised and receives a2130 unless its name is empty or equals the
            // bundle name of either script named here.
            if (AssetLoader.SafeGetBundleName("DlgInstall/DlgInstall_Script") != this.m_ScriptName
                && AssetLoader.SafeGetBundleName("a649/DlgLogo_Script") != this.m_ScriptName
                && this.m_ScriptName != string.Empty)
            {
                ScriptInstanceState.Instance.OnInit(this.m_ScriptName);
                ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "a2130");
            }
            // A refresh requested before the panel existed is replayed as OnShow, not OnRefresh.
            if (this.bVisible)
            {
                if (this.m_bNeedRefresh)
                {
                    this.m_bNeedRefresh = false;
                    this.OnShow();
                }
                Singleton<UIManager>.singleton.OnDlgShow(this);
            }
        }

        /// <summary>
        /// Names the new object after fileName without extension and without its last Phone suffix,
        /// e.g. BagPhone.UI gives BagPhone and then Bag, and puts it at the UI root's origin with
        /// unit scale. The panel component must be exactly V: a missing one is added, one of
        /// another type is replaced. m_XUIPanel is not set here, so Prepared stays false until
        /// _Init or BindReverse binds the panel.
        /// </summary>
        private void InstantiateUI(UnityEngine.Object prefab)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (null != go)
            {
                string str = string.Empty;
                int index = this.fileName.IndexOf('.');
                if (index > 0)
                {
                    str = this.fileName.Substring(0, index);
                }
                else
                {
                    str = this.fileName;
                }
                index = str.LastIndexOf("Phone");
                if (index > 0)
                {
                    str = str.Substring(0, index);
                }
                go.name = str;
                go.transform.parent = Singleton<UIManager>.singleton.UIRoot;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1f, 1f, 1f);
                XUIPanel panel = go.GetComponent<XUIPanel>();
                if (null == panel)
                {
                    panel = go.AddComponent<V>();
                }
                else if (panel.GetType() != typeof(V))
                {
                    // Unity delays Destroy until the end of the frame, so the old component still
                    // exists while V is added.
                    UnityEngine.Object.Destroy(panel);
                    panel = go.AddComponent<V>();
                }
                panel.nLayer = this.m_nLayer;
                panel.uiDlgInterface = this;
            }
            else
            {
                log.ErrorFormat("Instantiate UI {0} failed!", this.fileName);
            }
        }

        public bool IsMouseIn()
        {
            return (this.Prepared && this.m_XUIPanel.IsMouseIn());
        }

        public bool IsVisible()
        {
            return this.bVisible;
        }

        /// <summary>
        /// Reads the queue from the panel's GameObject, so it needs a bound panel, as
        /// _RenderQueueUpdate checks before calling.
        /// </summary>
        public int GetRenderQueue()
        {
            return Singleton<UIManager>.singleton.uiTool.GetRenderQueue(this.m_XUIPanel.gameObject);
        }

        /// <summary>
        /// Runs UpdateEntries while prepared and visible, logging any exception with the file name.
        /// </summary>
        public void LateUpdate()
        {
            try
            {
                if (this.Prepared && this.IsVisible())
                {
                    this.UpdateEntries();
                }
            }
            catch (Exception exception)
            {
                string message = string.Format("UI {0} LateUpdate Exception: {1}", this.fileName, exception.ToString());
                UnityEngine.Debug.LogError(message);
                log.Error(message);
            }
        }

        /// <summary>
        /// Starts loading at most once per loaded state: bLoaded is set before the request and
        /// cleared only by RealUnload or by UnLoad cancelling a pending task. Example: Bag.UI gives
        /// a DataUI lookup by name Bag, script Bag_Script and an async request for ui/Bag.UI; an
        /// empty fileName does nothing.
        /// </summary>
        public void Load()
        {
            if (!this.bLoaded && (this.fileName.Length > 0))
            {
                this.bLoaded = true;
                string str = string.Empty;
                int index = this.fileName.IndexOf('.');
                if (index > 0)
                {
                    str = this.fileName.Substring(0, index);
                }
                else
                {
                    str = this.fileName;
                }
                this.dataUi = DataUIManager.GetInstance().FindUIByName(str);
                this.m_ScriptName = str + "_Script";
                // This script name is replaced by an empty one, which turns off the script calls
                // guarded by an empty check.
                if (this.m_ScriptName == "DlgInstall/DlgInstall_Script")
                {
                    this.m_ScriptName = string.Empty;
                }

                // UseAsyncLoad defaults to true; the synchronous path passes fileName to
                // Resources.Load without the ui/ prefix.
                if (this.UseAsyncLoad)
                {
                    this.m_LoadTaskId = Singleton<UIManager>.singleton.AddLoadTaskEx("ui/" + this.fileName, new Action<UnityEngine.Object>(this.OnDlgLoad));
                }
                else
                {
                    LoadUI(this.fileName);
                }

            }
        }

        private void LoadUI(string fullname)
        {
            UnityEngine.Object obj = Resources.Load(fullname);
            if (null != obj)
            {
                this.InstantiateUI(obj);
            }
        }

        /// <summary>
        /// Calls the script's a6033 only when the panel's render queue differs from the cached
        /// m_RenderQueue, then caches the new value; dialogs without a DataUI record are skipped.
        /// </summary>
        public void _RenderQueueUpdate()
        {
            if (this.IsVisible() && this.Prepared)
            {
                if (null != this.dataUi)
                {
                    if (this.m_RenderQueue != this.GetRenderQueue())
                    {
                        this.m_RenderQueue = this.GetRenderQueue();
                        ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "a6033");
                    }
                }
            }
        }

        /// <summary>
        /// The a1828 script call needs EanbleScriptLateUpdate(true), since canScriptOnLateUpdate
        /// starts false.
        /// </summary>
        public virtual void UpdateEntries()
        {
            if (this.IsVisible() && this.Prepared)
            {
                if (this.canScriptOnLateUpdate)
                {
                    ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "a1828");
                }
            }
        }

        /// <summary>
        /// Clears the task id first so UnLoad no longer tries to cancel a finished task, then
        /// instantiates or logs the failure.
        /// </summary>
        private void OnDlgLoad(UnityEngine.Object obj)
        {
            this.m_LoadTaskId = 0;
            if (null == obj)
            {
                log.ErrorFormat("Load UI {0} failed!", this.fileName);
            }
            else
            {
                this.InstantiateUI(obj);
            }
        }

        /// <summary>
        /// Tells the script and ScriptMain the dialog is visible; unlike SetVisible it makes no
        /// script-name checks.
        /// </summary>
        public virtual void OnShow()
        {
            if (this.Prepared)
            {
                ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "SetVisible", typeof(bool), true);
                if (this.dataUi != null)
                {
                    ScriptInstanceState.Instance.CallFunction2("ScriptMain", "SetControlVisible", typeof(bool), true, typeof(DataUI), this.dataUi);
                }
            }
        }

        /// <summary>
        /// Refreshes at once only when prepared and visible; otherwise the request is kept in
        /// m_bNeedRefresh, which _Init replays as OnShow.
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (this.Prepared && this.IsVisible())
                {
                    this.OnRefresh();
                }
                else
                {
                    this.m_bNeedRefresh = true;
                }
            }
            catch (Exception exception)
            {
                string message = string.Format("UI {0} Refresh Exception: {1}", this.fileName, exception.ToString());
                UnityEngine.Debug.LogError(message);
                log.Error(message);
            }
        }

        protected virtual void OnRefresh()
        {
            ScriptInstanceState.Instance.CallFunction(m_ScriptName, "a2111");
        }

        public virtual void Init()
        {
        }

        public virtual void RegisterEventHandlers()
        {
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// The z value is stored even when unprepared but only written to the transform here; _Init
        /// applies the DataUI SortOrder instead.
        /// </summary>
        public void SetDepthZ(int nDepthZ)
        {
            this.m_fDepthZ = nDepthZ;
            if (this.Prepared)
            {
                Vector3 localPosition = this.m_XUIPanel.gameObject.transform.localPosition;
                localPosition.z = this.m_fDepthZ;
                this.m_XUIPanel.gameObject.transform.localPosition = localPosition;
            }
        }

        /// <summary>
        /// Has no effect and stores nothing while unprepared.
        /// </summary>
        public void SetDepth(int nDepth)
        {
            if (this.Prepared)
            {
                Singleton<UIManager>.singleton.SetDepth(this.m_XUIPanel.gameObject, nDepth);
            }
        }

        /// <summary>
        /// Parent bookkeeping called from SetVisible. On a show with a DataUI record, the system
        /// type comes from the named parent's record when the name is longer than 2 characters and
        /// resolves, else from this dialog; a non-fullscreen dialog then hides its parent. On a
        /// hide, the recorded parent is shown again if hidden, its script gets a6960, and the
        /// record is cleared.
        /// </summary>
        private void OnAutoClose(bool bVisible, string parentDlg)
        {
            if (bVisible && (this.dataUi != null))
            {
                IXUIDlg2 dialog;
                if ((parentDlg != null) && (parentDlg.Length > 2))
                {
                    dialog = Singleton<UIManager>.singleton.GetDlgByName(parentDlg);
                    if ((dialog != null) && (dialog._DataUI != null))
                    {
                        this.m_SystemType = dialog._DataUI.SystemType;
                    }
                    else
                    {
                        this.m_SystemType = this._DataUI.SystemType;
                    }
                    if ((dialog != null) && (dialog.ScriptTypeName != null))
                    {
                        ScriptInstanceState.Instance.CallFunction(dialog.ScriptTypeName, "a6961");
                    }
                }
                else
                {
                    this.m_SystemType = this._DataUI.SystemType;
                }
                // Runs only for a show whose parent name is exactly empty, and never for system
                // type -1.
                if ((-1 != this.m_SystemType) && (parentDlg == ""))
                {
                    Singleton<UIManager>.singleton.HideOtherDlgs(this.m_SystemType, this._DataUI.Name);
                }
                if (!this._DataUI.IsFullScreen)
                {
                    dialog = Singleton<UIManager>.singleton.GetDlgByName(parentDlg);
                    if ((dialog != null) && dialog.IsVisible())
                    {
                        // SetFrontVisible turns off the parent's own bookkeeping for its next
                        // SetVisible, so hiding it here keeps the parent's recorded parent.
                        dialog.SetFrontVisible(false, "");
                    }
                }
                this.m_ParentDlg = parentDlg;
            }
            else
            {
                // Also reached for a show when dataUi is null; then only the record is cleared
                // unless _DataUI is overridden.
                if (this._DataUI != null)
                {
                    IXUIDlg2 dialog2 = Singleton<UIManager>.singleton.GetDlgByName(this.m_ParentDlg);
                    if (dialog2 != null)
                    {
                        if (!dialog2.IsVisible())
                        {
                            dialog2.SetFrontVisible(true, "");
                        }
                        if ((dialog2 != null) && (dialog2.ScriptTypeName != null))
                        {
                            ScriptInstanceState.Instance.CallFunction(dialog2.ScriptTypeName, "a6960");
                        }
                    }
                }
                this.m_ParentDlg = string.Empty;
            }
        }

        /// <summary>
        /// Used when another dialog hides or reshows this one: the SetVisible that follows skips
        /// OnAutoClose, and SetVisible then turns recording back on.
        /// </summary>
        public virtual void SetFrontVisible(bool bVisible, string dlgName)
        {
            this.SystemStateEnabled = false;
            this.SetDelayVisible(bVisible, dlgName);
        }

        /// <summary>
        /// A show is refused while this same dialog's close clip is marked as playing; a hide is
        /// refused while a delayed change is pending, i.e. m_fDelayTime above 0.
        /// </summary>
        public virtual void SetDelayVisible(bool bVisible, string dlgName)
        {
            // Cleared on every call; _Init passes it to Panel.SetVisible.
            this.ImmediateVisible = false;
            if (bVisible)
            {
                if (!Singleton<UIManager>.singleton.IsPlayCloseAnim || (Singleton<UIManager>.singleton.PlayFileName != this.fileName))
                {
                    IXUIDlg2 dialog = Singleton<UIManager>.singleton.GetDlgByName(dlgName);
                    // Opening over a dialog with a DataUI record while this one is not fullscreen:
                    // that dialog is hidden first and this show waits for the 0.5 timer that
                    // _Update runs down.
                    if (((dialog != null) && (dialog._DataUI != null)) && ((this._DataUI != null) && !this._DataUI.IsFullScreen))
                    {
                        dialog.SetFrontVisible(false, "");
                        this.m_fDelayTime = 0.5f;
                        this.bDelayVisible = bVisible;
                        this.m_DelayParentDlg = dlgName;
                    }
                    else
                    {
                        this.SetVisible(bVisible, dlgName);
                        this.m_fDelayTime = 0f;
                    }
                }
            }
            else if (this.m_fDelayTime <= 0f)
            {
                // Script and ScriptMain are told at once and OnDlgClose is queued for the next
                // _Update, while bVisible stays true until the deferred SetVisible.
                if (this.bLoaded && this.Prepared && this.bVisible)
                {
                    ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "SetVisible", typeof(bool), false);
                    if (this.dataUi != null)
                    {
                        ScriptInstanceState.Instance.CallFunction2("ScriptMain", "SetControlVisible", typeof(bool), false, typeof(DataUI), this.dataUi);
                    }
                    this.bDelayExeDlgClose = true;
                }
                Singleton<UIManager>.singleton.OnDlgClosePre(this);
                this.m_fDelayTime = 0.5f;
                this.bDelayVisible = bVisible;
                this.m_DelayParentDlg = dlgName;
                bool bAnim = false;
                if (this.m_XUIPanel != null)
                {
                    // Looks for an Animation on Group_Anim; a clip named close_ plus the panel's
                    // object name wins over a generic close clip, e.g. panel Bag plays close_Bag
                    // when it exists.
                    IXUIGroup obj2 = this.m_XUIPanel.FindUIObject("Group_Anim") as IXUIGroup;
                    if (obj2 != null)
                    {
                        var animation = obj2.gameObject.GetComponent<Animation>();
                        if (animation != null)
                        {
                            animation.Stop();
                            string str = "close_" + this.m_XUIPanel.name;
                            var state = animation[str];
                            var state2 = animation["close"];
                            if (state != null)
                            {
                                Singleton<UIManager>.singleton.Play(animation, str, AnimDirection.Forward, new PlayAnimFinishHandler(this.PlayAnimFinishHandler));
                                bAnim = true;
                            }
                            else if (state2 != null)
                            {
                                Singleton<UIManager>.singleton.Play(animation, "close", AnimDirection.Forward, new PlayAnimFinishHandler(this.PlayAnimFinishHandler));
                                bAnim = true;
                            }
                        }
                    }
                }
                // Marks this file as owning the close clip, so shows of it are refused. Without a
                // clip the hide happens now and the timer is cleared; otherwise _Update finishes
                // it when the 0.5 timer runs out, whenever the clip ends.
                Singleton<UIManager>.singleton.IsPlayCloseAnim = bAnim;
                Singleton<UIManager>.singleton.PlayFileName = this.fileName;
                if (!bAnim)
                {
                    this.SetVisible(bVisible, dlgName);
                    this.m_fDelayTime = 0f;
                }
            }
        }

        /// <summary>
        /// When prepared and the script is neither empty nor one of the two excluded bundles, the
        /// script and ScriptMain are told and a hide queues OnDlgClose. bVisible and UIManager are
        /// updated whether or not the panel exists, so _Init can apply the state later.
        /// </summary>
        public virtual void SetVisible(bool bVisible, string dlgName)
        {
            try
            {
                if (this.Prepared)
                {
                    this.bLoadedSetVisible = true;
                    if (this.m_ScriptName != string.Empty)
                    {
                        if ((AssetLoader.SafeGetBundleName("DlgInstall/DlgInstall_Script") != this.m_ScriptName)
                            && (AssetLoader.SafeGetBundleName("a649/DlgLogo_Script") != this.m_ScriptName))
                        {
                            ScriptInstanceState.Instance.CallFunction(this.m_ScriptName, "SetVisible", typeof(bool), bVisible);
                            if (this.dataUi != null)
                            {
                                ScriptInstanceState.Instance.CallFunction2("ScriptMain", "SetControlVisible", typeof(bool), bVisible, typeof(DataUI), this.dataUi);
                            }
                            if (!bVisible)
                            {
                                this.bDelayExeDlgClose = true;
                            }
                        }
                    }
                }
                else
                {
                    this.bLoadedSetVisible = false;
                }
                this.bVisible = bVisible;
                Singleton<UIManager>.singleton.SetVisible(this, bVisible);
                if (this.bVisible)
                {
                    // Showing cancels a pending unload, so reopening within 30 seconds reuses the
                    // existing panel.
                    this.m_bWaitExitUI = false;
                    if (this.Prepared)
                    {
                        // Restarts the delayed script visibility calls in _Update; an unprepared
                        // dialog instead waits for _Init through m_bNeedRefresh.
                        this.scriptVisibleTimer = 0.4f;
                    }
                    else
                    {
                        this.m_bNeedRefresh = true;
                    }
                }
                // One-shot suppression: the flag is set back to true after every call.
                if (this.m_bRecordParentDlg)
                {
                    this.OnAutoClose(this.bVisible, dlgName);
                }
                this.m_bRecordParentDlg = true;
            }
            catch (Exception exception)
            {
                string message = string.Format("UI {0} SetVisible Exception: {1}", this.fileName, exception.ToString());
                UnityEngine.Debug.LogError(message);
                log.Error(message);
            }
        }

        /// <summary>
        /// Short form with no parent dialog.
        /// </summary>
        public void SetVisible(bool bVisible)
        {
            // The empty parent name reaches OnAutoClose as a top-level open, which may hide other
            // dialogs of the same system type.
            this.SetVisible(bVisible, "");
        }

        /// <summary>
        /// Sets the panel's old visibility to the opposite of the target before applying the
        /// target; needs a bound panel.
        /// </summary>
        public void OnPlayAnim(bool visible)
        {
            XUIPanel uIPanel = this.Panel;
            uIPanel.SetOldVisible(!visible);
            uIPanel.SetVisible(visible, false);
        }

        /// <summary>
        /// Finish callback of the close clip; clears the marker so this dialog can be shown again.
        /// </summary>
        private void PlayAnimFinishHandler()
        {
            Singleton<UIManager>.singleton.IsPlayCloseAnim = false;
            Singleton<UIManager>.singleton.PlayFileName = string.Empty;
        }

        /// <summary>
        /// Destroys the panel once an UnLoad request is older than 30 seconds of real time, which
        /// time scale does not affect, or when forced. Example: UnLoad at 100 s, then _Update at
        /// 130.5 s unloads. bLoaded is cleared so the next Load fetches the prefab again; clearing
        /// m_XUIPanel makes Prepared false.
        /// </summary>
        public void RealUnload(bool bImmediately)
        {
            if (this.m_bWaitExitUI && (((Time.realtimeSinceStartup - this.m_fExitUITime) > 30f) || bImmediately))
            {
                this.bLoaded = false;
                if (this.Prepared)
                {
                    this.m_XUIPanel.UnLoad();
                    V component = this.Panel;
                    ScriptInstanceState.Instance.OnExit(this.m_ScriptName);
                    UnityEngine.Object.Destroy(component.gameObject);
                    this.m_XUIPanel = default(V);
                    if (this.KeepAlive)
                    {
                        AssetBundleManager.Instance.CleanupMemory();
                    }
                }
                this.m_bWaitExitUI = false;
            }
        }

        /// <summary>
        /// Only schedules the unload unless bImmediatelyUnload is set; a pending async load is
        /// cancelled and bLoaded cleared so a later Load can restart. Returns false on every path.
        /// </summary>
        public bool UnLoad()
        {
            this.m_fExitUITime = Time.realtimeSinceStartup;
            this.m_bWaitExitUI = true;
            if (this.bImmediatelyUnload)
            {
                this.RealUnload(true);
            }
            if (this.m_LoadTaskId != 0)
            {
                this.bLoaded = false;
                Singleton<UIManager>.singleton.RemoveLoadTask(this.m_LoadTaskId, new Action<UnityEngine.Object>(this.OnDlgLoad));
            }
            return false;
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Central precondition: most methods do nothing, or skip their script calls, until a panel
        /// is bound.
        /// </summary>
        public bool Prepared { get { return this.m_XUIPanel != null; } }

        /// <summary>
        /// With this default empty name, Load does nothing.
        /// </summary>
        public virtual string fileName { get { return string.Empty; } }

        public V Panel { get { return this.m_XUIPanel; } }

        public IXUIPanel uiBehaviourInterface { get { return this.m_XUIPanel as IXUIPanel; } }

        public virtual float ScriptVisibleTime
        {
            get
            {
                return this.scriptVisibleTimer;
            }
            set
            {
                this.scriptVisibleTimer = value;
            }
        }

        public virtual bool KeepAlive { get { return false; } }

        public virtual bool bImmediatelyUnload { get { return false; } }

        public virtual bool IsScriptUpdating { get { return this.scriptUpdateEnabled; } }

        public virtual bool ImmediateVisible
        {
            get
            {
                return this.showImmediately;
            }
            set
            {
                this.showImmediately = value;
            }
        }

        /// <summary>
        /// True only for a DataUI record marked IsTopMost.
        /// </summary>
        public virtual bool Persist { get { return (this.dataUi != null) && this.dataUi.IsTopMost; } }

        public virtual DataUI _DataUI { get { return this.dataUi; } }

        public virtual int SystemType { get { return this.m_SystemType; } }

        public virtual string ParentDlg
        {
            get
            {
                return this.m_ParentDlg;
            }
            set
            {
                this.m_ParentDlg = value;
            }
        }

        public virtual string ScriptTypeName { get { return this.m_ScriptName; } }

        public virtual bool NeedRefresh
        {
            get
            {
                return this.m_bNeedRefresh;
            }
            set
            {
                this.m_bNeedRefresh = value;
            }
        }

        /// <summary>
        ///   是否记录父窗口
        /// </summary>
        public virtual bool SystemStateEnabled
        {
            get
            {
                return this.m_bRecordParentDlg;
            }
            set
            {
                this.m_bRecordParentDlg = value;
            }
        }

        public virtual bool UseAsyncLoad { get { return true; } }

        /// <summary>
        /// Switches the script Update call in _Update; it is on by default.
        /// </summary>
        public void EanbleScriptUpdate(bool bEnable)
        {
            this.scriptUpdateEnabled = bEnable;
        }

        public void EanbleScriptLateUpdate(bool bEnable)
        {
            this.canScriptOnLateUpdate = bEnable;
        }

        public int LayerNew { get { return this.m_nLayer; } }

        /// <summary>
        /// Copied into the panel's nLayer by InstantiateUI and exposed through LayerNew.
        /// </summary>
        private int m_nLayer = 2;
        public int m_PanelDepth = 0;
        public int depthOverride = -1;
        private V m_XUIPanel = default(V);
        private bool bLoaded = false;
        public bool scriptUpdateEnabled = true;
        public Vector3 positionOffset = default(Vector3);
        public bool bLoadedSetVisible = false;
        public bool bDelayExeDlgClose = false;
        public DataUI dataUi = null;
        /// <summary>
        /// -1 means no system type, which skips HideOtherDlgs in OnAutoClose.
        /// </summary>
        private int m_SystemType = -1;
        private string m_ParentDlg = "";
        private bool initDataUI = false;
        private bool m_bRecordParentDlg = true;
        protected string uiFileName = "";

        //---------------------------关闭---------------------------//
        private float m_fDelayTime = 0;
        /// <summary>
        /// Target visibility and parent name applied when m_fDelayTime runs out in _Update.
        /// </summary>
        private bool bDelayVisible = false;
        private string m_DelayParentDlg = "";
        public float scriptVisibleTimer = 0;
        public bool showImmediately = true;
        public int m_RenderQueue = 0;
        public float m_fWaitTime = 0;
        public bool canScriptOnLateUpdate = false;
        /// <summary>
        /// Real time of the last UnLoad request, compared by RealUnload while m_bWaitExitUI is set.
        /// </summary>
        public float m_fExitUITime = 0;
        public bool m_bWaitExitUI = false;
    }
}
