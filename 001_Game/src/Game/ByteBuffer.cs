/*
 * The data reader and writer of the tables, records and data files (not Game.Network.ByteBuffer,
 * the receive area). BinaryReader/BinaryWriter over one MemoryStream: little-endian, strings as
 * BinaryWriter writes them, lists, arrays and dictionaries as an int32 count then the items.
 * Reads and writes share the stream position: a new buffer is empty for writing, a buffer made
 * from bytes starts at 0 for reading.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Game
{
    public class ByteBuffer
    {
        /// <summary>
        /// One stream serves both reader and writer, so every read or write advances the same
        /// position.
        /// </summary>
        private readonly MemoryStream stream;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public ByteBuffer()
        {
            stream = new MemoryStream();
            reader = new BinaryReader(stream);
            writer = new BinaryWriter(stream);
        }

        /// <summary>
        /// A null array throws at data.Length.
        /// </summary>
        public ByteBuffer(byte[] data) : this()
        {
            stream.Write(data, 0, data.Length);
            // Without this rewind the first read would start past the copied bytes and hit the end
            // of the stream.
            stream.Position = 0;
        }

        /// <summary>
        /// The same stream the reader and writer use, so moving its Position moves where the next
        /// read or write happens.
        /// </summary>
        public MemoryStream Stream { get { return stream; } }

        /// <summary>
        /// Bytes held, whatever the position.
        /// </summary>
        public int Length() { return (int)stream.Length; }

        /// <summary>
        /// The whole content, whatever the position (what Length counts).
        /// </summary>
        public byte[] ReadBytes() { return stream.ToArray(); }

        /// <summary>
        /// Each read consumes its fixed size (4, 2, 1 bytes and so on) from the current position;
        /// reading past the end throws from the BinaryReader. The paired names
        /// (ReadInt16/ReadShort, ReadSingle/ReadFloat, ReadBoolean/ReadBool) read the same bytes.
        /// </summary>
        public int ReadInt32() { return reader.ReadInt32(); }
        public uint ReadUInt32() { return reader.ReadUInt32(); }
        public short ReadInt16() { return reader.ReadInt16(); }
        public short ReadShort() { return reader.ReadInt16(); }
        public ushort ReadUInt16() { return reader.ReadUInt16(); }
        public byte ReadByte() { return reader.ReadByte(); }
        public sbyte ReadSByte() { return reader.ReadSByte(); }
        public float ReadSingle() { return reader.ReadSingle(); }
        public float ReadFloat() { return reader.ReadSingle(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public bool ReadBool() { return reader.ReadBoolean(); }
        public string ReadString() { return reader.ReadString(); }

        /// <summary>
        /// Every item takes at least one byte, so a count beyond the bytes left is a broken file
        /// (rejected before anything is allocated).
        /// </summary>
        private int ReadCount()
        {
            int count = reader.ReadInt32();
            // For example, with 10 bytes held and the position at 4, a count of 7 exceeds the 6
            // left and throws, while 0 gives an empty result.
            if (count < 0 || count > stream.Length - stream.Position)
                throw new InvalidDataException("ByteBuffer: bad count " + count);
            return count;
        }

        private List<T> ReadItems<T>(Func<T> read)
        {
            int count = ReadCount();
            // The capacity comes from a count ReadCount has already bounded by the bytes left.
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
                list.Add(read());
            return list;
        }

        /// <summary>
        /// Each pair of names reads the same count-prefixed format that the matching List Write
        /// overload produces.
        /// </summary>
        public List<int> ReadInt32List() { return ReadItems(reader.ReadInt32); }
        public List<int> ReadInt32s() { return ReadItems(reader.ReadInt32); }
        public List<uint> ReadUInt32List() { return ReadItems(reader.ReadUInt32); }
        public List<uint> ReadUInt32s() { return ReadItems(reader.ReadUInt32); }
        public List<float> ReadFloatList() { return ReadItems(reader.ReadSingle); }
        public List<string> ReadStringList() { return ReadItems(reader.ReadString); }
        public List<string> ReadStrings() { return ReadItems(reader.ReadString); }

        /// <summary>
        /// These read the same layout as the list readers, then copy the items into an array.
        /// </summary>
        public string[] PackReadStrings() { return ReadItems(reader.ReadString).ToArray(); }
        public uint[] PackReadUInt32s() { return ReadItems(reader.ReadUInt32).ToArray(); }
        public short[] PackReadInt16s() { return ReadItems(reader.ReadInt16).ToArray(); }
        /// <summary>
        /// Reads the int32 length and raw bytes that Write(byte[]) emits; ReadCount guarantees that
        /// many bytes remain, so the array is never short.
        /// </summary>
        public byte[] PackReadBytes() { return reader.ReadBytes(ReadCount()); }

        public T ReadObject<T>() where T : ISceneListener, new()
        {
            T item = new T();
            // The object reads its own fields through OnEnter, so OnEnter must read exactly what
            // its OnExit writes, in the same order, or every later read is misaligned.
            item.OnEnter(this);
            return item;
        }

        public List<T> ReadList<T>() where T : ISceneListener, new()
        {
            return ReadItems(ReadObject<T>);
        }

        public Dictionary<int, int> ReadInt32Dictionary()
        {
            // Each entry is an int32 key then an int32 value; a repeated key keeps its last value,
            // so the map can hold fewer entries than the count.
            int count = ReadCount();
            Dictionary<int, int> map = new Dictionary<int, int>();
            for (int i = 0; i < count; i++)
            {
                int key = reader.ReadInt32();
                map[key] = reader.ReadInt32();
            }
            return map;
        }

        /// <summary>
        /// Adds the entries to the caller's dictionary; a key read twice keeps the last value.
        /// </summary>
        public void ReadDictionary<T>(Dictionary<string, T> map) where T : ISceneListener, new()
        {
            int count = ReadCount();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                map[key] = ReadObject<T>();
            }
        }

        /// <summary>
        /// Reads int32 keys each followed by an object, as Write(SortedDictionary) writes them; the
        /// result is ordered by key whatever order the entries were stored in.
        /// </summary>
        public SortedDictionary<int, T> PackReadSortedDictionInt32<T>() where T : ISceneListener, new()
        {
            int count = ReadCount();
            SortedDictionary<int, T> map = new SortedDictionary<int, T>();
            for (int i = 0; i < count; i++)
            {
                int key = reader.ReadInt32();
                map[key] = ReadObject<T>();
            }
            return map;
        }

        /// <summary>
        /// Writes go at the current position, so on a buffer made from bytes they overwrite from
        /// there rather than append.
        /// </summary>
        public void Write(int value) { writer.Write(value); }
        public void Write(uint value) { writer.Write(value); }
        public void Write(short value) { writer.Write(value); }
        public void Write(ushort value) { writer.Write(value); }
        public void Write(byte value) { writer.Write(value); }
        public void Write(sbyte value) { writer.Write(value); }
        public void Write(float value) { writer.Write(value); }
        public void Write(bool value) { writer.Write(value); }

        /// <summary>
        /// A null string is written as an empty one.
        /// </summary>
        public void Write(string value) { writer.Write(value ?? string.Empty); }

        public void Write(byte[] value)
        {
            // The int32 length prefix is what PackReadBytes reads back as its count.
            writer.Write(value.Length);
            writer.Write(value);
        }

        public void Write(List<int> value)
        {
            writer.Write(value.Count);
            foreach (int item in value)
                writer.Write(item);
        }

        public void Write(List<uint> value)
        {
            writer.Write(value.Count);
            foreach (uint item in value)
                writer.Write(item);
        }

        public void Write(List<string> value)
        {
            writer.Write(value.Count);
            // Items go through Write(string), so a null item reads back as an empty string.
            foreach (string item in value)
                Write(item);
        }

        public void Write<T>(T value) where T : ISceneListener
        {
            // No count or null marker is written; ReadObject expects the object's bytes right
            // here.
            value.OnExit(this);
        }

        public void Write<T>(List<T> value) where T : ISceneListener
        {
            // Read back by ReadList, which calls OnEnter once per counted item.
            writer.Write(value.Count);
            foreach (T item in value)
                item.OnExit(this);
        }

        public void Write<T>(Dictionary<string, T> value) where T : ISceneListener
        {
            writer.Write(value.Count);
            foreach (KeyValuePair<string, T> pair in value)
            {
                // Each entry is the string key followed by the object's bytes, the layout
                // ReadDictionary expects.
                Write(pair.Key);
                pair.Value.OnExit(this);
            }
        }

        public void Write<T>(SortedDictionary<int, T> value) where T : ISceneListener
        {
            writer.Write(value.Count);
            foreach (KeyValuePair<int, T> pair in value)
            {
                // A SortedDictionary enumerates in ascending key order, so keys are written
                // sorted.
                writer.Write(pair.Key);
                pair.Value.OnExit(this);
            }
        }
    }
}
