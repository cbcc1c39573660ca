/*
 * Stores two unsigned ints and reads or writes them first then second, so the buffer holds them in
 * that fixed order.
 */
namespace Game
{
    public class UIntPair
    {
        public uint FirstValue = 0;
        public uint SecondValue = 0;

        public void Deserialize(ByteBuffer stream)
        {
            this.FirstValue = stream.ReadUInt32();
            this.SecondValue = stream.ReadUInt32();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.Write(this.FirstValue);
            stream.Write(this.SecondValue);
        }
    }
}
