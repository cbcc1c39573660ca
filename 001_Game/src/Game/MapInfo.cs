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
            MapId = buffer.a1965();
            Name = buffer.a1963();
            Scene = buffer.a1963();
            Music = buffer.a1963();
			Description = buffer.a1963();
            Type = buffer.a1949();
        }
    }
}
