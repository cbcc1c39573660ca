/*
 * A rich-text widget built on IXUIObject, with text setters that take or omit a time flag, a link
 * id, justify offsets, and click callbacks given as a delegate or a string.
 */
using UnityEngine;

namespace Game.UI.UICommon
{
    /// 富文本框UI类接口
	public interface IXUIHtml : IXUIObject
	{
		string GetLinkID();
		int GetJustifyOffsetX();
		int GetJustifyOffsetY();

		// 重置Panel位置
		void ResetPanelPosition();
		void SetHtmlText(string text, bool updateTime);
		// 不刷新时间
		void SetHtmlText(string text);
		// 注册回调
		void RegisterHtmlClickEventHandler(HtmlClickEventHandler handler);
		// 注册回调
		void RegisterHtmlClickEventHandler(string scriptHandler);
	}
}
