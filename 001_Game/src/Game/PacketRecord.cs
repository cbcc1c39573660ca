/*
 * Counts of one packet type, sent or received, kept by PacketStats.
 */
namespace Game
{
    sealed class PacketRecord
    {
        public bool IsReceived;
        public int Count;
        public uint PacketSum;
        public int BaseType;
        public int SubType;
    }
}
