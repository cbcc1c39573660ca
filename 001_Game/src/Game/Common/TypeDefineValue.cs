/*
 * Holds shared zero, one, minus-one and limit values for each integer and float type. They are
 * public static fields, not const, so any code can reassign one and every later reader sees the
 * new value.
 */
namespace Game.Common
{
    public class TypeDefineValue
    {
        public static int nInvOne = -1;
        public static int nZero = 0;
        public static int nOne = 1;
        public static uint uZero = 0;
        public static uint uOne = 1;
        /// <summary>
        /// 0xffffffff is the largest uint, the same as uint.MaxValue.
        /// </summary>
        public static uint uMaxVal = 0xffffffff;
        public static ulong ulZero = 0;
        public static ulong ulOne = 1;
        public static sbyte sbZero = 0;
        public static sbyte sbOne = 1;
        public static byte bZero = 0;
        public static byte bOne = 1;
        public static ushort usZero = 0;
        public static ushort usOne = 1;
        public static short sZero = 0;
        public static short sOne = 1;
        public static short sInvOne = -1;
        public static float fZero = 0.0f;
        public static float fSameFloat = 0.01f;
        public static float fOne = 1.0f;
        public static float fInvOne = -1.0f;
    }
}
