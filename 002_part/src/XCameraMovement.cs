/*
 * Moves a set of objects along named preset paths read from CameraMovement.Instance.EffectDatas,
 * using iTween for movement and optional rotation. Play shifts each stored path so that its first
 * node sits on the first target's position. On a fresh play, Play also records that start point,
 * the rollback time and the first target's rotation. When a move ends, iTween's oncomplete message
 * calls onComplete. If the entry names a next path, onComplete chains to it. Otherwise it sends
 * the targets back to the recorded start and clears the shared state, which Stop also clears after
 * halting every tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.UI.UICommon;

public class XCameraMovement : MonoBehaviour, IXCameraMovement
{
	List<GameObject> CurrentTarget = new List<GameObject>();
	float m_fRollbackTime;
	string m_Name = string.Empty;
	Vector3 m_vInitPos = new Vector3();
	Vector3 m_vResetDir = new Vector3();

	void Start()
	{

	}

	
	public void onComplete()
	{
		if (CameraMovement.Instance.EffectDatas.ContainsKey(m_Name))
		{
			MovementData data = CameraMovement.Instance.EffectDatas[m_Name];
			// The text "null" counts as no next path, the same as an empty string.
			if (data.strNext != string.Empty && data.strNext != "null")
			{

				if (!CameraMovement.Instance.EffectDatas.ContainsKey(data.strNext))
				{
					XDebug.Log("未找到下个路径");
				}
				else
				{
                    // Passing true keeps the current targets and the first segment's start, rollback
                    // time and rotation, so rollback returns to where the whole chain began.
                    Play(CurrentTarget, data.strNext, true);
					return;
				}
			}
		}


		// With a rollback time of zero or less, the targets stay where the last path ended.
		if (m_fRollbackTime > 0)
		{

			for (int i = 0; i < CurrentTarget.Count; i++)
			{

				iTween.MoveTo(CurrentTarget[i], m_vInitPos, m_fRollbackTime);
				// A recorded rotation of near-zero angles is not restored; otherwise the rotation
				// snaps back at once rather than being tweened.
				if (m_vResetDir.magnitude > 0.001f)
				{
					CurrentTarget[i].transform.eulerAngles = m_vResetDir;
				}
			}
		}

		m_Name = string.Empty;
		CurrentTarget.Clear();
	}



	public void Play(List<GameObject> target, string Name, bool bNext)
	{
        if (!CameraMovement.Instance.EffectDatas.ContainsKey(Name))
        {
            return;
        }


         if (!bNext)
         {

        	CurrentTarget.Clear();
        	// The caller's list itself is kept, so the later Clear calls in onComplete and Stop
        	// also empty the caller's list.
        	CurrentTarget = target;    
         }


        m_Name = Name;
		
		MovementData Data = CameraMovement.Instance.EffectDatas[Name];
		Vector3[] vPath = Data.nodes.ToArray();
		Vector3 vTemp = vPath[0];
		// The target list must hold at least one object.
		Vector3 vTemp1 = CurrentTarget[0].transform.position;
		Vector3 CurrentLook = Data.vLookat;

		// Example: first node (0,5,0) and target at (10,0,10) give an offset of (10,-5,10), so a
		// node at (2,5,0) becomes (12,0,10); the look point moves the same way.
		CurrentLook = CurrentLook - vTemp + vTemp1;

		for (int i = 0; i < vPath.Length; i++)
		{
            vPath[i] = vPath[i] - vTemp + vTemp1;
		}

		if (!bNext)
		{
			m_vInitPos = vPath[0];
			m_fRollbackTime = Data.fRollbackTime;
			m_vResetDir = CurrentTarget[0].transform.eulerAngles;
		}


		Hashtable move = new Hashtable();

		move.Add("path", vPath);
		move.Add("time", Data.fTime);
		// The stored integer is cast to iTween's ease enum and passed by name.
		iTween.EaseType easetype = (iTween.EaseType)Data.easetype;
		move.Add("easetype", easetype.ToString());

		if (Data.bOrienttopath == 1)
		{
			move.Add("orienttopath", true);
		}

		// 0 means no loop, 1 means loop, and any other value means ping-pong.
		if (Data.nLoopType == 0)
		{
			move.Add("loopType", "none");
		}
		else if (Data.nLoopType == 1)
		{
			move.Add("loopType", "loop");
		}

		else
		{
			move.Add("loopType", "pingPong");
		}

		move.Add("oncomplete", "onComplete");

		move.Add("delay", Data.fDelayTime);
		// Any positive sLookat aims at the shifted look point; the values 1, 2 and 3 also restrict
		// turning to the x, y or z axis.
		if(Data.sLookat>0)
		{

			move.Add("looktarget",CurrentLook);
		}

		if(Data.sLookat==1)
			move.Add("axis","x");
		if(Data.sLookat==2)
			move.Add("axis","y");
		if(Data.sLookat==3)
			move.Add("axis","z");
		for(int i = 0 ; i < CurrentTarget.Count ; i++)
		{
			iTween.MoveTo(CurrentTarget[i],move);
		}
		

		if (Data.vRot.magnitude > 0.001f)
		{
			Hashtable rotate = new Hashtable();

			rotate.Add("time", Data.fTime);
			rotate.Add("delay", Data.fDelayTime);
			rotate.Add("easeType", easetype.ToString());

			if (Data.nLoopType == 0)
			{
				rotate.Add("loopType", "none");
			}
			else if (Data.nLoopType == 1)
			{
				rotate.Add("loopType", "loop");
			}

			else
			{
				rotate.Add("loopType", "pingPong");
			}


			// Only components above 0.001 are passed, so a zero or negative amount on an axis adds
			// no rotation.
			if (Data.vRot.x > 0.001f)
			{
				rotate.Add("x", Data.vRot.x);
			}
			if (Data.vRot.y > 0.001f)
			{
				rotate.Add("y", Data.vRot.y);
			}
			if (Data.vRot.z > 0.001f)
			{
				rotate.Add("z", Data.vRot.z);
			}

			for (int i = 0; i < CurrentTarget.Count; i++)
			{
				iTween.RotateBy(CurrentTarget[i], rotate);
			}
		}
	}

	public void Stop()
	{
		for (int i = 0; i < CurrentTarget.Count; i++)
		{
			iTween.Stop(CurrentTarget[i]);
		}
		CurrentTarget.Clear();
		m_Name = string.Empty;
	}

	/// <summary>
	/// Wraps one object in a new list for the list overload.
	/// </summary>
	public void Play( GameObject target, string Name, bool bNext)
	{
		List<GameObject> TempObject = new List<GameObject>();
		TempObject.Add(target);
		Play(TempObject, Name, bNext);
	}
}
