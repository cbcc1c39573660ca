/*
 * Holds one grid cell for path searching: its short x and y, its height, an ID, two weights,
 * whether it is walkable, a parent link, the search fields F, G and H, and a heap position. Both
 * constructors set the same fields and zero F, G and H. The second also sets the parent.
 */
using UnityEngine;

namespace Game
{
    public class PathNode
    {
        public int F;
        public float Height;
        public float WeightB;
        public int ID;
        public short x;
        public short y;
        public float WeightA;
        public PathNode parent;

        public bool Walkable = true;
        public int G;
        public int H;
        /// <summary>
        /// Starts at -1, and neither constructor changes it.
        /// </summary>
        public int HeapIndex = -1;
        public PathNode(short _x, short _y, float height, int _id, float distIngore, float angle, bool w)
        {
            x = _x;
            y = _y;
            Height = height;
            ID = _id;
            // The distIngore argument is stored in WeightA, and angle is stored in WeightB.
            WeightA = distIngore;
            WeightB = angle;
            Walkable = w;
            parent = null;
            F = 0;
            G = 0;
            H = 0;
        }

        public PathNode(short _x, short _y, float height, int _id, float distIngore, float angle, bool w, PathNode p)
        {
            x = _x;
            y = _y;
            Height = height;
            ID = _id;
            WeightA = distIngore;
            WeightB = angle;
            Walkable = w;
            parent = p;
            F = 0;
            G = 0;
            H = 0;
        }
    }
}
