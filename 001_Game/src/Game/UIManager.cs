/*
 * Keeps a registry of the game's dialogs and lets callers show, hide, refresh or query them by
 * name. Dialogs register under a name and a layer. Each by-name lookup first reads the dialog
 * class's static singleton by reflection. Init stores an IXUITool and routes the tool's load, tip
 * and event callbacks back into this manager, then sets up a UI light and a holder for widget
 * components read from the uiwidget resource; anything that touches uiTool needs Init to have run
 * first. StartAtlasLoad loads the AtlasPaths atlases one after another, then the font, then runs
 * its callback. Update and LateUpdate drive the registered dialogs each frame, rebuild the dialog
 * list after registrations and decide whether input goes to the world camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using UnityEngine;
using Game.Common;
using Game.UI.UICommon;
using Game.UI;
using Mono.Xml;
using System.Reflection;
using log4net;
namespace Game
{

    /// <summary>
    /// Reached through Singleton&lt;UIManager&gt;.singleton. Init passes this object to uiTool as
    /// its generic UI event handler, and the On... methods below forward those events into script
    /// functions.
    /// </summary>
    public class UIManager : Singleton<UIManager>, IXUIEventHandler
    {
        /// <summary>
        /// One log4net logger for the class; the exception handlers here write to it and also to
        /// Unity's console.
        /// </summary>
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(UIManager));

        /// <summary>
        /// Font bundle requested after every entry of AtlasPaths has reported back to
        /// PreLoadAtlasUIFinish; its completion runs the callback given to StartAtlasLoad.
        /// </summary>
        public const string DlgFontPath = "ui/dlgfont.ui";

        /// <summary>
        /// Atlases are fetched one at a time in list order. StartAtlasLoad requests entry 0, and
        /// each completion requests the entry at the new count, so adding or removing a path
        /// changes the chain length with no other edit.
        /// </summary>
        public static List<string> AtlasPaths = new List<string>()
        {
            "ui/dlgatlasallbottom.ui",
            "ui/dlgatlascommon1.ui",
            "ui/dlgatlascharacter.ui",
            "ui/dlgatlasface.ui",
            "ui/dlgatlasseehero.ui",
            "ui/dlgatlaschatmain.ui",
            "ui/dlgatlasdlgbag.ui",
            "ui/dlgatlasdlgteam2.ui",
            "ui/dlgatlasfacechat.ui",
            "ui/dlgatlascommon0.ui",
            "ui/dlgatlaseffect.ui"
        };

        public static List<GameObject> CommonAtlasObjects = new List<GameObject>();

        /// <summary>
        /// Set by RegisterDlg and cleared by Update after dlgList is rebuilt from dlgDictionary.
        /// Until that next Update, a newly registered dialog is absent from dlgList and so from
        /// every loop over it.
        /// </summary>
        private bool NeedDlgUpdate;
        /// <summary>
        /// Number of atlas loads that have reported back. It doubles as the index of the next path
        /// to request, and only this class increases it.
        /// </summary>
        private int mAtlasLoadCount;
        public UIState currentState;
        public Transform uiRoot;
        public IXUITool uiTool;
        /// <summary>
        /// Holder under uiRoot that carries one component per widget type read in
        /// InitAllWidgetFromType; InitUIDlgs creates it only while it is missing.
        /// </summary>
        private GameObject mUIProtectionRoot;

        /// <summary>
        /// Any assignment, even of the current value, hides and unloads every dialog in dlgList and
        /// then reapplies currentState through ChangeUIState.
        /// </summary>
        public bool IsPad
        {
            get
            {
                return IsPadVal;
            }
            set
            {
                IsPadVal = value;
                HideAllDlgs();
                UnloadAllDlgs();
                ChangeUIState(currentState, false);
            }
        }
        /// <summary>
        /// Starts true and is overwritten in Init from the platform interface. Init writes this
        /// field, not IsPad, so startup skips the setter's hide, unload and state reapply.
        /// </summary>
        private bool IsPadVal = true;

        /// <summary>
        /// Reads through uiTool, so this and the camera properties below throw a
        /// NullReferenceException until Init has stored a tool.
        /// </summary>
        public int ManualHeight
        {
            get
            {
                return uiTool.ManualHeight;
            }
        }

        public bool IsInitialized { get; private set; }

        public Camera UICamera
        {
            get
            {
                return uiTool.GetUICamera();
            }
        }

        public Camera UIMainCamera
        {
            get
            {
                return uiTool.GetUIMainCamera();
            }
        }

        public Camera UITopCamera
        {
            get
            {
                return uiTool.GetUITopCamera();
            }
        }

        public Transform UIRoot
        {
            get
            {
                return uiRoot;
            }
        }

        /// <summary>
        /// Reset to false at the start of every ChangeUIState call.
        /// </summary>
        public bool IsPlayCloseAnim
        {
            get
            {
                return m_IsPlayCloseAnim;
            }
            set
            {
                m_IsPlayCloseAnim = value;
            }
        }

        /// <summary>
        /// Cleared to an empty string at the start of every ChangeUIState call.
        /// </summary>
        public string PlayFileName
        {
            get
            {
                return m_PlayFileName;
            }
            set
            {
                m_PlayFileName = value;
            }
        }

        /// <summary>
        /// Base dialog names that have a separate phone variant. When IsPad is false,
        /// GetDlgByFullName appends "Phone" to a name found here, so "DlgX" resolves to
        /// "DlgXPhone".
        /// </summary>
        public List<string> phoneDlgNames = new List<string>();
        /// <summary>
        /// A snapshot of dlgDictionary's values, rebuilt in Update whenever NeedDlgUpdate is set;
        /// its order is the dictionary's enumeration order.
        /// </summary>
        public List<IXUIDlg2> dlgList = new List<IXUIDlg2>(); //所有UI对象

        /// <summary>
        /// Created along with the manager; Init keeps it across scene loads and sets it up as a
        /// directional light without shadows.
        /// </summary>
        private GameObject UILightForUI = new GameObject("Light For UI", typeof(Light));//UI灯光

        /// <summary>
        /// Keyed by the name RegisterDlg derives from fileName: the text before the first '.', then
        /// before the first '/'. Assigning through the indexer means a later registration under the
        /// same derived key replaces the earlier entry.
        /// </summary>
        public Dictionary<string, IXUIDlg2> dlgDictionary = new Dictionary<string, IXUIDlg2>();
        /// <summary>
        /// Widget name mapped to the component added on the protection root; filled by
        /// InitAllWidgetFromType and read by GetComponent(string).
        /// </summary>
        public Dictionary<string, XUIObjectBase> widgetDictionary = new Dictionary<string, XUIObjectBase>();
        /// <summary>
        /// Layer number mapped to the dialogs on that layer. RegisterDlg and ChangeDlgLayer add to
        /// these lists; SetVisible removes a dialog from its LayerNew list when a hide unloads it.
        /// </summary>
        public Dictionary<int, List<IXUIDlg2>> layerDlgs = new Dictionary<int, List<IXUIDlg2>>();
        public IXUIDlg2 currentDlg = null;
        /// <summary>
        /// Popup dialogs currently shown, keyed by full fileName; SetVisible(IXUIDlg2, bool)
        /// maintains it only while enableOpenDlgTracking is true.
        /// </summary>
        public Dictionary<string, IXUIDlg2> m_dicOpenDlgs = new Dictionary<string, IXUIDlg2>();
        /// <summary>
        /// While false, SetVisible(IXUIDlg2, bool) skips both the popup tracking and the script
        /// notification.
        /// </summary>
        public bool enableOpenDlgTracking = false;
        public bool isFrameSkipped = false;
        public bool isFontReloadPending = false;
        public bool m_IsPlayCloseAnim = false;
        public string m_PlayFileName = string.Empty;
        public bool bCullingMaskOpen = true;
        /// <summary>
        /// Namespace prefix that GetDlgByName puts before a name to find the dialog class by
        /// reflection, so "DlgLogin" becomes type name "Game.UI.DlgLogin".
        /// </summary>
        public string catchGameUIString = "Game.UI.";
        /// <summary>
        /// Holds Time.realtimeSinceStartup from the moment StartAtlasLoad begins.
        /// </summary>
        public float fLoadTimeCalc = 0f;

        /// <summary>
        /// Sets or clears one bit in the main UI camera's culling mask; cullingMask here is a layer
        /// index, not a mask. For index 5 the bit is 32: opening ORs it in only when it is clear,
        /// closing XORs it out only when it is set, so a repeated call leaves the mask unchanged.
        /// </summary>
        public void CullingMask(int cullingMask, bool bOpen)
        {
            // C# shifts an int by the low five bits of the count only, so an index of 33 acts like
            // 1.
            int mask = 1 << cullingMask;

            if (bOpen)
            {
                if ((UIMainCamera.cullingMask & mask) == 0)
                {
                    UIMainCamera.cullingMask = UIMainCamera.cullingMask | mask;
                }
            }
            else
            {
                if ((UIMainCamera.cullingMask & mask) != 0)
                {
                    // XOR runs only after the bit was seen set, so in this branch it can only
                    // clear the bit.
                    UIMainCamera.cullingMask = UIMainCamera.cullingMask ^ mask;
                }
            }
        }
        
        //获取界面有效长度
        public int GetActiveHeight()
        {
            return uiTool.GetActiveHeight();
        }

        //设置检查点击穿透
        public void EnabelCheckCamera(bool b)
        {
            uiTool.EnabelCheckCamera(b);
        }

        /// <summary>
        /// Adds a dialog to the name lookup and to its layer list, and flags dlgList for rebuild.
        /// It logs and returns false when dlgDictionary already has a key equal to the full
        /// fileName.
        /// </summary>
        public bool RegisterDlg(IXUIDlg2 dlg)
        {
            if (dlgDictionary.ContainsKey(dlg.fileName))
            {
                m_Logger.ErrorFormat("true == m_dicDlgs.ContainsKey({0})", dlg.fileName);
                return false;
            }

            string strDlgName = string.Empty;

            // Worked example: "DlgLogin.UI" gives "DlgLogin". A '.' at index 0 fails the nPos > 0
            // test, so the whole name is kept.
            int nPos = dlg.fileName.IndexOf(".");

            if (nPos > 0)
            {
                strDlgName = dlg.fileName.Substring(0, nPos);
            }
            else
            {
                strDlgName = dlg.fileName;
            }
            // Dialogs loaded from Resources are named by folder and file ("DlgLog/DlgLog"); they
            // are keyed by the folder, as GetDlgByFullName cuts names, so "DlgLog" finds them.
            nPos = strDlgName.IndexOf("/");
            if (nPos > 0)
            {
                strDlgName = strDlgName.Substring(0, nPos);
            }

            // The dialog is also appended to its layer list with no check for an earlier entry in
            // that list.
            dlgDictionary[strDlgName] = dlg;
            List<IXUIDlg2> l = null;
            // Layer lists are created on first use, so layerDlgs holds only layers that have
            // received a dialog.
            if (layerDlgs.TryGetValue(dlg.LayerNew, out l))
            {
                l.Add(dlg);
            }
            else
            {
                l = new List<IXUIDlg2>();
                l.Add(dlg);
                layerDlgs.Add(dlg.LayerNew, l);
            }
            NeedDlgUpdate = true; ;
            return true;
        }

        void RefreshLanguageFont()
        {

        }
        // 设置Depth值，nDepth大于0
        public void SetDepth(GameObject go, int nDepth)
        {
            uiTool.SetDepth(go, nDepth);
        }


        /// <summary>
        /// Queues a UI asset load through AssetBundleManager.AddTaskAsset. To cancel the callback,
        /// RemoveLoadTask needs the returned handle together with the same callback. Init also
        /// gives this method to uiTool as its first load handler.
        /// </summary>
        public uint AddLoadTask(string ResName, Action<UnityEngine.Object> onLoadUIFinish)
        {
            return AssetBundleManager.Instance.AddTaskAsset(ResName, onLoadUIFinish);
        }

        /// <summary>
        /// Same contract as AddLoadTask, but goes through AddTaskImmediate. Init gives it to uiTool
        /// as the second load handler, and the atlas chain uses it to load the font.
        /// </summary>
        public uint AddLoadTaskEx(string ResName, Action<UnityEngine.Object> onLoadUIFinish)
        {
            return AssetBundleManager.Instance.AddTaskImmediate(ResName, onLoadUIFinish);
        }
        /// <summary>
        /// Moves a dialog between layer lists and returns true in every case; a missing source
        /// layer is only logged, and the dialog is still added to the target. The dialog's own
        /// LayerNew is left unchanged here. Because SetVisible later reads layerDlgs[dlg.LayerNew],
        /// that property has to match nLayerTo.
        /// </summary>
        public bool ChangeDlgLayer(IXUIDlg2 dlg, int nLayerFrom, int nLayerTo)
        {
            List<IXUIDlg2> l = null;
            if (layerDlgs.TryGetValue(nLayerFrom, out l))
            {
                l.Remove(dlg);
            }
            else
            {
                m_Logger.ErrorFormat("ChangeLayer: {0} from {1} to {2}", dlg.fileName, nLayerFrom, nLayerTo);
            }
            if (layerDlgs.TryGetValue(nLayerTo, out l))
            {
                l.Add(dlg);
            }
            else
            {
                l = new List<IXUIDlg2>();
                l.Add(dlg);
                layerDlgs.Add(nLayerTo, l);
            }
            return true;
        }

        // 清理界面的Cache
        public void ClearUICache()
        {
            // Calls RealUnload(true) without calling UnLoad first, unlike UnloadAllDlgs; dialogs
            // registered since the last Update are not reached.
            foreach (var item in dlgList)
            {
                item.RealUnload(true);
            }
           
        }

        public void HideAllDlgs()
        {
            // Each dialog is hidden through its own SetVisible with an empty event name; the IsPad
            // setter runs this before unloading.
            foreach (var item in dlgList)
            {
                item.SetVisible(false, "");
            }
           
        }
        /// <summary>
        /// Moves Src onto Dest's world position plus a local offset. With a nonzero id, Dest must
        /// be an IXUIList and the target becomes its item with that id; if either is missing, Src
        /// is left untouched. An inactive target hides Src instead of moving it.
        /// </summary>
        public void FollowObject(IXUIObject Src, IXUIObject Dest, byte ListIdy, uint id, Vector2 offset)
        {
            IXUIObject obj = Dest;
            if(id != 0)
            {
                IXUIList list = Dest as IXUIList;
                if (null == list)
                    return;
                IXUIListItem item = list.GetItemById(id);
                if(null == item)
                {
                    return;
                }
                obj = item;
            }
            // Src is shown first and hidden again at once when the target is inactive in the
            // hierarchy, so its final visibility follows the target's.
            Src.SetVisible(true);
            if (!obj.gameObject.activeInHierarchy)
            {
                Src.SetVisible(false);
            }
            else
            {
                // Position is matched in world space, and the offset is then added in Src's local
                // space, so the offset is measured in the parent's units, not world units.
                Src.SetPos(obj.GetPos());
                Vector3 locpos = Src.GetLocalPos();
                locpos.x += offset.x;
                locpos.y += offset.y;
                Src.SetLocalPos(locpos);
            }
        }
        /// <summary>
        /// Pairs Src[i] with Dest[i]: each Src is shown and moved to its Dest's world position, or
        /// hidden when that Dest is inactive. Dest entries beyond Src.Count are skipped, and Src
        /// entries beyond Dest.Count are left as they were.
        /// </summary>
        public void FollowObjects(List<IXUIGroup> Src, List<IXUIObject> Dest)
        {
            for (int idx = 0; idx < Dest.Count; idx++)
            {
                if (Src.Count > idx)
                {
                    Src[idx].SetVisible(true);
                    IXUIObject obj = Dest[idx];
                    if (!obj.gameObject.activeInHierarchy)
                    {
                        Src[idx].SetVisible(false);
                    }
                    else
                        Src[idx].SetPos(obj.GetPos());
                }
            }


        }

        /// <summary>
        /// Same pairing as FollowObjects, for an array of groups.
        /// </summary>
        public void FollowObjectArrays(IXUIGroup[] Src, List<IXUIObject> Dest)
        {
            for (int idx = 0; idx < Dest.Count; idx++)
            {
                if (Src.Length > idx)
                {
                    Src[idx].SetVisible(true);
                    IXUIObject obj = Dest[idx];
                    if (!obj.gameObject.activeInHierarchy)
                    {
                        Src[idx].SetVisible(false);
                    }
                    else
                        Src[idx].SetPos(obj.GetPos());
                }
            }


        }

        /// <summary>
        /// Calls SetVisible only on objects whose IsVisible differs from the wanted state, while
        /// SetObjectVisible below sets every object.
        /// </summary>
        public void SetObjectVisibleCheck(List<IXUIObject> objList, bool fVisable)
        {
            foreach (var item in objList)
            {
                if(item.IsVisible() != fVisable)
                    item.SetVisible(fVisable);
            }
        }

        public void SetObjectVisible(List<IXUIObject> objList, bool fVisable)
        {
            foreach (var item in objList)
            {
                item.SetVisible(fVisable);
            }
        }
        /// <summary>
        /// Places four sprites around a rectangle of size vWH centred on SrcPos. The list must hold
        /// exactly four, in the order right, left, up, down (indexes 0 to 3); any other count
        /// returns with nothing changed. Sizes are turned into world units by the x scale of
        /// UIRoot's parent.
        /// </summary>
        public void SetSpriteCombination(List<IXUIGroup> objList, Vector3 SrcPos, Vector2 vWH, Vector2 offset)
        {
            if (objList.Count != 4)
                return;
            IXUIGroup LeftSprite = objList[1];
            IXUIGroup RightSprite = objList[0];
            IXUIGroup UpSprite = objList[2];
            IXUIGroup DownSprite = objList[3];

            LeftSprite.SetVisible(true);
            RightSprite.SetVisible(true);
            UpSprite.SetVisible(true);
            DownSprite.SetVisible(true);
            //缩放比例
            float fscare = Singleton<UIManager>.singleton.UIRoot.parent.localScale.x;
            // Worked example with scale 0.01, SrcPos (0,0), vWH (100,40) and offset (0,0): the
            // left sprite goes to world x 0.5, and the up and down sprites go to x 0.495 at y 0.2
            // and -0.2.
            float wOffset = 0.5f * fscare;

            float offleft = vWH.y / 2 * fscare;

            Vector3 LeftPos = LeftSprite.GetPos();
            LeftPos.x = SrcPos.x + vWH.x / 2 * fscare;
            LeftSprite.SetPos(LeftPos);

            Vector3 tempPos = LeftSprite.GetLocalPos();
            tempPos.x = tempPos.x + offset.x;
            LeftSprite.SetLocalPos(tempPos);

          
            // tempPos still holds the left sprite's local position, so the right sprite takes the
            // same local y and z and sits vWH.x local units to its left.
            tempPos.x = tempPos.x - vWH.x;
            RightSprite.SetLocalPos(tempPos);


            //上下
            Vector3 UpdownPos = UpSprite.GetPos();
            // Reads the left sprite's world x after its local offset was applied, so offset.x also
            // shifts the up and down sprites.
            UpdownPos.x = LeftSprite.GetPos().x - wOffset;
            UpdownPos.y = SrcPos.y + offleft;
            UpSprite.SetPos(UpdownPos);

            Vector3 updownLocalPos = UpSprite.GetLocalPos();
            updownLocalPos.y = updownLocalPos.y + offset.y;
            UpSprite.SetLocalPos(updownLocalPos);

            UpdownPos = DownSprite.GetPos();
            UpdownPos.x = LeftSprite.GetPos().x - wOffset;
            UpdownPos.y = SrcPos.y - offleft;
            DownSprite.SetPos(UpdownPos);
            updownLocalPos = DownSprite.GetLocalPos();
            updownLocalPos.y = updownLocalPos.y + offset.y;
            DownSprite.SetLocalPos(updownLocalPos);
        }

        /// <summary>
        /// Alpha is written even when the sprites are being hidden.
        /// </summary>
        public void SetSpriteAlpha(List<IXUISprite> objList, bool fVisable, float val)
        {
            foreach (var item in objList)
            {
                item.SetVisible(fVisable);
                item.Alpha = val;
            }
        }
        public void Compositor(IXUIDlg2 dlg)
        {
        }
        /// <summary>
        /// Looks up a '/'-separated child path under uiRoot with Transform.Find. It returns null
        /// when no child matches, and otherwise the XUIObjectBase component, which Unity returns as
        /// null when the object has none.
        /// </summary>
        public IXUIObject FindUIObject(string strUIObjectID)
        {
            Transform tr = uiRoot.Find(strUIObjectID);
            if (null == (UnityEngine.Object)tr)
            {
                return null;
            }
            return tr.GetComponent<XUIObjectBase>();
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a name that was not read from the
        /// uiwidget resource.
        /// </summary>
        public XUIObjectBase GetComponent(string widgetName)
        {
            return widgetDictionary[widgetName];
        }
        /// <summary>
        /// Resolves a name that may carry a folder ("DlgLog/DlgLog" gives "DlgLog") and, on phones,
        /// may switch to a phone variant. It then reads the class's singleton before the dictionary
        /// lookup and returns null when nothing is registered under the final name.
        /// </summary>
        public IXUIDlg2 GetDlgByFullName(string strDlgName)
        {
            int nPos = strDlgName.IndexOf("/");

            if (nPos > 0)
            {
                strDlgName = strDlgName.Substring(0, nPos);
            }
            //判断是否有pad需要加载的界面
            if (!IsPad && phoneDlgNames.Contains(strDlgName))
            {
                strDlgName = strDlgName + "Phone";
            }
            // Type.GetType with only a namespace-qualified name searches the calling assembly and
            // the core library, and returns null when the type is not found. The singleton
            // property is looked up on the base type and read with no instance, so it has to be
            // static; the value is discarded, and the read happens only for what the getter does
            // before the lookup below.
            Type type = Type.GetType("Game.UI." + strDlgName);
            if (type != null)
            {
                Type t = type.BaseType;
                if (t != null)
                {
                    PropertyInfo p = t.GetProperty("singleton");
                    if (p != null)
                    {
                        p.GetValue(null, null);
                    }
                }
            }

            IXUIDlg2 dlg = null;
            dlgDictionary.TryGetValue(strDlgName, out dlg);
            return dlg;


        }
        /// <summary>
        /// Same reflection step and lookup as GetDlgByFullName, but the name is used as given, with
        /// no folder trimming and no phone variant. The string-keyed helpers further down all go
        /// through here.
        /// </summary>
        public IXUIDlg2 GetDlgByName(string strDlgName)
        {
            Type type = Type.GetType(catchGameUIString + strDlgName);
            if (type != null)
            {
                Type t = type.BaseType;
                if (t != null)
                {
                    PropertyInfo p = t.GetProperty("singleton");
                    if (p != null)
                    {
                        p.GetValue(null, null);
                    }
                }
            }
            IXUIDlg2 dlg = null;
            dlgDictionary.TryGetValue(strDlgName, out dlg);

            return dlg;
        }


        /// <summary>
        /// Front-hides each visible dialog that has DataUI, except the eight whose DataUI names are
        /// listed below, and clears ParentDlg on every non-excluded dialog, visible or not. Dialogs
        /// without DataUI are left alone.
        /// </summary>
        public void ResetMainUI()
        {
            foreach (var mdlg in dlgList)
            {
                if (mdlg._DataUI != null)
                {
                    if ((mdlg._DataUI.Name != "DlgMainButton") &&
                        (mdlg._DataUI.Name != "DlgMe") &&
                        (mdlg._DataUI.Name != "DlgChatBubble") &&
                        (mdlg._DataUI.Name != "DlgChatMain") &&
                        (mdlg._DataUI.Name != "DlgNewHand") &&
                        (mdlg._DataUI.Name != "DlgFlyText") &&
                        (mdlg._DataUI.Name != "DlgMoney") &&
                        (mdlg._DataUI.Name != "DlgLive"))
                    {
                        mdlg.ParentDlg = "";
                        if (mdlg.IsVisible())
                        {
                            mdlg.SetFrontVisible(false, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Front-hides each visible dialog whose DataUI name differs from name and whose SystemType
        /// is not -1. It also hides the visible popviews named in that dialog's DataUI.ExtraParams,
        /// skipping the literal "null" and the kept name, so the dialog being kept stays up even
        /// when listed as another dialog's popview.
        /// </summary>
        public void HideOtherDlgs(int SystemType, string name)
        {
            foreach (var mdlg in dlgList)
            {
                if (mdlg._DataUI != null)
                {
                    if ((mdlg._DataUI.Name != name) && (mdlg.SystemType != -1))
                    {
                        // ParentDlg is cleared for each matching dialog, whether it is visible or
                        // not.
                        mdlg.ParentDlg = "";
                        if (mdlg.IsVisible())
                        {
                            mdlg.SetFrontVisible(false, "");
                            //查找DataUI对应的menu
                            foreach(string strPopviewName in mdlg._DataUI.ExtraParams)
                            {
                                if(!strPopviewName.Equals("null") && strPopviewName != name)
                                {
                                    // Popview names go through GetDlgByName, so they have to be
                                    // bare class names with no folder or file suffix.
                                    IXUIDlg2 popviewDlg = Singleton<UIManager>.singleton.GetDlgByName(strPopviewName);
                                    if (popviewDlg != null && popviewDlg.IsVisible())
                                    {
                                        popviewDlg.SetFrontVisible(false, "");
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns an empty string for a null object; otherwise uiTool builds the hierarchy text
        /// from the object's GameObject.
        /// </summary>
        public string GetHierarchy(IXUIObject iXUIObject)
        {
            if (iXUIObject == null)
                return "";
            return uiTool.GetHierarchy(iXUIObject.gameObject);
        }

        public IXMouseOrTouch GetMouseOrTouch()
        {
            return uiTool.GetMouseOrTouch();
        }

        /// <summary>
        /// Returns false without changing anything when tool or root is missing. On success it
        /// stores both, registers this manager and its load, head-load and tip handlers on the
        /// tool, sets up the UI light and the widget holder, reads IsPad from the platform and
        /// returns true. tool and root have to be stored before InitUIDlgs, which parents the
        /// holder to uiRoot and asks uiTool for widget types.
        /// </summary>
        public bool Init(IXUITool tool, Transform root)
        {
            // Casting to UnityEngine.Object makes the test use Unity's equality, which also treats
            // a destroyed Transform as null.
            if (null == tool || null == (UnityEngine.Object)root)
                return false;

            this.uiTool = tool;
            this.uiRoot = root;

            this.uiTool.SetUIEventFallThrough(GamePortal.Instance.gameObject);
            this.uiTool.SetUIEventGenericHandler(this);
            // The tool's load requests come back into AddLoadTask and AddLoadTaskEx, and its
            // cancellations into RemoveLoadTask, so UI asset loading goes through
            // AssetBundleManager.
            this.uiTool.SetAddLoadTaskEventHandler(new AddLoadTaskEventHandler(AddLoadTask), new AddLoadTaskEventHandler(AddLoadTaskEx));
            this.uiTool.SetRemoveLoadTaskEventHandler(new RemoveLoadTaskEventHandler(RemoveLoadTask));

            this.uiTool.SetUITipEventHandler(new ShowTipsEventHandler(Singleton<TipManager>.singleton.LogAndTips));

            this.uiTool.SetAddLoadHeadTaskEventHandler(new AddLoadHeadTaskEventHandler(AddHeadTask));
            this.uiTool.SetRemoveLoadHeadTaskEventHandler(new RemoveLoadHeadTaskEventHandler(RemoveHeadTask));

            // The light is kept across scene loads and set to directional, without shadows and
            // with zero local rotation.
            if (null != (UnityEngine.Object)UILightForUI)
            {
                GameObject.DontDestroyOnLoad((UnityEngine.Object)UILightForUI);
                UILightForUI.layer = 20;
                Light l = UILightForUI.GetComponent<Light>();
                if (null != (UnityEngine.Object)l)
                {
                    l.type = LightType.Directional;
                    l.cullingMask = 2097152;
                    l.shadows = LightShadows.None;
                    l.transform.localEulerAngles = Vector3.zero;
                    l.intensity = 0.5f;
                    l.color = new Color(192f / 255f, 207f / 255f, 223f / 255f);
                }
            }

            IsInitialized = true;
            if (IsInitialized)
            {
                InitUIDlgs();
            }

            IsPadVal = global::Game.Platform.Interface.Instance.IsPad();

            RefreshLanguageFont();
            // TipManager is initialised last, after its LogAndTips handler has already been given
            // to the tool.
            Singleton<TipManager>.singleton.OnInit();

            return true;
        }
        /// <summary>
        /// Reads each listed dialog singleton in turn and calls InitDataUi on it, in the order
        /// written. Nothing here catches exceptions, so a throw from one dialog stops the rest.
        /// </summary>
        public void PrepareAllDlgs()
        {
            DlgBase<FallbackDialog0, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog1, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog2, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog3, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog4, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog5, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog6, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog7, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog8, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog9, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog10, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog11, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog12, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog13, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog14, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog15, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog16, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog17, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog18, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog19, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog20, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog21, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog22, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog23, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog24, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog25, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog26, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog27, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog28, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog29, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog30, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog31, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog32, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog33, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog34, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog35, XUIPanel>.singleton.InitDataUi();
            DlgBase<FallbackDialog36, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase37, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase38, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase39, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase40, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase41, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase42, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase43, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase44, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase45, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase46, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase47, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase48, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase49, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase50, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase51, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase52, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase53, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase54, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase55, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase56, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase57, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase58, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase59, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase60, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase61, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase62, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase63, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase64, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase65, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase66, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase67, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase68, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase69, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase70, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase71, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase72, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase73, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase74, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase75, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase76, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase77, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase78, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase79, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase80, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase81, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase82, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase83, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase84, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase85, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase86, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase87, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase88, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase89, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase90, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase91, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase92, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase93, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase94, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase95, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase96, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase97, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase98, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase99, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase100, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase101, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase102, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase103, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase104, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase105, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase106, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase107, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase108, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase109, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase110, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase111, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase112, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase113, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase114, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase115, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase116, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase117, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase118, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase119, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase120, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase121, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase122, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase123, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase124, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase125, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase126, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase127, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase128, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase129, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase130, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase131, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase132, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase133, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase134, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase135, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase136, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase137, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase138, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase139, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase140, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase141, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase142, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase143, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase144, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase145, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase146, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase147, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase148, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase149, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase150, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase151, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase152, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase153, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase154, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase155, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase156, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase157, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase158, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase159, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase160, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase161, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase162, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase163, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase164, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase165, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase166, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase167, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase168, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase169, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase170, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase171, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase172, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase173, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase174, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase175, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase176, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase177, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase178, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase179, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase180, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase181, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase182, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase183, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase184, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase185, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase186, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase187, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase188, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase189, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase190, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase191, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase192, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase193, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase194, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase195, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase196, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase197, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase198, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase199, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase200, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase201, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase202, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase203, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase204, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase205, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase206, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase207, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase208, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase209, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase210, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase211, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase212, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase213, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase214, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase215, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase216, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase217, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase218, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase219, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase220, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase221, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase222, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase223, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase224, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase225, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase226, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase227, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase228, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase229, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase230, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase231, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase232, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase233, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase234, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase235, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase236, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase237, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase238, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase239, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase240, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase241, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase242, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase243, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase244, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase245, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase246, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase247, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase248, XUIPanel>.singleton.InitDataUi();
            DlgBase<DlgBase249, XUIPanel>.singleton.InitDataUi();
        }
        /// <summary>
        /// Calls LateUpdate on each dialog in dlgList. An exception from one dialog ends the loop
        /// for this frame, so the dialogs after it miss their call, and the error is written to the
        /// Unity console and to the log.
        /// </summary>
        public void LateUpdate()
        {
            try
            {
                for (int i = 0; i < dlgList.Count; ++i)
                {
                    dlgList[i].LateUpdate();
                }                
            }
            catch (Exception ex)
            {
                string strDebug = string.Format("UIManager LateUpdate Exception: {0}", ex.ToString());
                Debug.LogError(strDebug);
                m_Logger.Error(strDebug);
            }          
        }
        /// <summary>
        /// Behaves the same as LoadUIAssetAsync: both queue through AddLoadTask, and neither
        /// returns the handle needed to cancel.
        /// </summary>
        public void LoadUIAsset(string strName, Action<UnityEngine.Object> action)
        {
            AddLoadTask(strName, action);
        }
        /// <summary>
        /// Callback stored by StartAtlasLoad and run once the font load reports back.
        /// </summary>
        Action mInitFinish = null;
        /// <summary>
        /// Completion callback for each atlas in the chain. Worked example with the eleven
        /// AtlasPaths: after the first load the count is 1 and entry 1 is requested; after the
        /// eleventh load the count is 11, which reaches the list count, so the font is requested
        /// instead. A null result still advances the chain.
        /// </summary>
        private void PreLoadAtlasUIFinish(UnityEngine.Object res)
        {
            mAtlasLoadCount++;

            if (null != res)
            {
                // Each loaded atlas is kept across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(res);
            }

            if (mAtlasLoadCount >= AtlasPaths.Count)
            {
                AddLoadTaskEx(DlgFontPath, new Action<UnityEngine.Object>(PreLoadBGUIFinish));
            }
            else
            {
                // The count can serve as the next index because it was incremented at the top of
                // this method.
                AssetBundleManager.Instance.AddTaskImmediatePersistent(AtlasPaths[mAtlasLoadCount], new Action<UnityEngine.Object>(PreLoadAtlasUIFinish));
            }
        }

        /// <summary>
        /// Ignores the loaded font object and only runs the stored callback, if there is one.
        /// </summary>
        private void PreLoadBGUIFinish(UnityEngine.Object res)
        {
            if (mInitFinish != null)
            {
                mInitFinish();
            }
        }
        public void LoadUIAssetAsync(string strName, Action<UnityEngine.Object> action)
        {
            AddLoadTask(strName, action);
        }
        /// <summary>
        /// Builds the widget holder under uiRoot on layer 7 and fills widgetDictionary. Widgets are
        /// read only when the holder is created, so a later call with the holder still in place
        /// does nothing.
        /// </summary>
        private void InitUIDlgs()
        {
            if (null == (UnityEngine.Object)mUIProtectionRoot)
            {
                mUIProtectionRoot = new GameObject(XUIObjectBase.UIProtectionName);
                mUIProtectionRoot.layer = 7;
                mUIProtectionRoot.transform.parent = uiRoot;
                GameObject.DontDestroyOnLoad((UnityEngine.Object)mUIProtectionRoot);
                InitAllWidgetFromType();
            }
        }

        /// <summary>
        /// Reads the uiwidget text asset from Resources as XML. For each top-level widget element
        /// with a non-empty name, it adds a component of the type uiTool maps that name to and
        /// stores it under the name. A missing asset or a null root returns with widgetDictionary
        /// unchanged; a repeated name leaves the last component in the dictionary while both stay
        /// on the holder.
        /// </summary>
        private void InitAllWidgetFromType()
        {
            TextAsset binAssetUI = Resources.Load("uiwidget") as TextAsset;

            if (null == (UnityEngine.Object)binAssetUI)
            {
                return;
            }
            SecurityParser tempUIXml = new SecurityParser();
            tempUIXml.LoadXml(binAssetUI.ToString());

            SecurityElement root = tempUIXml.ToXml();
            if (root == null)
                return;
            foreach (SecurityElement node in root.Children)
            {
                if (node.Tag == "widget")
                {
                    string strValue = node.Attribute("name");
                    if (strValue.Length > 0)
                    {
                        // 实例化各个Widget类型
                        Type widgetType = uiTool.GetUIType(strValue);
                        // The as-cast gives null when the added component is not an XUIObjectBase,
                        // and that null is still stored.
                        XUIObjectBase comp = mUIProtectionRoot.AddComponent(widgetType) as XUIObjectBase;
                        // 加入到系统中
                        widgetDictionary[strValue] = comp;
                    }
                }
            }
        }
        /// <summary>
        /// UI events are forwarded to the ScriptMain function of the matching UIManager_ name; a
        /// drag passes the object id and the delta.
        /// </summary>
        public void OnDrag(string strObjectID, Vector2 delta)
        {
            ScriptInstanceState.Instance.CallFunction2("ScriptMain", "UIManager_OnDrag", typeof(string), strObjectID, typeof(Vector2), delta);
        }

        /// <summary>
        /// The script handler runs first, then UIEventManager is told the object was selected.
        /// </summary>
        public void OnClick(string strObjectID)
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnClick", typeof(string), strObjectID);
            Singleton<UIEventManager>.singleton.OnObjectSelected(strObjectID);
        }

        /// <summary>
        /// A close is reported in two steps, OnDlgClosePre and then OnDlgClose, each to its own
        /// script function.
        /// </summary>
        public void OnDlgClosePre(IXUIDlg2 dlg)
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnDlgClosePre", typeof(IXUIDlg2), dlg);
        }

        public void OnDlgClose(IXUIDlg2 dlg)
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnDlgClose", typeof(IXUIDlg2), dlg);
        }
        public void OnDlgShow(IXUIDlg2 dlg)
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UIManager_OnDlgShow", typeof(IXUIDlg2), dlg);
        }

        /// <summary>
        /// Press events are dropped, not queued, while the DlgNewHand dialog is visible or while
        /// the dialogs registered as DlgActHelp or DlgMapLoading are visible.
        /// </summary>
        public void OnPress(string strObjectID, bool bPressDown)
        {
            if(DlgBase<DlgNewHand, DlgNewHandBehaviour>.singleton.IsVisible())
            {
                return;
            }
            if (IsVisible("DlgActHelp")) return; 
            if (IsVisible("DlgMapLoading")) return;
            ScriptInstanceState.Instance.CallFunction2("ScriptMain", "UIManager_OnPress", typeof(string), strObjectID, typeof(bool), bPressDown);
        }

        public void AddComponentByCompName(GameObject go, string compName, string param, string scriptOnClick)
        {
            uiTool.AddComponentByString(go, compName, param, scriptOnClick);
        }
        /// <summary>
        /// Tells UIEventManager that a UI object has been shown.
        /// </summary>
        public void OnUIObjectAdd(IXUIObject uiObject)
        {
            Singleton<UIEventManager>.singleton.OnUIObjectShow(uiObject);
        }
        /// <summary>
        /// All three Play overloads return early on a missing or destroyed Animation and otherwise
        /// forward to uiTool; this one passes a finish delegate.
        /// </summary>
        public void Play(Animation anim, string stateName, AnimDirection direction, PlayAnimFinishHandler onFinish)
        {
            if (null == (UnityEngine.Object)anim)
                return;
            uiTool.Play(anim, stateName, direction, onFinish);
        }
        /// <summary>
        /// forward set to true plays AnimDirection.Forward and false plays Reverse. The finish
        /// handler is named by a script string and a function string.
        /// </summary>
        public void Play(Animation anim, string stateName, bool forward, string script, string onFinish)
        {
            if (null == (UnityEngine.Object)anim)
                return;
            AnimDirection dir = AnimDirection.Forward;
            if (!forward)
                dir = AnimDirection.Reverse;
            uiTool.Play(anim, stateName, dir, script, onFinish);
        }
        /// <summary>
        /// Plays a clip with no finish callback of its own (the widgets' open and close clips).
        /// </summary>
        public void Play(Animation anim, string stateName, AnimDirection direction)
        {
            if (null == (UnityEngine.Object)anim)
                return;
            uiTool.Play(anim, stateName, direction, null, null);
        }

        /// <summary>
        /// Cancels the callback queued under a handle from AddLoadTask or AddLoadTaskEx; pass the
        /// same callback that was used to queue it.
        /// </summary>
        public void RemoveLoadTask(uint nHandle, Action<UnityEngine.Object> onLoadUIFinish)
        {
            AssetBundleManager.Instance.RemoveTaskCallback(nHandle, onLoadUIFinish);
        }




        /// <summary>
        /// Starts the persistent atlas chain at AtlasPaths[0] and stores the callback that runs
        /// after the font has loaded.
        /// </summary>
        public void StartAtlasLoad(Action action)
        {
            fLoadTimeCalc = Time.realtimeSinceStartup;
            AssetBundleManager.Instance.AddTaskImmediatePersistent(AtlasPaths[0], new Action<UnityEngine.Object>(PreLoadAtlasUIFinish));
            mInitFinish = action;
        }

        public void SetLayer(GameObject go, int layer)
        {
            uiTool.SetLayer(go, layer);
        }

        public UIState GetUIState()
        {
            return currentState;
        }

        /// <summary>
        /// Calls Refresh on each non-null, visible dialog in dlgList.
        /// </summary>
        public void RefreshVisibleUI()
        {
            foreach (IXUIDlg2 item in dlgList)
                if (item != null && item.IsVisible())
                {
                    item.Refresh();
                }
        }

        /// <summary>
        /// Applies the dialog set for a state and then records the state. Login shows DlgLogin and
        /// front-hides the other visible dialogs, except the log, map loading, fly text and install
        /// dialogs. Main and Create hide the login, creation and level dialogs and show
        /// DlgMainButton, DlgMe, DlgMoney, DlgChatMain, DlgChatBubble, DlgLive and the head info
        /// dialog. Any other state changes no dialogs.
        /// </summary>
        public void ChangeUIState(UIState state, bool bReLogin)
        {
            IsPlayCloseAnim = false;
            PlayFileName = string.Empty;
            switch (state)
            {
                case UIState.Login:
                    // The login dialog is shown only when it is not already visible, so an open
                    // login keeps its current state.
                    if (!Singleton<UIManager>.singleton.IsVisible("DlgLogin"))
                        Singleton<UIManager>.singleton.SetVisible("DlgLogin", true, "");

                    // The exclusions compare full fileName, so the login dialog has to be
                    // registered as "DlgLogin.UI" and the log dialog as "DlgLog/DlgLog" to be
                    // spared.
                    foreach (var item in dlgList)
                        if (item != null && item.IsVisible() && 
                            item.fileName != "DlgLogin.UI" && 
                            item.fileName != "DlgLog/DlgLog" && 
                            item.fileName != DlgBase<MapLoadingDialog, LoadingPanel>.singleton.fileName && 
                            item.fileName != DlgBase<FlyTextDialog, FlyTextPanel>.singleton.fileName &&
                            item.fileName != DlgBase<DlgInstall, StartupPanel>.singleton.fileName)
                            item.SetFrontVisible(false, null);
                    break;
                case UIState.Main:
                case UIState.Create:
                    {
                        Singleton<UIManager>.singleton.SetVisible("DlgLogin", false, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgPlayerCreate", false, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgMainButton", true, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgMe", true, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgMoney", true, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgChatMain", true, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgChatBubble", true, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgEnterLevel", false, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgSelectLevel", false, "");
                        Singleton<UIManager>.singleton.SetVisible("DlgLive", true, "");
                        DlgBase<HeadInfoDialog, global::CharacterInfo>.singleton.SetVisible(true, "");
                    }
                    break;
            }

            // For every state, a scene change in progress also makes the map loading dialog
            // visible.
            if (SceneManager.Instance.IsSceneChanging)
            {
                Debug.Log("NeedLoadMap true");
                DlgBase<MapLoadingDialog, LoadingPanel>.singleton.SetVisible(true, "");
            }
            // currentState is written last, so during the calls above GetUIState still returns the
            // previous state. The IsPad setter passes currentState back in to rebuild the same
            // state.
            currentState = state;
        }

        /// <summary>
        /// Returns null when the dialog is missing or when its behaviour is not an XUIPanel.
        /// </summary>
        public XUIPanel GetXPUIPanel(string strDlgName)
        {
            XUIPanel panel = null;
            IXUIDlg2 dlg = GetDlgByName(strDlgName);
            if (dlg != null)
            {
                panel = dlg.uiBehaviourInterface as XUIPanel;
            }
            return panel;
        }

        public bool IsVisible(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                return iXUIDlg.IsVisible();
            }
            return false;
        }
        public bool IsDlgPrepared(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                return iXUIDlg.Prepared;
            }
            return false;
        }

        public bool IsImmediateVisible(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                return iXUIDlg.ImmediateVisible;
            }
            return false;
        }

        public void Refresh(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.Refresh();
            }
        }

        /// <summary>
        /// -1 means no dialog is registered under that name.
        /// </summary>
        public int GetRenderQueue(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                return iXUIDlg.GetRenderQueue();
            }
            return -1;
        }
        //得到RenderQueue数值
        public int GetRenderQueue(GameObject PanelObject)
        {
            return Singleton<UIManager>.singleton.uiTool.GetRenderQueue(PanelObject);
        }
        /// <summary>
        /// Skips an empty name and the literal "NULL", and calls SetDelayVisible only when the
        /// dialog's visibility differs from flag. SetVisible(string, ...) below calls it without
        /// that check.
        /// </summary>
        public void SetVisibleCheck(string fileName, bool flag, string eventOnOver)
        {
            if (fileName.Length == 0 || fileName == "NULL")
                return;

            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null && iXUIDlg.IsVisible() != flag)
            {
                iXUIDlg.SetDelayVisible(flag, eventOnOver);
            }
        }
        public void SetVisible(string fileName, bool flag)
        {
            SetVisible(fileName, flag, "");
        }
        /// <summary>
        /// Goes through the dialog's SetDelayVisible, the same call that SetDelayVisible(string,
        /// ...) makes, so the two methods behave alike.
        /// </summary>
        public void SetVisible(string fileName, bool flag, string eventOnOver)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.SetDelayVisible(flag, eventOnOver);
            }
        }

        public bool GetVisible(string fileName)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                return iXUIDlg.IsVisible();
            }
            return false;
        }

        public void EanbleScriptUpdate(string fileName, bool enable)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.EanbleScriptUpdate(enable);
            }
        }

        public void EanbleScriptLateUpdate(string fileName, bool enable)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.EanbleScriptLateUpdate(enable);
            }
        }

        public void SetDelayVisible(string fileName, bool flag, string eventOnOver)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.SetDelayVisible(flag, eventOnOver);
            }
        }

        /// <summary>
        /// ImmediateVisible is the flag SetVisible(IXUIDlg2, bool) checks to show a prepared dialog
        /// directly instead of through OnPlayAnim. It is set here and not cleared afterwards.
        /// </summary>
        public void ShowDlgImmediate(string fileName, bool flag, string eventOnOver)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.ImmediateVisible = true;
                iXUIDlg.SetVisible(flag, eventOnOver);
            }
        }

        public void SetFrontVisible(string fileName, bool flag, string eventOnOver)
        {
            IXUIDlg2 iXUIDlg = GetDlgByName(fileName);
            if (iXUIDlg != null)
            {
                iXUIDlg.SetFrontVisible(flag, eventOnOver);
            }
        }

        // 设置某对象的可见性
        public void SetVisible(GameObject go, bool visible)
        {
            // Ignores a null tool or a missing or destroyed object; otherwise activation goes
            // through uiTool.SetActive.
            if (null != uiTool && null != (UnityEngine.Object)go)
            {
                uiTool.SetActive(go, visible);
            }
        }

        /// <summary>
        /// Main show and hide path: optional popup tracking, then show, hide or load depending on
        /// Prepared, then unload on hide for non-persistent dialogs. Any exception is caught and
        /// logged, so the remaining steps are skipped for that call and nothing reaches the caller.
        /// </summary>
        public void SetVisible(IXUIDlg2 dlg, bool flag)
        {
            try
            {
                if (enableOpenDlgTracking)
                {
                    // When the dialog has no DataUI, the description is looked up by the part of
                    // fileName before the first '.', as in RegisterDlg.
                    DataUI m_DataUI = dlg._DataUI;
                    if (m_DataUI == null)
                    {
                        string screenName = string.Empty;
                        int pos = dlg.fileName.IndexOf(".");

                        if (pos > 0)
                        {
                            screenName = dlg.fileName.Substring(0, pos);
                        }
                        else
                        {
                            screenName = dlg.fileName;
                        }
                        m_DataUI = DataUIManager.GetInstance().FindUIByName(screenName);
                    }

                    bool bNeedUpdate = false;
                    // Only popup dialogs are added when shown, but any tracked fileName is removed
                    // when hidden. bNeedUpdate turns true only when the set really changed, so a
                    // repeated show or hide notifies the script once.
                    if (flag)
                    {
                        bool bNeedAdd = false;
                        if (m_DataUI != null && m_DataUI.IsPopup)
                        {
                            bNeedAdd = true;
                        }

                        if (bNeedAdd)
                        {
                            if (!m_dicOpenDlgs.ContainsKey(dlg.fileName))
                            {
                                bNeedUpdate = true;
                                m_dicOpenDlgs.Add(dlg.fileName, dlg);
                            }
                        }
                    }
                    else
                    {
                        if (m_dicOpenDlgs.ContainsKey(dlg.fileName))
                        {
                            bNeedUpdate = true;
                            m_dicOpenDlgs.Remove(dlg.fileName);
                        }
                    }

                    // The script receives whether any popup is still open and this dialog's
                    // IsPersistent flag.
                    if (bNeedUpdate)
                        ScriptInstanceState.Instance.CallFunction2("DlgMainButton_Script", "a5143", typeof(bool), m_dicOpenDlgs.Count > 0, typeof(bool), m_DataUI.IsPersistent);
                }

                // For a prepared dialog, show uses ImmediateVisible to choose between a direct
                // SetVisible and OnPlayAnim, and hide makes the behaviour invisible at once. An
                // unprepared dialog is loaded on show, and hiding it does nothing here.
                if (dlg.Prepared)
                {
                    if (flag)
                    {
                        if (dlg.ImmediateVisible)
                        {
                            dlg.uiBehaviourInterface.SetVisible(flag);
                        }
                        else
                        {
                            dlg.OnPlayAnim(flag);
                        }
                    }
                    else
                        dlg.uiBehaviourInterface.SetVisible(flag);
                }
                else
                {
                    if (flag)
                        dlg.Load();
                }

                // A non-persistent dialog is unloaded on every hide and leaves its layer list only
                // when UnLoad returns true. The list is read before UnLoad, so a LayerNew with no
                // list throws here and ends in the catch.
                if (!flag && !dlg.Persist)
                {
                    List<IXUIDlg2> m_rlayer = layerDlgs[dlg.LayerNew];
                    if (dlg.UnLoad())
                    {
                        m_rlayer.Remove(dlg);
                    }
                }

                if (flag)
                {
                    //界面的置顶关系处理
                    Compositor(dlg);
                }
            }
            catch (Exception ex)
            {
                string strDebug = string.Format("UIManager SetVisible Exception: {0}", ex.ToString());
                Debug.LogError(strDebug);
                m_Logger.Error(strDebug);
            }
        }        

        /// <summary>
        /// Runs action with nHandle after fTime seconds through a coroutine on GamePortal.
        /// WaitForSeconds counts scaled time, so a time scale of 0 holds the call back, and the
        /// coroutine stops if that object is disabled or destroyed.
        /// </summary>
        public void DelayInvoke(uint nHandle, float fTime, IdPredicate action)
        {
            GamePortal.Instance.StartCoroutine(CallActioDelay(nHandle, fTime, action));
        }

        private IEnumerator CallActioDelay(uint nHandle, float fTime, IdPredicate action)
        {
            yield return new WaitForSeconds(fTime);
            // With a null action the wait simply ends.
            if (null != action)
            {
                action(nHandle);
            }
        }

        /// <summary>
        /// Calls UnLoad and then RealUnload(true) on each dialog in dlgList, whatever UnLoad
        /// returns; layerDlgs is not updated here.
        /// </summary>
        public void UnloadAllDlgs()
        {
            foreach (IXUIDlg2 item in dlgList)
            {
                item.UnLoad();
                item.RealUnload(true);
            }
        }

        /// <summary>
        /// Errors are logged with the same "UIManager Update Exception" text that Update uses.
        /// </summary>
        public void RenderQueueUpdate(string name)
        {
            try
            {
                IXUIDlg2 iXUIDlg = GetDlgByName(name);
                if (iXUIDlg != null)
                {
                    iXUIDlg._RenderQueueUpdate();
                }
            }
            catch (Exception ex)
            {
                string strDebug = string.Format("UIManager Update Exception: {0}", ex.ToString());
                Debug.LogError(strDebug);
                m_Logger.Error(strDebug);
            }        
        }
        /// <summary>
        /// Per-frame order: rebuild dlgList if a dialog has registered, run each dialog's _Update,
        /// route input, then update UIEventManager. An exception at any step skips the remaining
        /// steps for this frame.
        /// </summary>
        public void Update()
        {
            try
            {
                if (NeedDlgUpdate)
                {
                    dlgList = dlgDictionary.Values.ToList<IXUIDlg2>();
                    NeedDlgUpdate = false;
                }

                for (int i = 0; i < dlgList.Count; ++i)
                {
                    dlgList[i]._Update();
                }

                // InputManager updates and the camera is unlocked only when no touch is over the
                // UI and no input field has focus; otherwise the camera is locked and
                // InputManager.Update is skipped. A null uiTool before Init takes the locked
                // branch.
                if (uiTool != null && !uiTool.IsAnyTouchInUI() && !uiTool.IsInputHasFocus)
                {
                    InputManager.Instance.Update();
                    InputManager.Instance.CameraLockControl(false);
                }
                else
                {
                    InputManager.Instance.CameraLockControl(true);
                }  
                Singleton<UIEventManager>.singleton.Update();
            }
            catch (Exception ex)
            {
                string strDebug = string.Format("UIManager Update Exception: {0}", ex.ToString());
                Debug.LogError(strDebug);
                m_Logger.Error(strDebug);
            }
        }

        /// <summary>
        /// Same test as Update's input routing: true when a touch is in the UI or an input has
        /// focus. Unlike Update, it requires a non-null uiTool.
        /// </summary>
        public bool IsTouchingUI()
        {
            if (!uiTool.IsAnyTouchInUI() && !uiTool.IsInputHasFocus)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the pointer against three areas in order: the given transform, then the visible
        /// popviews listed in the DataUI named name, then the visible DlgMainButton. Each later
        /// check runs only when the earlier ones missed, and the method returns false when uiTool
        /// is missing.
        /// </summary>
        public bool IsMouseInDlg(Transform t, string name)
        {
            bool bMouseInDlg = false;
            if (uiTool == null)
            {
                return bMouseInDlg;
            }

            if (null != t)
            {
                bMouseInDlg = uiTool.IsMouseInDlg(t);
            }

            if (!bMouseInDlg)
            {
                // The DataUI lookup uses name, not t, so a null t still lets popviews and the main
                // button count.
                DataUI uiData = DataUIManager.GetInstance().FindUIByName(name);
                if (uiData != null)
                {                  
                    foreach (string strPopviewName in uiData.ExtraParams)
                    {
                        if (!strPopviewName.Equals("null"))
                        {
                            IXUIDlg2 popviewDlg = Singleton<UIManager>.singleton.GetDlgByName(strPopviewName);
                            if (popviewDlg != null && popviewDlg.IsVisible())
                            {
                                if (popviewDlg.uiBehaviourInterface != null)
                                {
                                    if (uiTool.IsMouseInDlg(popviewDlg.uiBehaviourInterface.gameObject.transform))
                                    {
                                        bMouseInDlg = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (!bMouseInDlg)
            {
                IXUIDlg2 mainDlg = GetDlgByName("DlgMainButton");
                if (mainDlg != null && mainDlg.IsVisible())
                {
                    bMouseInDlg = uiTool.IsMouseInDlg(mainDlg.uiBehaviourInterface.gameObject.transform);
                }
            }
            return bMouseInDlg;
        }
        
        /// <summary>
        /// Each tween helper returns early on a missing or destroyed GameObject and otherwise
        /// passes straight through to uiTool.
        /// </summary>
        public void OnPlayTween(GameObject go, bool forward, string script, string onFinish)
        {
            if (null == (UnityEngine.Object)go)
                return;
            uiTool.PlayTween(go, forward, script, onFinish);
        }
        public void OnTweenTargetPos(GameObject go, GameObject target, Vector3 offset)
        {
            if ((null == (UnityEngine.Object)go) || (null == (UnityEngine.Object)target))
                return;
            uiTool.OnTweenTargetPos(go, target, offset);
        }
        public void OnTweenTargetPos(GameObject go, Vector3 from, Vector3 to)
        {
            if (null == (UnityEngine.Object)go)
                return;
            uiTool.OnTweenTargetPos(go, from, to);
        }

        /// <summary>
        /// Head loads use AssetBundleManager's head queue. Init gives this method and
        /// RemoveHeadTask to uiTool, and a handle from AddHeadTask is cancelled through
        /// RemoveHeadTask with the same callback.
        /// </summary>
        public uint AddHeadTask(string ResName, Action<UnityEngine.Object> onLoadUIFinish)
        {
            return AssetBundleManager.Instance.AddHeadTaskUI(ResName, onLoadUIFinish);
        }

        public void RemoveHeadTask(uint nHandle, Action<UnityEngine.Object> onLoadUIFinish)
        {
            AssetBundleManager.Instance.RemoveHeadTask(nHandle, onLoadUIFinish);
        }

        public void OpenNaverCafe(bool isLeft, int heightPer)
        {
            uiTool.OpenNaverCafe(isLeft, heightPer);
        }
    }
}
