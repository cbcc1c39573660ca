/*
 * Defines the fixed 14-byte wire header with no padding: a 4-byte length, 2-byte type, one flag
 * byte, 2-byte subtype, one version byte and a 4-byte role id, packed back to back.
 */
using System;
using System.Runtime.InteropServices;
using Game.Network;

namespace Game.Startup
{
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 14, CharSet = CharSet.Ansi)]
    public struct PacketHeader
    {
        [FieldOffset(0)]
        public int length;

        [FieldOffset(4)]
        public ushort type;

        [FieldOffset(6)]
        public byte Flags;

        [FieldOffset(7)]
        public ushort SubType;

        [FieldOffset(9)]
        public byte Version;

        [FieldOffset(10)]
        public uint RoleId;

        public static int HeaderSize()
        {
            // Must match the struct's Size and the 14 header bytes that PacketPayload.Init writes.
            return 14;
        }
    }
}
