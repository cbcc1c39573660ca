/*
 * Plain data record: two signed-byte indexes, an offset, a manual-skill flag.
 */
namespace Game
{
	public class SRecord
	{
		public sbyte srcIndex;
		public sbyte dstIndex;
		public int nOffset;
		public bool bManualSkill;
	}
}
