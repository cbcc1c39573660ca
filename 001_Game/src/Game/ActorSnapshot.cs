/*
 * A plain mutable record of a frame index, an unsigned timestamp, a float time and a world
 * position, all starting at zero; each property reads and writes its backing field directly.
 */
namespace Game
{
    public class ActorSnapshot
    {
        private int frameIndex = 0;
        private uint timestamp = 0;
        private float time = 0;
        /// <summary>
        /// Vector3 is a struct, so Pos hands out and stores copies; changing a component of the
        /// returned value leaves this snapshot unchanged.
        /// </summary>
        private UnityEngine.Vector3 position;
        public int FrameIndex {
            get {
                return frameIndex;
            }
            set {
                frameIndex = value;
            }
        }
        
        public uint Timestamp {
            get {
                return timestamp;
            }
            set {
                timestamp = value;
            }
        }
        
        public float fTime {
            get {
                return time;
            }
            set {
                time = value;
            }
        }
        
        public UnityEngine.Vector3 Pos {
            get {
                return position;
            }
            set {
                position = value;
            }
        }
    }
}
