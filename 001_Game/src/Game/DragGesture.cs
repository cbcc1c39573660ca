/*
 * Recognizes a one-finger drag. The gesture fails if the touch count changes, the finger lifts or
 * more than one second passes. It succeeds once the finger is at least three units from where it
 * started, and it then reports a swipe to the input manager.
 */
using UnityEngine;
using Game.UI;

namespace Game
{
	class DragGesture : GestureRecognizer
	{
		const float MinMoveDist = 3.0f;
		const float MaxGestureDuration = 1.0f;
		private Vector2 _beganPos = Vector2.zero;

		private Vector2 _curPos = Vector2.zero;
		public Vector2 CurrentPosition { 
			get { return _curPos; } 
			set { _curPos = value; }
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
            // A recognized drag is reset as soon as the finger stops moving or the touch count
            // changes.
            return (State == GestureState.Recognized) &&
                ((touchInfos.Count != GetRequiredTouchCount()) || (touchInfos[0].Phase != TouchPhase.Moved));
		}

		protected override void OnBegin(TouchInfoList touchInfos)
		{
			StartPosition = touchInfos[0].Pos;
			StartTime = Time.time;
		}
		
		protected override void OnProcess(TouchInfoList touchInfos)
		{
            if ((touchInfos.Count != GetRequiredTouchCount()) || (!touchInfos[0].IsValid || ElapsedTime > MaxGestureDuration))
            {
                State = GestureState.Failed;
            }
            else
            {
                // From a start of (100,100), a touch at (102,102) is about 2.83 away and the
                // gesture keeps waiting, while (103,100) is exactly 3 away and is recognized.
                float moveDist = Vector2.Distance(touchInfos[0].Pos, StartPosition);
                if (moveDist >= MinMoveDist)
                {
                    State = GestureState.Recognized;
                    CurrentPosition = touchInfos[0].Pos;
                    if (InputManager.Instance != null)
                    {
                        InputManager.Instance.OnSwipe("");
                    }
                }
            }
		}
		
	} // DragGesture
}
