/*
 * Runs a per-frame gesture state machine. Each Update call dispatches on State: Ready tries to
 * start through MatchesStart and OnBegin, Processing hands the touches to OnProcess, Recognized
 * asks ShouldReset whether to return to Ready, and Failed goes back to Ready. Subclasses move
 * State to Recognized or Failed themselves; the base only ever sets Processing and Ready.
 */
using UnityEngine;

namespace Game
{
    abstract class GestureRecognizer
    {
        public delegate void EventDelegate<T>(T recognizer) where T : GestureRecognizer;

        public enum GestureState
        {
            Ready,
            Processing,
            Recognized,
            Failed,
        }

        private float startTime;
        private GestureState state;

        /// <summary>
        /// Seconds since StartTime on Unity's frame clock. It only means something after a subclass
        /// sets StartTime, as OnBegin does in the shown recognizers.
        /// </summary>
        public float ElapsedTime { get { return Time.time - StartTime; } }
        public float StartTime { get { return startTime; } set { startTime = value; } }
        public GestureState State { get { return state; } set { state = value; } }

        protected abstract bool MatchesStart(TouchInfoList touchInfos);
        protected abstract int GetRequiredTouchCount();
        protected abstract bool ShouldReset(TouchInfoList touchInfos);
        protected abstract void OnBegin(TouchInfoList touchInfos);
        protected abstract void OnProcess(TouchInfoList touchInfos);

        /// <summary>
        /// OnBegin runs before State becomes Processing, so it can record start data before the
        /// first OnProcess call.
        /// </summary>
        protected virtual void TryBegin(TouchInfoList touchInfos)
        {
            if (MatchesStart(touchInfos))
            {
                OnBegin(touchInfos);
                State = GestureState.Processing;
            }
        }

        protected virtual void HandleRecognized(TouchInfoList touchInfos)
        {
            if (ShouldReset(touchInfos))
            {
                Reset();
            }
        }

        public void Reset()
        {
            State = GestureState.Ready;
        }

        public void Update(TouchInfoList touchInfos)
        {
            switch (State)
            {
                case GestureState.Ready: TryBegin(touchInfos); break;
                case GestureState.Processing: OnProcess(touchInfos); break;
                case GestureState.Recognized: HandleRecognized(touchInfos); break;
                // A failed gesture is not retried in the same frame; matching resumes on the
                // following Update.
                case GestureState.Failed: Reset(); break;
            }
        }
    }
}
