/*
 * Pairs an integer ID with either a weight or a rank. Items are ordered by Rank ascending, and
 * CompareTo and RankedItemComparer give the same order.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class RankedItem : System.IComparable<RankedItem>
    {
        public int ID
        {
            get
            {
                return id;
            }
            private set
            {
                id = value;
            }
        }

        public float Weight;
        public int Rank;
        private int id;

        public RankedItem(int i, float f)
        {
            id = i;
            Weight = f;
        }

        /// <summary>
        /// The overload is chosen by argument type: an int second argument sets Rank and a float
        /// sets Weight, leaving the other field at zero.
        /// </summary>
        public RankedItem(int i, int f)
        {
            id = i;
            Rank = f;
        }

        public int CompareTo(RankedItem b)
        {
            return Rank.CompareTo(b.Rank);
        }
    }

    public class RankedItemComparer : IComparer<RankedItem>
    {
        public int Compare(RankedItem a, RankedItem b)
        {
            if (a.Rank > b.Rank)
                return 1;
            else if (a.Rank < b.Rank)
                return -1;
            else
                return 0;
        }
    }
}
