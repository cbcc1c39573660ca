/*
 * Base packet that keeps its header by value and exposes its fields through getters and a few
 * setters; subclasses override Write and Read to handle the body.
 */
using System;
using Game.Network;
using System.Runtime.CompilerServices;

namespace Game.Startup
{
    public class SentPacket : NetworkEntity
    {
        protected PacketHeader header;

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Write(PacketWriterBase writer) { }

        public int GetPayloadLength()
        {
            // The payload size is the stored total minus the 14-byte header, so a length of 20
            // gives 6; a length below 14 gives a negative result.
            return GetLength() - HeaderSize();
        }

        public int HeaderSize()
        {
            return PacketHeader.HeaderSize();
        }

        public uint GetRoleID()
        {
            return header.RoleId;
        }

        public int GetLength()
        {
            return header.length;
        }

        public ushort GetPacketType()
        {
            return header.type;
        }

        public ushort GetSubType()
        {
            return header.SubType;
        }

        public byte GetVersion()
        {
            return header.Version;
        }


        public virtual void Read(PacketWriterBase writer) { }

        public void SetLength(int length)
        {
            header.length = length;
        }

        public void SetType(ushort type)
        {
            header.type = type;
        }

        public void SetSubType(ushort type)
        {
            header.SubType = type;
        }


        public bool IsEnabled = true;
    }
}
