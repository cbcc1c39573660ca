/*
 * Sort key for equipment: larger Val1 first, then larger Val2; the ulong Key is carried along and
 * never compared.
 */
using System;
namespace Game
{
    public class SortByEquip : IComparable
    {      
        private uint _Val1;
        private uint _Val2;

        public static SortByEquip GetSort(uint Val1, uint Val2, ulong Key)
        {
            return new SortByEquip() {Key = Key, Val1 = Val1, Val2 = Val2 };
        }

        public uint Val1
        {
            get
            {
                return this._Val1;
            }
            set
            {
                this._Val1 = value;
            }
        }
        public uint Val2
        {
            get
            {
                return this._Val2;
            }
            set
            {
                this._Val2 = value;
            }
        }
        public ulong Key = 0u;

        /// <summary>
        /// Returns 1 when the argument is larger, placing this after it. Example: this (2,9)
        /// against (3,0) returns 1, so (3,0) comes first. An argument that is not a SortByEquip
        /// becomes null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByEquip _sortByString = obj as SortByEquip;
            if (_sortByString.Val1 > this.Val1)
            {
                return 1;
            }
            else if (_sortByString.Val1 < this.Val1)
            {
                return -1;
            }
            else
            {
                if (_sortByString.Val2 > this.Val2)
                {
                    return 1;
                }
                else if (_sortByString.Val2 < this.Val2)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
