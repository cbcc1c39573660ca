/*
 * Sort key that puts larger Rank first; Key is carried along and never compared.
 */
using System;
namespace Game
{
    public class SortByNumber : IComparable
    {
        private uint _Rank;
        public static SortByNumber GetSort(uint Rank, uint Key)
        {
            return new SortByNumber { Key = Key, Rank = Rank };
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
        /// Example: this Rank 3 against 5 returns 1, so 5 comes first. An argument that is not a
        /// SortByNumber becomes null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByNumber _sortByString = obj as SortByNumber;
            if (_sortByString.Rank > this.Rank)
                return 1;
            else if (_sortByString.Rank < this.Rank)
                return -1;
            else
                return 0;
        }
    }
}
