/*
 * Holds the hit, screen-shake and collider settings of a skill, loads them from and saves them to
 * SecurityElement trees, and draws editor GUI for the collider parts. SkillColliderData is the
 * root record: its Load reads SkillID, timing and path fields, then builds one ColliderData per
 * "Hit" child and one ShakeData per "Shake" child, and afterwards fills unset hit times and splits
 * damage across the hits. ColliderData in turn loads its box and sphere colliders, and both of its
 * draw methods can append new colliders and spawn matching primitive GameObjects into
 * GamePortal.Instance.lColliderObj. Save walks the same tree in the opposite direction, with each
 * object appending its own element to the parent it is given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security;

namespace Game
{	
	/// <summary>
	/// One hit of a skill: its timing, knockback values, camera shake, hit pause, collider origin,
	/// share of the damage and the collider shapes that test for the hit.
	/// </summary>
	public class ColliderData
	{        		
		/// <summary>
		/// A value of 0 counts as unset: SkillColliderData.Load replaces it with a table value or
		/// with the previous hit time plus 0.1.
		/// </summary>
		public float hittime;
		public float hitfly;
		public float hitback;
		public float hitflyback;
		
		public float ShakeLife;
		public float ShakeFrequency;
		public float ShakeDeltaMin;
		public float ShakeDeltaMax;
		
		public float HitPauseFrame;
		
		/// <summary>
		/// Selects whether collider positions are measured from the target or from the attacker; it
		/// is saved as the enum name and parsed back from that same name.
		/// </summary>
		public ColliderOffsetType offsettype;
		
		/// <summary>
		/// Neither read by Load nor written by Save here; SkillColliderData.Load computes it from
		/// the hit times once every hit is loaded.
		/// </summary>
		public float fDamageRate;
		
		
		/// <summary>
		/// The editor add buttons only show while this list holds fewer than 3 entries, but Load
		/// adds every valid Box or Sphere child with no limit.
		/// </summary>
		public List<ColliderBase> lCollider = new List<ColliderBase>();   
		
		
		
		
		public ColliderData()
		{
			hittime = 0.0f;
			hitfly = 0.0f;
			hitback = 0.0f;
			hitflyback = 0.0f;
			ShakeLife = 0.0f;
			ShakeFrequency = 0.0f;
			ShakeDeltaMin = 0.0f;
			ShakeDeltaMax = 0.0f;
			HitPauseFrame = 0.0f;
			offsettype = ColliderOffsetType.Offset_Target;
			fDamageRate = 0;
		}
		
	    // 得到碰撞数据的总长度
	    
	    public int GetPanelHeight()
	    {
	    	// The height starts at a fixed 95 pixels, and each collider then adds its own rows
	    	// through GetLayoutOffset, which takes the running height and returns the new one.
	    	int temp1 = 95;
	        
	        foreach (ColliderBase sCollider in lCollider)
	        {
	            temp1 = sCollider.GetLayoutOffset(temp1);
	        }
	        
	        // Below 3 colliders the add-button row is drawn, so its 25 pixels are reserved.
	        if (lCollider.Count < 3)
	        {
	            temp1 += 25;	            
	        }
	    	
	        return temp1;
	    }
	    
	    
	    
		/// <summary>
		/// Draws the collider editor with fixed Rects, starting at y = temp1, and returns the y
		/// just below the last thing it drew, so the caller can place the next panel there. It must
		/// run inside OnGUI, because it calls GUI.* directly.
		/// </summary>
		public int DrawColliderEditor(int temp1)
		{
		    //1. 碰撞块偏移

		    GUI.Box(new Rect(30, temp1, 260, 40), "碰撞体基准位置");
		    temp1 += 20;

		    // Together the two toggles act as radio buttons: the selected one returns true and
		    // writes back the same value, a click on the other one switches the type, and a click
		    // on the selected one returns false, which leaves the value unchanged so one option is
		    // always set.
		    if (GUI.Toggle(new Rect(35, temp1, 100, 20), offsettype == ColliderOffsetType.Offset_Target, "受击者位置"))
            {
                offsettype = ColliderOffsetType.Offset_Target;
			}
            
            if (GUI.Toggle(new Rect(155, temp1, 100, 20), offsettype == ColliderOffsetType.Offset_Me, "攻击者位置"))
			{
				offsettype = ColliderOffsetType.Offset_Me;
			}
			
			temp1 += 25;
		    
		    
		    //2. 显示碰撞数据
		    
		    int temp2 = 25;
	        
	        foreach (ColliderBase sCollider in lCollider)
	        {
	            temp2 = sCollider.GetLayoutOffset(temp2);
	        }
	        
	        if (lCollider.Count < 3)
	        {
	            temp2 += 25;	            
	        }
		    
		    
		    // The box height in temp2 is found in a first pass, with the same GetLayoutOffset
		    // steps that the drawing loop below uses, so the frame is drawn before its contents
		    // and still encloses them.
		    GUI.Box(new Rect(30, temp1, 260, temp2), "碰撞体参数");
		    temp1 += 20;
		    
		    
		    foreach (ColliderBase sCollider in lCollider)
		    {
			    // Drawing goes through a switch on the type tag plus an as-cast; a collider whose
			    // type is neither Box nor Sphere is skipped and does not advance temp1.
			    switch (sCollider.type)
			    {
				    case ColliderType.Collider_Box:
				        ColliderBox tempbox = sCollider as ColliderBox;
				        temp1 = tempbox.DrawGui(temp1);
		                break;
				    case ColliderType.Collider_Sphere:
				        ColliderSphere tempsphere = sCollider as ColliderSphere;
				        temp1 = tempsphere.DrawGui(temp1);
		                break;
		    	}
		    }

				temp1 += 5;

	        // The add buttons are capped here, so the editor cannot grow the list beyond 3
	        // colliders.
	        if (lCollider.Count < 3)
	        {
	            if (GUI.Button(new Rect(35, temp1, 120, 20), "新建球体碰撞"))
	            {
	                ColliderSphere newSphere = new ColliderSphere();
                    // The collider is added first, so the scene object's name uses the new count:
                    // the first collider becomes "collider1". The sphere's scale is the diameter,
                    // that is radius * 2.
                    lCollider.Add(newSphere);
	                
	                
	                {
	                    GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
	                    temp.transform.position = Vector3.zero;
	                    temp.transform.localScale = new Vector3(newSphere.radius * 2, newSphere.radius * 2,
	                                                            newSphere.radius * 2);
	                    temp.name = "collider" + lCollider.Count;
	                    temp.layer = LayerMask.NameToLayer("Collider");
	                    // The preview object goes into a list shared through GamePortal; Load
	                    // never creates such objects, only these buttons do.
	                    GamePortal.Instance.lColliderObj.Add(temp);
	                }
	            }

	            if (GUI.Button(new Rect(165, temp1, 120, 20), "新建立方体碰撞"))
	            {
	                ColliderBox newBox = new ColliderBox();
	                lCollider.Add(newBox);


	                {
	                    GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Cube);
	                    temp.transform.position = Vector3.zero;
	                    // The cube scale is copied from the box's default size when the box is
	                    // created and is not kept in step with later edits here.
	                    temp.transform.localScale = newBox.size;
	                    temp.name = "collider" + lCollider.Count;
						temp.layer = LayerMask.NameToLayer("Collider");
	                    GamePortal.Instance.lColliderObj.Add(temp);
	                }
	            }
	            
	            temp1 += 25;
	        }

		    temp1 += 5;
		    
		    return temp1;
		}
		
		
		/// <summary>
		/// Draws the same editor as DrawColliderEditor through GUILayout, so Unity does the
		/// positioning and no height is tracked or returned.
		/// </summary>
		public void DrawColliderLayout()
		{
		    //1. 碰撞体基准位置设置
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("碰撞体基准位置");
			
			if (GUILayout.Toggle(offsettype == ColliderOffsetType.Offset_Target, "受击者位置"))
            {
                offsettype = ColliderOffsetType.Offset_Target;
			}
            
            if (GUILayout.Toggle(offsettype == ColliderOffsetType.Offset_Me, "攻击者位置"))
			{
				offsettype = ColliderOffsetType.Offset_Me;
			}
			
			GUILayout.EndHorizontal();
			
		    //2. 显示碰撞数据
		    
	        
	        foreach (ColliderBase sCollider in lCollider)
	        {
			    switch (sCollider.type)
			    {
				    case ColliderType.Collider_Box:
				        ColliderBox tempbox = sCollider as ColliderBox;
				        tempbox.DrawLayout();
		                break;
				    case ColliderType.Collider_Sphere:
				        ColliderSphere tempsphere = sCollider as ColliderSphere;
				        tempsphere.DrawLayout();
		                break;
		    	}		        
	        }

	        // Same cap of 3 as DrawColliderEditor, with the same collider and scene-object
	        // creation for each button.
	        if (lCollider.Count < 3)
	        {
		    	GUILayout.BeginHorizontal();

	            if (GUILayout.Button("新建球体碰撞"))
	            {
	                ColliderSphere newSphere = new ColliderSphere();
                    lCollider.Add(newSphere);
	                
	                
	                {
	                    GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
	                    temp.transform.position = Vector3.zero;
	                    temp.transform.localScale = new Vector3(newSphere.radius * 2, newSphere.radius * 2,
	                                                            newSphere.radius * 2);
	                    temp.name = "collider" + lCollider.Count;
						temp.layer = LayerMask.NameToLayer("Collider");
	                    GamePortal.Instance.lColliderObj.Add(temp);
	                }
	            }

	            if (GUILayout.Button("新建立方体碰撞"))
	            {
	                ColliderBox newBox = new ColliderBox();
	                lCollider.Add(newBox);


	                {
	                    GameObject temp = GameObject.CreatePrimitive(PrimitiveType.Cube);
	                    temp.transform.position = Vector3.zero;
	                    temp.transform.localScale = newBox.size;
	                    temp.name = "collider" + lCollider.Count;
						temp.layer = LayerMask.NameToLayer("Collider");
	                    GamePortal.Instance.lColliderObj.Add(temp);
	                }
	            }

		    	GUILayout.EndHorizontal();
	            
	        }
		}
		
		

		/// <summary>
		/// Reads each child by tag and ignores unknown tags. Missing tags leave their fields as
		/// they were. Colliders are appended, so calling Load twice on one instance duplicates
		/// them. It always returns true.
		/// </summary>
		public bool Load(SecurityElement SE)
		{
			foreach (SecurityElement child in SE.Children)
			{
				if (child.Tag == "Time")
				{
					// Convert.ToSingle parses with the current culture, as float.ToString in Save
					// writes with it; malformed text throws a FormatException.
					hittime = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "Fly")
				{
					hitfly = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "Back")
				{
					hitback = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "FlyBack")
				{					
					hitflyback = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeDeltaMin")
				{
					ShakeDeltaMin = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeDeltaMax")
				{
					ShakeDeltaMax = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeLife")
				{
					ShakeLife = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeFrequency")
				{
					ShakeFrequency = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "HitPause")
				{
					HitPauseFrame = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "Offest")
				{
					string tempstr;
					// The tag is matched as "Offest", the same spelling Save writes; text matching
					// neither enum name leaves offsettype unchanged.
					switch ((tempstr = child.Text))
					{
					    case "Offset_Me":
					        offsettype = ColliderOffsetType.Offset_Me;
					        break;
					    case "Offset_Target":
					        offsettype = ColliderOffsetType.Offset_Target;
					        break;
					}
				}
				else if (child.Tag == "Box")
				{
				    ColliderBox tempbox = new ColliderBox();
				    // A collider is kept only when its own Load reports success; otherwise it is
				    // discarded without error.
				    if (tempbox.Load(child))
				    {
                        lCollider.Add(tempbox);
				    }
				}
				else if (child.Tag == "Sphere")
				{
				    ColliderSphere tempsphere = new ColliderSphere();
				    if (tempsphere.Load(child))
				    {
                        lCollider.Add(tempsphere);
				    }
				}
			}

			return true;
		}
		
		/// <summary>
		/// Appends one "Hit" element to SCD_SE and returns false only when SCD_SE is null. The
		/// scalar fields are written first, in fixed order, and each collider then writes its own
		/// child element.
		/// </summary>
		public bool Save(SecurityElement SCD_SE)
		{
			if (SCD_SE == null)
			{
				return false;
			}
			
			SecurityElement ColliderDataSE = new SecurityElement("Hit");
			
			SecurityElement temphittime = new SecurityElement("Time", hittime.ToString());
			ColliderDataSE.AddChild(temphittime);
			SecurityElement temphitfly = new SecurityElement("Fly", hitfly.ToString());
			ColliderDataSE.AddChild(temphitfly);
			SecurityElement temphitback = new SecurityElement("Back", hitback.ToString());
			ColliderDataSE.AddChild(temphitback);
			SecurityElement temphitflyback = new SecurityElement("FlyBack", hitflyback.ToString());
			ColliderDataSE.AddChild(temphitflyback);
			SecurityElement tempShakeLife = new SecurityElement("ShakeLife", ShakeLife.ToString());
			ColliderDataSE.AddChild(tempShakeLife);
			SecurityElement tempShakeFrequency = new SecurityElement("ShakeFrequency", ShakeFrequency.ToString());
			ColliderDataSE.AddChild(tempShakeFrequency);
			SecurityElement tempShakeDeltaMin = new SecurityElement("ShakeDeltaMin", ShakeDeltaMin.ToString());
			ColliderDataSE.AddChild(tempShakeDeltaMin);
			SecurityElement tempShakeDeltaMax = new SecurityElement("ShakeDeltaMax", ShakeDeltaMax.ToString());
			ColliderDataSE.AddChild(tempShakeDeltaMax);
            SecurityElement tempHitPauseFrame = new SecurityElement("HitPause", HitPauseFrame.ToString());
            ColliderDataSE.AddChild(tempHitPauseFrame);
            SecurityElement tempOffsettype = new SecurityElement("Offest", offsettype.ToString());
            ColliderDataSE.AddChild(tempOffsettype);
            
			
			foreach (ColliderBase sCollider in lCollider)
			{
			    // Null entries are skipped, so they disappear on the next load.
			    if (sCollider != null)
			    {
			        sCollider.Save(ColliderDataSE);
			    }
			}
			
			
			
			
			SCD_SE.AddChild(ColliderDataSE);
			
			return true;
		}
	}








	/// <summary>
	/// One camera-shake event of a skill, stored as the "Shake" children of a skill's "Collider"
	/// element.
	/// </summary>
	public class ShakeData
	{
		public float ShakeTime;
		public float ShakeLife;
		public float ShakeFrequency;
		public float ShakeDeltaMin;
		public float ShakeDeltaMax;
		
		
		public ShakeData()
		{
			ShakeTime = 0.0f;
			ShakeLife = 0.0f;
			ShakeFrequency = 0.0f;
			ShakeDeltaMin = 0.0f;
			ShakeDeltaMax = 0.0f;
		}
		
		
		public bool Load(SecurityElement SE)
		{
			foreach (SecurityElement child in SE.Children)
			{
				// In a Shake element the "Time" tag holds the shake start time, while in a Hit
				// element the same tag holds the hit time.
				if (child.Tag == "Time")
				{
					ShakeTime = Convert.ToSingle(child.Text);
				}
				
				else if (child.Tag == "ShakeDeltaMin")
				{
					ShakeDeltaMin = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeDeltaMax")
				{
					ShakeDeltaMax = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeLife")
				{
					ShakeLife = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ShakeFrequency")
				{
					ShakeFrequency = Convert.ToSingle(child.Text);
				}
			}

			return true;
		}
		
		/// <summary>
		/// Appends a "Shake" element to SCD_SE, using the same tag names that Load reads, and
		/// returns false only for a null parent.
		/// </summary>
		public bool Save(SecurityElement SCD_SE)
		{
			if (SCD_SE == null)
			{
				return false;
			}
			
			SecurityElement ShakeDataSE = new SecurityElement("Shake");
			
			SecurityElement temphittime = new SecurityElement("Time", ShakeTime.ToString());
			ShakeDataSE.AddChild(temphittime);
			SecurityElement tempShakeLife = new SecurityElement("ShakeLife", ShakeLife.ToString());
			ShakeDataSE.AddChild(tempShakeLife);
			SecurityElement tempShakeFrequency = new SecurityElement("ShakeFrequency", ShakeFrequency.ToString());
			ShakeDataSE.AddChild(tempShakeFrequency);
			SecurityElement tempShakeDeltaMin = new SecurityElement("ShakeDeltaMin", ShakeDeltaMin.ToString());
			ShakeDataSE.AddChild(tempShakeDeltaMin);
			SecurityElement tempShakeDeltaMax = new SecurityElement("ShakeDeltaMax", ShakeDeltaMax.ToString());
			ShakeDataSE.AddChild(tempShakeDeltaMax);
			
			SCD_SE.AddChild(ShakeDataSE);
			
			return true;
		}
	}	
	
	/// <summary>
	/// Everything that is loaded and saved per skill: cast settings, resource paths, timing values,
	/// the ordered hit list and the shake list.
	/// </summary>
	public sealed class SkillColliderData
	{		
		public int nSkillID;

		/// <summary>
		/// Held in world units: Load multiplies the stored value by GamePortal.Instance.fGriWidth,
		/// and Save divides it back out.
		/// </summary>
		public float fCastPosition = 0.0f;
		
		public bool bKeepPosition = false;
		
		public float fSkillTime = 0.0f;
		
		public bool bCastMove = false;
		
		public bool bCastAline = true;
		
		public string strCameraPath;
		public string strHitSoundPath;

		public float fFeatureTime;
		
		public float fManualSkillSoundTime;
		
		public float fModelScale;
		
		public float fScaleStartTime;
		public float fScaleEndTime;
		
		public float fAddStatusTime;
		
		public float fSelfStatusTime;
		
		/// <summary>
		/// Hits keep the order of the file's "Hit" elements, and the damage split in Load depends
		/// on that order through neighbouring hit times.
		/// </summary>
		public List<ColliderData> data = new List<ColliderData>();
		public List<ShakeData> shakedata = new List<ShakeData>();
		public float fHitFlyTime = 0.0f;
		public float fHitDownTime = 0.0f;
		
		/// <summary>
		/// Parses one "Collider" element and derives the rest afterwards. Once the loop has
		/// finished, every hit has a damage rate, and zero cast position or skill time values fall
		/// back to the skill table. It always returns true.
		/// </summary>
		public bool Load(SecurityElement SE)
	    {
	        // The skill record is looked up with the nSkillID held on entry, and again once the
	        // SkillID child below is parsed.
	        DataSkill tempskilldata = DataSkillManager.GetInstance().GetDataBySkillID(nSkillID);
			// Time of the last accepted hit; it feeds the 0.1-step fallback for hits whose time is
			// unset.
			float prevhittime = 0;
	        foreach (SecurityElement child in SE.Children)
	        {
	        	// Only Hit children that come after this tag see the refreshed skill record, so
	        	// the order of the XML affects the hit-time defaults.
	        	if (child.Tag == "SkillID")
	        	{
	        		nSkillID = Convert.ToInt32(child.Text);
	        		tempskilldata = DataSkillManager.GetInstance().GetDataBySkillID(nSkillID);
	        	}
	        	else if (child.Tag == "CastPosition")
	        	{
	        		// The stored value is in grid units and is scaled by the grid width on load,
	        		// and Save divides the grid width back out.
	        		fCastPosition = Convert.ToSingle(child.Text) * GamePortal.Instance.fGriWidth;
	        	}
	        	else if (child.Tag == "KeepPosition")
	        	{	        		
	        		bKeepPosition = Convert.ToBoolean(child.Text);
	        	}
	        	else if (child.Tag == "SkillTime")
	        	{
	        		 fSkillTime = Convert.ToSingle(child.Text);
	        	}
	        	else if (child.Tag == "CastMove")
	        	{
	        	 	string ctemp = child.Text;    
	        	    // Boolean.Parse accepts only "True" or "False", ignoring case and surrounding
	        	    // whitespace, which is what bool.ToString writes in Save; any other text
	        	    // throws.
	        	    bCastMove = Boolean.Parse(ctemp);
	        	}
	        	else if (child.Tag == "CastAline")
	        	{
	        	 	 string ctemp = child.Text;    
	        	     bCastAline = Boolean.Parse(ctemp);       		        		
	        	}        	
				else if (child.Tag == "CameraPath")
				{
					strCameraPath = child.Text;
				}
				else if (child.Tag == "HitSoundPath")
				{
					strHitSoundPath = child.Text;
				}			
				else if (child.Tag == "FeatureTime")
				{					
					string ctemp = child.Text;  
					fFeatureTime = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ManualSkillSoundTime")
				{					
					string ctemp = child.Text;  
					fManualSkillSoundTime = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ModelScale")
				{					
					string ctemp = child.Text;  
					fModelScale = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ScaleStart")
				{					
					string ctemp = child.Text;  
					fScaleStartTime = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "ScaleEnd")
				{					
					string ctemp = child.Text;  
					fScaleEndTime = Convert.ToSingle(child.Text);
				}						
				else if (child.Tag == "AddStatusTime")
				{					
					string ctemp = child.Text;  
					fAddStatusTime = Convert.ToSingle(child.Text);
				}	
				else if (child.Tag == "SelfStatusTime")
				{					
					string ctemp = child.Text;  
					fSelfStatusTime = Convert.ToSingle(child.Text);
				}
				else if (child.Tag == "Hit")
				{
				    ColliderData tempdata = new ColliderData();

				    if (tempdata.Load(child))
				    {
				    	// A hit time of 0 is filled from SkillValues at the index of this hit, if
				    	// that index exists; otherwise the previous time plus 0.1 is used. For
				    	// example, three zero-time hits with no skill record become 0.1, 0.2 and
				    	// 0.3.
				    	if (tempdata.hittime == 0)
				    	{
				    		if (tempskilldata != null
                                && data.Count < tempskilldata.SkillValues.Count)
                            {
                                tempdata.hittime = tempskilldata.SkillValues[data.Count];
                            }
                            else
                            {
                                tempdata.hittime = prevhittime + 0.1f;
                            }
				    	}
				    	
					    data.Add(tempdata);
					    prevhittime = tempdata.hittime;
				    }
				}
				else if (child.Tag == "Shake")
				{
					ShakeData tempdata = new ShakeData();
					
					if (tempdata.Load(child))
					{
						shakedata.Add(tempdata);
					}
				}
	        }
	        
	        
	        // A single hit takes all the damage. With no hits nothing is set.
	        if (data.Count == 1)
	        {
	            data[0].fDamageRate = 1.0f;
	        }
	        else if (data.Count > 1)
	        {
	            List<float> temptime = new List<float>(data.Count);
	            float sum = 0;
	            float time1 = 0;
	            // Each hit is weighted by the gap to its neighbouring hit, and a middle hit uses
	            // the smaller of its two gaps. Weights are floored at 0.001, so equal or
	            // descending times still give positive weights.
	            for (int i = 0; i < data.Count; i++)
	            {
	            	// 计算时间权重
	            	if (i == 0)
	            	{
		                time1 = Mathf.Max(0.001f, (data[i + 1].hittime - data[i].hittime));
	            	}
	            	else if (i == data.Count - 1)
	            	{
		                time1 = Mathf.Max(0.001f, (data[i].hittime - data[i - 1].hittime));
	            	}
	            	else
	            	{
		                time1 = Mathf.Max(0.001f, Mathf.Min(data[i].hittime - data[i - 1].hittime, data[i + 1].hittime - data[i].hittime));
	            	}
	                temptime.Add(time1);
	                sum += time1;
	            }
	            
	            //修正伤害比率
		            float left = 1;
		            // Each hit except the last gets weight / sum, and the last gets the remainder,
		            // so the rates add up to 1. For times 0.2, 0.5 and 0.6 the weights are 0.3,
		            // 0.1 and 0.1, with a sum of 0.5, so the rates are 0.6, 0.2 and 0.2.
		            for (int i = 0; i < data.Count - 1; i++)
		            {
		                data[i].fDamageRate = temptime[i] / sum;
		                left -= data[i].fDamageRate; 
		            }		           
		            data[data.Count - 1].fDamageRate = left;
	        }
			
	        // 赋初始战斗时间
	        if (tempskilldata != null)
	        {
		        // These fallbacks run after the grid scaling, so a CooldownTime used here is
		        // stored without being multiplied by fGriWidth; a loaded value of exactly 0 also
		        // triggers the fallback.
		        if (fCastPosition == 0.0f)
		        {
		        	fCastPosition = tempskilldata.CooldownTime;
		        }
			
	            if (fSkillTime == 0.0f)
	            {
	                fSkillTime = tempskilldata.LevelDamage;
	            }	        	
	        }
	        
	        return true;
	    }
	
		/// <summary>
		/// Writes a "Collider" element with the scalar fields first, then every hit, then every
		/// shake, which is an order Load accepts. It returns false only when SCD_SE is null.
		/// </summary>
		public bool Save(SecurityElement SCD_SE)
		{
			if (SCD_SE == null)
			{
				return false;
			}
			
			
			SecurityElement ColliderDataSE = new SecurityElement("Collider");		  		
			  		
			SecurityElement temppSkillID = new SecurityElement("SkillID", nSkillID.ToString());
			// Divides by the grid width, the reverse of the multiplication in Load, so the file
			// keeps grid units.
			SecurityElement temppCastPosition = new SecurityElement("CastPosition", (fCastPosition / GamePortal.Instance.fGriWidth).ToString());
			SecurityElement temppKeepPosition = new SecurityElement("KeepPosition", bKeepPosition.ToString());
			SecurityElement temppSkillTime = new SecurityElement("SkillTime", fSkillTime.ToString());
			SecurityElement tempCastMove = new SecurityElement("CastMove", bCastMove.ToString());
			SecurityElement tempCastAline = new SecurityElement("CastAline", bCastAline.ToString());					
			SecurityElement tempCameraPath = new SecurityElement("CameraPath", strCameraPath);
			SecurityElement tempHitSoundPath = new SecurityElement("HitSoundPath", strHitSoundPath);
			SecurityElement temphittime = new SecurityElement("FeatureTime", fFeatureTime.ToString());
			SecurityElement tempHitSoundTime = new SecurityElement("ManualSkillSoundTime", fManualSkillSoundTime.ToString());
			
			SecurityElement tempModelScale = new SecurityElement("ModelScale", fModelScale.ToString());
			SecurityElement tempScaleStart = new SecurityElement("ScaleStart", fScaleStartTime.ToString());
			SecurityElement tempScaleEnd = new SecurityElement("ScaleEnd", fScaleEndTime.ToString());
			
			SecurityElement tempAddStatusTime = new SecurityElement("AddStatusTime", fAddStatusTime.ToString());
			
			SecurityElement tempSelfStatusTime = new SecurityElement("SelfStatusTime", fSelfStatusTime.ToString());
						
			ColliderDataSE.AddChild(temppSkillID);
			ColliderDataSE.AddChild(temppCastPosition);
			ColliderDataSE.AddChild(temppKeepPosition);
			ColliderDataSE.AddChild(temppSkillTime);
			ColliderDataSE.AddChild(tempCastMove);
			ColliderDataSE.AddChild(tempCastAline);			
			ColliderDataSE.AddChild(tempCameraPath);
			ColliderDataSE.AddChild(tempHitSoundPath);
			ColliderDataSE.AddChild(temphittime);
			ColliderDataSE.AddChild(tempHitSoundTime);
			
			ColliderDataSE.AddChild(tempModelScale);
			ColliderDataSE.AddChild(tempScaleStart);
			ColliderDataSE.AddChild(tempScaleEnd);
			ColliderDataSE.AddChild(tempAddStatusTime);
			ColliderDataSE.AddChild(tempSelfStatusTime);
			
			
			
			foreach (ColliderData tempdata in data)
			{				
	            tempdata.Save(ColliderDataSE);			        
			}
			
			foreach (ShakeData tempdata in shakedata)
			{				
	            tempdata.Save(ColliderDataSE);			        
			}
			
			SCD_SE.AddChild(ColliderDataSE);
			
			return true;
		}
		
		/// <summary>
		/// Returns null instead of throwing when nindex is outside 0 to Count - 1; GetShakeData
		/// follows the same rule.
		/// </summary>
		public ColliderData GetColliderData(int nindex)
		{
			if (nindex >= 0 && nindex < data.Count)
			{
				return data[nindex];
			}
			return null;			
		}
		
		public ShakeData GetShakeData(int nindex)
		{
			if (nindex >= 0 && nindex < shakedata.Count)
			{
				return shakedata[nindex];
			}
			return null;			
		}
		
		public int GetColliderCount()
		{
			return data.Count;
		}
		
		public int GetShakeNum()
		{
			return shakedata.Count;
		}
		
		
		/// <summary>
		/// Only a strictly positive fHitFlyTime counts. The field starts at 0, and Load and Save in
		/// this class neither read nor write it.
		/// </summary>
		public bool HasHitFlyTime()
		{
			return (fHitFlyTime > 0.0f);
		}
		
		public bool IsDownSkill()
		{
			return (fHitDownTime > 0.0f);
		}
	}	
}
