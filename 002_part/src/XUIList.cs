/*
 * Manages an NGUI list made of XUIListItem children laid out by a sibling UIGrid or UITable,
 * optionally centred by UICenterOnChild. Init must run first: it caches those components and
 * rebuilds m_uiListItems, either from existing children or, in dynamic-prefab mode, by computing
 * how many grid lines fit the parent scroll view's panel. AddListItem instantiates prefabs under
 * the list and gives each item a zero-padded name and an Index equal to its list position, or 1000
 * plus the caption index for captions. The RefreshPrefabList variants resize a pool of recycled
 * items, and the grid calls back OnDynamic to fill each one with data. Select, press, drag,
 * dynamic and slide events go to registered C# delegates and to script functions looked up as
 * "__On" + object name + suffix, and XUITool.IsEventProcessed records whether any handler returned
 * true.
 */
using System.Collections.Generic;
using Game.UI.UICommon;
using UnityEngine;

[AddComponentMenu("XUI/XUIList")]
public class XUIList : XUIObject, IXUIObject, IXUIList
{
  /// <summary>
  /// Set to true by RegisterListTipGenerator.
  /// </summary>
  public bool ShowTip;
  public GameObject m_prefabListItem;
  public GameObject m_prefabListItemCaption;
  /// <summary>
  /// When true, Init sizes the grid for recycled items instead of treating the children as a fixed
  /// list.
  /// </summary>
  public bool DynamicPrefab;
  /// <summary>
  /// With DynamicPrefab, means the pooled items already exist as children, so Init collects them
  /// and the refresh methods do not create them.
  /// </summary>
  public bool PreAddPrefab;
  /// <summary>
  /// Latches after the first refresh in PreAddPrefab mode so that the initial bounds reset, scroll
  /// reset and hiding run only once.
  /// </summary>
  private bool InitPrefab;
  private ListOnSelectEventHandler m_delegateOnSelect;
  private ListOnDoubleClickEventHandler m_eventHandlerOnDoubleClick;
  private ListOnClickEventHandler m_eventHandlerOnClick;
  private ListOnDynamicEventHandler m_eventHandlerOnDynamic;
  private XUIListItem m_uiListItemSelected;
  private UIGrid m_uiGrid;
  private UITable m_uiTable;
  private UICenterOnChild m_uiCenterOnChild;
  /// <summary>
  /// Script function name that replaces the default "__On&lt;name&gt;Select" when not null.
  /// </summary>
  private string m_strOnSelect;
  private string m_strOnDynamic;
  private AppendTips m_eventHandlerAppendTips;
  private AppendButtons m_eventHandlerAppendButtons;
  private ListOnRepositionEventHandler m_eventHandlerOnReposition;
  private ListOnRecenterFinished m_recenterFinishedHandler;
  /// <summary>
  /// Real time of the latest press-down; 0 means no press is pending. _Update uses it to detect a
  /// hold of 0.2 seconds.
  /// </summary>
  private float m_timePress;
  private XUIListItem m_uiListItemPressed;
  private bool m_isPressed;
  /// <summary>
  /// Items in index order. Each item's Index must equal its position here, because GetItemByIndex
  /// and DelListItem rely on it.
  /// </summary>
  private List<XUIListItem> m_uiListItems = new List<XUIListItem>();

  //特有函数
  public int Count
  {
    get
    {
      // Init replaces this list and never sets it to null, so the null check only matters before
      // Init.
      return m_uiListItems == null ? 0 : m_uiListItems.Count;
    }
  }

  public override Vector2 RelativeSize
  {
    get
    {
      // The grid takes precedence over the table. With neither present the size is (1,1).
      if (null != m_uiGrid)
        return m_uiGrid.RelativeSize;
      else if(null != m_uiTable)
        return m_uiTable.RelativeSize;
      return Vector2.one;
    }
  }

  public override Vector2 RealSize
  {
    get
    {
      // Scales the relative size by this object's UIWidget size; with no widget both factors stay
      // 1 and the relative size is returned unchanged.
      Vector2 ret = RelativeSize;
      float width = 1f;
      float height = 1f;
      UIWidget widget = gameObject.GetComponent<UIWidget>();
      if (widget != null)
      {
        width = widget.width;
        height = widget.height;
      }
      ret.x *= width;
      ret.y *= height;
      return ret;
    }      
  }

  public Vector2 CellSize
  {
    get
    {
      if (null != m_uiGrid)
      {
        return new Vector2(m_uiGrid.cellWidth, m_uiGrid.cellHeight);
      }
      return Vector2.zero;
    }
  }

  public int MaxPerLine
  { 
    get
    {
      if (null != m_uiGrid)
      {
        return m_uiGrid.maxPerLine;
      }
      return 0;
    }      
  }

  public int Arrangement
  {
    get
    {
      if (null != m_uiGrid)
      {
        return (int)m_uiGrid.arrangement;
      }
      return 0;
    }      
  }

  public bool IsHorizonal
  { 
    get
    {
      if (null != m_uiGrid)
      {
        var ret = m_uiGrid.arrangement == UIGrid.Arrangement.Horizontal;
        return ret;
      }
      // Reports horizontal when there is no grid. Init relies on this default when it chooses
      // which panel dimension to measure.
      return true;
    }      
  }

  //中心为主的列表功能
  public GameObject CenteredObject
  { 
    get
    {
      if (null != m_uiCenterOnChild)
      {
        return m_uiCenterOnChild.centeredObject;
      }
      return null;
    }      

  }

  public IXUIListItem CenteredListItem
  { 
    get
    {
      // Both the centring component and its current target must exist, and the result is null if
      // the centred object has no XUIListItem.
      if (m_uiCenterOnChild != null && m_uiCenterOnChild.centeredObject != null)
      {        
        var ret = m_uiCenterOnChild.centeredObject.GetComponent<XUIListItem>();        
        return ret;
      }
      return null;
    }      
  }

  public bool EnableReposition
  {
    set
    {
      if(null != m_uiGrid)
      {
        m_uiGrid.EnableReposition = value;
      }
    }
  }

  public void SetEnableSelect(bool bEnable)
  {
    foreach (var item in m_uiListItems)
    {
      item.SetEnableSelect(bEnable);
    }
  }

  public void Refresh()
  {
    if (null != m_uiGrid)
    {
      // Only flags the grid; the layout happens on the grid's own update, not inside this call.
      m_uiGrid.repositionNow = true;
    }
  }

  public int GetSelectedIndex()
  {
    if (null != m_uiListItemSelected)
    {
      return m_uiListItemSelected.Index;
    }
    return -1;
  }

  public void SetSelectedIndex(int nIndex)
  {
    // An out-of-range index yields null, which takes the else branch, unchecks the old toggle and
    // clears the selection.
    var listItem = GetItemByIndex(nIndex) as XUIListItem;

    if (null != listItem)
    {
      m_uiListItemSelected = listItem;
      UIToggle uiToggle = listItem.GetComponent<UIToggle>();
      if (null != uiToggle)
      {
        // Setting isChecked on a toggle inside a radio group can raise the toggle's change
        // notifications, which may lead back into selection handling.
        uiToggle.isChecked = true;
      }
    }
    else if (null != m_uiListItemSelected)
    {
      UIToggle uiToggle = m_uiListItemSelected.GetComponent<UIToggle>();
      if (null != uiToggle)
      {
        uiToggle.isChecked = false;
      }
      m_uiListItemSelected = null;
    }
  }

  public IXUIListItem GetSelectedItem()
  {
    return m_uiListItemSelected;
  }

  public IXUIListItem GetItemById(uint unId)
  {
    // Linear scan that returns the first item with a matching Id; a duplicate Id after it is never
    // reached.
    for(int nCount = 0; nCount < m_uiListItems.Count; ++nCount)
    {
      if (unId == m_uiListItems[nCount].Id)
      {
        return m_uiListItems[nCount];
      }
    }
    return null;
  }

  public IXUIListItem GetItemByUId(uint unId)
  {
    for (int nCount = 0; nCount < m_uiListItems.Count; ++nCount)
    {
      if (unId == m_uiListItems[nCount].UId)
      {
        return m_uiListItems[nCount];
      }
    }
    return null;
  }

  public IXUIListItem GetItemByIndex(int nIndex)
  {
    // Gives null for negative or too-large indices, so callers can pass any int without a range
    // check.
    if (0 <= nIndex && nIndex < m_uiListItems.Count)
    {
      return m_uiListItems[nIndex];
    }
    return null;
  }

  public IXUIListItem AddListItem(GameObject obj, bool IsPrefab, bool bVisible, int captionIndex)
  {
    // Shared by every Add* wrapper. IsPrefab=true skips the immediate grid reposition so that many
    // pooled items can be added before one layout; bVisible sets the item's initial visibility
    // check; captionIndex -1 means a normal item.
    GameObject uiPrefabSource = obj;

    if (null == uiPrefabSource)
    {
      return null;
    }

    // The clone is parented with identity local transform so that the grid, not the prefab's saved
    // position, decides where it goes.
    GameObject uiItemGameObject = Object.Instantiate(uiPrefabSource) as GameObject;    
    uiItemGameObject.transform.parent = this.transform;
    uiItemGameObject.transform.localPosition = Vector3.zero;
    uiItemGameObject.transform.localScale = Vector3.one;
    uiItemGameObject.transform.localRotation = Quaternion.identity;

    XUIListItem uiListItem = uiItemGameObject.GetComponent<XUIListItem>();
    UIToggle uiToggle = uiItemGameObject.GetComponent<UIToggle>();
    if (null != uiToggle)
    {
      // Grouping by the parent, which is this list, makes all item toggles behave as one radio
      // group. Init sets the same root for collected items.
      uiToggle.radioButtonRoot = uiToggle.transform.parent;    
    }

    //设置检查条件
    uiListItem.parent = this;

    if (captionIndex == -1)
    {
      // Name is the current count, zero-padded to three digits: the sixth item becomes "005". The
      // padding keeps Init's name sort in numeric order up to 999.
      uiListItem.name = string.Format("{0:d3}", this.m_uiListItems.Count);
    }
    else
    {
      // Caption 2 is named "c002" and gets Index 1002, which keeps captions out of the 0..Count-1
      // index range used by normal items.
      uiListItem.name = string.Format("c{0:d3}", captionIndex);
    }
    uiListItem.Name = uiListItem.name;

    if (captionIndex == -1)
    {
      uiListItem.Index = m_uiListItems.Count;
    }
    else
    {
      uiListItem.Index = captionIndex + 1000;
    }
    uiListItem.ScriptState = this.ScriptState;
    // ScriptState must be copied before Init so the item can reach the same script instance.
    uiListItem.Init();
    uiListItem.SetVisibleCheck(bVisible);
    this.m_uiListItems.Add(uiListItem);

    if (!IsPrefab)
    {
      // Pooled prefab items skip this; the RefreshPrefabList methods set repositionNow once after
      // building the pool.
      Refresh();
    }

    XUITool.Instance.OnUIListItemAdd(uiListItem);

    return uiListItem;
  }

  public void ResetPos()
  {
    
  }

  public void Clear()
  {
    if (null == m_uiListItems)
    {
      return;
    }

    for (int nCount = 0; nCount < this.m_uiListItems.Count; ++nCount)
    {
      // Unlinking the parent first keeps a destroyed item from pointing back at this list.
      this.m_uiListItems[nCount].parent = null;
      GameObject.Destroy(this.m_uiListItems[nCount].gameObject);
    }

    // Destroy is deferred to the end of the frame, so detaching now removes the children from
    // childCount and from the grid's layout at once.
    this.transform.DetachChildren();
    this.m_uiListItems.Clear();
    // The selection is cleared without raising any select or unselect callbacks.
    this.m_uiListItemSelected = null;

    if (m_uiGrid != null)
    {
      m_uiGrid.ClearCellOffsets();
    }
  }

  //添加实例
  public IXUIListItem AddListItem()
  {
    if (null != m_prefabListItem)
    {
      // Adds a visible item and repositions the grid immediately.
      return AddListItem(m_prefabListItem, false, true, -1);
    }
    return null;
  }

  public IXUIListItem AddListItemInVisible()
  {
    if (null != m_prefabListItem)
    {
      // Added with its visibility check off, but still placed in the list and repositioned.
      return AddListItem(m_prefabListItem, false, false, -1);
    }
    return null;
  }

  public IXUIListItem AddPrefabListItem()
  {
    if (null != m_prefabListItem)
    {
      return AddListItem(m_prefabListItem, true, true, -1);
    }
    return null;
  }

  /// <summary>
  /// Builds a caption item from the caption prefab; index becomes both the "cNNN" name and Index
  /// 1000+index.
  /// </summary>
  public IXUIListItem AddPrefabListItemCaption(int index)
  {
    if (null != m_prefabListItemCaption)
    {
      return AddListItem(m_prefabListItemCaption, true, true, index);
    }
    return null;
  }

  /// <summary>
  /// Checks that enough pooled items were added in the editor for a dynamic list. It returns false
  /// only when the layout can be measured and the child count differs from the required number. If
  /// the layout cannot be measured it logs and returns true.
  /// </summary>
  public bool CheckPrefabListItem(string uiName)
  {
    UIScrollView uiScrollView = null;
    UIPanel uiPanel = null;
    UIGrid uiGrid = this.GetComponent<UIGrid>();
    if (this.transform.parent != null)
    {
      uiScrollView = this.transform.parent.GetComponent<UIScrollView>();
      if (uiScrollView != null)
      {
        uiPanel = uiScrollView.panel;
        if (uiPanel == null)
        {
          uiPanel = uiScrollView.GetComponent<UIPanel>();
        }
      }
    }

    if (uiScrollView != null && uiPanel != null && uiGrid != null)
    {
      float height = uiPanel.height;
      float width = uiPanel.width;
      if (uiGrid.cellHeight > 0 && uiGrid.cellWidth > 0)
      {
        // Lines that fit = panel extent / cell extent, rounded up. Example: height 500, cellHeight
        // 120 gives 4.17, then 4, then 5. With extShowLine 1 and maxPerLine 2, (5+1)*2 = 12
        // children are required.
        float shownum = height / uiGrid.cellHeight;
        if (uiGrid.arrangement != UIGrid.Arrangement.Horizontal)
        {
          shownum = width / uiGrid.cellWidth;
        }
        int maxShowLine = (int)shownum;
        if (shownum - maxShowLine > 0)
        {
          maxShowLine++;
        }

        int MaxShowNum = (maxShowLine + uiGrid.extShowLine) * uiGrid.maxPerLine;

        if (this.transform.childCount != MaxShowNum)
        {
          Debug.Log("Build UI Error: " + uiName + "   " + this.name + " is DynamicPrefabList, Need Pre-Add ListItem Num:" + MaxShowNum + " Now:" + this.transform.childCount);
          return false;
        }

        return true;
      }
    }

    Debug.Log("Build UI Error: " + uiName + "   " + this.name + "is DynamicPrefabList, can't get maxShowNum");
    return true;
}

  /// <summary>
  /// Resizes a recycled-item list to hold maxItemNum data entries. The first call sets up the pool
  /// and resets bounds and scroll. Later calls grow or shrink the bounds by the change in line
  /// count. Does nothing if there is no grid or maxItemNum is not positive.
  /// </summary>
  public void RefreshPrefabList(int maxItemNum, bool bReposition, bool considerInactive, bool bInitBound)
  {
    //创建实例
    if (null != m_uiGrid && maxItemNum > 0)
    {
      bool bInitHandle = false;

      // PreAddPrefab pools already exist from Init; otherwise an empty list is filled with
      // MaxShowLine * maxPerLine items (6 lines * 2 = 12) that the grid then recycles.
      if (PreAddPrefab)
      {
        if (!InitPrefab)
        {
          bInitHandle = true;
          InitPrefab = true;
        }
      }
      else
      {
        if (m_uiListItems.Count <= 0)
        {
          bInitHandle = true;
          int num = m_uiGrid.MaxShowLine * m_uiGrid.maxPerLine;
          for (int i = 0; i < num; i++)
          {
            AddPrefabListItem();
          }
        }
      }

      //计算行数
      int newLineNum = maxItemNum / m_uiGrid.maxPerLine;
      // Rounds up to whole lines and needs maxPerLine above zero. Example: 7 items at 3 per line
      // is 2 remainder 1, so 3 lines. If the old MaxItemNum was 4 (2 lines), offset is +1.
      if (maxItemNum % m_uiGrid.maxPerLine > 0)
      {
        newLineNum++;
      }
      int orgLineNum = m_uiGrid.MaxItemNum / m_uiGrid.maxPerLine;
      if (m_uiGrid.MaxItemNum % m_uiGrid.maxPerLine > 0)
      {
        orgLineNum++;
      }

      //计算滚动界面的偏移量
      int offset = newLineNum - orgLineNum;
      m_uiGrid.MaxItemNum = maxItemNum;
      //数据发生变化，清除 m_uiGrid.OldStartIndex
      m_uiGrid.OldStartIndex = -1;
      //清空 m_uiGrid.CaptionIndex
      m_uiGrid.CaptionIndex = -1;

      if (bInitHandle || bInitBound)
      {
        // Full recomputation on first use or when bInitBound is set; otherwise only a line-count
        // change adjusts the bounds, and that also forces a reposition.
        m_uiGrid.UpdateBounds(true,false,false);
      }
      else
      {
        if (offset != 0)
        {
          //调整界面bounds
          m_uiGrid.ExpandBounds(offset,false,false);
          //调整界面位置
          bReposition = true;
        }
      }

      if (bInitHandle)
      {
        //调整滚动界面为初始状态
        ResetPanelPosition();

        //先隐藏所有条目
        for (int nCount = 0; nCount < m_uiListItems.Count; ++nCount)
        {
          // Pooled items stay hidden until OnDynamic fills them with data and makes them visible.
          m_uiListItems[nCount].SetVisible(false);
        }
      }

      if (bInitHandle || bReposition)
      {
        // Clearing the drag flag stops OnDynamic's drag shortcut from skipping items whose
        // DynamicIndex did not change.
        m_uiGrid.IsDraging = false;
        m_uiGrid.repositionNow = true;
      }
    }
  }

  /// <summary>
  /// Same flow as RefreshPrefabList, but stores one caption position in the grid and passes
  /// bCaptionOffset to the bounds update.
  /// </summary>
  public void RefreshCaptionPrefabList(int maxItemNum, int captionIndex, bool bReposition, bool bInitBound, bool bCaptionOffset)
  {
    //创建实例
    if (null != m_uiGrid && maxItemNum > 0)
    {
      bool bInitHandle = false;

      if (PreAddPrefab)
      {
        if (!InitPrefab)
        {
          bInitHandle = true;
          InitPrefab = true;
        }
      }
      else
      {
        if (m_uiListItems.Count <= 0)
        {
          bInitHandle = true;
          int num = m_uiGrid.MaxShowLine * m_uiGrid.maxPerLine;
          for (int i = 0; i < num; i++)
          {
            AddPrefabListItem();
          }
        }
      }

      //计算行数
      int newLineNum= maxItemNum / m_uiGrid.maxPerLine;
      if (maxItemNum % m_uiGrid.maxPerLine > 0)
      {
        newLineNum++;
      }
      int orgLineNum = m_uiGrid.MaxItemNum / m_uiGrid.maxPerLine;
      if (m_uiGrid.MaxItemNum % m_uiGrid.maxPerLine > 0)
      {
        orgLineNum++;
      }

      //计算滚动界面的偏移量
      int offset = newLineNum - orgLineNum;
      m_uiGrid.MaxItemNum = maxItemNum;
      //数据发生变化，清除 m_uiGrid.OldStartIndex
      m_uiGrid.OldStartIndex = -1;
      //存储 m_uiGrid.CaptionIndex
      m_uiGrid.CaptionIndex = captionIndex;

      if (bInitHandle || bInitBound)
      {
        m_uiGrid.UpdateBounds(true, bCaptionOffset, false);
      }
      else
      {
        if (offset != 0)
        {
          //调整界面bounds
          m_uiGrid.ExpandBounds(offset, bCaptionOffset, false);
          //调整界面位置
          bReposition = true;
        }
      }

      if (bInitHandle)
      {
        //调整滚动界面为初始状态
        ResetPanelPosition();

        //先隐藏所有条目
        for (int nCount = 0; nCount < m_uiListItems.Count; ++nCount)
        {
          m_uiListItems[nCount].SetVisible(false);
        }
      }

      if (bInitHandle || bReposition)
      {
        m_uiGrid.IsDraging = false;
        m_uiGrid.repositionNow = true;
      }
    }
  }

  /// <summary>
  /// Variant for several captions. Besides the line-based bounds update, it creates missing caption
  /// items and expands the bounds by the change in the number of captions.
  /// </summary>
  public void RefreshCaptionPrefabList(int maxItemNum, Dictionary<int, int> listCaptionIndex, bool bReposition, bool bInitBound)
  {
    //创建实例  
    if (null != m_uiGrid && maxItemNum > 0)
    {
      bool bInitHandle = false;

      if (PreAddPrefab)
      {
        if (!InitPrefab)
        {
          bInitHandle = true;
          InitPrefab = true;
        }
      }
      else
      {
        if (m_uiListItems.Count <= 0)
        {
          bInitHandle = true;
          int num = m_uiGrid.MaxShowLine * m_uiGrid.maxPerLine;
          for (int i = 0; i < num; i++)
          {
            AddPrefabListItem();
          }
        }
      }

      //计算行数
      var newLineNum = maxItemNum / m_uiGrid.maxPerLine;
      if (maxItemNum % m_uiGrid.maxPerLine > 0)
      {
        newLineNum++;
      }
      var orgLineNum = m_uiGrid.MaxItemNum / m_uiGrid.maxPerLine;
      if (m_uiGrid.MaxItemNum % m_uiGrid.maxPerLine > 0)
      {
        orgLineNum++;
      }

      //计算滚动界面的偏移量
      var offset = newLineNum - orgLineNum;
      m_uiGrid.MaxItemNum = maxItemNum;
      //数据发生变化，清除 m_uiGrid.OldStartIndex
      m_uiGrid.OldStartIndex = -1;

      if (bInitHandle || bInitBound)
      {
        // The third flag is set only when at least one caption is present.
        m_uiGrid.UpdateBounds(true, false, listCaptionIndex.Count > 0);
      }
      else
      {
        if (offset != 0)
        {
          //调整界面bounds
          m_uiGrid.ExpandBounds(offset, false, false);
          //调整界面位置
          bReposition = true;
        }
      }      
      
      //创建新分割
      int OffsetCaptionItemNum = listCaptionIndex.Count - m_uiGrid.CaptionItemNum;
      if (OffsetCaptionItemNum > 0)
      {
        for (int nCount = 0; nCount < OffsetCaptionItemNum; ++nCount)
        {
          int captionIndex = nCount;
          if (m_uiGrid.CaptionItemNum > 0)
          {
            captionIndex = m_uiGrid.CaptionItemNum + nCount;
          }
          AddPrefabListItemCaption(captionIndex);
        }

        //更新数据             
        m_uiGrid.CaptionItemNum += OffsetCaptionItemNum;        
      }
      
      //调整界面的行列偏移
      int offsetCaption = listCaptionIndex.Count - m_uiGrid.ListCaptionIndex.Count;
      m_uiGrid.ListCaptionIndex = listCaptionIndex;
      if (offsetCaption != 0)
      {
        //调整界面bounds
        m_uiGrid.ExpandBounds(offsetCaption, false, true);
      }      

      if (bInitHandle)
      {
        //调整滚动界面为初始状态
        ResetPanelPosition();

        //先隐藏所有条目
        for (int nCount = 0; nCount < m_uiListItems.Count; ++nCount)
        {
          m_uiListItems[nCount].SetVisible(false);
        }
      }

      if (bInitHandle || bReposition)
      {
        m_uiGrid.IsDraging = false;
        m_uiGrid.repositionNow = true;
      }
    }
  }

  public void JustifyBounds(int Offset)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.JustifyBounds(Offset);
    }
  }

  public void JustifyPanelPosition(int Offset)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.JustifyPanelPosition(Offset);
    }
  }

  public void SetCellHeightOffsets(uint index, int offset)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.SetCellHeightOffsets(index, offset);
    }
  }

  public void ClearCellOffsets()
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.ClearCellOffsets();
    }
  }

  /// <summary>
  /// Ignores null and items owned by another list. Later items shift down one index and are renamed
  /// to match, so the Index-equals-position rule still holds. Example: deleting Index 2 of 5 turns
  /// items 3 and 4 into "002" and "003".
  /// </summary>
  public void DelListItem(IXUIListItem uiListItem)
  {
    if (null == uiListItem)
    {
      return;
    }

    XUIList uiList = uiListItem.parent as XUIList;
    if (uiList != this)
    {
      return;
    }

    // Detaching first takes the item out of the hierarchy at once, since Destroy only completes at
    // frame end.
    uiListItem.gameObject.transform.parent = null;
    // Does not clear m_uiListItemSelected, even when the deleted item was selected.
    for (int nCount = uiListItem.Index + 1; nCount < m_uiListItems.Count; ++nCount)
    {
      m_uiListItems[nCount].Index = nCount - 1;
      m_uiListItems[nCount].name = string.Format("{0:000}", nCount - 1);
      m_uiListItems[nCount].Name = m_uiListItems[nCount].name;
    }

    GameObject.Destroy(uiListItem.gameObject);
    m_uiListItems.Remove(uiListItem as XUIListItem);

    Refresh();
  }

  /// <summary>
  /// A disabled toggle selects null, which leaves the list with no selection. Selecting the same
  /// item again skips the unselect hook but still fires OnSelectItem, so handlers see repeat
  /// clicks.
  /// </summary>
  private void _OnSelect(UIToggle uiCheckBoxInListItem)
  {
    if (null == uiCheckBoxInListItem)
    {
      return;
    }

    XUIListItem uiNewListItemSelected = null;

    //检查当前Item是否可选
    if (uiCheckBoxInListItem.enabled)
    {
      uiNewListItemSelected = uiCheckBoxInListItem.GetComponent<XUIListItem>();
    }

    if (uiNewListItemSelected != m_uiListItemSelected)
    {
      OnUnSelectItem(m_uiListItemSelected);
      m_uiListItemSelected = uiNewListItemSelected;
      OnSelectItem(m_uiListItemSelected);
    }
    else
    {
      m_uiListItemSelected = uiNewListItemSelected;
      OnSelectItem(m_uiListItemSelected);
    }
  }

  private void OnSelectItem(XUIListItem uiListItem)
  {
    // Reset first, then set to true if the delegate or the script reports handling. For a list
    // named "Bag" the default script is "__OnBagSelect".
    XUITool.IsEventProcessed = false;

    if (m_delegateOnSelect != null)
    {
      if (m_delegateOnSelect(uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }
    }

    string sScriptName = "__On" + this.name + "Select";

    if (m_strOnSelect == null)
    {
      if (ScriptInstanceState.Instance.CallFunction(ScriptState, sScriptName, typeof(IXUIObject), uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }
    }
    else
    {
      if (ScriptInstanceState.Instance.CallFunction(ScriptState, m_strOnSelect, typeof(IXUIObject), uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }
    }
  }

  private void OnUnSelectItem(XUIListItem uiListItem)
  {
  }

  private void OnClick()
  {
    OnClick(null);
  }

  public void OnPress(XUIListItem uiListItem, bool isPressed)
  {
    // Press-down only records state; the script call waits for _Update's 0.2 s hold check or for
    // the release.
    if (isPressed)
    {
      m_timePress = Time.realtimeSinceStartup;
      m_uiListItemPressed = uiListItem;
      m_isPressed = isPressed;
    }
    else
    {
      // On release the hold state is cleared before the call, so the script always receives a
      // release with isPressed false.
      m_timePress = 0;
      m_uiListItemPressed = null;
      m_isPressed = false;
      OnPressCallFunction(uiListItem, isPressed);
    }
  }

  public void OnPressCallFunction(XUIListItem uiListItem, bool isPressed)
  {
    if (uiListItem == null)
    {
      return;
    }

    XUITool.IsEventProcessed = false;
    string sScriptName = "__On" + this.name + "Press";

    // Hold state is cleared only when the script returns true. Otherwise m_timePress stays set and
    // _Update repeats the call every frame until release or drag.
    if (ScriptInstanceState.Instance.CallFunction2(ScriptState, sScriptName, typeof(IXUIObject), uiListItem, typeof(bool), isPressed))
    {
      m_timePress = 0;
      m_uiListItemPressed = null;
      m_isPressed = false;
      XUITool.IsEventProcessed = true;
    }
  }

  public void OnDrag(XUIListItem uiListItem, Vector2 delta)
  {
    XUITool.IsEventProcessed = false;
    string sScriptName = "__On" + this.name + "Drag";
    // Any drag cancels a pending hold, so a long press never fires once dragging has begun.
    m_timePress = 0;
    m_uiListItemPressed = null;
    m_isPressed = false;

    if (ScriptInstanceState.Instance.CallFunction2(ScriptState, sScriptName, typeof(IXUIObject), uiListItem, typeof(Vector2), delta))
    {
      XUITool.IsEventProcessed = true;
    }
  }

  public void OnClick(XUIListItem uiListItem)
  {
    if (m_eventHandlerOnClick != null)
    {
      XUITool.IsEventProcessed = false;
      // Unlike select, click and double-click reach only the C# delegate, with no script fallback.
      if (m_eventHandlerOnClick(uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }
    }
  }

  private void OnDoubleClick()
  {
    OnDoubleClick(null);
  }

  public void OnDoubleClick(XUIListItem uiListItem)
  {
    if (m_eventHandlerOnDoubleClick != null)
    {
      XUITool.IsEventProcessed = false;
      if (m_eventHandlerOnDoubleClick(uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }
    }
  }

  /// <summary>
  /// Called by the grid to bind data slot index to the recycled item at position itemindex, at
  /// local position pos.
  /// </summary>
  public void OnDynamic(int index, int itemindex, bool bIsDraging, Vector3 pos, bool bIsCaption)
  {
    var uiListItem = GetItemByIndex(itemindex) as XUIListItem;    
    if (uiListItem != null)
    {
      // While dragging, an item already showing this data slot is skipped unless it was flagged
      // NeedRefresh, which avoids rebinding every frame. The flag is consumed here.
      if (bIsDraging && uiListItem.DynamicIndex == index)
      {
        if (!uiListItem.NeedRefresh)
        {
          return;
        }
        uiListItem.NeedRefresh = false;
      }
      uiListItem.DynamicIndex = index;
      uiListItem.LocalPostion = pos;
      uiListItem.IsCaption = bIsCaption;
      XUITool.IsEventProcessed = false;

      if (m_eventHandlerOnDynamic != null)
      {
        if (m_eventHandlerOnDynamic(uiListItem))
        {
          XUITool.IsEventProcessed = true;
        }
      }

      string sScriptName = "__On" + this.name + "Dynamic";

      if (m_strOnDynamic == null)
      {
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, sScriptName, typeof(IXUIObject), uiListItem))
        {
          XUITool.IsEventProcessed = true;
        }
      }
      else
      {
        if (ScriptInstanceState.Instance.CallFunction(ScriptState, m_strOnDynamic, typeof(IXUIObject), uiListItem))
        {
          XUITool.IsEventProcessed = true;
        }
      }

      if(!uiListItem.IsVisible())
      {
        // Makes visible items that were hidden during the pool's initial refresh.
        uiListItem.SetVisible(true);
      }
    }
  }

  public void OnSlide(int index, int slideType, bool bIsDraging)
  {
    var sScriptName = "__On" + this.name + "Slide";
    XUITool.IsEventProcessed = false;

    // Only the index reaches the script; slideType and bIsDraging are not passed.
    if (ScriptInstanceState.Instance.CallFunction(ScriptState, sScriptName, typeof(int), index))
    {
      XUITool.IsEventProcessed = true;
    }
  }

  /// <summary>
  /// Lets script clear an item's content. During a drag the call is skipped when the item still
  /// holds the same slot.
  /// </summary>
  public void OnDynamicClear(int index, int itemindex, bool bIsDraging)
  {    
    var uiListItem = GetItemByIndex(itemindex) as XUIListItem;
    if (uiListItem != null)
    {
      XUITool.IsEventProcessed = false;
      if (bIsDraging && uiListItem.DynamicIndex == index)
      {
        return;
      }
      string sScriptName = "__On" + this.name + "DynamicClear";

      if (ScriptInstanceState.Instance.CallFunction(ScriptState, sScriptName, typeof(IXUIObject), uiListItem))
      {
        XUITool.IsEventProcessed = true;
      }      
    }
  }

  public void OnReposition()
  {
    if (m_eventHandlerOnReposition != null)
    {
      m_eventHandlerOnReposition();
    }
  }

  public void RegisterListOnSelectEventHandler(string deleOnSelect)
  {
    m_strOnSelect = deleOnSelect;
  }

  public void RegisterListOnSelectEventHandler(ListOnSelectEventHandler deleOnSelect)
  {
    m_delegateOnSelect = deleOnSelect;
  }

  public void RegisterListOnClickEventHandler(ListOnClickEventHandler deleOnClick)
  {
    m_eventHandlerOnClick = deleOnClick;
  }

  public void RegisterListOnDoubleClickEventHandler(ListOnDoubleClickEventHandler eventHandler)
  {
    m_eventHandlerOnDoubleClick = eventHandler;
  }

  public void RegisterListTipGenerator(AppendTips appendTipsHandler, AppendButtons appendButtonsHandler)
  {
    ShowTip = true;
    m_eventHandlerAppendTips = appendTipsHandler;
    m_eventHandlerAppendButtons = appendButtonsHandler;
  }

  public void RegisterListTipGenerator(AppendButtons appendButtonsHandler)
  {
    RegisterListTipGenerator(null, appendButtonsHandler);
  }

  /// <summary>
  /// Hooks whichever of grid and table exist. Call it after Init, because before Init the cached
  /// components are still null.
  /// </summary>
  public void RegisterListOnRepositionEventHandler(ListOnRepositionEventHandler reposHandler)
  {
    m_eventHandlerOnReposition = reposHandler;

    if (null != m_uiTable)
    {
      this.m_uiTable.onReposition = OnReposition;
    }

    if (null != m_uiGrid)
    {
      this.m_uiGrid.onReposition = OnReposition;
    }
  }

  void OnSprinePanelRecenterFinished()
  {
    // The handler runs only while a centred object exists.
    if (m_recenterFinishedHandler != null && this.CenteredObject != null)
    {
      m_recenterFinishedHandler();
    }
  }

  public void RegisterListOnRecenterFinishedEventHandler(ListOnRecenterFinished recenterFinishedHandler)
  {
    // Without a UICenterOnChild the handler is not stored at all.
    if (m_uiCenterOnChild == null)
    {
      return;
    }
    m_recenterFinishedHandler = recenterFinishedHandler;
    m_uiCenterOnChild.onFinished = this.OnSprinePanelRecenterFinished;
  }

  //注册动态控制函数
  public void RegisterListOnDynamicEventHandler(ListOnDynamicEventHandler deleOnDynamic)
  {
    m_eventHandlerOnDynamic = deleOnDynamic;
  }

  public void RegisterListOnDynamicEventHandler(string deleOnDynamic)
  {
    m_strOnDynamic = deleOnDynamic;
  }
  //重载函数
  public override void UnLoad()
  {
    if (m_uiListItems != null)
    {
      foreach (XUIListItem t in m_uiListItems)
      {
        t.UnLoad();
      }
    }
  }

  public override void _Update()
  {
    base._Update();

    if (m_uiListItems != null)
    {
      for (int cout = 0; cout < m_uiListItems.Count; cout++)
      {
        if (m_uiListItems[cout] != null)
        {
          m_uiListItems[cout]._Update();
        }
      }
    }

    // Hold detection: once 0.2 s of real time has passed since press-down, the press script runs
    // for the held item with isPressed true.
    if (m_timePress > 0 && Time.realtimeSinceStartup - m_timePress >= 0.2f)
    {
      OnPressCallFunction(m_uiListItemPressed, m_isPressed);
    }
  }

  public override bool IsMouseIn()
  {
    if (base.IsMouseIn())
    {
      return true;
    }

    for (int i = 0; i < m_uiListItems.Count; i++)
    {
      if (m_uiListItems[i].IsMouseIn())
      {
        return true;
      }
    }

    return false;
  }

  public void Reposition()
  {
    // Looks up the table lazily in case Reposition is called before Init cached it.
    if (null == m_uiTable)
    {
      m_uiTable = this.GetComponent<UITable>();
    }
    if (null != m_uiTable)
    {
      m_uiTable.Reposition();
    }
  }

  /// <summary>
  /// Scrolls so item childIdx is first in view. showNum -1 means no limit; otherwise showNum must
  /// lie in 1..Count-1 and clamps childIdx so showNum items still fit.
  /// </summary>
  public void MoveToListItem(int childIdx, int showNum)
  {
    // 检查参数
    if (childIdx < 0 || childIdx >= this.Count)
    {
      return;
    }
    // -1表示显示到末尾
    if (showNum != -1)
    {
      if (showNum <= 0 || showNum >= this.Count)
      {
        return;
      }        
    }      
    if (null == m_uiGrid)
    {
      return;
    }

    // 得到滑动区域
    UIScrollView uidScollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    if (null == uidScollView || null == uidScollView.panel)
    {
      return;
    }
    // 以免移动得过头
    childIdx = Mathf.Min(childIdx, this.Count - showNum);

    // 得到滑动区域的位置
    bool horizonal = m_uiGrid.arrangement == UIGrid.Arrangement.Horizontal;
    Vector3 panelPosition = uidScollView.panel.transform.localPosition;
    Vector4 clipRange = uidScollView.panel.clipRange;
    float over = 0;
    if (horizonal)   
    {
      // Moving the panel one way and the clip range the opposite way by the same amount scrolls
      // the content but keeps the visible window in place. Example: index 6 with cellWidth 100
      // shifts both by 600.
      over = childIdx * m_uiGrid.cellWidth;
      panelPosition.x -= over;
      clipRange.x += over;
    }
    else
    {
      over = childIdx * m_uiGrid.cellHeight;
      panelPosition.y += over;
      clipRange.y -= over;
    }
    uidScollView.panel.transform.localPosition = panelPosition;
    uidScollView.panel.clipRange = clipRange;
  }

  //使一个列表项移动到界面中心
  public void RecenterOnListItem(int index)
  {
    var uiListItem = GetItemByIndex(index);
    if (null != m_uiCenterOnChild && uiListItem != null)
    {
      m_uiCenterOnChild.CenterOn(uiListItem.gameObject.transform);
    }
  }
  /// <summary>
  /// Calls CenterOn exactly as RecenterOnListItem does.
  /// </summary>
  public void RecenterOnListItemQuickly(int index)
  {
    var uiListItem = GetItemByIndex(index);
    if (null != m_uiCenterOnChild && uiListItem != null)
    {
      m_uiCenterOnChild.CenterOn(uiListItem.gameObject.transform);
    }
  }

  // 重新设置panel位置
  //如果列表项过少，不会触发滚动界面复位条件，需要复位滚动界面
  public void ResetPanelPosition()
  {
    var uiscrollView = NGUITools.FindInParents<UIScrollView> (gameObject);

    if (uiscrollView != null)
    {
      uiscrollView.ResetPosition();
    }
  }

  public void ResetPanelSize()
  {
    var uiscrollView = NGUITools.FindInParents<UIScrollView> (gameObject);

    if (uiscrollView != null)
    {
      var uiPanel = uiscrollView.panel;
      if (uiPanel == null)
      {
        uiPanel = uiscrollView.GetComponent<UIPanel>();
      }
      if (uiPanel != null)
      {
        // Only raises the panel's Resized flag; the panel applies the change itself.
        uiPanel.Resized = true;
      }
    }
  }

  public void InitPanelPosition()
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.InitPanelPosition();
    }
  }

  public void SetMoveIndex(int index)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.MoveToPos(index,true);
    }
  }

  public void MoveNextRow(int nIdx)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.MoveNextRow(nIdx);
    }
  }

  public void SetSlideIndex(int index, bool bImmediate)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.SetSlideIndex(index, bImmediate);
    }
  }

  public void SetSlideIndex(int index, bool bImmediate, string finishScriptName, string finishScriptFunctionName)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.SetSlideIndex(index, bImmediate,finishScriptName,finishScriptFunctionName);
    }
  }

  public void SetSlidePos(int index)
  {
  if (m_uiGrid != null)
  {
    m_uiGrid.SetSlidePos(index);
  }
}

  public void SetSlideCycle(int showMax, int numMax, int offsetIndex)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.SetSlideCycle(showMax, numMax, offsetIndex);
    }
  }

  public void MoveSlideCycleByIndex(int index)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.MoveSlideCycleByIndex(index);
    }
  }

  public void MoveSlideByIndex(int index)
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.MoveSlideByIndex(index);
    }
  }

  public void MoveGridReposition()
  {
    if (m_uiGrid != null)
    {
      m_uiGrid.Reposition(false);
    }
  }

  /// <summary>
  /// bInit asks the grid for its initial slide type instead of the current one; 0 without a grid.
  /// </summary>
  public int GetSlideType(bool bInit)
  {
    if (m_uiGrid != null)
    {
      if (bInit)
      {
        return m_uiGrid.GetInitSlideType();
      }
      return m_uiGrid.SlideType;
    }
    return 0;
  }

  // 使Child限制在ScrollView的显示范围内
  public void RestrictWithinView(Transform child, bool instant, bool horizontal, bool vertical)
  {
    UIScrollView uiscrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
    if (uiscrollView != null)
    {
      uiscrollView.RestrictWithinView(child, instant, horizontal, vertical);
    }
  }

  public void HideAllItem()
  {
    // Relies on every index below Count being valid, which GetItemByIndex guarantees.
    for (int i = 0; i < Count; ++i)
    {
      IXUIListItem item = GetItemByIndex(i);
      item.SetVisible(false);
    }
  }

  /// <summary>
  /// Must precede all other use. It caches the layout components and rebuilds m_uiListItems. For
  /// static or pre-added lists it collects the existing children. For dynamic lists it computes the
  /// grid's MaxShowLine from the parent scroll view's panel. Finally it sorts by name and assigns
  /// indices.
  /// </summary>
  public override void Init()
  {
    var fTime = Time.realtimeSinceStartup;

    base.Init();

    m_uiGrid = GetComponent<UIGrid>();
    m_uiTable = GetComponent<UITable>();
    m_uiCenterOnChild = GetComponent<UICenterOnChild>();

    // A fresh list is created, so any earlier contents, including items added before Init, are
    // dropped.
    m_uiListItems = new List<XUIListItem>();

    var bIsFirstHandle = false;
    var bIsDynamicPrefabHandle = false;

    //分析用户界面，自动生成相关结构
    if (!DynamicPrefab)
    {
      bIsFirstHandle = true;
    }
    else
    {
      bIsDynamicPrefabHandle = true;
      if (PreAddPrefab)
      {
        bIsFirstHandle = true;
      }      
    }

    //直接查找节点
    if (bIsFirstHandle)
    {
      for (int count = 0; count < this.transform.childCount; ++count)
      {
        var uiItemTransform = this.transform.GetChild(count);
        var uiListItem = uiItemTransform.GetComponent<XUIListItem>();
        // If this list's own name equals UIProtectionName, no children are collected.
        if (XUIObjectBase.UIProtectionName != this.transform.name)
        {
          if (null == uiListItem)
          {
            // Children without XUIListItem are logged and skipped, not added.
            Debug.LogError("null == uiListItem. name = " + NGUITools.GetHierarchy(uiItemTransform.gameObject));
          }
          else
          {
            //设置检查条件
            uiListItem.m_ScriptState = this.ScriptState;
            uiListItem.Init();
            this.m_uiListItems.Add(uiListItem);
          }
        }
      }
    }

    if (bIsDynamicPrefabHandle)
    {
      UIScrollView uiScrollView = null;
      UIPanel uiPanel = null;
      if (this.transform.parent != null)
      {
        uiScrollView = this.transform.parent.GetComponent<UIScrollView>();
        if (uiScrollView != null)
        {
          //为ScrollView设置DynamicPrefab
          uiScrollView.dynamicPrefab = this.DynamicPrefab;

          uiPanel = uiScrollView.panel;
          if (uiPanel == null)
          {
            uiPanel = uiScrollView.GetComponent<UIPanel>();
          }
        }
      }

      if (uiScrollView != null && uiPanel != null && m_uiGrid != null)
      {
        float height = uiPanel.height;
        float width = uiPanel.width;
        if (m_uiGrid.cellHeight > 0 && m_uiGrid.cellWidth > 0)
        {
          // Same round-up as CheckPrefabListItem, stored as MaxShowLine. Unlike there, extShowLine
          // is not multiplied by maxPerLine here; the refresh methods multiply the line count when
          // they build the pool.
          float shownum = height / m_uiGrid.cellHeight;
          if (!this.IsHorizonal)
          {
            shownum = width / m_uiGrid.cellWidth;
          }
          
          int maxShowLine = (int)shownum;
          if (shownum - maxShowLine > 0)
          {
            maxShowLine++;
          }
          //增加隐藏分割线数
          maxShowLine = maxShowLine + m_uiGrid.extShowLine;
          m_uiGrid.MaxShowLine = Mathf.Max(maxShowLine, 0);
          m_uiGrid.DynamicPrefab = DynamicPrefab;
        }
      }
    }

    if (m_uiListItems.Count > 0)
    {
      // Sorts by GameObject name so that "000", "001" and onward match creation order before
      // indices are assigned.
      this.m_uiListItems.Sort(new System.Comparison<XUIListItem>(SortByName));
    }

    //设置Item颜色和序号
    int nCount = 0;
    foreach (var item in m_uiListItems)
    {
      item.Index = nCount;
      nCount++;
      UIToggle uiToggle = item.GetComponent<UIToggle>();

      if (null != uiToggle)
      {
        uiToggle.radioButtonRoot = base.gameObject.transform;
      }
    }
  }

  //默认处理
  void Start()
  {
  }
  
  /// <summary>
  /// Uses culture-sensitive string.Compare on the GameObject names, not on the Name property.
  /// </summary>
  public static int SortByName(XUIListItem a, XUIListItem b)
  {
    return string.Compare(a.name, b.name);
  }
}
