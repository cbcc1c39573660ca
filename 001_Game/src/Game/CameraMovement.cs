/*
 * Keeps a name-keyed table of camera movement paths and moves it between three forms: XML files, a
 * length-prefixed binary file and a ByteBuffer stream. MovementData holds one path (its node list,
 * timing, loop, ease, rotation and look-at values) and copies itself to a SecurityElement in
 * LoadXml and Save, and to a ByteBuffer in OnEnter and OnExit. The CameraMovement singleton owns
 * the dictionary, exposed as EffectDatas, and its load and save methods pass every entry through
 * those per-entry calls. The binary and stream forms depend on OnEnter reading fields in exactly
 * the order OnExit writes them.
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
	public class MovementData : ISceneListener
	{
		/// <summary>
		/// Stored and serialized apart from nodes; no loader checks it against the number of node
		/// entries actually read.
		/// </summary>
		public int nodeCount;
		public List<Vector3> nodes = new List<Vector3>();
        public sbyte bOrienttopath = 0;
		public sbyte sLookat = 0;
        /// <summary>
        /// name becomes the dictionary key in CameraMovement.LoadXml; name and strNext both default
        /// to the text "null", not a null reference.
        /// </summary>
        public string name = "null";
        public float fTime = 0f;
        public float fDelayTime = 0f;
        public Vector3 vRot = new Vector3();
        public sbyte nLoopType = 0;
        /// <summary>
        /// Stays 21 when the XML has no easetype tag.
        /// </summary>
        public sbyte easetype = 21;
        public float fRollbackTime = 0f;
        public Vector3 vLookat = new Vector3();
        public string strNext = "null";


        public MovementData()
        {

        }
        public MovementData(MovementData data)
        {

        }
        /// <summary>
        /// Matches each child by tag and ignores unknown tags, so child order does not matter. Only
        /// nodes is cleared first, and every other field keeps its current value when its tag is
        /// absent. Returns false only for a null element; a malformed number throws from Convert
        /// instead, so an easetype of 200 raises OverflowException because sbyte stops at 127.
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
                    name = temp.Text;
                }
                if (temp.Tag == "next")
                {
                    strNext = temp.Text;
                }
                if (temp.Tag == "time")
                {
                    fTime = Convert.ToSingle(temp.Text);
                }
                if (temp.Tag == "delaytime")
                {
                    fDelayTime = Convert.ToSingle(temp.Text);
                }
                if (temp.Tag == "rollback")
                {
                    fRollbackTime = Convert.ToSingle(temp.Text);
                }
                if (temp.Tag == "blookat")
                {
                    sLookat = Convert.ToSByte(temp.Text);
                }
                if (temp.Tag == "orienttopath")
                {
                    bOrienttopath = Convert.ToSByte(temp.Text);
                }
                if (temp.Tag == "nodecount")
                {
                    nodeCount = Convert.ToInt32(temp.Text);
                }
                if (temp.Tag == "looptype")
                {
                    nLoopType = Convert.ToSByte(temp.Text);
                }
                if (temp.Tag == "easetype")
                {
                    easetype = Convert.ToSByte(temp.Text);
                }
                // Each node element appends one point in document order; a missing attribute comes
                // back as null, which Convert.ToSingle turns into 0.
                if (temp.Tag == "node")
                {
                    float x, y, z;
                    x = Convert.ToSingle(temp.Attribute("x"));
                    y = Convert.ToSingle(temp.Attribute("y"));
                    z = Convert.ToSingle(temp.Attribute("z"));
                    nodes.Add(new Vector3(x, y, z));
                }
                // vLookat and vRot are fields, so their components can be set in place; a repeated
                // lookat or rot tag overwrites the earlier one.
                if (temp.Tag == "lookat")
                {
                    vLookat.x = Convert.ToSingle(temp.Attribute("x"));
                    vLookat.y = Convert.ToSingle(temp.Attribute("y"));
                    vLookat.z = Convert.ToSingle(temp.Attribute("z"));
                }
                if (temp.Tag == "rot")
                {
                    vRot.x = Convert.ToSingle(temp.Attribute("x"));
                    vRot.y = Convert.ToSingle(temp.Attribute("y"));
                    vRot.z = Convert.ToSingle(temp.Attribute("z"));
                }
            }
            return true;
        }

        /// <summary>
        /// Appends one Movement element to the root: scalar children first, then one node child per
        /// point, then rot and lookat. Returns false and writes nothing for a null root.
        /// </summary>
        public bool Save(SecurityElement roottemp)
        {
            if (roottemp == null)
                return false;

            SecurityElement temp = new SecurityElement("Movement");
            SecurityElement namestemp = new SecurityElement("name", name);
            temp.AddChild(namestemp);
            SecurityElement neStemp = new SecurityElement("next", strNext);
            temp.AddChild(neStemp);
            SecurityElement timestemp = new SecurityElement("time", fTime.ToString());
            temp.AddChild(timestemp);
            SecurityElement delaytimestemp = new SecurityElement("delaytime", fDelayTime.ToString());
            temp.AddChild(delaytimestemp);
            SecurityElement rollbacktimestemp = new SecurityElement("rollback", fRollbackTime.ToString());
            temp.AddChild(rollbacktimestemp);
            SecurityElement blookattimestemp = new SecurityElement("blookat", sLookat.ToString());
            temp.AddChild(blookattimestemp);
            SecurityElement orienttopathstemp = new SecurityElement("orienttopath", bOrienttopath.ToString());
            temp.AddChild(orienttopathstemp);
            SecurityElement nodecounttemp = new SecurityElement("nodecount", nodeCount.ToString());
            temp.AddChild(nodecounttemp);
            SecurityElement looptypetemp = new SecurityElement("looptype", nLoopType.ToString());
            temp.AddChild(looptypetemp);
            SecurityElement easetypetemp = new SecurityElement("easetype", easetype.ToString());
            temp.AddChild(easetypetemp);

            // nodes.Count, not nodeCount, decides how many node children are written.
            for (int i = 0; i < nodes.Count; i++)
            {
                SecurityElement nodetemp = new SecurityElement("node");
                nodetemp.AddAttribute("x", nodes[i].x.ToString());
                nodetemp.AddAttribute("y", nodes[i].y.ToString());
                nodetemp.AddAttribute("z", nodes[i].z.ToString());
                temp.AddChild(nodetemp);
            }

            SecurityElement rottemp = new SecurityElement("rot");
            rottemp.AddAttribute("x", vRot.x.ToString());
            rottemp.AddAttribute("y", vRot.y.ToString());
            rottemp.AddAttribute("z", vRot.z.ToString());
            temp.AddChild(rottemp);

            SecurityElement lookattemp = new SecurityElement("lookat");
            lookattemp.AddAttribute("x", vLookat.x.ToString());
            lookattemp.AddAttribute("y", vLookat.y.ToString());
            lookattemp.AddAttribute("z", vLookat.z.ToString());
            temp.AddChild(lookattemp);

            roottemp.AddChild(temp);

	    return true;
        }

        /// <summary>
        /// Reads one path in the field order OnExit writes; moving or adding a field on one side
        /// only shifts every later read. Points are appended without clearing nodes, so this
        /// expects a fresh or empty instance.
        /// </summary>
        public void OnEnter(ByteBuffer msg)
        {
            nodeCount = msg.ReadInt32();
            name = msg.ReadString();
            // The point count comes from the stream, not from the nodeCount read just before it;
            // the two may differ.
            int num = msg.ReadInt32();
            // Vector3 is a struct, so each Add stores a copy, and reusing v does not alter points
            // already added.
            Vector3 v = Vector3.zero;
            for (int i = 0; i < num; i++)
            {
                v.x = msg.ReadSingle();
                v.y = msg.ReadSingle();
                v.z = msg.ReadSingle();
                nodes.Add(v);
            }
            fTime = msg.ReadSingle();
            bOrienttopath = (sbyte)msg.ReadByte();
            nLoopType = (sbyte)msg.ReadByte();
            strNext = msg.ReadString();
            vRot.x = msg.ReadSingle();
            vRot.y = msg.ReadSingle();
            vRot.z = msg.ReadSingle();
            vLookat.x = msg.ReadSingle();
            vLookat.y = msg.ReadSingle();
            vLookat.z = msg.ReadSingle();
            fDelayTime = msg.ReadSingle();
            sLookat = (sbyte)msg.ReadByte();
            fRollbackTime = msg.ReadSingle();
            easetype = (sbyte)msg.ReadByte();
        }
        /// <summary>
        /// Writes nodeCount and then nodes.Count as separate values, so a reader gets both even
        /// when they disagree.
        /// </summary>
        public void OnExit(ByteBuffer data)
        {
            data.Write(nodeCount);
            data.Write(name);
            data.Write(nodes.Count);
            for (int i = 0; i < nodes.Count; i++)
            {
                data.Write(nodes[i].x);
                data.Write(nodes[i].y);
                data.Write(nodes[i].z);
            }
            data.Write(fTime);
            data.Write(bOrienttopath);
            data.Write(nLoopType);
            data.Write(strNext);
            data.Write(vRot.x);
            data.Write(vRot.y);
            data.Write(vRot.z);
            data.Write(vLookat.x);
            data.Write(vLookat.y);
            data.Write(vLookat.z);
            data.Write(fDelayTime);
            data.Write(sLookat);
            data.Write(fRollbackTime);
            data.Write(easetype);
        }
    }
    /// <summary>
    /// A single shared instance is reached through Instance; its dictionary is shared by all
    /// callers and can be replaced outright through the EffectDatas setter.
    /// </summary>
    public class CameraMovement : ISceneListener
    {
		private static readonly CameraMovement instance = new CameraMovement();
		public static CameraMovement Instance 
		{
			get {return instance; }
		}
        public bool bTest = false;
		private Dictionary<string, MovementData> m_CameraDatas = new Dictionary<string, MovementData>();
		/// <summary>
		/// Clears the table before checking the file, so a missing file returns false with the
		/// table empty. Only Movement children are read, and when two share a name the first one
		/// stays. Parse errors propagate once finally has closed the reader; otherwise it returns
		/// true even if no entry was added.
		/// </summary>
		public bool LoadXml(string filename)
		{
			EffectDatas.Clear();
			if(!File.Exists(filename))
				return false;
			
			StreamReader reader = File.OpenText(filename);
			try
			{
			string Camera = reader.ReadToEnd();
			SecurityParser input = new SecurityParser();
			input.LoadXml(Camera.ToString());
			SecurityElement roottemp = input.ToXml();
			
			foreach (SecurityElement temp in roottemp.Children)
			{
				if (temp.Tag == "Movement")
				{
					MovementData data = new MovementData();
					if(data.LoadXml(temp))
					{
                        if (!EffectDatas.ContainsKey(data.name))
                        {
                            EffectDatas.Add(data.name, data);
                        }
					}
				}
			}
			
			}
			finally
			{
				reader.Close();
			}
			return true;
		}
		
		/// <summary>
		/// Overwrites the file with one MovementPool root holding a Movement element per non-null
		/// entry. StringBuilder.Append calls the root's ToString, which renders the XML text, and a
		/// UTF8Encoding built with no arguments writes no byte order mark.
		/// </summary>
		public bool SaveXml(string filename)
		{
			StreamWriter writer = new StreamWriter(filename, false, new System.Text.UTF8Encoding());
			StringBuilder builder = new StringBuilder();
			Encoding encoder = Encoding.UTF8;
			SecurityElement roottemp = new SecurityElement("MovementPool");
			
			foreach (KeyValuePair<string, MovementData> temp in EffectDatas)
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
#region 读写数据库
        /// <summary>
        /// Fills the shared dictionary from the buffer without clearing it; LoadBinary clears it
        /// first.
        /// </summary>
        public void OnEnter(ByteBuffer msg)
        {
            msg.ReadDictionary<MovementData>(m_CameraDatas);
        }
        public void OnExit(ByteBuffer data)
        {
            data.Write<MovementData>(m_CameraDatas);
        }
        public Dictionary<string, MovementData> EffectDatas
        {
            get { return m_CameraDatas; }
            set { m_CameraDatas = value; }
        }
        /// <summary>
        /// Writes a 4-byte length and then the serialized bytes, the layout LoadBinary expects.
        /// FileMode.Create replaces any existing file, and closing the writer also closes the
        /// stream.
        /// </summary>
        public bool SaveBinary(string dat_path)
        {
            ByteBuffer data = new ByteBuffer();
            OnExit(data);
            int DataLen = data.Length();

            FileStream fs = new FileStream(dat_path, FileMode.Create);
            BinaryWriter w = new BinaryWriter(fs);
            w.Write(DataLen);
            w.Write(data.ReadBytes());
            w.Close();
            return true;
        }

        /// <summary>
        /// Writes both formats into two folder trees, resolved against the current directory; it
        /// returns true whenever no save throws.
        /// </summary>
        public bool SaveData()
        {
            SaveBinary("config\\camera.dat");
            SaveXml("config\\camera.xml");
            SaveBinary("..\\GameWindows\\Data\\config\\camera.dat");
            SaveXml("..\\GameWindows\\Data\\config\\camera.xml");
            return true;
        }
        /// <summary>
        /// Reads the 4-byte length prefix, then that many bytes into a ByteBuffer for OnEnter. The
        /// table is cleared first, so on a missing file or on any exception, which is caught and
        /// dropped, it returns false with the table empty or holding whatever OnEnter added before
        /// failing.
        /// </summary>
        public bool LoadBinary(string filename)
        {
            m_CameraDatas.Clear();
            if (File.Exists(filename))
            {
                try 
                {
                    FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    try
                    {
                    BinaryReader r = new BinaryReader(fs);
                    int DataLen = r.ReadInt32();
                    // BinaryReader.ReadBytes returns fewer bytes, rather than throwing, when the
                    // file is shorter than the prefix says.
                    byte[] bytes = r.ReadBytes(DataLen);
                    ByteBuffer data = new ByteBuffer(bytes);
                    OnEnter(data);
                    return true;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                catch (Exception)
                {
                    
                }
                return false;
            }
            return false;
        }
#endregion
    }

}
