/*
 * Orders names character by character, each character mapped to a number by GetSpellByOneChar.
 * Two-byte characters map to one of 26 GB2312 code ranges, and single-byte ones map to their byte
 * with lowercase folded to uppercase. IncreasingSort flips the direction, and Key is carried along
 * but never compared.
 */
using System;
using System.Text;

namespace Game
{
    public class SortByChines : IComparable
    {
        private string _Name;

        public static SortByChines GetSort(string name, uint Key)
        {
            return new SortByChines() { Key = Key, Name = name };
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        /// <summary>
        /// Stored as +1 or -1 and multiplied into every nonzero CompareTo result; ascending by
        /// default.
        /// </summary>
        public bool IncreasingSort
        {
            set
            {
                if (value)
                    this._SortNumber = 1;
                else
                    this._SortNumber = -1;
            }

            get
            {
                if (this._SortNumber > 0)
                    return true;
                else
                    return false;
            }
        }

        public uint Key = 0u;

        private int _SortNumber = 1;


        /// <summary>
        /// The first differing character code decides. Example: ascending, this 'a' (65) against
        /// 'C' (67) returns -1, so this sorts first. An argument that is not a SortByChines becomes
        /// null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByChines _sortByString = obj as SortByChines;
            int minLength = Math.Min(_sortByString.Name.Length, this.Name.Length);
            for (int i = 0; i < minLength; i++)
            {
                int itc1 = GetSpellByOneChar(_sortByString.Name[i]);
                int itc2 = GetSpellByOneChar(this.Name[i]);

                if (itc1 > itc2)
                    return -this._SortNumber;
                else if (itc2 > itc1)
                    return this._SortNumber;
            }

            // On a common prefix the shorter name comes first; equal names are equal.
            if (_sortByString.Name.Length == this.Name.Length)
                return 0;
            if (_sortByString.Name.Length > this.Name.Length)
                return -this._SortNumber;
            else
                return this._SortNumber;
        }

        /// <summary>
        /// Two-byte characters return 200 plus the index of the range holding their code, so they
        /// sort after single-byte ASCII characters; codes outside every range return 0.
        /// </summary>
        public static int GetSpellByOneChar(char onechar)//onechar是中文或者字母.
        {
            string chars = onechar.ToString();
            // The buckets below are GB2312 codes, so the character is encoded as GB2312 whatever
            // the system default is.
            byte[] array = Encoding.GetEncoding("GB2312").GetBytes(chars);
            if (array.Length > 1)//如果是中文。

            {
                int lo = array[0];
                int hi = array[1];
                // Example: bytes 0xB0 then 0xA1 give 176·256 + 161 = 45217, the first range start,
                // so the index is 0 and the result 200.
                int i = lo * 256 + hi;

                int[] chapBase = new int[]{45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119,
        49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218,
        52698, 52698, 52698, 52980, 53689, 54481};
                for (int j = 0; j < 26; j++)
                {
                    int chap1 = 55290;
                    // Range j runs from chapBase[j] up to, but not including, the next entry, or
                    // 55290 for the last; repeated entries make empty ranges that never match.
                    if (j != 25)
                        chap1 = (chapBase[j + 1]);
                    if ((chapBase[j]) <= i && chap1 > i)
                        return j + 200;
                }
                return 0;
            }
            else//非中文字符排序。
            {
                // Bytes 95 to 122 are lowered by 32, so 'a' to 'z' compare equal to 'A' to 'Z'.
                if (array[0] > 94 && array[0] < 123)//小写字母。
                    return array[0] - 32;
                else
                    return array[0];
            }
        }
    }
}
