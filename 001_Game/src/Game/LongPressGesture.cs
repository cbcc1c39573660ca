using UnityEngine;

namespace Game
{
    /// <summary>
    /// Recognizes a long press made with a single finger.
    /// </summary>
    internal class LongPressGesture : GestureRecognizer
    {
        //! The maximum distance the finger may move away from its start position.
        private const float MaxMoveDistance = 1000.0f;

        //! The time the finger has to be held
        /*! Only if the finger has been held at least this long, the gesture gets recognized. */
        private const float MinHoldDuration = 0.8f;

        //! The EventDelegate when the gesture gets recognized.
        /*! Only send out an event when the gestures got recognized for the first time. Further updates should only happen via the moved event. */
        private EventDelegate<LongPressGesture> recognizedHandler;
        //! The EventDelegate when the gesture has been updated.
        private EventDelegate<LongPressGesture> movedHandler;

        //! The current position of the finger
        private Vector2 centerPosition;
        //! The position where the finger started
        private Vector2 startPosition;

        /// <summary>
        /// The current position of the touch registered with this gesture.
        /// </summary>
        /// <value>The position in screen-coords.</value>
        public Vector2 CurrentPosition
        {
            get { return centerPosition; }
            set { centerPosition = value; }
        }

        /// <summary>
        /// The position where the touch registered with this gesture started.
        /// </summary>
        /// <value>The start position in screen-coords.</value>
        public Vector2 StartPosition
        {
            get { return startPosition; }
            set { startPosition = value; }
        }

        /// <summary>
        /// Recognizes the start of the touches
        /// </summary>
        /// <returns>A bool confirming whether this Gesture recognized this state.</returns>
        /// <param name="touchInfos">The touches registered for this gesture after internal filtering</param>
        protected override bool MatchesStart(TouchInfoList touchInfos)
        {
            // one touch should have started
            return touchInfos.Count == GetRequiredTouchCount() && touchInfos[0].IsValid;
        }

        /// <summary>
        /// Gets the required touch count
        /// </summary>
        /// <returns>The required touch count.</returns>
        protected override int GetRequiredTouchCount()
        {
            return 1;
        }

        /// <summary>
        /// Recognizes events that end the gesture
        /// </summary>
        /// <returns>A bool confirming whether this Gesture recognized this state.</returns>
        /// <param name="touchInfos">All registered touches for this gesture</param>
        protected override bool ShouldReset(TouchInfoList touchInfos)
        {
            // Ends a recognized press when the single held finger is gone or a new touch begins on
            // it; outside the Recognized state this never resets.
            return State == GestureRecognizer.GestureState.Recognized && (!(touchInfos.Count == GetRequiredTouchCount() && touchInfos[0].IsValid) || touchInfos[0].Phase == TouchPhase.Began);
        }

        /// <summary>
        /// Processes the start of the touches
        /// </summary>
        /// <param name="touchInfos">The touches registered for this gesture after internal filtering</param>
        protected override void OnBegin(TouchInfoList touchInfos)
        {
            // StartPosition is the anchor for the MaxMoveDistance check in OnProcess, so it must
            // be set before any processing runs.
            StartPosition = touchInfos[0].Pos;
            // ElapsedTime is measured from this start time; with MinHoldDuration of 0.8 a press
            // held to 0.8 seconds is recognized.
            StartTime = Time.time;
        }

        /// <summary>
        /// Processes TouchMoves or TouchStationary events
        /// </summary>
        /// <param name="touchInfos">The touches registered for this gesture after internal filtering</param>
        protected override void OnProcess(TouchInfoList touchInfos)
        {
            // A second finger, a lifted finger, or drifting more than 1000 screen units from the
            // start fails the gesture.
            if (touchInfos.Count != GetRequiredTouchCount() || !touchInfos[0].IsValid ||
                  Vector2.Distance(StartPosition, touchInfos[0].Pos) > MaxMoveDistance)
            {
                // wrong finger count or moved too far => wait for touch_end
                State = GestureRecognizer.GestureState.Failed;
            }
            // If the finger has been held long enough, the gesture should be recognized
            else if (ElapsedTime >= MinHoldDuration)
            {
                // Setting Recognized routes later updates to HandleRecognized, so the recognized
                // handler is raised only on this first transition.
                State = GestureRecognizer.GestureState.Recognized;
                if (recognizedHandler != null)
                {
                    recognizedHandler(this);
                }
            }
        }

        /// <summary>
        /// Processes event only while this Gesture is recognized
        /// </summary>
        /// <param name="touchInfos">The touches registered for this gesture after internal filtering</param>
        protected override void HandleRecognized(TouchInfoList touchInfos)
        {
            // Reset is checked before reading the touch, because on reset touchInfos[0] may no
            // longer be a held finger.
            if (ShouldReset(touchInfos))
            {
                Reset();
            }
            else
            {
                // compute new position
                CurrentPosition = touchInfos[0].Pos;

                // send event
                if (movedHandler != null)
                {
                    // Raised on each update while recognized, not only when the position actually
                    // changes.
                    movedHandler(this);
                }
            }
        }

        /// <summary>
        /// Event that gets fired once when the long press is recognized for the first time
        /// </summary>
        public event GestureRecognizer.EventDelegate<LongPressGesture> Recognized2
        {
            // Subscribers are called once per press, when the hold time is first reached.
            add { recognizedHandler += value; }
            remove { recognizedHandler -= value; }
        }

        /// <summary>
        /// Event that gets fired when the long press already occured and the finger has moved
        /// </summary>
        public event GestureRecognizer.EventDelegate<LongPressGesture> Moved
        {
            // Subscribers get CurrentPosition already updated to the latest touch position.
            add { movedHandler += value; }
            remove { movedHandler -= value; }
        }
    }
}
