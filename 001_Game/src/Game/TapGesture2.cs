/*
 * Recognizes a one-finger double tap. A first press starts the gesture, and OnProcess then walks
 * stage through down, up, down and up, firing Tapped when the second release arrives. The whole
 * sequence must finish within one second of the first press, stay within 50 units of where it
 * began and keep exactly one touch present.
 */
using UnityEngine;

namespace Game
{
    class TapGesture2 : GestureRecognizer
    {
        private const float MaxTapInterval = 1f;
        private const float MaxTapDistance = 50f;

        enum TapStage
        {
            None,
            FirstTapDown,
            FirstTapUp,
            SecondTapDown,
            SecondTapUp,
        }

        public event EventDelegate<TapGesture2> Tapped;
        public Vector2 StartPosition { get { return startPosition; } set { startPosition = value; } }

        private TapStage stage;
        private Vector2 startPosition;

        protected override bool MatchesStart(TouchInfoList touchInfos)
        {
            return touchInfos.Count == GetRequiredTouchCount() && touchInfos[0].Phase == TouchPhase.Began && stage == TapStage.None;
        }

        protected override int GetRequiredTouchCount()
        {
            return 1;
        }

        protected override bool ShouldReset(TouchInfoList touchInfos)
        {
            return State == GestureState.Recognized;
        }

        protected override void OnBegin(TouchInfoList touchInfos)
        {
            StartPosition = touchInfos[0].Pos;
            StartTime = Time.time;
            stage = TapStage.FirstTapDown;
        }

        protected override void OnProcess(TouchInfoList touchInfos)
        {
            // Frames with no touches, such as the gap between the two taps, leave the gesture
            // waiting instead of failing. The time limit is checked again on the next frame that
            // has a touch.
            if (touchInfos.Count == 0)
            {
                return;
            }

            // Fails on a second finger, a cancel, more than 1 s since the first press, or drift
            // over 50 units. For example, a second tap landing 60 units from the first fails.
            if (touchInfos.Count != GetRequiredTouchCount()
                || touchInfos[0].Phase == TouchPhase.Canceled
                || ElapsedTime > 1f
                || Vector2.Distance(StartPosition, touchInfos[0].Pos) > 50f)
            {
                State = GestureState.Failed;
                stage = TapStage.None;
                return;
            }

            // Each frame advances at most one stage, and a phase that doesn't fit the current
            // stage, such as Moved, leaves it unchanged.
            if (stage == TapStage.FirstTapDown && touchInfos[0].Phase == TouchPhase.Ended)
            {
                stage = TapStage.FirstTapUp;
            }
            else if (stage == TapStage.FirstTapUp && touchInfos[0].Phase == TouchPhase.Began)
            {
                stage = TapStage.SecondTapDown;
            }
            else if (stage == TapStage.SecondTapDown && touchInfos[0].Phase == TouchPhase.Ended)
            {
                stage = TapStage.SecondTapUp;
            }

            if (stage == TapStage.SecondTapUp)
            {
                State = GestureState.Recognized;
                // stage goes back to None so a new sequence can match. The Recognized state is
                // cleared through ShouldReset on the next Update.
                stage = TapStage.None;

                if (Tapped != null)
                {
                    Tapped(this);
                }

            }

        }

    }
}
