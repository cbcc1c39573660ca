/*
 * Keeps one TouchInfo per finger id and updates them from each frame's touch array. Add first
 * marks every known finger Canceled, then creates or refreshes an entry for each touch present.
 * Fingers missing from the frame stay Canceled, and RemoveUseless drops them along with ended
 * ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	// 保存手指的触控情况
	public class TouchInfoList : IEnumerable<TouchInfo>
	{
		private List<TouchInfo> mTouchInfos = new List<TouchInfo>();
		
		public int Count
		{
			get { return mTouchInfos.Count; }
		}
		
		public TouchInfo this[int index]
        {
            get
            {
                return mTouchInfos[index];
            }
        }
		
		public void Add(Touch[] touchs)
		{	
			int i;
			// Must run before the loop, because this is how fingers absent from this frame are
			// marked for removal.
			foreach(TouchInfo ti_old in mTouchInfos)
                ti_old.Phase = TouchPhase.Canceled;
			
			for (i = 0; i < touchs.Length; ++i)
			{			
				Touch touch = touchs[i];
				
				TouchInfo ti = FindTouchInof(touch.fingerId);
				if (ti == null)
				{
					ti = new TouchInfo();
					ti.FingerID = touch.fingerId;
					// Phase is set before Pos here, so a new entry keeps its first point.
					ti.Phase = touch.phase;
                    ti.StartPos = touch.position;
					ti.StartTime = Time.time;
					ti.Pos = touch.position;
					mTouchInfos.Add(ti);
				}
				else
				{
					if (touch.phase == TouchPhase.Began)
					{
						ti.Clear();
						ti.FingerID = touch.fingerId;
                        ti.StartPos = touch.position;
						ti.StartTime = Time.time;
					}
					// Pos is written before Phase, so when the phase is Began the point just added
					// is cleared again and the trail starts empty.
					ti.Pos = touch.position;
					ti.Phase = touch.phase;
				}
			}
		}

        public void Add(TouchInfo ti)
        {
            mTouchInfos.Add(ti);
        }
		
        public void Clear()
        {
            mTouchInfos.Clear();
        }
		
        public IEnumerator<TouchInfo> GetEnumerator()
        {
            return mTouchInfos.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public TouchInfo FindTouchInof(int id)
		{
			foreach(TouchInfo info in mTouchInfos)
			{
				if (info.FingerID == id)
					return info;
			}
			return null;
		}

		public void Remove(int id)
		{
            int index = 0;
            foreach (TouchInfo info in mTouchInfos)
            {
                if (info.FingerID == id)
                {
                    break;
                }
                index++;
            }

            // When no id matches, index ends equal to Count and nothing is removed.
            if (index < mTouchInfos.Count)
                RemoveAt(index);
        }

        public void RemoveAt(int index)
        {
            mTouchInfos.RemoveAt(index);
        }

        public void RemoveUseless()
        {
            for (int i = 0; i < Count; i++)
            {
                if (mTouchInfos[i].Phase == TouchPhase.Ended || mTouchInfos[i].Phase == TouchPhase.Canceled)
                {
                    mTouchInfos.RemoveAt(i);
                    // Stepping back re-checks the element that shifted into slot i after the
                    // removal.
                    i--;
                }
            }
        }
	} //TouchInfos 
}
