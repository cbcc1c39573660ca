/*
 * Recognizes a press-and-hold that begins in the top-left quarter of the screen. It locks onto the
 * finger that began there and fails if that finger is anything but stationary before half a second
 * passes. After that it raises Held once, then raises Moved each frame while the finger stays
 * within 180 units of its start. When the finger is gone or strays further, it raises Released and
 * resets. While held, it removes its touch from the shared list so later readers of that list no
 * longer see it.
 */
using UnityEngine;

namespace Game
{
    class LongPressGesture2 : GestureRecognizer
    {
        private const float MaxMoveDistance = 180f;
        private const float HoldDuration = 0.5f;
        public event EventDelegate<LongPressGesture2> Moved;
        public event EventDelegate<LongPressGesture2> Held;
        public event EventDelegate<LongPressGesture2> Released;

        public Vector2 LastPosition { get { return lastPosition; } set { lastPosition = value; } }

        public Vector2 StartPosition { get { return startPosition; } set { startPosition = value; } }

        public int TouchId { get { return touchId; } set { touchId = value; } }

        private Vector2 lastPosition;
        private Vector2 startPosition;
        private int touchId;

        protected override bool MatchesStart(TouchInfoList touchInfos)
        {
            foreach (var touchInfo in touchInfos)
            {
                if (IsInTopLeftQuarter(touchInfo.Pos) && touchInfo.Phase == TouchPhase.Began)
                {
                    // Stores the finger ID so later frames track this same finger even when other
                    // touches are present.
                    TouchId = touchInfo.FingerID;
                    return true;
                }
            }
            return false;
        }

        protected override int GetRequiredTouchCount()
        {
            return 1;
        }

        protected bool IsInTopLeftQuarter(Vector2 point)
        {
            // Accepts the left half of x and the upper half of y, with the bounds included. On a
            // 1920x1080 screen that means x from 0 to 960 and y from 540 to 1080.
            return point.x >= 0f && point.x <= Screen.width * 0.5f && point.y >= Screen.height * 0.5f && point.y <= Screen.height;
        }

        protected override bool ShouldReset(TouchInfoList touchInfos)
        {
            if (!(State == GestureState.Recognized)) return false;

            TouchInfo touchInfo = touchInfos.FindTouchInof(TouchId);
            if (touchInfo.IsValid)
            {
                float distance = Vector2.Distance(touchInfo.Pos, StartPosition);
                if (distance <= MaxMoveDistance) return false;
            }

            // Returns true when the tracked touch is gone or has moved too far, so HandleRecognized
            // below takes the reset-and-release branch.
            return true;
        }

        protected override void OnBegin(TouchInfoList touchInfos)
        {
            StartPosition = touchInfos.FindTouchInof(TouchId).Pos;
            StartTime = Time.time;
        }

        protected override void OnProcess(TouchInfoList touchInfos)
        {
            TouchInfo touchInfo = touchInfos.FindTouchInof(TouchId);

            // Any phase other than Stationary, including Moved or Ended, fails the press before
            // the hold completes; Failed becomes Ready on the next Update.
            if (touchInfo.Phase != TouchPhase.Stationary)
            {
                State = GestureState.Failed;
                return;
            }

            // Held fires only once, on the first frame with at least 0.5 s elapsed, because State
            // then leaves Processing.
            if (ElapsedTime >= 0.5f)
            {
                State = GestureState.Recognized;
                if (Held != null)
                {
                    Held(this);
                }
            }
        }

        protected override void HandleRecognized(TouchInfoList touchInfos)
        {
            if (ShouldReset(touchInfos))
            {
                Reset();

                if (this.Released != null)
                {
                    Released(this);
                }
            }
            else
            {
                TouchInfo touchInfo = touchInfos.FindTouchInof(TouchId);
                LastPosition = touchInfo.Pos;
                // Removing this finger's touch means code that reads touchInfos after this
                // recognizer no longer sees the held finger.
                touchInfos.Remove(TouchId);

                if (this.Moved != null)
                {
                    Moved(this);
                }
            }
        }
    }
}
