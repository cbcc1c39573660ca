/*
 * Button, check box and input widget contracts, all built on IXUIObject. Each one takes event
 * handlers either as a delegate or as a string, and each offers its own caption or text, enable
 * and tip setters.
 */
using UnityEngine;
using Game.UI;

namespace Game.UI.UICommon
{
	public interface IXUIButton : IXUIObject
	{
		#region Method
		/// <summary>
		/// ButtonClickEventHandler receives the IXUIButton, but ButtonPressEventHandler gets only
		/// the pressed bool, so a press handler shared by several buttons can't tell from its
		/// argument which one fired.
		/// </summary>
		void RegisterClickEventHandler(ButtonClickEventHandler deleOnClick);

		void RegisterPressEventHandler(ButtonPressEventHandler handler);

		void RegisterClickEventHandler(string scriptOnClick);

		void RegisterPressEventHandler(string scriptHandler);

		void SetCaption(string caption);
		void SetEnable(bool enable);
		void SetEnableBG(bool enable, bool bEnableBG);
		void SetClickTip(string tip);
		void SetButtonMark(string mark);
		#endregion Method
	}

	public interface IXUICheckBox : IXUIObject
	{ 
		#region Property
		bool bChecked
		{
			get;
			set;
		}
		#endregion Property

		#region Method
		void RegisterOnCheckEventHandler(CheckBoxOnCheckEventHandler handler);

		void RegisterOnClickEventHandler(CheckBoxOnClickEventHandler handler);

		void RegisterOnCheckEventHandler(string handler);

		void RegisterOnClickEventHandler(string handler);
		void SetCaption (string text);
		void SetEnable(bool enable);
		void SetEnableBG(bool enable);
		/// <summary>
		/// Takes any IXUIObject as the root that groups radio-style check boxes.
		/// </summary>
		void SetRadioButtonRoot(IXUIObject uiObject);
		void SetClickTip(string tip);
		#endregion Method
	}

	public interface IXUIInput : IXUIObject
	{
		string GetText();

		/// <summary>
		/// Both handler delegates receive the IXUIInput itself, so a handler can call GetText on
		/// its argument.
		/// </summary>
		void RegisterInputOnChange(InputOnChangeEventHandler handler);
		void RegisterInputOnSubmit(InputOnSubmitEventHandler handler);
		void RegisterInputOnSubmit(string handler);
		void RegisterInputOnChange(string handler);

		void SetEnable(bool enable);
		void SetText(string text);
		void SetSelected(bool selected);
		void SetOnFocus(bool bOnFocus);
	}
}
