/*
 * Shows a duration on a sibling UILabel as hours, minutes and seconds and records when timing
 * began. SetTime writes the text, decides whether timing is armed and stores the real time since
 * startup; CanCountTime reports whether a label exists and timing is armed. Init must run first,
 * and it disarms timing.
 */
using UnityEngine;
using Game.UI.UICommon;
using System;

//计时器
[AddComponentMenu("XUI/XUITimerLabel")]
public class XUITimerLabel : XUIObject, IXUITimerLabel
{
    //判断是否能够开始计时
    private bool m_CanStartTiming=false;
    //时间跨度
    private TimeSpan m_TimeSpan;
    //开始计时的时间
    private float m_StartTime;
    private UILabel m_uiLabel = null;
    private Action m_FinishTimingAction = null; //倒计时结束回调
    private bool m_ShowText = true;

    /// <summary>
    /// The one-argument form arms timing but blanks a zero span; the two-argument form shows zeros.
    /// </summary>
    public void SetTime(TimeSpan timeSpan)
    {
        SetTime(timeSpan, true, false);
    }

    public void SetTime(TimeSpan timeSpan,bool bTiming)
    {
        SetTime(timeSpan, bTiming, true);
    }

    /// <summary>
    /// Only the Hours, Minutes and Seconds parts are shown, so days drop out: 1 day 2 h 3 min 4 s
    /// shows 02:03:04. Negative spans always blank the label, and zero spans blank it unless
    /// bShowZero is true. None of these cases arms timing, and neither does bTiming set to false.
    /// </summary>
    public void SetTime(TimeSpan timeSpan, bool bTiming,bool bShowZero)
    {
        if (null == m_uiLabel)
        {
            return;
        }

        m_TimeSpan = timeSpan;
        m_uiLabel.text = string.Format("{0:d2}:{1:d2}:{2:d2}", m_TimeSpan.Hours, m_TimeSpan.Minutes, m_TimeSpan.Seconds);
        if (timeSpan.Ticks <= 0 || !bTiming)
        {
            m_CanStartTiming = false;
            if (timeSpan.Ticks < 0 || (timeSpan.Ticks == 0 && !bShowZero))
            {
                m_uiLabel.text = string.Empty;
            }
        }
        else//可以为条目开始计时
        {
            m_CanStartTiming = true;
            m_StartTime = Time.realtimeSinceStartup;
        }
    }

    public void SetText(string text)
    {
        if (null != m_uiLabel)
        {
            m_uiLabel.text = text;
        }
    }

    public void SetShowText(bool flag)
    {
        m_ShowText = flag;
    }

    public void RegisterFinishTimingEventHandler(Action action)
    {
        m_FinishTimingAction = action;
    }

    bool CanCountTime()
    {
        if (null == m_uiLabel)
        {
            return false;
        }
        if (!m_CanStartTiming)
        {
            return false;
        }
        return true;
    }

    public override void Init()
    {
        base.Init();

        m_uiLabel = GetComponent<UILabel>();
        if (null == m_uiLabel)
        {
            if (XUIObjectBase.UIProtectionName != this.transform.name)
            {
                Debug.LogError("null == m_uiLabel");
            }
        }

        m_CanStartTiming = false;
    }
}
