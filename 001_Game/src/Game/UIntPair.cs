namespace Game
{
    public class UIntPair
    {
        public uint FirstValue = 0;
        public uint SecondValue = 0;

        /// <summary>
        /// The read order here matches the write order in Serialize, so that a round trip keeps the
        /// two values in place.
        /// </summary>
        public void Deserialize(ByteBuffer stream)
        {
            this.FirstValue = stream.a1965();
            this.SecondValue = stream.a1965();
        }

        public void Serialize(ByteBuffer stream)
        {
            stream.a1971(this.FirstValue);
            stream.a1971(this.SecondValue);
        }
    }
}
