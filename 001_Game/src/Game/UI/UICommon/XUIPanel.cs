/*
 * Manages a UI panel: it finds the panel's child UI widgets, hands them to callers, and controls
 * when the panel is shown, including an optional opening animation. Init walks the transform tree
 * once and indexes every XUIObjectBase by its GameObject name, skipping list items. The typed Find
 * methods read that index and substitute a UIManager-supplied object on a miss. SetVisible records
 * the requested visibility and either applies it at once or leaves it for _Update. _Update
 * compares the requested state with the state already applied, shows the panel, plays an "open"
 * clip if one exists, and then reports the dialog as shown through UIManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using UnityEngine;

namespace Game.UI.UICommon
{
    public class XUIPanel : MonoBehaviour, IXUIPanel, IXUIObject
    {
        /// <summary>
        /// Requested visibility, written by every SetVisible overload; _Update keeps acting while
        /// this differs from m_bAnimVisibleState.
        /// </summary>
        private bool m_bSetVisibe = false;
        /// <summary>
        /// Visibility already applied; it is synced to m_bSetVisibe once _Update or an immediate
        /// SetVisible has acted on the request.
        /// </summary>
        private bool m_bAnimVisibleState = false;
        public int nLayer = 2; //所有的Panel都在第二层，mask层的上面																
        /// <summary>
        /// Always reports no parent and ignores assignment, so the panel is the root of its widget
        /// tree.
        /// </summary>
        public IXUIObject parent
        {
            get
            {
                return null;
            }
            set
            {

            }
        }
        /// <summary>
        /// Despite the field name, keys are bare GameObject names and not full paths, so two
        /// descendants with the same name share one key and the first one indexed wins.
        /// </summary>
        private Dictionary<string, XUIObjectBase> m_dicPath2ChildUIObject = new Dictionary<string, XUIObjectBase>();
        /// <summary>
        /// Scales RelativeSize (the local scale) by the world scale; for example, local scale (2,2)
        /// under lossyScale (0.5,0.5) gives (1,1).
        /// </summary>
        public Vector2 RealSize
        {
            get
            {
                Vector2 size = RelativeSize;
                size.x *= transform.lossyScale.x;
                size.y *= transform.lossyScale.y;
                return size;
            }
        }

        /// <summary>
        /// Returns only the x and y of localScale; no mesh or rect dimensions are involved.
        /// </summary>
        public Vector2 RelativeSize
        {
            get
            {
                Vector2 size = Vector2.zero;
                size.x = transform.localScale.x;
                size.y = transform.localScale.y;
                return size;
            }
        }

        public Vector3 GetPos()
        {
            return gameObject.transform.position;
        }

        public void SetPos(Vector3 vPos)
        {
            gameObject.transform.position = vPos;
        }

        //缩放！
        public void SetLocalScale(Vector3 vScale)
        {
            gameObject.transform.localScale = vScale;
        }

        /// <summary>
        /// Hides by pushing local z to -100000 without deactivating the object; the previous z is
        /// not stored, so callers must keep it for ShowByPos.
        /// </summary>
        public void HideByPos()
        {
            var posHide = transform.localPosition;
            posHide.z = -100000f;
            transform.localPosition = posHide;
        }

        /// <summary>
        /// Restores only the z the caller passes in; x and y are left as they are.
        /// </summary>
        public void ShowByPos(float SaveZ)
        {
            var posVisible = transform.localPosition;
            posVisible.z = SaveZ; //关闭时的z
            transform.localPosition = posVisible;
        }

        public Animation GetAnim()
        {
            return gameObject.GetComponent<Animation>();
        }

        public string GetName()
        {
            return gameObject.name;
        }

        private string m_strName = string.Empty;
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// Stops every playing clip first, then plays the named clip only if the Animation
        /// component has a state with that name; a missing clip leaves the animation stopped.
        /// </summary>
        public void PlayAnim(string Name)
        {
            Animation anim = gameObject.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Stop();
                var animState = anim[Name];
                if (animState != null)
                {
                    anim.Play(Name);
                }
            }
        }

        /// <summary>
        /// Plays the Animation component's default clip, if the component exists.
        /// </summary>
        public void PlayAnim()
        {
            if (gameObject.GetComponent<Animation>() != null)
            {
                gameObject.GetComponent<Animation>().Play();
            }
        }

        public void ImmediateVisible(bool bVisible)
        {
            
        }

        public Vector3 GetLocalPos()
        {
            return gameObject.transform.localPosition;
        }

        public void SetLocalPos(Vector3 vPos)
        {
            gameObject.transform.localPosition = vPos;
        }

        public void SetCanVisible(bool bCan)
        {
            
        }

        /// <summary>
        /// Overwrites the applied-visibility flag without touching the GameObject; a value that
        /// differs from the request makes the next _Update reconcile again.
        /// </summary>
        public void SetOldVisible(bool bVisible)
        {
            m_bAnimVisibleState = bVisible;
        }
        
        public void PlaySound(string name, bool bImmediate, float fVol)
        {
            
        }

        public void StopSound()
        {
            
        }
        /// <summary>
        /// True while an opening animation started by _Update is running; OnPlayOpenAnimFinish
        /// clears it, and it decides whether _Update applies visibility directly.
        /// </summary>
        bool m_bPlayAnim = false;
        /// <summary>
        /// Must run after Init, because it iterates m_uiChilds, which Init fills; it reconciles
        /// this panel and then ticks every indexed child.
        /// </summary>
        public void _Update()
        {
            // Runs only while a deferred request is pending; an immediate SetVisible syncs both
            // flags at once and so skips this block.
            if (m_bAnimVisibleState != m_bSetVisibe)
            {
                /**
                 * 实现功能如下：
                 * 1 如果第一帧更新发现状态m_bAnimVisibleState（刚刚设置过SetVisibe可见性了）变成了true，
                 * 设置可见性为true
                 * 
                 * 2查找物体内部的Animation,如果找到就播放其中的动画！
                 
                */
                if (m_bSetVisibe)
                {
                    //目前还不可见，就设置可见
                    //注意这句代码的位置！不可以放在后面！
                    UIManager.singleton.SetVisible(gameObject, m_bSetVisibe);
                }
                // Cleared before the clip search so that the fallback below runs when no clip is
                // started.
                m_bPlayAnim = false;

                // The animation is looked up on a child named "Group_Anim" through the name index,
                // so the lookup works at any depth under the panel.
                IXUIGroup uiGAnim = FindUIObject("Group_Anim") as IXUIGroup;
                // Hiding never plays an animation; with m_bSetVisibe false the code goes straight
                // to the fallback below.
                if (m_bSetVisibe && uiGAnim != null)
                {
                    var anim = uiGAnim.gameObject.GetComponent<Animation>();
                    if (anim != null)
                    {
                        // Marked applied as soon as an Animation component exists, even if neither
                        // clip is found; in that case the fallback below still runs and shows the
                        // panel.
                        m_bAnimVisibleState = m_bSetVisibe;
                        anim.Stop();
                        // The clip name uses the GameObject's name and not the Name property; for
                        // a panel object called "Bag", "open_Bag" is tried before the generic
                        // "open".
                        var animState = anim["open_" + name];
                        var animState2 = anim["open"];
                        // When a clip plays, OnDlgShow is deferred to OnPlayOpenAnimFinish instead
                        // of being called here.
                        if (animState != null)
                        {
                            UIManager.singleton.Play(anim, "open_" + name, AnimDirection.Forward, OnPlayOpenAnimFinish);
                            m_bPlayAnim = true;
                        }
                        else if (animState2 != null)
                        {
                            UIManager.singleton.Play(anim, "open", AnimDirection.Forward, OnPlayOpenAnimFinish);
                            m_bPlayAnim = true;
                        }
                    }
                }
                
                // Reached on every hide and on any show that found no usable clip; OnDlgShow is
                // reported only for shows.
                if (m_bPlayAnim == false)
                {
                    UIManager.singleton.SetVisible(gameObject, m_bSetVisibe);

                    m_bAnimVisibleState = m_bSetVisibe;
                    if (m_bAnimVisibleState)
                        UIManager.singleton.OnDlgShow(uiDlgInterface);
                }
                
            }

            // Children are updated every frame, whether or not this panel had a pending change.
            foreach (var child in m_uiChilds)
            {
                child._Update();
            }
        }

        /// <summary>
        /// Every single-object Find method follows this pattern: it looks the name up, logs a miss,
        /// and returns the object UIManager.singleton.GetComponent gives for the type name instead
        /// of the lookup result.
        /// </summary>
        public IXUIButton FindXUIButton(string strPath)
        {
            IXUIButton ret = FindUIObject(strPath) as IXUIButton;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIButton") as IXUIButton;
            }
            return ret;
        }

        /// <summary>
        /// Builds MaxCnt paths by appending an index to strPath; "Label", nBegin 1, MaxCnt 3 look
        /// up "Label1", "Label2", "Label3". MaxCnt 0 returns an empty array, and each miss is
        /// filled with the UIManager fallback.
        /// </summary>
        public IXUILabel[] FindXUILabel(string strPath, int nBegin, int MaxCnt)
        {
            // The array length is exactly MaxCnt; a negative MaxCnt throws here.
            IXUILabel[] ret = new IXUILabel[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUILabel;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUILabel") as IXUILabel;
                }
            }
            return ret;
        }

        public IXUIList[] FindXUILists(string strPath, int nBegin, int MaxCnt)
        {
            IXUIList[] ret = new IXUIList[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUIList;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUIList") as IXUIList;
                }
            }
            return ret;
        }

        public IXUIGroup[] FindXUIGroups(string strPath, int nBegin, int MaxCnt)
        {
            IXUIGroup[] ret = new IXUIGroup[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUIGroup;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUIGroup") as IXUIGroup;
                }
            }
            return ret;
        }

        public IXUIGroup FindXUIGroup(string strPath)
        {
            IXUIGroup ret = FindUIObject(strPath) as IXUIGroup;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIGroup") as IXUIGroup;
            }
            return ret;
        }

        public IXUIHtml FindXUIHtml(string strPath)
        {
            IXUIHtml ret = FindUIObject(strPath) as IXUIHtml;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIHtml") as IXUIHtml;
            }
            return ret;
        }

        public IXUIPopupList FindXUIPopupList(string strPath)
        {
            IXUIPopupList ret = FindUIObject(strPath) as IXUIPopupList;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIPopupList") as IXUIPopupList;
            }
            return ret;
        }

        public IXUIProgress FindXUIProgress(string strPath)
        {
            IXUIProgress ret = FindUIObject(strPath) as IXUIProgress;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIProgress") as IXUIProgress;
            }
            return ret;
        }

        public IXUIScrollBar FindXUIScrollBar(string strPath)
        {
            IXUIScrollBar ret = FindUIObject(strPath) as IXUIScrollBar;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIScrollBar") as IXUIScrollBar;
            }
            return ret;
        }

        public IXUISlider FindXUISlider(string strPath)
        {
            IXUISlider ret = FindUIObject(strPath) as IXUISlider;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUISlider") as IXUISlider;
            }
            return ret;
        }

        public IXUICheckBox FindXUICheckBox(string strPath)
        {
            IXUICheckBox ret = FindUIObject(strPath) as IXUICheckBox;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUICheckBox") as IXUICheckBox;
            }
            return ret;
        }

        public IXUICheckBox[] FindXUICheckBoxs(string strPath, int nBegin, int MaxCnt)
        {
            IXUICheckBox[] ret = new IXUICheckBox[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUICheckBox;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUICheckBox") as IXUICheckBox;
                }
            }
            return ret;
        }

        public IXUIList FindXUIList(string strPath)
        {
            IXUIList ret = FindUIObject(strPath) as IXUIList;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIList") as IXUIList;
            }
            return ret;
        }

        public IXUISprite[] FindXUISprites(string strPath, int nBegin, int MaxCnt)
        {
            IXUISprite[] ret = new IXUISprite[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUISprite;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUISprite") as IXUISprite;
                }
            }
            return ret;
        }

        public IXUISprite FindXUISprite(string strPath)
        {
            IXUISprite ret = FindUIObject(strPath) as IXUISprite;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUISprite") as IXUISprite;
            }
            return ret;
        }

        public IXUITextList FindXUITextList(string strPath)
        {
            IXUITextList ret = FindUIObject(strPath) as IXUITextList;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUITextList") as IXUITextList;
            }
            return ret;
        }

        public IXUITimerLabel FindXUITimerLabel(string strPath)
        {
            IXUITimerLabel ret = FindUIObject(strPath) as IXUITimerLabel;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUITimerLabel") as IXUITimerLabel;
            }
            return ret;
        }

        public IXUIPicture[] FindXUIPictures(string strPath, int nBegin, int MaxCnt)
        {
            IXUIPicture[] ret = new IXUIPicture[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUIPicture;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUIPicture") as IXUIPicture;
                }
            }
            return ret;
        }

        public IXUIPicture FindXUIPicture(string strPath)
        {
            IXUIPicture ret = FindUIObject(strPath) as IXUIPicture;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIPicture") as IXUIPicture;
            }
            return ret;
        }

        /// <summary>
        /// Behaves the same as the three-argument FindXUILabel overload.
        /// </summary>
        public IXUILabel[] FindXUILabels(string strPath, int nBegin, int MaxCnt)
        {
            IXUILabel[] ret = new IXUILabel[MaxCnt];
            for (int i = 0; i < MaxCnt; ++i)
            {
                int cnt = i + nBegin;
                string strPathT = strPath + cnt;
                ret[i] = FindUIObject(strPathT) as IXUILabel;
                if (ret[i] == null)
                {
                    XDebug.Log(strPathT + " is null!");
                    ret[i] = UIManager.singleton.GetComponent("XUILabel") as IXUILabel;
                }
            }
            return ret;
        }
        public IXUILabel FindXUILabel(string strPath)
        {
            IXUILabel ret = FindUIObject(strPath) as IXUILabel;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUILabel") as IXUILabel;
            }
            return ret;
        }

        public IXUIInput FindXUIInput(string strPath)
        {
            IXUIInput ret = FindUIObject(strPath) as IXUIInput;
            if (ret == null)
            {
                XDebug.Log(strPath + " is null!");
                ret = UIManager.singleton.GetComponent("XUIInput") as IXUIInput;
            }
            return ret;
        }

        /// <summary>
        /// Only the segment after the last '/' is used, because the index is keyed by name;
        /// "Top/Btn_Close" and "Btn_Close" find the same object. Returns null on a miss, and a null
        /// strPath throws.
        /// </summary>
        public IXUIObject FindUIObject(string strPath)
        {
            XUIObjectBase ret = null;
            // With no '/', LastIndexOf returns -1 and the whole string is used as the name.
            int nIndex = strPath.LastIndexOf('/');
            string strName = strPath;
            if (nIndex >= 0)
            {
                strName = strPath.Substring(nIndex + 1);
            }
            // TryGetValue leaves ret null when the key is absent.
            m_dicPath2ChildUIObject.TryGetValue(strName, out ret);
            return ret;
        }

        /// <summary>
        /// Depth-first walk that fills the name index; a node is added before its children are
        /// visited, so an outer object wins a name clash with a deeper one.
        /// </summary>
        private void FindUIObjects(Transform tran, ref Dictionary<string, XUIObjectBase> dicNameToChild, string strPath)
        {
            if (strPath == null)
            {
                strPath = "";
            }
            // The separator is added only when there is a parent path, so top-level entries do not
            // start with '/'.
            if (strPath.Length > 0)
            {
                strPath += "/";
            }

            for (int i = 0; i < tran.childCount; ++i)
            {
                Transform child = tran.GetChild(i);

                // The accumulated path is passed down only for the recursion and is never stored
                // in the index.
                string my_strPath = strPath + child.name;
                XUIObjectBase xuiChild = child.GetComponent<XUIObjectBase>();
                if (null != xuiChild)
                {
                    // List items are skipped together with their whole subtree, because continue
                    // also bypasses the recursive call below; the list manages those objects
                    // itself.
                    if (xuiChild.GetType().GetInterface("IXUIListItem") != null)
                        continue;
                    // The first registration of a name is kept; later objects with the same name
                    // are ignored.
                    if (!m_dicPath2ChildUIObject.ContainsKey(child.name))
                        m_dicPath2ChildUIObject[child.name] = xuiChild;
                }

                // Children without an XUIObjectBase are still descended into, so widgets nested
                // under plain transforms are found.
                FindUIObjects(child, ref dicNameToChild, my_strPath);
            }
        }


        /// <summary>
        /// Unlike FindUIObject, this searches the live transform hierarchy relative to the panel,
        /// not the name index, so a relative path such as "A/B" can reach a nested child.
        /// </summary>
        public IXUIObject GetUIObject(string strName)
        {
            Transform child = transform.FindChild(strName);
            if (null != child)
            {
                XUIObjectBase xuiChild = child.GetComponent<XUIObjectBase>();
                if (null != xuiChild)
                    return xuiChild;
            }
            return null;
        }

        /// <summary>
        /// 这是由 C＃传入的脚本的父类（IXUIPanel）
        /// </summary>
        public virtual void Init()
        {
            // The field is passed by ref, and the walk also writes to the field directly, so both
            // name the same dictionary.
            FindUIObjects(transform, ref m_dicPath2ChildUIObject, "");
            // A snapshot array: objects indexed later are not added to m_uiChilds unless Init runs
            // again.
            m_uiChilds = m_dicPath2ChildUIObject.Values.ToArray();
            //初始化所有的UI子对象
            foreach (var child in m_uiChilds)
            {
                // Keeps any parent already assigned and adopts only orphans, so nested widgets
                // that were linked earlier keep their nearer parent.
                if (child.parent == null)
                    child.parent = this;
                // m_uiDlgInterface must be assigned before Init, because each child receives the
                // dialog's script type name.
                child.ScriptState = m_uiDlgInterface.ScriptTypeName;
                child.Init();
            }
        }

        public IXUIDlg2 uiDlgInterface
        {
            get
            {
                return m_uiDlgInterface;
            }
            set
            {
                m_uiDlgInterface = value;
            }
        }

        GameObject IXUIObject.gameObject { get { return base.gameObject; } }

        public IXUIObject[] uiChilds
        {
            get
            {
                return m_uiChilds;
            }
        }

        public bool VisbleHideMode { get { return false; } set { } }

        public bool IsMouseIn()
        {
            return UIManager.singleton.IsMouseInDlg(transform, name);
        }

        /// <summary>
        /// Uses activeInHierarchy, so it returns false while any ancestor is inactive, even if this
        /// object is active itself; it does not reflect HideByPos.
        /// </summary>
        public bool IsVisible()
        {
            return gameObject.activeInHierarchy;
        }

        public void OnFocus()
        {
            UIManager.singleton.Compositor(uiDlgInterface);
        }

        /// <summary>
        /// Completes the animated-show path from _Update: it clears the animation flag, calls the
        /// script function "OnPlayOpenAnimFinish" on the dialog's script type, and only then
        /// reports the dialog as shown.
        /// </summary>
        public void OnPlayOpenAnimFinish()
        {
            m_bPlayAnim = false;
            ScriptInstanceState.Instance.CallFunction(m_uiDlgInterface.ScriptTypeName,"OnPlayOpenAnimFinish");

            UIManager.singleton.OnDlgShow(uiDlgInterface);
        }

        public void OnPress()
        {
            OnFocus();
        }

        /// <summary>
        /// The immediate path bypasses _Update and the opening animation, and reports OnDlgShow
        /// before the GameObject is made visible; the deferred path only stores the request.
        /// </summary>
        public void SetVisible(bool bVisible, bool bImmediate)
        {
            m_bSetVisibe = bVisible;
            if (bImmediate)
            {
                m_bPlayAnim = false;
                m_bAnimVisibleState = m_bSetVisibe;
                if (m_bSetVisibe)
                {
                    UIManager.singleton.OnDlgShow(uiDlgInterface);
                }
                UIManager.singleton.SetVisible(gameObject, bVisible);
            }
        }

        public void SetIgnoreInput(bool bIgnore)
        {
            
        }
        
        /// <summary>
        /// Defers the change to the next _Update, which is the only route that plays the opening
        /// animation.
        /// </summary>
        public void SetDelayVisible(bool bVisible)
        {
            this.SetVisible(bVisible, false);
        }

        /// <summary>
        /// Requests a deferred change only when the request differs from the current
        /// activeInHierarchy state, so showing an already visible panel does nothing.
        /// </summary>
        public void SetDelayVisibleCheck(bool bVisible)
        {
            if (bVisible)
            {
                if (!IsVisible())
                    SetDelayVisible(bVisible);
            }
            else
            {
                if (IsVisible())
                    SetDelayVisible(bVisible);
            }
        }

        public void SetDelayVisibleSound(bool bVisible)
        {
            
        }

        public void SetDelayVisibleCheckSound(bool bVisible)
        {
            
        }

        /// <summary>
        /// Applies the change immediately and plays the click sound only when showing.
        /// </summary>
        public void SetVisibleSound(bool bVisible)
        {
            this.SetVisible(bVisible);
            if (bVisible)
            {
                UIManager.singleton.uiTool.PlaySoundOnClick(gameObject);
            }
        }

        public void SetVisibleCheckSound(bool bVisible)
        {
            if (bVisible)
            {
                if (!IsVisible())
                {
                    this.SetVisible(bVisible);
                    UIManager.singleton.uiTool.PlaySoundOnClick(gameObject);
                }
            }
            else
            {
                if (IsVisible())
                {
                    this.SetVisible(bVisible);
                }
            }
        }

        public void SetHide(bool bHide)
        {
            
        }

        public void PlayObjectAnim(bool bVisible)
        {
            
        }

        /// <summary>
        /// 1C#负责隐藏自身
        /// 2显示done时播放动画
        /// </summary>
        /// <param name="bVisible"></param>
        public void SetVisibleCheck(bool bVisible)
        {
            // Immediate show or hide that is skipped when activeInHierarchy already matches, so
            // OnDlgShow is not repeated for a panel that is already open.
            if (bVisible)
            {
				//已经显示的东西就不要再显示了！
                if (!IsVisible())
                    SetVisible(bVisible, true);
            }
            else
            {
                if (IsVisible())
                    SetVisible(bVisible, true);
            }
        }

        public void SetVisible(bool bVisible)
        {
            this.SetVisible(bVisible, true);
        }

        /// <summary>
        /// Unity calls this before the panel's first frame; it gives the dialog object this panel
        /// if one was assigned beforehand.
        /// </summary>
        void Start()
        {
            if (m_uiDlgInterface != null)
            {
                m_uiDlgInterface._Init(this);
            }
        }

        private IXUIDlg2 m_uiDlgInterface;
        private XUIObjectBase[] m_uiChilds;

        /// <summary>
        /// Unloads every child and clears the index, so Find methods miss afterwards; the array
        /// keeps its length but every slot becomes null.
        /// </summary>
        public virtual void UnLoad()
        {
            for (int i = 0; i < m_uiChilds.Length; ++i)
            {
                m_uiChilds[i].UnLoad();
                m_uiChilds[i] = null;
            }
            m_dicPath2ChildUIObject.Clear();
        }

        /// <summary>
        /// Overrides the animation flag directly; setting it true while no clip is running leaves
        /// it true until OnPlayOpenAnimFinish or another SetVisible clears it.
        /// </summary>
        public void SetPlayAnim(bool bPlay)
        {
            m_bPlayAnim = bPlay;
        }
        public bool IsPlayAnim()
        {
            return m_bPlayAnim;
        }

    }

}
