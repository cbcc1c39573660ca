/*
 * Widget interfaces for the UI layer, all built on IXUIObject, which gives every widget a
 * GameObject, a settable parent, lookup of children by name, and a family of visibility, position
 * and sound calls. IXUIList holds IXUIListItem entries and finds them by Id, UId or index, while
 * IXUIDynamicList works on bare GameObjects. A list item reaches its children either through typed
 * lists such as Labels and Sprites or by a string id passed to SetText, SetSprite or SetTexture,
 * each returning bool. IXUIPanel links back to its IXUIDlg2.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

namespace Game.UI.UICommon
{
	#region UIListItem
	/// <summary>
	/// Identity comes in three widths, all settable: Id is int, UId is uint and UniqueId is ulong,
	/// while Index has only a getter; IXUIList.GetItemById and GetItemByUId both take a uint.
	/// </summary>
	public interface IXUIListItem : IXUIObject
	{
		#region 扩展(不是统一的属性)
		/// <summary>
		/// 扩展
		/// </summary>
		System.Collections.Generic.List<IXUIButton> Buttons { get; }
		System.Collections.Generic.List<IXUICheckBox> CheckBox { get; }
		Vector3 BackgroundScale { get;}
		#endregion

		/// <summary>
		/// Typed as object, so a value type stored here is boxed and must be cast back on read;
		/// DataType is a separate int that nothing here ties to it.
		/// </summary>
		object Data { get; set; }
		int DataType { get ; set; }
		System.Collections.Generic.List<IXUIGroup> Groups { get; }
		int Id { get; set; }
		ulong UniqueId { get; set; }
		int Index { get; }
        System.Collections.Generic.List<IXUILabel> Labels { get; }
        System.Collections.Generic.List<IXUIList> Lists { get; }
		System.Collections.Generic.List<IXUIPicture> Pictures { get; }
		System.Collections.Generic.List<IXUIProgress> Progresss { get; }
		System.Collections.Generic.List<IXUISprite> Sprites { get; }
		uint UId { get; set; }
		int DynamicIndex{ get; set; }
		Vector3 LocalPostion { get; set; }
		int JustifyID { get; set; }
		int OffsetX { get; set; }
		int OffsetY { get; set; }
		bool NeedOffsetX { get; set; }
		bool NeedOffsetY { get; set; }
		bool NeedRefresh { get ; set; }
		bool IsCaption { get; set; }
		void Clear();

		Vector2 GetSize();
		// 设置颜色
		void SetColor(Color color);

		/// <summary>
		/// 如果你运行如下代码SetEnable，将触发不使用外部点地无效
		/// bool bEnable = false;
		/// lastItem.SetEnable (bEnable);
		/// lastItem.SetEnableSelect (bEnable); 
		/// </summary>
		/// <param name="enable">If set to <c>true</c> enable.</param>
		void SetEnable(bool enable);

		void SetEnableSelect(bool enable);

		void SetCheck(bool bcheck);

		/// <summary>
		/// Two overloads: one takes only a sprite name, the other also names the atlas.
		/// </summary>
		void SetIconSprite(string strSprite);
		string GetSpriteName(string strSprite);
		void SetIconSprite(string strSprite, string atlas);
        
		bool SetIconTextureMirror(bool bMirror);
		
		/// <summary>
		/// Icon textures load in a plain or an Immediate form by path, with IsIconTextureCompalte
		/// as a separate bool query and the gray state readable through IsTextureGray.
		/// </summary>
		void SetIconTexture(string texturePath);
		void SetIconTextureImmediate(string texturePath);
		bool IsIconTextureCompalte();
		bool IsTextureCompalte();
		void SetIconTextureAlpha(float alpha);
		void SetIconTextureGray(bool IsGray);
		bool IsTextureGray();

        //显示物品品阶，int类型的0表示白色，1表示绿色
		void SetQuality(int quality);
        //显示元素属性，nElement是参考EElementType 
		void SetElement(int nElement);

		/// <summary>
		/// The only text setter addressed by position rather than by string id, and the only one
		/// with no bool result.
		/// </summary>
		void SetTextByIndex (int unIndex, string text);
		bool SetText(string strID, string text);
		bool SetText(string strID, string text, bool flag);
		/// <summary>
		/// Takes only the flag and no text, unlike the other string id overloads.
		/// </summary>
		bool SetText(string strID, bool flag);
		bool SetText(string strID, string text, UnityEngine.Color color);


		bool SetSprite(string strID, bool bVisiable);

		bool SetSprite(string strID, string strName, bool bVisiable);

		bool IsSpriteVisable(string strID);
		/// <summary>
		/// SetSprite, SetSpriteCheck and SetSpriteSound share the strID and visibility shape,
		/// matching the SetVisible, SetVisibleCheck and SetVisibleSound trio on IXUIObject.
		/// </summary>
		bool SetSpriteCheck(string strID, bool bVisiable);

        bool SetSprite(string strID, string strName);
        bool SetSpriteColor(string strID, Color color);
		void SetSpriteBack(string strName);
		bool SetSpriteSound(string strID, bool bVisiable);
		bool SetSpriteAnim(string strID, string animName);
		
		bool SetTextureMirror(string strID, bool bMirror);
		
		// strID XUI创建的图片
		bool SetTexture(string strID, string texturePath);

		/// <summary>
		/// Overloads add visibility and then color; the Immediate forms below repeat the path-based
		/// ones, and only SetTexture also accepts a Texture object.
		/// </summary>
		bool SetTexture(string strID, string texturePath, bool bVisiable);

		bool SetTexture(string strID, Texture texture, bool bVisiable);

		bool SetTexture(string strID, string texturePath, bool bVisiable, Color color);

		bool SetTextureImmediate(string strID, string texturePath);

		bool SetTextureImmediate(string strID, string texturePath, bool bVisiable);


		/// <summary>
		///  strID	XUI创建文件的图片
		/// texturePath	脚本图片路径
		/// </summary>
		/// <param name="strID"></param>
		/// <param name="texturePath"></param>
		bool SetTextureImmediate(string strID, string texturePath, bool bVisiable, Color color);
		
		/// <summary>
		/// 设置图片亮度遮罩
		/// </summary>
		/// <param name="strID"></param>
		/// <param name="material"></param>
		/// <returns></returns>
		bool SetTextureMask(string strID, Material material);
		
		
		bool SetGroup(string strID, bool bVisiable);

		bool SetHtmlText(string strID, string text);

		bool SetTextureScale(string strID, float scale);

		bool SetSpriteScale(string strID, float scale);

		/// <summary>
		/// Unlike SetTextureScale and SetSpriteScale, the label form also takes a cellHeight.
		/// </summary>
		bool SetLabelScale(string strID, float scale, float cellHeight);
		void SetTip(string strTip);


		bool SetProgress(string strID, float value);

		bool SetProgress(string strID, bool bVisiable);

		/// <summary>
		/// Sets the value, the visibility, or both in one call.
		/// </summary>
		bool SetProgress(string strID, float value, bool bVisiable);

		bool SetButton(string strID, bool visible);

		/// <summary>
		/// Sets a caption and a click handler given by name in one call; the four-argument overload
		/// below adds the double-click choice.
		/// </summary>
		bool SetButtonCaptionRegClick(string strID, string strCaption, string ClickHandler);
		// param bool doubleClick  是否注册双击按钮的点击回调函数
		bool SetButtonCaptionRegClick(string strID, string strCaption, string ClickHandler, bool doubleClick);

		bool SetButtonCaption(string strID, string strCaption);
		bool SetButtonEnabel(string strID, bool enable);
		bool SetButtonEnabelBG(string strID, bool enable, bool bEnableBg, string strTip);
		bool SetButtonRegClick(string strID, string ClickHandler);

		bool SetSpriteRegClick(string strID, string ClickHandler);

		bool SetSpriteRegPress(string strID, string PressHandler);

		bool SetTextureRegClick(string strID, string ClickHandler);

	}
	#endregion

	#region IXUIListItemHeadInfo
	/// <summary>
	/// Adds fixed named children on top of IXUIListItem; Texture_Status and Label_Time are arrays,
	/// so one head info can hold several status pictures and time labels.
	/// </summary>
	public interface IXUIListItemHeadInfo : IXUIListItem, IXUIObject
	{
		#region Property

        IXUIGroup Group_Monster { get; }

        IXUIGroup Group_Status { get; }

        IXUIGroup Group_Player { get; }

		IXUIGroup Group_Top { get; }

		IXUIProgress ProgressBar_Hp { get; } // progressBar_Hp

		IXUISprite Sprite_Element { get; }

		IXUISprite Sprite_BG { get; }

		IXUILabel Label_Name { get; }

		IXUILabel Label_Title { get; }

		IXUISprite Sprite_Title { get; }

		IXUILabel Label_Sign { get; }

		IXUIPicture Texture_Head { get; }

		IXUIPicture[] Texture_Status { get; }

		IXUILabel[] Label_Time { get; }


        IXUILabel Label_RewardTime { get; }
		#endregion Property
	}
	#endregion IXUIListItemHeadInfo

	#region IXUIListItemTask 任务

	/// <summary>
	/// Task rows expose named buttons and labels plus List_AwardItem, a nested IXUIList, so award
	/// entries are handled with the same list calls as any other list.
	/// </summary>
	public interface IXUIListTaskItem : IXUIListItem, IXUIObject
	{
		#region Property

		IXUIButton Button_Cancel { get; }

		IXUIButton Button_Seek { get; }
        
		IXUILabel Label_Award { get; }
        
		IXUILabel Label_Demand { get; }
        
		IXUILabel Label_Kind { get; }
        
		IXUILabel Label_Level { get; }
        
		IXUILabel Label_Trace { get; }
        
		IXUIList List_AwardItem { get; }
		#endregion Property
	}
	#endregion
	#region IXUIListTeamItem
	public interface IXUIListTeamItem : IXUIListItem, IXUIObject
	{
		#region Property

		IXUILabel Label_Level { get; }

		IXUILabel Label_Name { get; }

		IXUIPicture Picture_Model { get; }

		IXUISprite Sprite_Leader { get; }
		#endregion Property
	}
	#endregion IXUIListTeamItem

	#region IXUIObject
	/// <summary>
	/// Root of every widget interface here. parent has a setter, and GetUIObject finds a child by
	/// name but returns the base interface, so callers cast to the widget type they need. Each of
	/// SetVisible, SetVisibleCheck, SetVisibleSound and SetVisibleCheckSound has a SetDelay
	/// counterpart with the same bool argument.
	/// </summary>
	public interface IXUIObject
	{
		#region Property
		GameObject gameObject { get; }
		IXUIObject parent { get; set; }
		Vector2 RealSize { get; }
		Vector2 RelativeSize { get; }
		bool VisbleHideMode { get; set; }
		string Name { get; set; }
		#endregion Property


		#region Method
		IXUIObject GetUIObject(string strName);
		void SetLocalPos(Vector3 vPos);
		void SetLocalScale(Vector3 scale);
		string GetName();
		Animation GetAnim();
		void PlayAnim(string Name);
		void PlayAnim();
		Vector3 GetLocalPos();
		Vector3 GetPos();
		void SetPos(Vector3 vPos);
		void SetCanVisible(bool bCan);
		void Init();
		bool IsMouseIn();
		bool IsVisible();
		void OnFocus();
		void SetVisible(bool visible);
		void SetVisibleCheck(bool visible);
		void SetVisibleSound(bool visible);
		void SetVisibleCheckSound(bool visible);
		void ImmediateVisible(bool visible);
		void SetIgnoreInput(bool ignore);
		void SetHide(bool bHide);
		void SetDelayVisible(bool visible);
		void SetDelayVisibleCheck(bool visible);
		void SetDelayVisibleSound(bool visible);
		void SetDelayVisibleCheckSound(bool visible);
		void PlayObjectAnim(bool visible);
		void PlaySound(string name, bool bImmediate, float volume);
		void StopSound();
		#endregion Method
	}
	#endregion

	#region IXUIDynamicLabel
	/// <summary>
	/// 动态Label.
	/// </summary>
	public interface IXUIDynamicLabel : IXUILabel, IXUIObject
	{
		#region Method

		/// <summary>
		/// Adds a delayed overload next to the SetText(string) inherited from IXUILabel; that one
		/// returns bool, while this one is void.
		/// </summary>
		void SetText(string text, float fDelayTime);
		#endregion Method
	}
	#endregion IXUIDynamicLabel

	#region IXUIDynamicList dlist
	/// <summary>
	/// Works on GameObjects rather than IXUIListItem: items are added, fetched and selected as
	/// GameObjects, and its handlers receive the GameObject. DelListItem takes an index here, while
	/// IXUIList.DelListItem takes the item.
	/// </summary>
	public interface IXUIDynamicList : IXUIObject
	{
		#region Property

		int Count { get; }
		#endregion Property

		#region Method

		GameObject AddListItem();

		void Clear();

		void DelListItem(int index);

		GameObject GetItemByIndex(int index);

		int GetSelectedIndex();

		GameObject GetSelectedItem();

		void Refresh();

		void RegisterListOnClickEventHandler(DynamicListOnClickEventHandler onClick);

		void RegisterListOnDoubleClickEventHandler(DynamicListOnDoubleClickEventHandler handler);

		void RegisterListOnSelectEventHandler(DynamicListOnSelectEventHandler deleOnSelect);

		void SetSelectedIndex(int index);
		#endregion Method
	}
	#endregion IXUIDynamicList

	#region IXUIEventHandler
	/// <summary>
	/// Callbacks name the source object by a string id; OnPress carries whether the press went
	/// down, OnDrag the movement delta, and OnUIObjectAdd the added object itself.
	/// </summary>
	public interface IXUIEventHandler
	{
		#region Method

		void OnClick(string strObjID);

		void OnPress(string strObjectID, bool bPressDown);

		void OnDrag(string strObjectID, Vector2 delta);

		void OnUIObjectAdd(IXUIObject uiObject);
		#endregion Method
	}
	#endregion

	#region IXUIText
	/// <summary>
	/// A container with its own label list, a draggable-panel toggle, a panel clip range given as a
	/// centre and a size, and material lookup by index.
	/// </summary>
	public interface IXUIGroup : IXUIObject
	{
		#region Property

		List<IXUILabel> Labels { get; }
		#endregion Property

		#region Method

		void EnableDraggablePanel(bool active);

		void SetPanelClipRange(float centerX, float centerY, float sizeX, float sizeY);

		bool SetText(string strID, string text);

		Material GetMaterialByIndex(int index);
		#endregion Method
	}
	#endregion

	#region IXUILabel

	/// <summary>
	/// Alpha can be set, while AlphaVar has only a getter; SetTypewriterText takes a script name
	/// and a function name as strings, and IsTypewriteOver reports a bool.
	/// </summary>
	public interface IXUILabel : IXUIObject
	{
		#region Property
        
		float Alpha { get; set; }
        
		float AlphaVar { get; }
        
		Color Color { get; set; }
		
		#endregion Property

		#region Method

		string GetText();

		bool SetText(string text);

		int GetFontSize();

		// 变数字
		bool SetTypewriterText(string id, string text, string callScriptName, string callScriptFunctionName);

		// 变数字
		bool IsTypewriteOver();
		
		// 直接打印完字符
		void TypewriterTextEnd();
		/// <summary>
		/// Sets the label pivot.
		/// EPivotPoint 定谁  具体看 UILabel.cs文件中 alignment
		/// </summary>
		/// <param name="pivot">Pivot.</param>
		void SetLabelPivot(int pivot);
		#endregion  Method
	}
	#endregion
	
	#region IXUIList 滚动条

	/// <summary>
	/// The tip text comes back through an out list, so every handler must assign texts on each
	/// return path, even if only to null, before returning its bool.
	/// </summary>
	public delegate bool AppendTips(IXUIListItem item, out List<string> texts);
	/// <summary>
	/// The same out rule applies to buttons; RegisterListTipGenerator takes either this delegate
	/// alone or both delegates.
	/// </summary>
	public delegate bool AppendButtons(IXUIListItem item, out List<TipButtonData> buttons);

	/// <summary>
	/// Entries are IXUIListItem; AddListItem comes in a plain form, an invisible form and a form
	/// that takes a prefab, a prefab flag, visibility and a level. Click, double-click, select and
	/// dynamic handlers receive the item, while reposition and recenter handlers take no argument;
	/// some register methods also accept a string in place of a delegate.
	/// </summary>
	public interface IXUIList : IXUIObject
	{
		#region Property
		Vector2 CellSize { get; }

		IXUIListItem CenteredListItem { get; }

		GameObject CenteredObject { get; }

		int Count { get; }

		int MaxPerLine { get; }

		/// <summary>
		/// Has only a setter, so the current state can't be read back through this interface.
		/// </summary>
		bool EnableReposition { set; }
		#endregion Property

		#region Method
		IXUIListItem AddListItem();

		IXUIListItem AddListItemInVisible();
        
		IXUIListItem AddListItem(GameObject prefab, bool IsPrefab, bool visible, int level);

		// bInitBound：效率优化，初始化之后，Reset一下角色的界面
		void RefreshPrefabList(int maxItemNum, bool bReposition, bool considerInactive, bool bInitBound);

		// level:层级序号
		void RefreshCaptionPrefabList(int maxItemNum, int level, bool bReposition, bool bInitBound, bool bCaptionOffset);
		/// <summary>
		/// 按类型分组展现列表，第一个仅存储了列表项目的数目
		/// </summary>
		void RefreshCaptionPrefabList(int maxItemNum, Dictionary<int, int> listCaptionIndex, bool bReposition, bool bInitBound);

		void JustifyBounds(int index);

		void JustifyPanelPosition(int index);

		void Clear();

		void MoveGridReposition();

		void DelListItem(IXUIListItem item);

		IXUIListItem GetItemById(uint unId);

		IXUIListItem GetItemByUId(uint unId);

		IXUIListItem GetItemByIndex(int index);

		int GetSelectedIndex();

		IXUIListItem GetSelectedItem();

		void MoveToListItem(int childIdx, int showNum);

		// index 为子节点的Index
		void RecenterOnListItem(int index);
		void RecenterOnListItemQuickly(int index);
        
		void Refresh();
        
		void RegisterListOnClickEventHandler(ListOnClickEventHandler deleOnClick);

		void RegisterListOnDoubleClickEventHandler(ListOnDoubleClickEventHandler handler);

		void RegisterListOnRecenterFinishedEventHandler(ListOnRecenterFinished recenterFinishedHandler);

		void RegisterListOnRepositionEventHandler(ListOnRepositionEventHandler reposHandler);

		void RegisterListOnSelectEventHandler(ListOnSelectEventHandler deleOnSelect);

		void RegisterListOnSelectEventHandler(string deleOnSelect);

		void RegisterListTipGenerator(AppendTips appendTipsHandler, AppendButtons appendButtonsHandler);

		void RegisterListTipGenerator(AppendButtons appendButtonsHandler);

		void RegisterListOnDynamicEventHandler(ListOnDynamicEventHandler deleOnDynamic);

		void RegisterListOnDynamicEventHandler(string deleOnDynamic);
		
		void Reposition();

		void SetEnableSelect(bool enable);

		void SetSelectedIndex(int index);

		void SetMoveIndex(int index);
		
		void MoveNextRow(int row);

		void ResetPos();

		void ResetPanelPosition();

		void ResetPanelSize();

		void SetSlideIndex(int index, bool bImmediate);

		/// <summary>
		/// Adds two strings, a script name and a function name, on top of the index and the
		/// immediate flag.
		/// </summary>
		void SetSlideIndex(int index, bool bImmediate, string finishScriptName, string finishScriptFunctionName);


		void SetSlidePos(int index);

		// showMax, numMax & offsetIndex 开始偏移index, 默认为0
		void SetSlideCycle(int showMax, int numMax, int offsetIndex);

		void MoveSlideCycleByIndex(int index);

		// Allows us to restrict this panel's movement so that it doesn't go beyond the specified target.
		void RestrictWithinView(Transform target, bool instant, bool horizontal, bool vertical);

		void HideAllItem();

		void MoveSlideByIndex(int index);

		int GetSlideType(bool flag);

		void SetCellHeightOffsets(uint index, int offset);

		void ClearCellOffsets();

		void InitPanelPosition();
		#endregion Method
	}
	#endregion

	#region IXUIPanel
	/// <summary>
	/// Holds its child widgets as an array and a reference to its IXUIDlg2, whose
	/// uiBehaviourInterface points back to an IXUIPanel.
	/// </summary>
	public interface IXUIPanel : IXUIObject
	{
		#region Property
		IXUIObject[] uiChilds { get; }

		IXUIDlg2 uiDlgInterface { get; }
		#endregion Property
	}
	#endregion IXUIPanel

	// 弹出选择列表
	#region IXUIPopupList
	public interface IXUIPopupList : IXUIObject
	{
		#region Property

		/// <summary>
		/// A short, matching the short selectedIndex that PopupListSelectEventHanler receives.
		/// </summary>
		short SelectedIndex { get; set; }

		string Selection { get; set; }
		#endregion Property

		#region Method

		/// <summary>
		/// Items can carry an object payload, which is read back by index through GetDataByIndex;
		/// the one-argument form adds only text.
		/// </summary>
		bool AddItem(string strItem, object data);

		bool AddItem(string strItem);

		void Clear();

		object GetDataByIndex(int index);

		void RegisterPopupListSelectEventHandler(PopupListSelectEventHanler handler);

		void SetText(string text);
		#endregion Method
	}
	#endregion
}
