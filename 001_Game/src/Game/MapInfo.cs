/*
 * Holds one map's id, name, scene, music, description and type, filled by Read from a ByteBuffer
 * in that fixed field order.
 */
using UnityEngine;
using System;

namespace Game
{
    public class MapInfo
    {
        public uint MapId;
        public string Name;
        public string Scene;
        public string Music;
		public string Description;

        public int Type;

        public void Read(ByteBuffer buffer)
        {
            MapId = buffer.ReadUInt32();
            Name = buffer.ReadString();
            Scene = buffer.ReadString();
            Music = buffer.ReadString();
			Description = buffer.ReadString();
            Type = buffer.ReadInt32();
        }
    }
}
