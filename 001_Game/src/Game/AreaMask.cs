/*
 * Keeps a square grid of byte weights, one per cell, and reports a cell as masked when its weight
 * is above zero. OnEnter reads the width and then the packed weights from a ByteBuffer, and OnExit
 * writes them back in that same order. Resize replaces the grid with width times width cells. The
 * Version number is kept in m_mapCount, and AreaMaskVersion1 sets it to 1.
 */
using System;

namespace Game
{
    public class AreaMask : ISceneListener
    {
        int m_width;
        int m_mapCount;

        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public int Version
        {
            get { return m_mapCount; }
            protected set { m_mapCount = value; }
        }

        byte[] walkweights = new byte[0];

        public AreaMask()
        {
            Version = 0;
        }

        public void Resize(int width)
        {
            Width = width;
            // A new array starts with every cell at zero, so GetMask returns false for the whole
            // grid until weights are read in.
            walkweights = new byte[width * width];
        }

        virtual public void OnEnter(ByteBuffer buffer)
        {
            Width = buffer.ReadInt32();
            walkweights = buffer.PackReadBytes();
        }

        public bool GetMask(int x, int y)
        {
            // Cells are stored row by row, so for width 4, cell (1, 2) is at index 1 + 4 * 2 = 9.
            int bitOffset = x + m_width * y;
            return walkweights[bitOffset] > 0;
        }

        virtual public void OnExit(ByteBuffer buffer)
        {
            buffer.Write(Width);
            buffer.Write(walkweights);
        }

        public void SetMask(int x, int y, bool hasMask)
        {
        }
    }

    public sealed class AreaMaskVersion1 : AreaMask
    {
        public const int CurrentVersion = 1;
        public AreaMaskVersion1()
        {
            Version = 1;
        }
    }

}
