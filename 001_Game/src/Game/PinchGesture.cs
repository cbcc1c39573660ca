/*
 * Recognises a two-finger pinch and reports the change in finger spacing. OnBegin records the
 * starting positions, and OnProcess promotes the gesture to Recognized once the spacing has moved
 * more than 1 from that start. HandleRecognized then sends the change in spacing since its last
 * call to InputManager until a touch is lost or invalid, at which point the gesture resets.
 */
using System;
using UnityEngine;

namespace Game
{
    internal class PinchGesture : GestureRecognizer
    {
        private Vector2 previousFirstPos;

        private Vector2 previousSecondPos;

        private float scaleDelta;

        private Vector2 currentFirstPos;

        private Vector2 currentSecondPos;

        /// <summary>
        /// Spacing at the last processed step.
        /// </summary>
        public float PreviousSpan
        {
            get
            {
                return Vector2.Distance(this.PreviousFirstPos, this.PreviousSecondPos);
            }
        }

        public Vector2 PreviousFirstPos
        {
            get
            {
                return this.previousFirstPos;
            }
            set
            {
                this.previousFirstPos = value;
            }
        }

        public Vector2 PreviousSecondPos
        {
            get
            {
                return this.previousSecondPos;
            }
            set
            {
                this.previousSecondPos = value;
            }
        }

        public float ScaleDelta
        {
            get
            {
                return this.scaleDelta;
            }
            set
            {
                this.scaleDelta = value;
            }
        }

        /// <summary>
        /// Spacing fixed in OnBegin; OnProcess measures movement against it.
        /// </summary>
        public float CurrentSpan
        {
            get
            {
                return Vector2.Distance(this.CurrentFirstPos, this.CurrentSecondPos);
            }
        }

        public Vector2 CurrentFirstPos
        {
            get
            {
                return this.currentFirstPos;
            }
            set
            {
                this.currentFirstPos = value;
            }
        }

        public Vector2 CurrentSecondPos
        {
            get
            {
                return this.currentSecondPos;
            }
            set
            {
                this.currentSecondPos = value;
            }
        }

        protected override bool MatchesStart(TouchInfoList touchInfos)
        {
            // Both touches must report IsValid. That same condition is what ends the
            // gesture in ShouldReset and OnProcess.
            return touchInfos.Count == this.GetRequiredTouchCount() && touchInfos[0].IsValid && touchInfos[1].IsValid;
        }

        protected override int GetRequiredTouchCount()
        {
            return 2;
        }

        protected override bool ShouldReset(TouchInfoList touchInfos)
        {
            // Applies only to a gesture already recognised; before that, OnProcess handles a lost
            // touch by failing instead.
            return this.State == GestureRecognizer.GestureState.Recognized && (touchInfos.Count != this.GetRequiredTouchCount() || !touchInfos[0].IsValid || !touchInfos[1].IsValid);
        }

        /// <summary>
        /// The positions stored here form the baseline span; within this class only OnBegin sets
        /// them.
        /// </summary>
        protected override void OnBegin(TouchInfoList touchInfos)
        {
            this.CurrentFirstPos = touchInfos[0].Pos;
            this.CurrentSecondPos = touchInfos[1].Pos;
            this.StartTime = Time.time;
        }

        protected override void OnProcess(TouchInfoList touchInfos)
        {
            if (touchInfos.Count != this.GetRequiredTouchCount() || !touchInfos[0].IsValid || !touchInfos[1].IsValid)
            {
                this.State = GestureRecognizer.GestureState.Failed;
                return;
            }
            float span = Vector2.Distance(touchInfos[0].Pos, touchInfos[1].Pos);
            // Example: a start span of 100 and a new span of 101.5 recognises the pinch, while
            // 100.8 does not. The previous positions stored here make the first ScaleDelta measure
            // from this moment.
            if (Math.Abs(span - this.CurrentSpan) > 1f)
            {
                this.State = GestureRecognizer.GestureState.Recognized;
                this.PreviousFirstPos = touchInfos[0].Pos;
                this.PreviousSecondPos = touchInfos[1].Pos;
            }
        }

        protected override void HandleRecognized(TouchInfoList touchInfos)
        {
            if (this.ShouldReset(touchInfos))
            {
                this.Reset();
                return;
            }
            // Positive when the fingers spread since the last call and negative when they close;
            // for example, a span going from 120 to 115 gives -5.
            this.ScaleDelta = Vector2.Distance(touchInfos[0].Pos, touchInfos[1].Pos) - Vector2.Distance(this.PreviousFirstPos, this.PreviousSecondPos);
            this.PreviousFirstPos = touchInfos[0].Pos;
            this.PreviousSecondPos = touchInfos[1].Pos;
            if (InputManager.Instance != null)
            {
                InputManager.Instance.OnPinch(this.ScaleDelta);
            }
        }
    }
}
