/*
 * Holds the fields of one status effect record and has no behavior of its own. uDuration is a
 * read-only view of uRealDuration, so the duration can only be changed through the public field.
 */
namespace Game
{
    public class SStatus
    {
        public uint ID;

        public EStatusAttr attr;

        public float Elapsed;

        public float fParam;

        public int Value;

        public sbyte uRealDuration;

        public sbyte uDuration
        {
            get
            {
                return uRealDuration;
            }
        }

        public int Priority;

        public int nLevel;

        public bool bDynamicAttr;

        public uint uBuffType;

        public bool bCanHeap;

        public uint uCasterID;

        public sbyte Ticks;
    }
}
