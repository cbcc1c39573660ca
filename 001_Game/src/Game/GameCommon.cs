/*
 * Keeps the state of the single tip popup: the kind of data it shows, the list item or link it
 * came from, and optional delegates that add extra tip lines and buttons. Every Setup overload
 * stores its inputs and then calls Setup(bool, string). That call marks the tip shown when the
 * data type is nonzero, or hides it and clears the stored item and delegates. OnShowTips and
 * OnTipsBtnList are then called with a callback that receives each line or button in turn.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Game.UI;
using Game.Common;

namespace Game
{
	/// <summary>
	/// Label and click handler for one button that is offered to the tip through a callback.
	/// </summary>
	public class TipButtonData
	{
        public Game.UI.UICommon.ButtonClickEventHandler ClickHandler;
        public string Label;
    }

	public class TipManager : Singleton<TipManager>
{
        public bool IsShowTips { get; private set; }
        /// <summary>
        /// Always false in this class.
        /// </summary>
        public bool IsShowLargeExpression { get { return false; } }
        public LinkType Type { get; private set; }

        public string Name { get; private set; }
    public string ItemCode { get; private set; }
        public Color NameColor { get; private set; }
        public bool IsFromBag { get; private set; }
        public bool IsFromRefining { get; private set; }

        public GameObject ItemObject { get; set; }

        public Game.UI.UICommon.IXUIObject XUIItemObject { get; set; }

        public string DlgParent { get; private set; }

        public Vector2 LinkLocalPos { get; set; }
        public Vector2 LinkItemSize { get; set; }

        /// <summary>
        /// True while a tip is shown; only Setup(bool, string) changes it.
        /// </summary>
        private bool _bShowTips = false;
        /// <summary>
        /// Numeric data type of the current tip. OnShowTips switches on it, and 0 means hidden.
        /// </summary>
        private int _type = 0;
        private Game.UI.UICommon.IXUIListItem _xuiListItem = null;
        /// <summary>
        /// Optional delegates set by the four-argument Setup overload; Reset clears them when the
        /// tip closes.
        /// </summary>
        Game.UI.UICommon.AppendTips _appendTips;
        Game.UI.UICommon.AppendButtons _appendButtons;
        public Game.UI.UICommon.IXUIListItem UIListItem
        {
            get { return _xuiListItem; }

        }
        public object Data = null;

        /// <summary>
        /// Each click handler that calls Setup(false, "") hides the tip and clears its stored item
        /// and delegates. Handlers that only return a value leave the tip open.
        /// </summary>
        private bool OnNoButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool OnCancelButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool EquipItem(Game.UI.UICommon.IXUIButton button)
        {
            // Passes the clicked button to the named script function and then closes the tip.
            ScriptInstanceState.Instance.CallFunction("a5181", "a130", typeof(Game.UI.UICommon.IXUIObject), button);
            Setup(false, "");
            return true;
        }

        private bool OkButtonPartener(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool UnloadItem(Game.UI.UICommon.IXUIButton button)
        {
            return true;
        }

        private bool UseItem(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool OnOpenGiftPackage(Game.UI.UICommon.IXUIButton button)
        {
            return true;
        }

        private bool OnIgnoreButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            return true;
        }

        private bool OnCloseButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool OnConfirmButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool OnBackButtonClick(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool DropItem(Game.UI.UICommon.IXUIButton button)
        {
            // Unlike the equip handler, this one forwards the button to the script and leaves the
            // tip open.
            ScriptInstanceState.Instance.CallFunction("a5181", "a140", typeof(Game.UI.UICommon.IXUIObject), button);
            return true;
        }

        private bool ShowItemUseDescs(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool StopLearn(Game.UI.UICommon.IXUIButton button)
        {
            return false;
        }

		private bool StartLearn(Game.UI.UICommon.IXUIButton button)
		{
			return true;
		}

		private bool StartLearnFromFriend(Game.UI.UICommon.IXUIButton button)
		{
			return true;
		}
        private bool DeleteSkill(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }
        private bool SkillStateGuaJi(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool SkillStateUse(Game.UI.UICommon.IXUIButton button)
        {
            Setup(false, "");
            return true;
        }

        private bool OnItemTipButtons(Action<TipButtonData> action)
        {
            return false;
        }

        private bool OnSkillTip(Action<string> action)
        {
            return true;
        }

        /// <summary>
        /// Returns true whenever an append-buttons delegate is set, even when that delegate reports
        /// nothing to add; buttons reach the callback in list order.
        /// </summary>
        public bool OnTipsBtnList(Action<TipButtonData> action)
        {
            if (_appendButtons != null)
            {
                List<TipButtonData> tipLst = null;
                if (_appendButtons(_xuiListItem, out tipLst))
                {
                    foreach (TipButtonData data in tipLst)
                    {
                        action(data);
                    }
                }
                return true;
            }

            return false;
        }

        public bool OnShowListTips(Action<string> action)
        {
            return true;
        }

        public void OnShowListExtra(Action<string> action)
        {
        }

        private bool PrepareListTips()
        {
            return true;
        }

        public bool OnShowTipsEx(Action<string> action)
        {
            return true;
        }

        public void OnShowTipsExtra(Action<string> action)
        {
        }

        private bool PrepareTips()
        {
            return true;
        }

        public bool OnShowTips(Action<string> action)
        {

            // Types 2, 9 and 11 go to the item tip, 4 and 10 to the skill tip, and 8 to the gem
            // tip; 1, 5 and any other value add no built-in lines.
            switch (_type)
            {
                case 1:
                    break;
                case 2:
                case 9:
                case 11:
                    OnGameItemTip(action);
                    break;
                case 4:
                case 10:
                    OnSkillTip(action);
                    break;
                case 5:
                    break;
                case 8:
                    OnGemsInItemTip(action);
                    break;
            }
            // Appended lines come after the built-in ones, in the order the delegate lists them.
            if (_appendTips != null)
            {
                List<string> tipLst = null;
                if (_appendTips(_xuiListItem, out tipLst))
                {
                    foreach (string data in tipLst)
                    {
                        action(data);
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Offers a sell button whose click goes to DropItem, then returns false.
        /// </summary>
        private bool SellItem(Action<TipButtonData> action, byte destroyType)
        {
            TipButtonData appendDestroy = new TipButtonData();
            appendDestroy.Label = Client.Instance.GetString("DlgTipButton_SellItem");
            appendDestroy.ClickHandler = DropItem;
            action(appendDestroy);
            return false;
        }

        private bool OnGameItemTip(Action<string> action)
        {
            return true;
        }

        private bool OnGemsInItemTip(Action<string> action)
        {
            return true;
        }

        /// <summary>
        /// Copies the type and data from the list item and opens the tip as a text link. With
        /// DataType 0 the inner call hides the tip; if a tip was showing, Reset then clears the
        /// list item that was just stored.
        /// </summary>
        public bool Setup(Game.UI.UICommon.IXUIListItem xuiListItem, string dlgParent_)
        {
            if (xuiListItem == null)
                return false;

            Type = LinkType.Text;

            _xuiListItem = xuiListItem;
            _type = xuiListItem.DataType;
            Data = xuiListItem.Data;

            IsShowTips = true;

            Setup(_type != 0, dlgParent_);
            return true;
        }


        public bool Setup(Game.UI.UICommon.IXUIListItem xuiListItem, Game.UI.UICommon.AppendTips appendTips_, Game.UI.UICommon.AppendButtons appendButtons_, string dlgParent_)
        {
            _appendTips = appendTips_;
            _appendButtons = appendButtons_;
            Setup(xuiListItem, dlgParent_);
            return true;
        }

        /// <summary>
        /// Same as Setup for a list item, except that IsShowTips is false.
        /// </summary>
        public bool SetupEditMode(Game.UI.UICommon.IXUIListItem xuiListItem, string dlgParent_)
        {
            if (xuiListItem == null)
                return false;

            Type = LinkType.Text;

            _xuiListItem = xuiListItem;
            _type = xuiListItem.DataType;
            Data = xuiListItem.Data;

            IsShowTips = false;

            Setup(_type != 0, dlgParent_);
            return true;
        }

        //重设
        private void Reset()
        {
            // Only the item, the delegates and the display strings are cleared; _type, Data, Type,
            // IsShowTips, ItemObject and XUIItemObject keep their values.
            _xuiListItem = null;
            _appendTips = null;
            _appendButtons = null;
            Name = string.Empty;
            NameColor = Color.white;
            DlgParent = string.Empty;
            ItemCode = string.Empty;
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="type">设置数据类型</param>
        /// <param name="data">数据</param>
        /// <param name="itemData">物品数据</param>
        /// <param name="dlgParent_">显示到界面的父结点</param>
        public void Setup(LinkType type, Game.UI.UICommon.enumDataType dataType, object data,
                             Game.UI.UICommon.IXUIObject itemData, string dlgParent_)
        {
            Type = type;
            _xuiListItem = null;
            // The enum value is cast to the same integer codes that OnShowTips switches on.
            _type = (int)dataType;
            Data = data;
            XUIItemObject = itemData;
            IsShowTips = true;
            Setup(_type != 0, dlgParent_);
        }

        /// <summary>
        /// Hiding a tip that is already hidden returns at once, and hiding a shown one clears the
        /// flag and resets. Showing always sets the flag and runs PrepareTips, even when the tip
        /// was already shown. The dlgParent_ argument is not read here.
        /// </summary>
        public void Setup(bool visible, string dlgParent_)
        {
            if (visible == false)
            {
                if (_bShowTips)
                {
                    _bShowTips = false;
                    Reset();
                }
                else
                {
                    return;
                }
            }
            else
            {
                _bShowTips = true;
                PrepareTips();
            }
        }
        /// <summary>
        /// Sets the numeric type and the data, then shows or hides the tip according to the type.
        /// </summary>
        private void Setup(int type, object data, string dlgParent_)
        {
            _type = type;
            Data = data;
            
            Setup(_type != 0, dlgParent_);
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="dlgParent_">显示到界面的父结点</param>
        public void Setup(Game.UI.UICommon.enumDataType dataType, object data, Game.UI.UICommon.IXUIObject itemData, string dlgParent_)
        {
            // Uses the default link type with IsShowTips false; otherwise it matches the LinkType
            // overload, which sets IsShowTips to true.
            Type = LinkType.Default;

            _xuiListItem = null;
            _type = (int)dataType;
            Data = data;
            XUIItemObject = itemData;

            IsShowTips = false;

            Setup(_type != 0, dlgParent_);
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="type">设置数据类型</param>
        /// <param name="data">数据</param>
        /// <param name="dlgParent_">显示到界面的父结点</param>
        public void SetupUrlTips(int type, object data, string dlgParent_)
        {
            // Relies on ItemObject having been set earlier, for example by the overload that takes
            // itemRoot, and does nothing without it.
            if (null == ItemObject)
            {
                return;
            }

            this.Type = LinkType.Url;
            _type = type;
            Data = data;

            IsShowTips = false;

            Setup(_type != 0, dlgParent_);
        }

        /// <summary>
        /// 给超链接用的特定处理接口
        /// 设置数据
        /// </summary>
        /// <param name="type">设置数据类型</param>
        /// <param name="data">数据</param>
        /// <param name="dlgParent_">显示到界面的父结点</param>
        public void SetupUrlTips(int type, object data, GameObject itemRoot, Vector2 localPos, Vector2 itemSize, string dlgParent_)
        {
            if (null == itemRoot)
            {
                return;
            }

            this.Type = LinkType.Url;
            _type = type;
            Data = data;

            IsShowTips = false;

            // The root, local position and size are kept on the public properties so that readers
            // of this manager can get them.
            ItemObject = itemRoot;

            LinkLocalPos = localPos;
            LinkItemSize = itemSize;

            Setup(_type != 0, dlgParent_);
        }

		#region 执行某接口
		public void OnInit()
		{
		}

		/// <summary>
		/// Tip text from the UI toolkit (XUITool's tip handler): logged, then shown once as a
		/// system line of the floating text.
		/// </summary>
		public void LogAndTips(string text)
		{
			// Null or empty text is dropped before logging.
			if (string.IsNullOrEmpty(text))
				return;
			XDebug.Log(text);
			DlgBase<FlyTextDialog, FlyTextPanel>.singleton.AddUniqueSystemInfo(text);
		}
		#endregion
}

}
