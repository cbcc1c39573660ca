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
    /// <summary>
    /// Cancels a task by the id its add handler returned; the callback is the one given there.
    /// </summary>
    public delegate void RemoveLoadHeadTaskEventHandler(uint taskId, Action<UnityEngine.Object> callback);
    public delegate void RemoveLoadTaskEventHandler(uint taskId, Action<UnityEngine.Object> callback);
    #endregion

    #region 动画与提示
    /// <summary>
    /// 动画播放完成
    /// </summary>
    public delegate void PlayAnimFinishHandler();
    /// <summary>
    /// 显示提示文字
    /// </summary>
    public delegate void ShowTipsEventHandler(string text);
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

    #region Sprite
    /// <summary>
    /// 精灵点击事件
    /// </summary>
    public delegate bool SpriteClickEventHandler(IXUISprite sprite);
    /// <summary>
    /// 精灵按住事件,false 表示松开
    /// </summary>
    public delegate bool SpritePressEventHandler(bool pressed);
    /// <summary>
    /// 精灵拖动事件, delta 为本次移动量
    /// </summary>
    public delegate bool SpriteDragEventHandler(Vector2 delta);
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
    /// <summary>
    /// The item clicked, double-clicked, selected, or refilled by a dynamic list.
    /// </summary>
    public delegate bool ListOnClickEventHandler(IXUIListItem item);
    public delegate bool ListOnDoubleClickEventHandler(IXUIListItem item);
    public delegate bool ListOnSelectEventHandler(IXUIListItem item);
    public delegate bool ListOnDynamicEventHandler(IXUIListItem item);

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
