/*
 * Plain record of a drop: round, drop type, position and recovery rate.
 */
namespace Game
{
    public class RecoverRecord
    {
        public int Round = 0;
        public DropType type;
        public UnityEngine.Vector3 Position;
        public float fRecoverRate;
    }
}
