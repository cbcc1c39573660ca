/*
 * Recognizes a single-finger tap. The gesture fails if the touch count changes, the touch is
 * canceled, more than 0.3 seconds pass or the finger moves more than 30 units. It is recognized
 * when the finger is released within those limits, and the start position is then reported to the
 * input manager as a tap.
 */
using System;
using UnityEngine;
using log4net;
using Game.UI;
namespace Game
{
    class TapGesture : GestureRecognizer
    {
        const float MinMoveDist = 30.0f;
        const float MinLongTouchTime = 0.3f;
        private Vector2 _beganPos = Vector2.zero;

        /// <summary>
        /// Marks the gesture recognized and reports the tap at the start position; it is called on
        /// release and when no touches remain.
        /// </summary>
        private void OnLongTouch()
        {
            State = GestureState.Recognized;
            if (InputManager.Instance != null)
            {
                InputManager.Instance.OnTap(StartPosition);
            }
        }
        public Vector2 StartPosition {
            get { return _beganPos; }
            set { _beganPos = value; }
        }


        protected override bool MatchesStart(TouchInfoList touchInfos)
        {
            return (touchInfos.Count == GetRequiredTouchCount()) && (touchInfos[0].IsValid);
        }

        protected override int GetRequiredTouchCount()
        {
            return 1;
        }

        protected override bool ShouldReset(TouchInfoList touchInfos)
        {
            // Any recognized tap is reset at the next check, whatever the touches are.
            return (State == GestureState.Recognized);
        }

        protected override void OnBegin(TouchInfoList touchInfos)
        {
            StartPosition = touchInfos[0].Pos;
            StartTime = Time.time;            
        }

        protected override void OnProcess(TouchInfoList touchInfos)
        {
            // Checked first so that an empty list, which also counts as a finished tap, is never
            // indexed.
            if (touchInfos.Count <= 0)
            {
                OnLongTouch();
                return;
            }

            if ((touchInfos.Count != GetRequiredTouchCount()) || (touchInfos[0].Phase == TouchPhase.Canceled) || ElapsedTime > MinLongTouchTime
                || Vector2.Distance(StartPosition, touchInfos[0].Pos) > MinMoveDist )
            {
                State = GestureState.Failed;
            }
            else
            {
                if (touchInfos[0].Phase == TouchPhase.Ended)
                {
                    OnLongTouch();
                }
            }
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(TapGesture));
    }
}
