using System;
using UnityEngine;

namespace Game.UI.UICommon
{
    #region UITimerLabel
    /// <summary>
    /// Label that shows a duration as hh:mm:ss.
    /// </summary>
    public interface IXUITimerLabel : IXUIObject
    {
        #region Method
        void SetTime(TimeSpan timeSpan);
        /// <summary>
        /// bTiming false shows the time without counting.
        /// </summary>
        void SetTime(TimeSpan timeSpan, bool bTiming);
        void SetTime(TimeSpan timeSpan, bool bTiming, bool bShowZero);
        void SetText(string text);
        void SetShowText(bool flag);
        // 倒计时结束回调
        void RegisterFinishTimingEventHandler(Action action);
        #endregion Method
    }
    #endregion
}
