/*
 * Holds one recorded camera clip: an ordered list of camera position and rotation frames, plus
 * role and animation names, timing values and paired lists of monster positions and rotations.
 * LoadXml fills an instance from a Camera element and Save writes one back under a given root.
 * CameraTestDataMgr keys these objects by Name and plays their nodes back by index as time passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using UnityEngine;

namespace Game
{
    //摄影机点
    public class CameraTestData
    {
        /// <summary>
        /// Frames in playback order. CameraTestDataMgr takes one per 0.033 seconds, so a clip of 30
        /// nodes lasts about 0.99 seconds before playback moves on to the next clip.
        /// </summary>
        public List<CameraTestNode> nodes = new List<CameraTestNode>();
        /// <summary>
        /// Key in the manager's table; defaults to the text "null".
        /// </summary>
        public string Name = "null";
        public string RoleName = "";
        public string AnimName = "";
        public bool bPlayAnimEd = false;
        public float fBeginAnimTime = 0.0f;
        public float fMonsterRefTime = 0.0f;
        public float fMonsterDieTime = 0.0f;
        /// <summary>
        /// Paired with vMonsterRot by index. LoadXml adds to both together, and Save reads
        /// vMonsterRot at each index of vMonsterPos, so vMonsterRot must be at least as long or
        /// Save throws ArgumentOutOfRangeException. Playback uses only the first position.
        /// </summary>
        public List<Vector3> vMonsterPos = new List<Vector3>();
        public List<Vector3> vMonsterRot = new List<Vector3>();

        public CameraTestData()
        {

        }
        public int GetNodeNum()
        {
            return nodes.Count;
        }
        /// <summary>
        /// Returns null for any index outside 0 to count minus 1; the manager reads that as the end
        /// of the clip.
        /// </summary>
        public CameraTestNode GetNode(int index)
        {
            if(index >= 0 && index < nodes.Count)
                return nodes[index];
            return null;
        }
        public void AddNodes(Vector3 vPos, Vector3 vRot)
        {
            CameraTestNode node = new CameraTestNode();
            node.vPos = vPos;
            node.vRot = vRot;
            nodes.Add(node);
        }
        /// <summary>
        /// Copies by assignment, so the new object shares the nodes and monster lists of the
        /// source; a node added through either one shows in both.
        /// </summary>
        public CameraTestData(CameraTestData Data)
        {
            nodes = Data.nodes;
            Name = Data.Name;
            RoleName = Data.RoleName;
            AnimName = Data.AnimName;
            fBeginAnimTime = Data.fBeginAnimTime;
            fMonsterRefTime = Data.fMonsterRefTime;
            vMonsterPos = Data.vMonsterPos;
            vMonsterRot = Data.vMonsterRot;
            fMonsterDieTime = Data.fMonsterDieTime;
        }

        /// <summary>
        /// Matches children by tag and ignores unknown ones, so child order does not matter. Only
        /// nodes is cleared; the monster lists keep and extend their prior contents, and absent
        /// tags leave fields unchanged, so only a fresh instance gives a clean load. Returns false
        /// only for a null element; bad numbers throw from Convert.
        /// </summary>
        public bool LoadXml(SecurityElement roottemp)
        {
            nodes.Clear();

            if (roottemp == null)
                return false;
			
			foreach (SecurityElement temp in roottemp.Children)
			{
                if (temp.Tag == "name")
                {
                    Name = temp.Text;
                }
                if (temp.Tag == "rname")
                {
                    RoleName = temp.Text;
                }
                if (temp.Tag == "aname")
                {
                    AnimName = temp.Text;
                }
                if (temp.Tag == "fbtm")
                {
                    // Read and written with the invariant culture, as the shipped files are dotted.
                    fBeginAnimTime = Convert.ToSingle(temp.Text, CultureInfo.InvariantCulture);
                }
                if (temp.Tag == "msrt")
                {
                    fMonsterRefTime = Convert.ToSingle(temp.Text, CultureInfo.InvariantCulture);
                }
                if (temp.Tag == "msdt")
                {
                    fMonsterDieTime = Convert.ToSingle(temp.Text, CultureInfo.InvariantCulture);
                }
                // Each mspr element adds one position and one rotation, which keeps the two lists
                // the same length; a missing attribute reads as null and converts to 0.
                if (temp.Tag == "mspr")
                {
                    Vector3 p, r;
                    p = new Vector3();
                    r = new Vector3();
                    p.x = Convert.ToSingle(temp.Attribute("px"), CultureInfo.InvariantCulture);
                    p.y = Convert.ToSingle(temp.Attribute("py"), CultureInfo.InvariantCulture);
                    p.z = Convert.ToSingle(temp.Attribute("pz"), CultureInfo.InvariantCulture);
                    r.x = Convert.ToSingle(temp.Attribute("rx"), CultureInfo.InvariantCulture);
                    r.y = Convert.ToSingle(temp.Attribute("ry"), CultureInfo.InvariantCulture);
                    r.z = Convert.ToSingle(temp.Attribute("rz"), CultureInfo.InvariantCulture);
                    vMonsterPos.Add(p);
                    vMonsterRot.Add(r);
                }
                // Nodes are added in document order, which becomes their playback order.
                if (temp.Tag == "node")
                {
                    CameraTestNode data = new CameraTestNode();
                    data.vPos.x = Convert.ToSingle(temp.Attribute("px"), CultureInfo.InvariantCulture);
                    data.vPos.y = Convert.ToSingle(temp.Attribute("py"), CultureInfo.InvariantCulture);
                    data.vPos.z = Convert.ToSingle(temp.Attribute("pz"), CultureInfo.InvariantCulture);
                    data.vRot.x = Convert.ToSingle(temp.Attribute("rx"), CultureInfo.InvariantCulture);
                    data.vRot.y = Convert.ToSingle(temp.Attribute("ry"), CultureInfo.InvariantCulture);
                    data.vRot.z = Convert.ToSingle(temp.Attribute("rz"), CultureInfo.InvariantCulture);
                    nodes.Add(data);
                }
			}
			return true;
        }
		/// <summary>
		/// Appends one Camera element with names and times, then one mspr per monster entry and one
		/// node per frame in list order. Returns false and writes nothing for a null root.
		/// </summary>
		public bool Save(SecurityElement roottemp)
		{
			if(roottemp == null)
				return false;		
			
			SecurityElement temp = new SecurityElement("Camera");
			SecurityElement namestemp = new SecurityElement("name", Name);
			temp.AddChild(namestemp);
            SecurityElement fbtmtemp = new SecurityElement("fbtm", fBeginAnimTime.ToString(CultureInfo.InvariantCulture));
            temp.AddChild(fbtmtemp);
            SecurityElement rnametemp = new SecurityElement("rname", RoleName);
            temp.AddChild(rnametemp);
            SecurityElement anametemp = new SecurityElement("aname", AnimName);
            temp.AddChild(anametemp);
            SecurityElement msrttemp = new SecurityElement("msrt", fMonsterRefTime.ToString(CultureInfo.InvariantCulture));
            temp.AddChild(msrttemp);
            SecurityElement msdttemp = new SecurityElement("msdt", fMonsterDieTime.ToString(CultureInfo.InvariantCulture));
            temp.AddChild(msdttemp);

            for (int i = 0; i < vMonsterPos.Count; i++)
            {
                Vector3 vPos = vMonsterPos[i];
                Vector3 vRot = vMonsterRot[i];
                SecurityElement mstemp = new SecurityElement("mspr");
                mstemp.AddAttribute("px", vPos.x.ToString(CultureInfo.InvariantCulture));
                mstemp.AddAttribute("py", vPos.y.ToString(CultureInfo.InvariantCulture));
                mstemp.AddAttribute("pz", vPos.z.ToString(CultureInfo.InvariantCulture));
                mstemp.AddAttribute("rx", vRot.x.ToString(CultureInfo.InvariantCulture));
                mstemp.AddAttribute("ry", vRot.y.ToString(CultureInfo.InvariantCulture));
                mstemp.AddAttribute("rz", vRot.z.ToString(CultureInfo.InvariantCulture));
                temp.AddChild(mstemp);
            }

            for (int i = 0; i < nodes.Count; i++)
			{
				CameraTestNode data = nodes[i];
				SecurityElement group = new SecurityElement("node");
				group.AddAttribute("px", data.vPos.x.ToString(CultureInfo.InvariantCulture));
                group.AddAttribute("py", data.vPos.y.ToString(CultureInfo.InvariantCulture));
                group.AddAttribute("pz", data.vPos.z.ToString(CultureInfo.InvariantCulture));
                group.AddAttribute("rx", data.vRot.x.ToString(CultureInfo.InvariantCulture));
                group.AddAttribute("ry", data.vRot.y.ToString(CultureInfo.InvariantCulture));
                group.AddAttribute("rz", data.vRot.z.ToString(CultureInfo.InvariantCulture));
                temp.AddChild(group);
			}
			roottemp.AddChild(temp);
			return true;
		}
    }
}
