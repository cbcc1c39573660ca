/*
 * Sort key that puts smaller Rank first, the reverse of SortByNumber; Key is carried along.
 */
using System;
namespace Game
{
    public class SortByNumber2 : IComparable
    {
        private uint _Rank;
        public static SortByNumber2 GetSort(uint Rank, uint Key)
        {
            return new SortByNumber2 { Key = Key, Rank = Rank };
        }
        public uint Rank
        {
            get
            {
                return this._Rank;
            }
            set
            {
                this._Rank = value;
            }
        }
        public uint Key = 0u;
        /// <summary>
        /// Example: this Rank 3 against 5 returns -1, so 3 comes first. An argument that is not a
        /// SortByNumber2 becomes null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByNumber2 _sortByString = obj as SortByNumber2;
            if (_sortByString.Rank > this.Rank)
                return -1;
            else if (_sortByString.Rank < this.Rank)
                return 1;
            else
                return 0;
        }
    }
}
