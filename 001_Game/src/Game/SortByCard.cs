/*
 * Sort key for cards: larger Val1 first, ties broken by larger Val2, then larger Val3, then
 * smaller Val4; Key is carried along and never compared.
 */
using System;
using System.Collections.Generic;
namespace Game
{
    public class SortByCard : IComparable
    {    
        private uint _Val1;
        private uint _Val2;
        private uint _Val3;
        private uint _Val4;

        /// <summary>
        /// Builds a key with all fields filled in one call.
        /// </summary>
        public static SortByCard GetSort(uint Val1, uint Val2, uint Val3, uint Val4, uint Key)
        {
            return new SortByCard() {Key = Key , Val1 = Val1, Val2 = Val2, Val3 = Val3, Val4 = Val4 };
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
        public uint Val3
        {
            get
            {
                return this._Val3;
            }
            set
            {
                this._Val3 = value;
            }
        }
        public uint Val4
        {
            get
            {
                return this._Val4;
            }
            set
            {
                this._Val4 = value;
            }
        }
        public uint Key = 0u;

        /// <summary>
        /// Compares the argument against this object, so a smaller argument returns -1 and puts
        /// this first. Example: this Val1 5 against 3 returns -1, so 5 sorts ahead; with Val1 to
        /// Val3 equal, this Val4 2 against 4 returns -1, so 2 sorts ahead. An argument that is not
        /// a SortByCard becomes null and throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByCard _sortByString = obj as SortByCard;
			if (_sortByString.Val1 < this.Val1)
			{
				return -1;
			}
			else if (_sortByString.Val1 > this.Val1)
			{
				return 1;
			}
			else
			{
				if (_sortByString.Val2 < this.Val2)
				{
					return -1;
				}
				else if (_sortByString.Val2 > this.Val2)
				{
					return 1;
				}
				else
				{
					if (_sortByString.Val3 < this.Val3)
					{
						return -1;
					}
					else if (_sortByString.Val3 > this.Val3)
					{
						return 1;
					}
					else
					{
						if (_sortByString.Val4 > this.Val4)
						{
							return -1;
						}
						else if (_sortByString.Val4 < this.Val4)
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
    }
    /// <summary>
    /// Holds a list of card sort keys.
    /// </summary>
    public class SortByCardList
    {
        public List<SortByCard> mCards = new List<SortByCard>();
    }
}
