using System;
using UnityEngine;
using Game.UI;
using Game.ImageEffect;

namespace Game.UI.UICommon
{
    /// <summary>
    /// Values are signed: -1 plays backward, 1 plays forward, 0 toggles.
    /// </summary>
    public enum AnimDirection
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    #region Delegate

    #region 加载
    /// <summary>
    /// Returns a uint task id; the callback gets the loaded object.
    /// </summary>
    public delegate uint AddLoadHeadTaskEventHandler(string path, Action<UnityEngine.Object> callback);
    public delegate uint AddLoadTaskEventHandler(string path, Action<UnityEngine.Object> callback);
    #endregion

    #region 按钮
    /// <summary>
    /// 按钮点击事件处理
    /// </summary>
    public delegate bool ButtonClickEventHandler(IXUIButton button);
    /// <summary>
    /// 按钮按住事件处理,false 表示按下
    /// </summary>
    public delegate bool ButtonPressEventHandler(bool pressed);

    #endregion

    #region DynamicList

    /// <summary>
    /// These handlers receive the raw item GameObject, not a list item wrapper.
    /// </summary>
    public delegate bool DynamicListOnClickEventHandler(GameObject item);
    public delegate bool DynamicListOnDoubleClickEventHandler(GameObject item);
    public delegate bool DynamicListOnSelectEventHandler(GameObject item);

    #endregion

    #region Input

    /// <summary>
    /// 输入框更改事件
    /// </summary>
    public delegate bool InputOnChangeEventHandler(IXUIInput input);
    /// <summary>
    /// 输入框提交事件处理
    /// </summary>
    public delegate bool InputOnSubmitEventHandler(IXUIInput input);
    
    #endregion

    #region ListEvent

    /// <summary>
    /// Return a bool like the other handlers, and take no arguments.
    /// </summary>
    public delegate bool ListOnRepositionEventHandler();
    public delegate bool ListOnRecenterFinished();

    #endregion

    #region Picture

    /// <summary>
    /// 图片点击事件
    /// </summary>
    public delegate bool PictureClickEventHandler(IXUIPicture picture);
    #endregion

    #region Html

    /// 富文本框元素被点击的时候触发
    public delegate bool HtmlClickEventHandler(IXUIHtml html);

    #endregion Html

    #endregion
}
