/*
 * Cache entry pairing a loaded head texture with its last access time.
 */
using UnityEngine;

namespace Game
{
    public class SHeadData
    {
        public Texture m_Texture = null;
        public float LastAccessTime = 0f;
    }
}
