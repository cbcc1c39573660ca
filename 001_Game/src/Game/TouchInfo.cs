/*
 * Tracks one finger: its id, phase, start point and time, and a trail of positions. A new point
 * joins the trail only when it lies at least three units from the last kept point. Setting the
 * phase to Began empties the trail, and Clear returns every field to its starting value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    // 保存一根手指的所有触屏轨迹点
    public class TouchInfo
	{
        const float TrackMinDistance = 3.0f;     // 自动会过滤掉距离上个点小于这个值的点。同一触控事件次序中
        private Vector2 _pos = Vector2.zero;

        public Vector2 Direction { get; set; }

        public Vector2 Pos
        {
            get { return _pos; }
            set
            {
                _pos = value;
                AddPos(_pos); // 自动过滤
            }
        }
		
		/// <summary>
		/// Starting as Canceled keeps a new instance invalid until a phase is assigned.
		/// </summary>
		private TouchPhase mFingerState = TouchPhase.Canceled; // 记录手指当前状态
        public TouchPhase Phase
        {
            get { return mFingerState; }
            set { 
                mFingerState = value;
                if (mFingerState == TouchPhase.Began)
                    Clear_Points();
            }
        }

        public bool IsValid
        {
            get { return !((mFingerState == TouchPhase.Ended) || (mFingerState == TouchPhase.Canceled)); }
        }
        		
		private List<Vector2> mListPos = new List<Vector2>(); // 保存触控轨迹列表
		private int _fingerID = 0;
		public int FingerID {
			set { _fingerID = value; }
			get { return _fingerID; }
		}
        private Vector2 _startPos = new Vector2();
        public Vector2 StartPos
        {
            get { return _startPos; }
			set{ _startPos = value; }
        }

        public float StartTime { get; set; }
		
        public int PosCount
		{
			get { return mListPos.Count; }
		}
		
        /// <summary>
        /// 添加一个触控点到列表中
        /// </summary>
        /// <param name="pos"></param>
        private void AddPos(Vector2 pos)
        {
            // From a last point of (0,0), the point (2,0) is dropped while (3,0) is kept, because
            // only distances under 3 are filtered; the first point is always kept.
            if (mListPos.Count > 0 && Vector2.Distance(pos, mListPos[mListPos.Count - 1]) < TrackMinDistance)
                return;
            mListPos.Add(pos);
        }
		
		public void Clear()
		{
            Clear_Points();
			mFingerState = TouchPhase.Canceled;
			// The backing field is written directly, so clearing adds no trail point.
			_pos = Vector2.zero;
			FingerID = 0;
            StartTime = 0f;
            StartPos = Vector2.zero;
            Direction = Vector2.zero;
		}

        public void Clear_Points()
        {
            mListPos.Clear();
        }
	} // TouchInfo
}
