/*
 * Declares the UI toolkit service that game code calls instead of the toolkit itself. The game
 * installs its own handlers here for generic UI events, tips, and load tasks, including head load
 * tasks. Game code then sets visibility, depth, layer and render queue, reads cameras and touch
 * state, and plays animations, tweens and sounds. Completion is reported either to a delegate or
 * to a function named by script and function name.
 */
using System;
using UnityEngine;

namespace Game.UI.UICommon
{
    #region UITool
    /// <summary>
    /// The UI toolkit service seen from game code: event routing, asset loading through handlers
    /// the game installs, visibility, depth, cameras, animations, tweens and sounds.
    /// </summary>
    public interface IXUITool
    {
        #region Property
        // 逻辑高度
        int ManualHeight { get; }
        bool IsInputHasFocus { get; }
        #endregion Property

        #region Method
        // 事件
        void SetUIEventFallThrough(GameObject obj);
        void SetUIEventGenericHandler(IXUIEventHandler uiEventHandler);
        void SetUITipEventHandler(ShowTipsEventHandler eventHandler);

        // 加载
        void SetAddLoadTaskEventHandler(AddLoadTaskEventHandler eventHandler, AddLoadTaskEventHandler eventHandlerImmediate);
        /// <summary>
        /// Pairs with the add setter above, which takes a normal handler and a second one for
        /// immediate loads, while removal takes a single handler.
        /// </summary>
        void SetRemoveLoadTaskEventHandler(RemoveLoadTaskEventHandler eventHandler);
        void SetAddLoadHeadTaskEventHandler(AddLoadHeadTaskEventHandler eventHandler);
        void SetRemoveLoadHeadTaskEventHandler(RemoveLoadHeadTaskEventHandler eventHandler);

        /// <summary>
        /// 获得UI对象的类型
        /// </summary>
        Type GetUIType(string name);
        void SetActive(GameObject obj, bool state);
        void SetDepth(GameObject go, int nDepth);
        int GetRenderQueue(GameObject go);
        void SetLayer(GameObject go, int layer);
        /// <summary>
        /// 获取全路径
        /// </summary>
        string GetHierarchy(GameObject obj);
        IXMouseOrTouch GetMouseOrTouch();
        Camera GetUICamera();
        Camera GetUIMainCamera();
        Camera GetUITopCamera();
        bool IsAnyTouchInUI();
        bool IsMouseInDlg(Transform t);
        int GetActiveHeight();
        void EnabelCheckCamera(bool bEnable);

        // 动画
        void Play(Animation anim, string clipName, AnimDirection direction, PlayAnimFinishHandler onFinish);
        void Play(Animation anim, string clipName, AnimDirection direction, string scriptName, string onFinish);
        void PlayTween(GameObject obj, bool forward, string scriptName, string onFinish);
        /// <summary>
        /// Tweens toward another object plus an offset, while the overload below tweens between two
        /// fixed points.
        /// </summary>
        void OnTweenTargetPos(GameObject obj, GameObject target, Vector3 offsetPos);
        void OnTweenTargetPos(GameObject obj, Vector3 from, Vector3 to);

        // 声音
        void PlaySoundOnClick(GameObject go);
        void SetSoundVolume(float f);

        /// <summary>
        /// The component is given by name, and the script and function for its click are given by
        /// name as in Play's script overload.
        /// </summary>
        void AddComponentByString(GameObject go, string componentName, string scriptName, string scriptOnClick);
        void OpenNaverCafe(bool isLeft, int heightPer);
        #endregion Method
    }
    #endregion
}
