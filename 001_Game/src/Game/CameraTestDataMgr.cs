/*
 * Stores recorded camera clips by name and plays a numbered chain of them, moving the player and
 * enemy fighters aside while it runs. Play saves positions, sends the fighter and enemies 10000
 * units along x, and selects the clip named by the given name plus 1. Each FixedUpdate call turns
 * elapsed time into a node index and publishes that node through CurrentPos and CurrentRot. When a
 * clip runs out it tries the next number; when none is found it stops, and RestoreAfterPlay puts
 * the fighters back and notifies the fight script. LoadXml and SaveXml move the clip table to and
 * from a CameraPool XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using Mono.Xml;
using UnityEngine;

namespace Game
{
	public class CameraTestDataMgr
	{
		private static readonly CameraTestDataMgr instance = new CameraTestDataMgr();

		public static CameraTestDataMgr Instance 
		{
			get {return instance; }
		}

        public Dictionary<string, CameraTestData> m_CameraDatas = new Dictionary<string, CameraTestData>();
        public string CurrentSelect = String.Empty;
        public string AnimName = String.Empty;
        float m_fPlayTime = 0.0f;
        bool m_bPlayAnim = false;
        int m_nPlayerIndex = 0;
        Fighter m_fighter = null;
        Vector3 m_vPlayerOldPos;
        Vector3 m_vPlayerOldAngles;
        Dictionary<uint, Vector3> m_dicMonsterOldPos = new Dictionary<uint, Vector3>();
        Vector3 m_vCameraOldPos;
        Vector3 m_vCameraOldAngles;
        public Vector3 CurrentPos = new Vector3();
        public Vector3 CurrentRot = new Vector3();
        public Fighter[] FighterSlots = new Fighter[9];
        
        public bool IsPlay()
        {
            return m_bPlayAnim;
        }

		/// <summary>
		/// Never returns null: an unknown CurrentSelect gives a fresh empty clip, whose nodes all
		/// come back null and so end playback.
		/// </summary>
		public CameraTestData GetRecordPos()
		{
			if (Instance.m_CameraDatas.ContainsKey(CurrentSelect))
				return Instance.m_CameraDatas[CurrentSelect];
			return new CameraTestData();
		}
		public CameraTestNode GetNodeByTime(float fTime)
		{
            // Frames are 0.033 seconds apart and the cast truncates, so 0.5 seconds gives 0.5 /
            // 0.033 = 15.15, index 15.
            int index = (int)(fTime / 0.033f);
			CameraTestData data = GetRecordPos();
			return data.GetNode(index);
		}

        /// <summary>
        /// Reached from FixedUpdate once the chain runs out; enemies missing from the table saved
        /// by Play are left where they are.
        /// </summary>
        public void RestoreAfterPlay()
        {
            EffectManager.Instance.PlayEffectAtPosition(GameConfig.Instance.GetInt("XPSkillAlphaEffect"), 0, Vector3.zero);
            if (m_fighter != null)
            {
                m_fighter.Pos = m_vPlayerOldPos;
                m_fighter.Object.transform.localEulerAngles = m_vPlayerOldAngles;
                m_fighter.m_bSortLayer = true;
                foreach (Fighter fighter in FightManager.Instance.EnemyFighter)
                {
                    if (fighter != null && m_dicMonsterOldPos.ContainsKey(fighter.Id))
                    {
                        fighter.Pos = m_dicMonsterOldPos[fighter.Id];
                        // Turns each enemy back to the facing it had, saved in its own
                        // LastPosition by Play.
                        fighter.LookAt = fighter.LastPosition;
                        fighter.m_bSortLayer = true;
                    }
                }
            }
            ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnCameraMovementOver", typeof(string), AnimName);
            CameraManager.Instance.LayoutDirty = true;

        }

		public Vector3 GetPos()
		{
			return CurrentPos;
		}
		public Vector3 GetRot()
		{
			return CurrentRot;
		}

		public void FixedUpdate()
		{
			if (m_bPlayAnim)
			{
				CameraTestNode Data = GetNodeByTime(m_fPlayTime);
				if (Data != null)
				{
                    CurrentPos = Data.vPos; 
					CurrentRot = Data.vRot;
				}
				else
				{
					// Past the last node, playback steps to the next numbered clip, for example
					// from Skill1 to Skill2, and stops if that clip has no node 0. No camera value
					// changes on this call.
					m_nPlayerIndex ++;
					CurrentSelect = AnimName + m_nPlayerIndex;
					CameraTestNode TempData = GetNodeByTime(0);
					if(TempData == null)
					{
						m_bPlayAnim = false;
                        RestoreAfterPlay();
					}
					// The next recording plays from its own start.
					m_fPlayTime = 0.0f;
				}
				// Added after the reset, so the next clip's first lookup happens at one frame's
				// delta time rather than exactly zero.
				m_fPlayTime +=Time.deltaTime;
			}
		}
        public void Play(string name, Fighter fighter)
		{
			AnimName = name;
			m_nPlayerIndex = 1;
			m_bPlayAnim = true;
			CurrentSelect = AnimName + m_nPlayerIndex;
			m_fPlayTime = 0.0f;
            m_fighter = fighter;
            m_vCameraOldPos = CameraManager.Instance.MainCamera.transform.localPosition;
            m_vCameraOldAngles = CameraManager.Instance.MainCamera.transform.eulerAngles;
            if (m_fighter != null)
            {
                m_vPlayerOldPos = m_fighter.Pos;
                m_vPlayerOldAngles = m_fighter.Object.transform.localEulerAngles;
                // The fighter moves 10000 units along x with zero rotation, the same x offset
                // given to enemies below.
                m_fighter.Pos = new Vector3(10000, 0, 0);
                m_fighter.Object.transform.localEulerAngles = Vector3.zero;
                m_fighter.SetRenderLayer("Player");
                m_fighter.m_bSortLayer = false;
            }
            
            m_dicMonsterOldPos.Clear();
            CameraTestData data = GetRecordPos();
            // Enemies move only when the first clip has monster positions, and only the first
            // entry is used. Each enemy keeps its offset from m_UnRoleCenterPos: an enemy at
            // (3,0,2) with centre (1,0,1) and first monster position (0,0,5) ends at (2,0,1) +
            // (10000,0,5) = (10002,0,6).
            if (data.vMonsterPos.Count > 0)
            {
                foreach (Fighter fighter1 in FightManager.Instance.EnemyFighter)
                {
                    if(fighter1 != null)
                    {
                        // Dictionary.Add throws ArgumentException if two enemies share an Id.
                        m_dicMonsterOldPos.Add(fighter1.Id, fighter1.Pos);
                        fighter1.LastPosition = fighter1.LookAt;
                        Vector3 temp = new Vector3();
                        temp = data.vMonsterPos[0] + new Vector3(10000, 0, 0);
                        Vector3 final = new Vector3();
                        final = fighter1.Pos - FightManager.Instance.m_UnRoleCenterPos + temp;
                        fighter1.Pos = final;
                        fighter1.SetRenderLayer("Player");
                        fighter1.m_bSortLayer = false;
                    }
                }
            }
		}

		/// <summary>
		/// Clears the table first, so a missing file returns false with the table empty. Only
		/// Camera children are read, and the first clip with a given Name wins. The reader is
		/// closed before parsing, and parse errors propagate.
		/// </summary>
		public bool LoadXml(string filename)
		{
			m_CameraDatas.Clear();
			if(!File.Exists(filename))
				return false;
			
			StreamReader reader = File.OpenText(filename);
			string pathtemp = reader.ReadToEnd();
			reader.Close();
			SecurityParser input = new SecurityParser();
			input.LoadXml(pathtemp.ToString());
			SecurityElement roottemp = input.ToXml();
			
			foreach (SecurityElement temp in roottemp.Children)
			{
				if (temp.Tag == "Camera")
				{
					CameraTestData data = new CameraTestData();
					if(data.LoadXml(temp))
					{
						if(!m_CameraDatas.ContainsKey(data.Name))
						{
							m_CameraDatas.Add(data.Name, data);
						}
					}
				}
			}
			
			return true;
		}

		public bool SaveXml(string filename)
		{
            // An empty table returns false without creating or touching the file; otherwise the
            // file is overwritten with a CameraPool root.
            if (m_CameraDatas.Count == 0)
                return false;
			StreamWriter writer = new StreamWriter(filename, false, new System.Text.UTF8Encoding());
			StringBuilder builder = new StringBuilder();
			Encoding encoder = Encoding.UTF8;
			SecurityElement roottemp = new SecurityElement("CameraPool");
			
			foreach (KeyValuePair<string, CameraTestData> temp in m_CameraDatas)
			{
				if(temp.Value != null)
				{
					temp.Value.Save(roottemp);
				}
			}
			
			builder.Append(roottemp);
			writer.Write(builder.ToString());
			writer.Close();
			return true;
		}
	}
}
