/*
 * Sort key ordering smaller Val1 first and then smaller Val2, the reverse of SortByEquip; Key is
 * carried along and never compared.
 */
using System;
namespace Game
{
    public class SortByEquipEnchant : IComparable
    {
        private uint _Val1;
        private uint _Val2;
        public static SortByEquipEnchant GetSort(uint Val1, uint Val2, uint Key)
        {
            return new SortByEquipEnchant { Key = Key, Val1 = Val1, Val2 = Val2 };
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
        public uint Key = 0u;

        /// <summary>
        /// Returns -1 when the argument is larger, placing this first. Example: this (1,7) against
        /// (1,8) ties on Val1 and returns -1 on Val2. An argument that is not a SortByEquipEnchant
        /// becomes null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByEquipEnchant _sortByString = obj as SortByEquipEnchant;
            if (_sortByString.Val1 > this.Val1)
            {
                return -1;
            }
            else if (_sortByString.Val1 < this.Val1)
            {
                return 1;
            }
            else
            {

                if (_sortByString.Val2 > this.Val2)
                {
                    return -1;
                }
                else if (_sortByString.Val2 < this.Val2)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
