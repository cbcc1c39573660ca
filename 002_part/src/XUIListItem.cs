/*
 * Drives one entry of an NGUI-based list: Init indexes the XUI controls below its transform, and
 * then setters find a control by node name and change its text, sprite, texture, progress,
 * visibility or handlers. There are two indexes. The first is a name dictionary built by
 * FindUIObjects over all descendants except the subtrees of nested list items; GetUIObject, the
 * button setters and _Update use it. The second is a set of per-type lists built by InitUIList
 * from direct children and XUIGroup contents, sorted by node name; most other setters use these.
 * Icon atlases and textures load through XUITool tasks, and the task ids are kept so UnLoad and
 * Clear can cancel them. Drag, press, click and double-click are passed to the parent only when
 * that parent is an XUIList.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Game.Common;
using Game.UI.UICommon;

[AddComponentMenu("XUI/XUIListItem")]
public class XUIListItem : XUIObject, IXUIObject, IXUIListItem
{
    /// <summary>
    /// Init fills this from the direct child "Sprite_Icon" when one exists; otherwise it keeps
    /// whatever was assigned before.
    /// </summary>
    public UISprite m_uiSpriteIcon;
	/// <summary>
	/// Background sprite, found by Init under "Sprite_BG"; SetQuality, SetElement, SetSpriteBack
	/// and SetColor all work on it and return early when it is null.
	/// </summary>
	public UISprite m_uiSpriteBack;
    /// <summary>
    /// Icon texture, picked by Init in this order: "Texture_Icon", then "Text_Icon", then
    /// "Texture", and otherwise the first UITexture found in the hierarchy.
    /// </summary>
    public UITexture m_uiTexture;
    /// <summary>
    /// Rebuilt by Init from every UILabel in the hierarchy and sorted by game object name.
    /// </summary>
    public List<UILabel> m_listUILabel;
    public int m_OffsetX;
    public int m_OffsetY;
    private bool m_bNeedOffsetX;
    private bool m_bNeedOffsetY;
    /// <summary>
    /// Id, DynamicIndex, JustifyID and Index start at -1, and this class only stores them for
    /// callers.
    /// </summary>
    private int m_nId = -1;
    private int m_nDynamicIndex = -1;
    private Vector3 m_localPostion = Vector3.zero;
    private bool m_bNeedRefresh;
    private uint m_nUId;
    private ulong m_nUniqueId; 
    private bool m_bIsCaption;
    /// <summary>
    /// Real time of the last accepted click; OnClick compares it with the next click to detect a
    /// double click.
    /// </summary>
    private float m_fClickTime;
    private UIToggle m_uiCheckbox;
    private UIButton m_uiButton;
    private int m_eDataType;
    private object m_Data;
    /// <summary>
    /// Holds one pending texture load task id, despite its list-like name; 0 means no load is
    /// pending, and IsIconTextureCompalte relies on that.
    /// </summary>
    private uint m_listLoadTaskTexture ;
    private int m_JustifyID = -1;
    private string m_strTexture = string.Empty;
    /// <summary>
    /// Each call to the two-argument SetIconSprite adds an atlas task id here; the ids stay until
    /// UnLoad removes their callbacks and clears the list.
    /// </summary>
    private List<uint> m_listLoadTaskAtlas = new List<uint>();
    /// <summary>
    /// Sprite name used by OnLoadAtlasFinished. Only the latest request is kept, so every pending
    /// atlas callback applies that same name.
    /// </summary>
    private string m_spriteNameCached = string.Empty;
    public string m_strTipText = string.Empty;

    /// <summary>
    /// Per-type control lists. Init replaces them with new lists, InitUIList fills them, and they
    /// are then sorted by node name, which makes index-based access follow alphabetical order.
    /// </summary>
    private List<IXUILabel> m_listXUILabel = new List<IXUILabel>();
    private List<IXUIButton> m_listXUIButton = new List<IXUIButton>();
    private List<IXUISprite> m_listXUISprite = new List<IXUISprite>();
    private List<IXUIPicture> m_listXUIPicture = new List<IXUIPicture>();
    private List<IXUIProgress> m_listXUIProgress = new List<IXUIProgress>();
    private List<IXUICheckBox> m_listXUICheckBox = new List<IXUICheckBox>();
    private List<IXUIList> m_listXUIList = new List<IXUIList>();
    /// <summary>
    /// Every XUIObject below this item except the item itself. UnLoad and IsMouseIn walk it, and
    /// UnLoad empties it until Init runs again.
    /// </summary>
    private List<XUIObject> m_listXUIObject = new List<XUIObject>();
    private List<IXUIGroup> m_listXUIGroup = new List<IXUIGroup>();
    private List<IXUIHtml> m_listXUIHtml = new List<IXUIHtml>();
    /// <summary>
    /// When false, OnClick and OnDoubleClick do nothing; SetEnable is the only place that changes
    /// it.
    /// </summary>
    private bool m_bEnable = true;

    public int m_nIndex = -1;

    /// <summary>
    /// Returns the extents, meaning half the width and height, of the widget bounds relative to
    /// this transform; widgets 100 by 40 in size give (50, 20).
    /// </summary>
    public override Vector2 RelativeSize
    {
        get
        {
            Vector2 retSize = new Vector2();
            Bounds tmpBound = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
            retSize.x = tmpBound.extents.x;
            retSize.y = tmpBound.extents.y;
            return retSize;
        }
    }

    public int Index { get { return m_nIndex; } set { m_nIndex = value; } }
    public int Id { get { return m_nId; } set { m_nId = value; } }
    public uint UId { get { return m_nUId; } set { m_nUId = value; } }
    public ulong UniqueId { get { return m_nUniqueId; } set { m_nUniqueId = value; } }
    public int DynamicIndex { get { return m_nDynamicIndex; } set { m_nDynamicIndex = value; } }
    public Vector3 LocalPostion { get { return m_localPostion; } set { m_localPostion = value; } }
    public bool IsCaption { get { return m_bIsCaption; } set { m_bIsCaption = value; } }
    public int DataType { get { return m_eDataType; } set { m_eDataType = value; } }
    public object Data { get { return m_Data; } set { m_Data = value; } }

    /// <summary>
    /// Local scale of the background sprite, or Vector3.zero when there is no background.
    /// </summary>
    public Vector3 BackgroundScale
    {
        get
        {
            if (null != m_uiSpriteBack)
            {
                return m_uiSpriteBack.transform.localScale;
            }
            return Vector3.zero;
        }
    }

    public int OffsetX { get { return m_OffsetX; } set { m_OffsetX = value; } }
    public int OffsetY { get { return m_OffsetY; } set { m_OffsetY = value; } }

    public bool NeedOffsetX { get { return m_bNeedOffsetX; } set { m_bNeedOffsetX = value; } }
    public bool NeedOffsetY { get { return m_bNeedOffsetY; } set { m_bNeedOffsetY = value; } }

    public int JustifyID { get { return m_JustifyID; } set { m_JustifyID = value; } }
    public bool NeedRefresh { get { return m_bNeedRefresh; } set { m_bNeedRefresh = value; } }

    public List<IXUILabel> Labels { get { return m_listXUILabel; } }
    public List<IXUIButton> Buttons { get { return m_listXUIButton; } }
    public List<IXUISprite> Sprites { get { return m_listXUISprite; } }
    public List<IXUIPicture> Pictures { get { return m_listXUIPicture; } }
    public List<IXUIProgress> Progresss { get { return m_listXUIProgress; } }
    public List<IXUICheckBox> CheckBox { get { return m_listXUICheckBox; } }
    public List<IXUIList> Lists { get { return m_listXUIList; } }
    public List<IXUIGroup> Groups { get { return m_listXUIGroup; } }
    public List<IXUIHtml> Htmls { get { return m_listXUIHtml; } }

    /// <summary>
    /// Removes the pending texture callback and every atlas callback so that late loads no longer
    /// touch this item, then unloads each child XUIObject and empties that list. A second call
    /// before Init will not reach the children again.
    /// </summary>
    public override void UnLoad()
    {
        CancelTextureLoad();
        foreach (uint i in m_listLoadTaskAtlas)
        {
            XUITool.Instance.RemoveLoadTask(i, this.OnLoadAtlasFinished);
        }
        m_listLoadTaskAtlas.Clear();

        foreach (XUIObject child in m_listXUIObject)
        {
            child.UnLoad();
        }
        m_listXUIObject.Clear();
    }

    /// <summary>
    /// Size of the BoxCollider on this object with z dropped, or zero when there is none.
    /// </summary>
    public Vector2 GetSize()
    {
        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();
        if (col == null)
        {
            return Vector2.zero;
        }
        return col.size;
    }

    /// <summary>
    /// Maps a bare node name, not a path, to the first XUIObjectBase found with that name;
    /// GetUIObject reads it.
    /// </summary>
    private Dictionary<string, XUIObjectBase> m_dicPath2ChildUIObject = new Dictionary<string, XUIObjectBase>();
    private List<XUIObjectBase> m_ChildUIObject = new List<XUIObjectBase>();
    /// <summary>
    /// Must run before the setters. It finds the icon, indexes the children, initializes the
    /// dictionary children, builds the typed lists and then finds the background, the texture and
    /// the toggle.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Transform uiSpriteIconObj = this.gameObject.transform.FindChild("Sprite_Icon");
        if (null != uiSpriteIconObj)
        {
            m_uiSpriteIcon = uiSpriteIconObj.GetComponent<UISprite>();
        }

        m_dicPath2ChildUIObject.Clear();
        m_ChildUIObject.Clear();
        // Fills m_dicPath2ChildUIObject directly; the dictionary is cleared just above, so
        // repeated Init calls do not keep stale entries.
        FindUIObjects(this.transform, ref m_dicPath2ChildUIObject, "");

        // Any child without a parent is given this item as parent before its Init runs, and each
        // child copies this item's ScriptState after its own Init.
        foreach (var obj in m_dicPath2ChildUIObject.Values)
        {
            if (obj.parent == null)
                obj.parent = this;
            m_ChildUIObject.Add((XUIObjectBase)obj);
            obj.Init();
            obj.ScriptState = this.ScriptState;
        }

        m_uiButton = this.GetComponent<UIButton>();
        // GetComponentsInChildren includes this object's own components and skips inactive
        // objects.
        m_listUILabel = new List<UILabel>(this.GetComponentsInChildren<UILabel>());
        m_listUILabel.Sort(SortByName);

        m_listXUIObject = new List<XUIObject>(this.GetComponentsInChildren<XUIObject>());
        // GetComponentsInChildren also returned this item, so it is removed here; otherwise UnLoad
        // and IsMouseIn would call back into themselves.
        m_listXUIObject.Remove(this);	

        m_listXUILabel = new List<IXUILabel>();
        m_listXUIGroup = new List<IXUIGroup>();
        m_listXUIButton = new List<IXUIButton>();
        m_listXUISprite = new List<IXUISprite>();
        m_listXUIProgress = new List<IXUIProgress>();
        m_listXUIList = new List<IXUIList>();
        m_listXUIPicture = new List<IXUIPicture>();
        m_listXUICheckBox = new List<IXUICheckBox>();
        m_listXUIHtml = new List<IXUIHtml>();

        // Fills the lists that were just replaced, so controls from an earlier Init do not remain.
        InitUIList(base.transform);

        m_listXUILabel.Sort(SortByName);
        m_listXUIGroup.Sort(SortByName);
        m_listXUIButton.Sort(SortByName);
        m_listXUISprite.Sort(SortByName);
        m_listXUIProgress.Sort(SortByName);
        m_listXUIList.Sort(SortByName);
        m_listXUIPicture.Sort(SortByName);
        m_listXUICheckBox.Sort(SortByName);
        m_listXUIHtml.Sort(SortByName);

        //添加背景
        Transform BGObj = this.gameObject.transform.FindChild("Sprite_BG");       
        if (null != BGObj)
        {
         m_uiSpriteBack = BGObj.GetComponent<UISprite>();
        }

        // Transform.FindChild looks only at direct children for a plain name like these.
        Transform texture = this.gameObject.transform.FindChild("Texture_Icon");
        if (null == texture)                                                                    
        {
            texture = this.gameObject.transform.FindChild("Text_Icon");
        }

        if (null == texture)
        {
            texture = this.gameObject.transform.FindChild("Texture");
        }        
        if (null != texture)
        {
            m_uiTexture = texture.GetComponent<UITexture>();
        }
        else
        {
            // The fallback may find a UITexture on this object itself or on any active descendant.
            m_uiTexture = this.transform.GetComponentInChildren<UITexture>();
        }

        // Taken only from this object itself; SetEnableSelect and SetCheck do nothing when it is
        // absent.
        m_uiCheckbox = this.GetComponent<UIToggle>();
    }

    //获得所有XUI控件，以节点名作为控件名

    public void InitUIList(Transform t)
    {
        // Looks only at the direct children of t and goes deeper only through XUIGroup children,
        // so controls under any other node are not listed. One child with several XUI components
        // goes into each matching list.
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);

            // Each control's Name is set to its node name here, and the name-based setters below
            // match on it.
            XUILabel tmpXUILabel = child.GetComponent<XUILabel>();
            if (null != tmpXUILabel)
            {
                tmpXUILabel.Name = tmpXUILabel.gameObject.name;
                m_listXUILabel.Add(tmpXUILabel);
            }

            XUIButton tmpXUIButton = child.GetComponent<XUIButton>();
            if (null != tmpXUIButton)
            {
                tmpXUIButton.Name = tmpXUIButton.gameObject.name;
                m_listXUIButton.Add(tmpXUIButton);
            }

            XUIPicture tmpXUIPicture = child.GetComponent<XUIPicture>();
            if (null != tmpXUIPicture)
            {
                tmpXUIPicture.Name = tmpXUIPicture.gameObject.name;
                m_listXUIPicture.Add(tmpXUIPicture);
            }

            XUISprite tmpXUISprite = child.GetComponent<XUISprite>();
            if (null != tmpXUISprite)
            {
                tmpXUISprite.Name = tmpXUISprite.gameObject.name;
                m_listXUISprite.Add(tmpXUISprite);
            }

            XUIProgress tmpXUIProgress = child.GetComponent<XUIProgress>();
            if (null != tmpXUIProgress)
            {
                tmpXUIProgress.Name = tmpXUIProgress.gameObject.name;
                m_listXUIProgress.Add(tmpXUIProgress);
            }

            XUIList tmpXUIList = child.GetComponent<XUIList>();
            if (null != tmpXUIList)
            {
                tmpXUIList.Name = tmpXUIList.gameObject.name;
                m_listXUIList.Add(tmpXUIList);
            }

            XUICheckBox tmpXUICheckBox = child.GetComponent<XUICheckBox>();
            if (null != tmpXUICheckBox)
            {
                tmpXUICheckBox.Name = tmpXUICheckBox.gameObject.name;
                m_listXUICheckBox.Add(tmpXUICheckBox);
            }

            XUIHtml tmpXUIHtml = child.GetComponent<XUIHtml>();
            if (null != tmpXUIHtml)
            {
                tmpXUIHtml.Name = tmpXUIHtml.gameObject.name;
                m_listXUIHtml.Add(tmpXUIHtml);
            }

            XUIGroup tmpXUIGroup = child.GetComponent<XUIGroup>();
            if (null != tmpXUIGroup)
            {
                tmpXUIGroup.Name = tmpXUIGroup.gameObject.name;
                m_listXUIGroup.Add(tmpXUIGroup);

                // Recursion lets controls inside a group be found by name as if they were direct
                // children; the group itself is listed as well.
                InitUIList(tmpXUIGroup.transform);
            }
        }
    }

    /// <summary>
    /// Changes only the sprite name and keeps the current atlas; it does nothing when there is no
    /// icon or the name is already set.
    /// </summary>
    public void SetIconSprite(string strSprite)
    {
        if (null != m_uiSpriteIcon && strSprite != m_uiSpriteIcon.spriteName)
        {
            m_uiSpriteIcon.spriteName = strSprite;
        }
    }

    /// <summary>
    /// Loads the atlas asynchronously and then applies the sprite. Without an icon nothing is
    /// queued, and the name is not cached.
    /// </summary>
    public void SetIconSprite(string strSprite, string strAtlas)
    {
        if (null != m_uiSpriteIcon)
        {
            uint uTask = XUITool.Instance.AddLoadTask(strAtlas, this.OnLoadAtlasFinished, false);
            m_listLoadTaskAtlas.Add(uTask);
            m_spriteNameCached = strSprite;
        }
    }

    /// <summary>
    /// Assigns the loaded atlas and the cached sprite name. A result that is not a UIAtlas logs an
    /// error and leaves the icon unchanged.
    /// </summary>
    void OnLoadAtlasFinished(Object obj)
    {
        UIAtlas uiAtlas = obj as UIAtlas;
        if (null == uiAtlas)
        {
            Debug.LogError("null == uiAtlas");
            return;
        }

        m_uiSpriteIcon.atlas = uiAtlas;
        m_uiSpriteIcon.spriteName = m_spriteNameCached;
    }

    /// <summary>
    /// Flips the icon texture horizontally by setting the sign of x scale while keeping its size; x
    /// = 2 becomes -2 when mirroring and 2 again when not. Returns false without a texture.
    /// </summary>
    public bool SetIconTextureMirror(bool bMirror)
    {
        if (null != m_uiTexture)
        {
            Vector3 sc = m_uiTexture.gameObject.transform.localScale;
            if (bMirror)
            {
                sc.x = -1.0f * System.Math.Abs(sc.x);
            }
            else
            {
                sc.x = 1.0f * System.Math.Abs(sc.x);
            }
            m_uiTexture.gameObject.transform.localScale = sc;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the callback of the pending load so a stale texture cannot replace a newer one, then
    /// marks that no load is pending.
    /// </summary>
    private void CancelTextureLoad()
    {
        if (m_listLoadTaskTexture > 0)
        {
            XUITool.Instance.RemoveLoadTask(m_listLoadTaskTexture, this.OnLoadTextureFinished);
            m_listLoadTaskTexture = 0;
        }
    }

    /// <summary>
    /// Does nothing when the name matches the last request; Clear resets that name, so the same
    /// texture can be loaded again afterwards. The previous load is cancelled before a new one
    /// starts.
    /// </summary>
    public void SetIconTexture(string strTexture)
    {
        if (null != m_uiTexture && m_strTexture != strTexture)
        {
            m_strTexture = strTexture;
            CancelTextureLoad();
            if (strTexture.Length > 0)
            {
                // Names containing "playerimage" go through AddLoadHeadTask; all others use
                // AddLoadTask with false as the third argument.
                if (strTexture.Contains("playerimage"))
                {
                    m_listLoadTaskTexture = XUITool.Instance.AddLoadHeadTask(strTexture, this.OnLoadTextureFinished);
                }
                else
                {
                    m_listLoadTaskTexture = XUITool.Instance.AddLoadTask(strTexture, this.OnLoadTextureFinished, false);
                }
            }
            else
            {
                // With an empty name the texture is cleared. The previous task has already been
                // removed above.
                m_uiTexture.mainTexture = null;
            }
        }
    }

    /// <summary>
    /// Same flow as SetIconTexture except that every name goes through AddLoadTask with true as the
    /// third argument, including names with "playerimage".
    /// </summary>
    public void SetIconTextureImmediate(string strTexture)
    {
        if (null != m_uiTexture && m_strTexture != strTexture)
        {
            m_strTexture = strTexture;
            CancelTextureLoad();
            if (strTexture.Length > 0)
            {
                m_listLoadTaskTexture = XUITool.Instance.AddLoadTask(strTexture, this.OnLoadTextureFinished, true);
            }
            else
            {
                m_uiTexture.mainTexture = null;
            }
        }
    }

    /// <summary>
    /// True when no texture was requested or the requested one has arrived; false while a task id
    /// is still pending for a non-empty name.
    /// </summary>
    public bool IsIconTextureCompalte()
    {
        if (m_strTexture.Length > 0)
        {
            if (m_listLoadTaskTexture <= 0)
                return true;
        }
        else
        {
            return true;
        }
        return false;
    }

    public void SetIconTextureAlpha(float alpha)
    {
        if (null != m_uiTexture)
        {
            m_uiTexture.alpha = alpha;
        }
    }
    /// <summary>
    /// Reports gray only for pure black, the color set by SetIconTextureGray(true); the Color.gray
    /// used by SetEnable(false) is not reported.
    /// </summary>
    public bool IsTextureGray()
    {
        if (null == m_uiTexture)
            return false;

        if (m_uiTexture.color == Color.black)
        {
            return true;
        }
        return false;
    }

    public void SetIconTextureGray(bool IsGray)
    {
        if (null != m_uiTexture)
        {
            if (IsGray)
                m_uiTexture.color = Color.black;
            else
                m_uiTexture.color = Color.white;
        }
    }

    /// <summary>
    /// Resets the item for reuse: it drops the data, hides and empties the icon texture, clears the
    /// texture name and every picture, and blanks every label. The steps before UnLoad depend on
    /// the typed lists and the icon texture that Init set up.
    /// </summary>
    public void Clear()
    {
        DataType = 0;
        Data = null;
        if (null != m_uiTexture)
        {
            m_uiTexture.enabled = false;
            m_uiTexture.mainTexture = null;
        }
        m_strTexture = string.Empty;
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            uiPicture.Clear();
        }
        if (null != m_listXUILabel)
        {
            foreach (IXUILabel labels in m_listXUILabel)
            {
                labels.SetText(string.Empty);
            }
        }

        // A negative quality pushes the background far along z instead of deactivating it.
        SetQuality(-1);
        // Runs last, so the pending loads are cancelled and the child list is emptied after the
        // visible state has been reset.
        UnLoad();
    }

     /// <summary>
     /// Callback for texture tasks. A null result returns early and leaves the task id set, so
     /// IsIconTextureCompalte keeps returning false for that name.
     /// </summary>
     void OnLoadTextureFinished(Object obj)
    {
        if (null == obj)
            return;

        m_listLoadTaskTexture = 0;
        Texture uiTexture = obj as Texture;
        if (null != uiTexture && null != m_uiTexture)
        {
            // Re-enables the texture, because Clear disables it.
            m_uiTexture.enabled = true;
            m_uiTexture.mainTexture = uiTexture;
        }
    }

    /// <summary>
    /// Affects only the UIToggle and UIButton on this object itself, not those on child controls.
    /// </summary>
    public void SetEnableSelect(bool bEnable)
    {
        if (null != m_uiCheckbox)
            m_uiCheckbox.enabled = bEnable;
        if (null != m_uiButton)
            m_uiButton.isEnabled = bEnable;
    }

    /// <summary>
    /// Also tints the icon texture, white when enabled and gray when disabled, and records the flag
    /// that gates clicks.
    /// </summary>
    public void SetEnable(bool bEnable)
    {
        SetEnableSelect(bEnable);

        if (null != m_uiTexture)
        {
            m_uiTexture.color = bEnable ? Color.white : Color.gray;
        }

        m_bEnable = bEnable;
    }

    public void SetCheck(bool bcheck)
    {
        if (null != m_uiCheckbox)
        {
            m_uiCheckbox.isChecked = bcheck;
        }
    }

    /// <summary>
    /// Drag and press events are passed on only when the parent is an XUIList; under any other
    /// parent they are dropped.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        XUIList xuiParent = parent as XUIList;
        if (null != xuiParent)
        {
            xuiParent.OnDrag(this, delta);
        }
    }

    public void OnPress(bool isPressed)
    {
        XUIList xuiParent = parent as XUIList;
        if (null != xuiParent)
        {
            xuiParent.OnPress(this, isPressed);
        }
    }

    /// <summary>
    /// Clicks are ignored while the "Dlg_ScreenBox" dialog is visible or the item is disabled, and
    /// an ignored click does not update the click time.
    /// </summary>
    void OnClick()
    {
        if (Singleton<UIManager>.singleton.IsVisible("Dlg_ScreenBox"))
        {
            return;
        }

        if (!m_bEnable)
            return;
        float time = Time.realtimeSinceStartup;
        XUIList xuiParent = parent as XUIList;
        if (null != xuiParent)
        {
            // The parent receives the single click first, even when this click also completes a
            // double click.
            xuiParent.OnClick(this);
        }
        // A click within 0.25 s of the previous accepted click counts as a double click. Clicks at
        // 10.00 and 10.20 give one, since 10.25 > 10.20. A third click at 10.40 gives another,
        // because the time was updated to 10.20.
        if (m_fClickTime + 0.25f > time)
        {
            OnDoubleClick();
        }
        m_fClickTime = time;
    }

    /// <summary>
    /// Checks the enable flag again and passes the double click to an XUIList parent.
    /// </summary>
    void OnDoubleClick()
    {
        if (!m_bEnable)
            return;
        XUIList xuiParent = parent as XUIList;
        if (null != xuiParent)
        {
            xuiParent.OnDoubleClick(this);
        }
    }

    /// <summary>
    /// Only stores the text in m_strTipText.
    /// </summary>
    public void SetTip(string strTip)
    {
        m_strTipText = strTip;
    }

    /// <summary>
    /// Tints the background sprite only; nothing happens without a background.
    /// </summary>
    public void SetColor(Color color)
    {
        if (this.m_uiSpriteBack != null)
        {
            m_uiSpriteBack.color = color;
        }
    }

    /// <summary>
    /// The index counts XUI labels in name order; with labels "Label_A" and "Label_B", index 1 sets
    /// "Label_B". An index at or above the count returns without changes.
    /// </summary>
    public void SetTextByIndex(int unIndex, string strText)
    {
        if (null == m_listUILabel)
        {
            return;
        }

        if (m_listXUILabel.Count <= unIndex)
        {
            return;
        }

        m_listXUILabel[unIndex].SetText(strText);
    }

    /// <summary>
    /// Name-based setters like this scan one typed list, change the first control whose Name equals
    /// strID exactly and return true, or return false when none matches.
    /// </summary>
    public bool SetSprite(string strID, string strName)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetSprite(strName);
                return true;
            }
        }
        return false;
    }

    public string GetSpriteName(string strID)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                // Returns an empty string when no sprite has that name.
                return uiSprite.spriteName;
            }
        }
        return string.Empty;
    }

    public bool SetProgress(string strID, float fVal)
    {
        foreach (IXUIProgress uiProgress in m_listXUIProgress)
        {
            if (uiProgress.Name.Equals(strID))
            {
                uiProgress.value = fVal;
                return true;
            }
        }
        return false;
    }

    public bool SetProgress(string strID, bool bVisiable)
    {
        foreach (IXUIProgress uiProgress in m_listXUIProgress)
        {
            if (uiProgress.Name.Equals(strID))
            {
                uiProgress.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    public bool SetProgress(string strID, float fVal, bool bVisiable)
    {
        foreach (IXUIProgress uiProgress in m_listXUIProgress)
        {
            if (uiProgress.Name.Equals(strID))
            {
                uiProgress.value = fVal;
                uiProgress.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The button setters look up controls through GetUIObject, so they reach buttons anywhere
    /// under the item except inside nested list items, not only those in the typed button list.
    /// </summary>
    public bool SetButton(string strID, bool bVisible)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetVisible(bVisible);
            return true;
        }
        return false;
    }

    public bool SetButtonCaptionRegClick(string strID, string strCaption, string ClickHandler,bool bVisable)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetCaption(strCaption);
            xuiButton.RegisterClickEventHandler(ClickHandler);
            xuiButton.SetVisible(bVisable);
            return true;
        }
        return false;
    }

    public bool SetButtonCaptionRegClick(string strID, string strCaption, string ClickHandler)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetCaption(strCaption);
            xuiButton.RegisterClickEventHandler(ClickHandler);
            return true;
        }
        return false;
    }

    public bool SetButtonEnabelBG(string strID, bool bEnable, bool bEnableBg, string strTip)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetEnableBG(bEnable, bEnableBg);
            xuiButton.SetClickTip(strTip);
        }
        return false;
    }

    public bool SetButtonEnabel(string strID, bool bVar)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetEnable(bVar);
        }
        return false;
    }

    public bool SetButtonCaption(string strID, string strCaption)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.SetCaption(strCaption);
        }
        return false;
    }

    //对按钮重新注册响应函数
    public bool SetButtonRegClick(string strID, string ClickHandler)
    {
        IXUIButton xuiButton = GetUIObject(strID) as IXUIButton;
        if (null != xuiButton)
        {
            xuiButton.RegisterClickEventHandler(ClickHandler);
        }
        return false;
    }

    //对精灵重新注册响应函数
    public bool SetSpriteRegClick(string strID, string ClickHandler)
    {
        // Found through the name dictionary like the buttons, not through the typed sprite list
        // that SetSprite uses.
        IXUISprite xuiSprite = GetUIObject(strID) as IXUISprite;
        if (null != xuiSprite)
        {
            xuiSprite.RegisterSpriteClickEventHandler(ClickHandler);
        }
        return false;
    }

    public bool SetSpriteRegPress(string strID, string PressHandler)
    {
        IXUISprite xuiSprite = GetUIObject(strID) as IXUISprite;
        if (null != xuiSprite)
        {
            xuiSprite.RegisterSpritePressEventHandler(PressHandler);
        }
        return false;
    }

    public bool SetSprite(string strID, bool bVisiable)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same lookup as SetSprite but calls SetVisibleCheck instead of SetVisible.
    /// </summary>
    public bool SetSpriteCheck(string strID, bool bVisiable)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetVisibleCheck(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same lookup but calls SetVisibleSound.
    /// </summary>
    public bool SetSpriteSound(string strID, bool bVisiable)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetVisibleSound(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// False both when the sprite is hidden and when no sprite has that name.
    /// </summary>
    public bool IsSpriteVisable(string strID)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                return uiSprite.IsVisible();
            }
        }
        return false;
    }

    public bool SetSprite(string strID, string strName, bool bVisiable)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetSprite(strName);
                uiSprite.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    public bool SetSpriteColor(string strID, Color color)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.Color = color;
                return true;
            }
        }
        return false;
    }

    public bool SetSpriteAnim(string strID, string strAnim)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                uiSprite.SetSpriteAnimName(strAnim);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same sign-only flip as SetIconTextureMirror, applied to the named picture; the magnitude of
    /// x scale is kept.
    /// </summary>
    public bool SetTextureMirror(string strID, bool bMirror)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                Vector3 sc = uiPicture.gameObject.transform.localScale;
                if (bMirror)
                {
                    sc.x = -1.0f * System.Math.Abs(sc.x);
                }
                else
                {
                    sc.x = 1.0f * System.Math.Abs(sc.x);
                }
                uiPicture.gameObject.transform.localScale = sc;
                return true;
            }
        }
        return false;
    }

    public bool SetTexture(string strID, string strTexture)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTexture(strTexture);
                return true;
            }
        }
        return false;
    }

    public bool SetTextureImmediate(string strID, string strTexture)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTextureImmediate(strTexture);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when every picture reports its texture complete, and also when there are no
    /// pictures.
    /// </summary>
    public bool IsTextureCompalte()
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (!uiPicture.IsTextureCompalte())
            {
                return false;
            }
        }
        return true;
    }

    public bool SetTexture(string strID, string strTexture, bool bVisiable)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTexture(strTexture);
                uiPicture.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    public bool SetTextureImmediate(string strID, string strTexture, bool bVisiable)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTextureImmediate(strTexture);
                uiPicture.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    public bool SetTexture(string strID, Texture texture, bool bVisiable)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTexture(texture);
                uiPicture.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The texture request comes before the color and the visibility change.
    /// </summary>
    public bool SetTextureImmediate(string strID, string strTexture, bool bVisiable, Color color)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTextureImmediate(strTexture);
                uiPicture.Color = color;
                uiPicture.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    public bool SetTexture(string strID, string strTexture, bool bVisiable, Color color)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTexture(strTexture);
                uiPicture.Color = color;
                uiPicture.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hands the material to the picture's SetTextureMaterial.
    /// </summary>
    public bool SetTextureMask(string strID, Material mat)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.SetTextureMaterial(mat);
                return true;
            }
        }
        return false;
    }

    //对图片重新注册响应函数
    public bool SetTextureRegClick(string strID, string ClickHandler)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                uiPicture.RegisterPictureClickEventHandler(ClickHandler);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The label setters scan the sorted label list from InitUIList, so labels outside direct
    /// children and groups are not reached by name here.
    /// </summary>
    public bool SetText(string strID, string strText, bool bVisable)
    {
        foreach (IXUILabel uiLabel in m_listXUILabel)
        {
            if (uiLabel.Name.Equals(strID))
            {
                uiLabel.SetText(strText);
                uiLabel.SetVisible(bVisable);
                return true;
            }
        }
        return false;
    }

    public bool SetText(string strID, bool bVisable)
    {
        foreach (IXUILabel uiLabel in m_listXUILabel)
        {
            if (uiLabel.Name.Equals(strID))
            {
                uiLabel.SetVisible(bVisable);
                return true;
            }
        }
        return false;
    }

    public bool SetText(string strID, string strText)
    {
        foreach (IXUILabel uiLabel in m_listXUILabel)
        {
            if (uiLabel.Name.Equals(strID))
            {
                uiLabel.SetText(strText);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the text before the color, on the first label with a matching name.
    /// </summary>
    public bool SetText(string strID, string strText, Color color)
    {
        foreach (IXUILabel uiLabel in m_listXUILabel)
        {
            if (uiLabel.Name.Equals(strID))
            {
                uiLabel.SetText(strText);
                uiLabel.Color = color;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A quality of 0 or more brings the background back to z = 0 and names the sprite
    /// "equipquality" plus the number, so 3 gives "equipquality3". A negative value moves it to z =
    /// -1000000 and keeps it active.
    /// </summary>
    public void SetQuality(int nQuality)
    {
        if (null == m_uiSpriteBack)
            return;

        if (nQuality >= 0)
        {
            Vector3 postion = m_uiSpriteBack.gameObject.transform.localPosition;
            postion.z = 0;
            m_uiSpriteBack.gameObject.transform.localPosition = postion;
            string str = string.Format("{0}{1}", "equipquality", nQuality);
            // Assigns only when the name differs.
            if (str != m_uiSpriteBack.spriteName)
            {
                m_uiSpriteBack.spriteName = str;
            }
        }
        else
        {
            Vector3 postion = m_uiSpriteBack.gameObject.transform.localPosition;
            postion.z = -1000000.0f;
            m_uiSpriteBack.gameObject.transform.localPosition = postion;
        }
    }

    /// <summary>
    /// Maps 1 to 5 onto "fire", "water", "wind", "light" and "dark"; 0 or any larger value gives
    /// "invalid". A negative value deactivates the background, and z is left as it is.
    /// </summary>
    public void SetElement(int nElement)
    {
        if (null == m_uiSpriteBack)
            return;

        if (nElement >= 0)
        {
            string strTmp = "invalid";
            switch (nElement)
            {
                case 1:
                    strTmp = "fire";
                    break;
                case 2:
                    strTmp = "water";
                    break;
                case 3:
                    strTmp = "wind";
                    break;
                case 4:
                    strTmp = "light";
                    break;
                case 5:
                    strTmp = "dark";
                    break;
            }
            if (strTmp != m_uiSpriteBack.spriteName)
            {
                m_uiSpriteBack.spriteName = strTmp;
            }
            m_uiSpriteBack.gameObject.SetActive(true);
        }
        else
        {
            m_uiSpriteBack.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes both ways of hiding the background, deactivation by SetElement and the z push by
    /// SetQuality, and then sets the given sprite name.
    /// </summary>
    public void SetSpriteBack(string strName)
    {
        if (null == m_uiSpriteBack)
            return;

        m_uiSpriteBack.gameObject.SetActive(true);
        Vector3 postion = m_uiSpriteBack.gameObject.transform.localPosition;
        postion.z = 0;
        m_uiSpriteBack.gameObject.transform.localPosition = postion;
        if (strName != m_uiSpriteBack.spriteName)
        {
            m_uiSpriteBack.spriteName = strName;
        }
    }

    /// <summary>
    /// Matches only groups that are direct children or nested in other groups, as collected by
    /// InitUIList.
    /// </summary>
    public bool SetGroup(string strID, bool bVisiable)
    {
        foreach (IXUIGroup uiGroup in m_listXUIGroup)
        {
            if (uiGroup.Name.Equals(strID))
            {
                uiGroup.SetVisible(bVisiable);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Passes false as the second argument of SetHtmlText.
    /// </summary>
    public bool SetHtmlText(string strID, string text)
    {
        foreach (IXUIHtml uiHtml in m_listXUIHtml)
        {
            if (uiHtml.Name.Equals(strID))
            {
                uiHtml.SetHtmlText(text, false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets x and y scale to the same value and keeps z; 0.5 halves the picture only if it was at
    /// scale 1.
    /// </summary>
    public bool SetTextureScale(string strID, float scale)
    {
        foreach (IXUIPicture uiPicture in m_listXUIPicture)
        {
            if (uiPicture.Name.Equals(strID))
            {
                Vector3 tmp = uiPicture.gameObject.transform.localScale;
                tmp.x = scale;
                tmp.y = scale;
                uiPicture.gameObject.transform.localScale = tmp;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Changes only the y scale of the matching sprite; x and z keep their values.
    /// </summary>
    public bool SetSpriteScale(string strID, float scale)
    {
        foreach (IXUISprite uiSprite in m_listXUISprite)
        {
            if (uiSprite.Name.Equals(strID))
            {
                Vector3 tmp = uiSprite.gameObject.transform.localScale;
                tmp.y = scale;
                uiSprite.gameObject.transform.localScale = tmp;
                return true;
            }            
        }
        return false;
    }

    /// <summary>
    /// Moves the label's local y to half the height added by scaling the cell: scale 1.5 with
    /// cellHeight 40 gives y = 10, and scale 1 gives 0. The x and z coordinates are kept.
    /// </summary>
    public bool SetLabelScale(string strID, float scale, float cellHeight)
    {
        foreach (IXUILabel uiLable in m_listXUILabel)
        {
            if (uiLable.Name.Equals(strID))
            {
                Vector3 tmp = uiLable.gameObject.transform.localPosition;

                tmp.y = (scale - 1) * cellHeight / 2;

                uiLable.gameObject.transform.localPosition = tmp;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Updates the dictionary children collected by Init after the base update, so controls inside
    /// nested list items are not updated from here.
    /// </summary>
    public override void _Update()
    {
        base._Update();

        for (int i = 0; i < m_ChildUIObject.Count; ++i )
        {
            m_ChildUIObject[i]._Update();
        }
    }

    /// <summary>
    /// True when the pointer is over this item or over any XUIObject descendant still in
    /// m_listXUIObject; after UnLoad only the item itself is checked.
    /// </summary>
    public override bool IsMouseIn()
    {
        if (base.IsMouseIn())
        {
            return true;
        }

        foreach (XUIObject child in m_listXUIObject)
        {
            if (child.IsMouseIn())
            {
                return true;
            }
        }
        return false;
    }

    // 通过名字获得UI元素

    public override IXUIObject GetUIObject(string strName)
    {
        // A null or empty name returns null without a lookup.
        if (string.IsNullOrEmpty(strName))
        {
            return null;
        }

        XUIObjectBase obj = null;

        // Looks up the bare node name, so "Btn_OK" matches at any depth, and the first object
        // indexed under that name wins.
        m_dicPath2ChildUIObject.TryGetValue(strName, out obj);

        if (null != obj)
            return obj as IXUIObject;

        return null;
    }

    //递归地将该XUIListItem中所有子节点元素存入字典中，key为节点的名字
    private void FindUIObjects(Transform trans, ref Dictionary<string, XUIObjectBase> dicNameToChild, string strPath)
    {
        // The path is built but the dictionary key below is the bare child name, so nodes with the
        // same name at different depths share a key.
        if (strPath == null)
        {
            strPath = string.Empty;
        }

        if (strPath.Length > 0)
        {
            strPath += "/";
        }

        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform child = trans.GetChild(i);

            XUIObjectBase xuiObj = child.GetComponent<XUIObjectBase>();

            if (null != xuiObj)
            {

                // Nested list items are skipped together with their whole subtree, because
                // continue also skips the recursive call below; their controls belong to their own
                // Init.
                if (xuiObj.GetType().GetInterface("IXUIListItem") != null)
                {
                    continue;
                }

                // The first object found in depth-first child order keeps the name, and later ones
                // with the same name are not indexed.
                if (!(m_dicPath2ChildUIObject.ContainsKey(child.name)))
                {
                    m_dicPath2ChildUIObject[child.name] = xuiObj;
                }
            }

            // Recurses into each child whether or not it has an XUI component, so controls under
            // plain nodes are still found.
            FindUIObjects(child, ref dicNameToChild, strPath + child.name);
        }
    }

    /// <summary>
    /// Orders by game object name with string.Compare, a culture-sensitive comparison; the
    /// Component overload sorts the UILabel list the same way.
    /// </summary>
    public static int SortByName(IXUIObject a, IXUIObject b)
    {
        return string.Compare(a.gameObject.name, b.gameObject.name);
    }

    public static int SortByName(Component a, Component b)
    {
        return string.Compare(a.gameObject.name, b.gameObject.name);
    }

};
