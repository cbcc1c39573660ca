/*
 * Holds one effect definition: an id, a life time, a description and a list of instance data, plus
 * a list of shake data. It moves between a binary form through OnEnter and OnExit, which must read
 * and write fields in the same order, and an XML Effect element through Save and Load. The binary
 * form writes an empty string where the description would go and discards it on reading, so only
 * XML carries the description.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace Game
{
public class EffectData : ISceneListener
{
    private int id;
    public int Id
    {
        set { id = value; }
        get { return id; }
    }
    private float life;
    public float Life
    {
        set { life = value; }
        get { return life; }
    }
    private string desc;
    public string Desc
    {
        get { return desc; }
        set { desc = value; }
    }

    private List<EffectInstanceData> instanceDatas =
        new List<EffectInstanceData>();
    public List<EffectInstanceData> InstanceDatas
    {
        get { return instanceDatas; }
    }

    private List<ShakeData2> shakes = new List<ShakeData2>();
    public List<ShakeData2> Shakes
    {
        get { return shakes; }
    }

    /// <summary>
    /// Copies id, description and life, but shares the same instance list object instead of copying
    /// it, so a change to the list through either object shows in both. Shakes starts as a new
    /// empty list.
    /// </summary>
    public EffectData(EffectData data)
    {
        Id = data.Id;
        Desc = data.Desc;
        Life = data.Life;
        instanceDatas = data.instanceDatas;
    }
    public EffectData()
    {
    }

    /// <summary>
    /// Compares only id, description and life; the instance and shake lists are not compared.
    /// </summary>
    public bool IsEquivalentTo(EffectData right)
    {
        if (right == null)
        {
            return false;
        }

        if (Id != right.Id)
            return false;
        if (Desc != right.Desc)
            return false;
        if (Life != right.Life)
            return false;

        return true;
    }
    public void OnEnter(ByteBuffer buffer)
    {
        Id = buffer.ReadInt32();
        // Reads and discards the string slot OnExit fills with an empty string, keeping the
        // following reads aligned.
        buffer.ReadString();
        Life = buffer.ReadFloat();
        instanceDatas = buffer.ReadList<EffectInstanceData>();
    }
    public void OnExit(ByteBuffer buffer)
    {
        buffer.Write(Id);
        buffer.Write("");
        buffer.Write(Life);
        buffer.Write(instanceDatas);
    }

    public bool Save(SecurityElement parent)
    {
        if (parent == null)
        {
            return false;
        }

        SecurityElement se = new SecurityElement("Effect");
        SecurityElement id = new SecurityElement("ID", Id.ToString());
        se.AddChild(id);
        SecurityElement life = new SecurityElement("Life", Life.ToString());
        se.AddChild(life);
        SecurityElement desc = new SecurityElement("Desc", SecurityElement.Escape(Desc));
        se.AddChild(desc);
        foreach (EffectInstanceData data in instanceDatas)
        {
            if (data != null)
                data.Save(se);
        }

        parent.AddChild(se);
        return true;
    }

    public bool Load(SecurityElement root)
    {
        instanceDatas.Clear();
        // After Load, Shakes returns null, and no shake data is read from XML here.
        shakes = null;

        if (root == null)
        {
            return false;
        }

        foreach (SecurityElement se in root.Children)
        {
            if (se.Tag == "ID")
                Id = Convert.ToInt32(se.Text);
            else if (se.Tag == "Life")
                Life = Convert.ToSingle(se.Text);
            else if (se.Tag == "Instance")
            {
                EffectInstanceData data = new EffectInstanceData();
                // Instances whose own Load returns false are dropped.
                if (data.Load(se))
                    instanceDatas.Add(data);
            }
            else if (se.Tag == "Desc")
            {
                Desc = se.Text;
            }
        }

        return true;
    }
}
}
