/*
 * Keeps all effect definitions in a dictionary sorted by id and moves them between memory and two
 * file forms. The XML form is a root EffectPool element with one Effect child per definition; the
 * binary form is a 32-bit length followed by the bytes OnExit writes into a ByteBuffer. LoadDat
 * and LoadData clear the dictionary before checking the file, so a missing file leaves it empty,
 * and XML loads keep the first definition for a duplicate id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mono.Xml;
using System.Security;
using System.IO;

namespace Game
{
public class EffectDataPool : ISceneListener
{
    private SortedDictionary<int, EffectData> effectDatas =
        new SortedDictionary<int, EffectData>();

    public void OnEnter(ByteBuffer buffer)
    {
		effectDatas = buffer.PackReadSortedDictionInt32<EffectData>();
    }
    public void OnExit(ByteBuffer buffer)
    {
		buffer.Write<EffectData>(effectDatas);
    }
    public SortedDictionary<int, EffectData> EffectDatas
    {
        get { return effectDatas; }
        set
        {
            effectDatas = value;
        }
    }

    public EffectData GetEffectData(int id)
    {
        // Returns null for an unknown id instead of throwing.
        if (effectDatas.ContainsKey(id))
            return effectDatas[id];
        return null;
    }

    public bool SaveXml(String path)
    {
        // The false argument means overwrite, so the file holds only this save.
        StreamWriter sw = new StreamWriter(path, false, new UTF8Encoding());
        StringBuilder sb = new StringBuilder();

        SecurityElement se = new SecurityElement("EffectPool");
        foreach (KeyValuePair<int, EffectData> pair in effectDatas)
        {
            if (pair.Value != null)
                pair.Value.Save(se);
        }

        // Appending the element uses its ToString, which renders the whole element tree as XML
        // text.
        sb.Append(se);
        sw.Write(sb.ToString());
        sw.Close();
        return true;
    }
    public bool SaveDat(String strFilePath)
    {
        ByteBuffer buffer = new ByteBuffer();
        OnExit(buffer);

		// The length prefix tells LoadDat how many bytes to read back.
		int size = buffer.Length();

        FileStream fStream = new FileStream(strFilePath, FileMode.OpenOrCreate);//写模式
        BinaryWriter bWriter = new BinaryWriter(fStream);

        bWriter.Write(size);

		bWriter.Write(buffer.ReadBytes());

        bWriter.Close();
        return true;
    }
    public bool SaveData()
    {
        // Relative paths resolve against the working directory; the same data goes to two places,
        // each as XML and as binary.
        SaveXml("config\\effect.xml");
        SaveDat("config\\effect.dat");

        SaveXml("..\\GameWindows\\Data\\config\\effect.xml");
        SaveDat("..\\GameWindows\\Data\\config\\effect.dat");
        return true;
    }

    public void ParseEffectObjectName()
    {
        foreach (KeyValuePair<int, EffectData> pair in effectDatas)
        {
            foreach (EffectInstanceData instance in pair.Value.InstanceDatas)
            {
                // An exception for one instance is swallowed so the remaining instances are still
                // processed.
                try
                {
                    if (instance != null && instance.Path != null)
                    {
                        // Takes the text between "s_" and ".bundle": for "fx/s_fire.bundle", "s_"
                        // is at 3 so first is 5, ".bundle" is at 9, and ObjectName becomes "fire".
                        // Without "s_", first is 1 and the check below skips the instance.
                        int first = instance.Path.IndexOf("s_") + 2;
                        int end = instance.Path.IndexOf(".bundle");
                        if (first > 1 && end > 0 && end > first)
                        {
                            instance.ObjectName = instance.Path.Substring(first, end - first);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
    public bool LoadDat(String path)
    {
        effectDatas.Clear();
        if (File.Exists(path))
        {
            try
            {
                FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                BinaryReader bReader = new BinaryReader(stream);//读二进制模式

                // Reads the layout SaveDat writes: an Int32 byte count, then that many bytes.
                int size = bReader.ReadInt32();
                byte[] datas = bReader.ReadBytes(size);
                bReader.Close();
                stream.Close();

                ByteBuffer buffer = new ByteBuffer(datas);
                OnEnter(buffer);

                return true;
            }
            catch (Exception e)
            {
                // Errors are logged and reported as false; OnEnter replaces the dictionary only
                // when its read returns.
                XDebug.Log("m_EffectDatas LoadDat Error " + e.Message);
                return false;
            }
        }
        return false;
    }

    public bool LoadData(String path)
    {
        effectDatas.Clear();
        if (!File.Exists(path))
            return false;

        StreamReader sr = File.OpenText(path);
        string input = sr.ReadToEnd();
        sr.Close();

        SecurityParser sp = new SecurityParser();
        sp.LoadXml(input.ToString());

        SecurityElement se = sp.ToXml();

        foreach (SecurityElement element in se.Children)
        {
            if (element.Tag == "Effect")
            {
                EffectData data = new EffectData();
                if (data.Load(element))
                {
                    // Duplicate ids keep the first Effect element read; later ones are dropped.
                    if(!effectDatas.ContainsKey(data.Id))
                        effectDatas.Add(data.Id, data);
                }
            }
        }
        return true;
    }

    public bool LoadXmlString(String strXml)
    {
        SecurityParser sp = new SecurityParser();
        sp.LoadXml(strXml.ToString());

        SecurityElement se = sp.ToXml();
        // Cleared only after parsing, so if LoadXml throws, the previous effects remain.
        effectDatas.Clear();

        foreach (SecurityElement element in se.Children)
        {
            if (element.Tag == "Effect")
            {
                EffectData data = new EffectData();
                if (data.Load(element))
                {
                    if (!effectDatas.ContainsKey(data.Id))
                        effectDatas.Add(data.Id, data);
                }
            }
        }
        return true;
    }
}
}
