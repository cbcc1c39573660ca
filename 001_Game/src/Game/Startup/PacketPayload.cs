/*
 * Builds outgoing packets in one shared instance. Init clears a4004 and writes a zeroed 14-byte
 * header, and callers then append the body. GetBuffer or ToArray write the total length into the
 * first four bytes before returning the bytes. Because the instance is shared, each packet must
 * start with Init and be taken out before the next Init.
 */
using System.IO;
using Game.Network;
using log4net;

namespace Game.Startup
{
    public class PacketPayload : PacketWriterBase
    {
        public ushort LastRoleId = 0;

        private static readonly PacketPayload instance;
        protected static readonly ILog Log;

        public static PacketPayload Instance
        {
            get
            {
                return instance;
            }
        }

        private PacketPayload()
        {

        }

        static PacketPayload()
        {
            Log = LogManager.GetLogger(typeof(PacketPayload));
            instance = new PacketPayload();
        }

        public override byte[] GetBuffer()
        {
            WriteLength();
            return a4004.GetBuffer();
        }

        public void Init(ushort packetType, bool isEnabled)
        {
            a4004.SetLength(0);
            a4004.Seek(0, SeekOrigin.Begin);

            // Placeholder that WriteLength overwrites once the final size is known.
            uint length = 0;
            a4694.Write(length);
            a4694.Write(packetType);

            byte flags = 0x00;
            a4694.Write(flags);
            ushort subType = 0;
            a4694.Write(subType);
            byte version = 0;
            a4694.Write(version);
            uint roleId = 0;
            a4694.Write(roleId);

            // LastRoleId takes the packet type when enabled and 0 otherwise.
            if (isEnabled)
            {
                LastRoleId = packetType;
            }
            else
            {
                LastRoleId = 0;
            }
        }


        public override byte[] ToArray()
        {
            WriteLength();
            return a4004.ToArray();
        }

        private void WriteLength()
        {
            // The total includes the header, so 14 header bytes plus a 6-byte body writes 20.
            // Seeking back to that end lets later writes keep appending.
            uint length = (uint)a4004.Length;

            a4004.Seek(0, SeekOrigin.Begin);
            a4694.Write(length);

            a4004.Seek(length, SeekOrigin.Begin);
        }
    }
}
