/*
 * Provides two static helper classes. TimeActionDefine is a table of integer ids. GameUtils holds
 * colour strings, action-type numbers and element names, along with stateless helpers. Those
 * helpers look up element names, test whether a point lies inside a polygon, and cut names down to
 * a byte and character limit. None of the helpers keeps state between calls, so callers may use
 * them in any order.
 */
namespace Game.Data
{
    using Game;
    using Game.Data;
    using System;
    using System.Text;

    /// <summary>
    /// Holds static integer ids only; the instance constructor adds nothing, so callers read the
    /// fields without creating an object.
    /// </summary>
    public class TimeActionDefine
    {
        public TimeActionDefine()
        {
        }

        public static int ENewHand_WaitNewHand = 0x2712;
        public static int ESystem_NewHandHookAutoPath = 0x2722;
        public static int ESystem_ShowLevelInfo = 0x3a99;
        public static int ESystem_ArenaSpeed = 0x3a9a;
        public static int ESystem_ArenaSpeedFinish = 0x3a9b;
        public static int ESystem_FightAttackBtnMove = 0x3a9c;
        public static int ESystem_FightUILongPress = 0x3a9d;
        public static int ESystem_FightExtraActHelper = 0x3a9e;
        public static int ESystem_NewHandClickTipsCloseProcess = 0x3aa8;
        public static int ESystem_NewHandNextFightNotes = 0x3aa9;
        public static int ELoop_SystemNewHandUpdate = 0x4e22;
        public static int ELoop_SystemActHelpUpdate = 0x4e2f;
        public static int ELoop_SystemFightUpdatePKWarning = 0x61a9;
        public static int ELoop_SystemFightUI_GoUpdate = 0x61aa;
    }

    public class GameUtils
    {
        public static int DefaultMaskA = -1048577;
        public const string ColorWhite = "ffffff";
        public static int DefaultMaskB = -100787713;
        public const uint MaxItemSlots = 6;
        public const int MaxLevelHint = 0x15;
        public const string ColorGreen = "00ff00";
        public const string ColorBlue = "00bfff";
        public const string ColorYellow = "ff8800";
        /// <summary>
        /// The index into this array is the element number: 0 maps to "invalid" and 1 to 5 map to
        /// the remaining names.
        /// </summary>
        public static string[] ElementNames = new string[] { "invalid", "fire", "water", "wind", "light", "dark" };
        public const int ActionTypeAttack = 8;
        public const int ActionTypeDefend = 9;
        public const int ActionTypeSkill = 20;
        public const int ActionTypeItem = 11;
        public const int ActionTypeEscape = 10;
        public const int ActionTypeWait = 5;

        /// <summary>
        /// Guards both ends of the array, so -1 and 6 both return "invalid" and never throw.
        /// </summary>
        public static string GetElementName(int element)
        {
            if ((element >= 0) && (element < ElementNames.Length))
            {
                return ElementNames[element];
            }
            return "invalid";
        }

        /// <summary>
        /// Builds a lookup key from the raw number, so element 2 becomes "eText_ElementName_2";
        /// unlike GetElementName there is no range check, and any value is passed through to
        /// Client.Instance.GetString.
        /// </summary>
        public static string GetElementText(ushort element)
        {
            string key = string.Format("eText_ElementName_{0}", element);
            return Client.Instance.GetString(key);
        }

        /// <summary>
        /// Uses even-odd ray casting: it walks every edge, counts crossings of a horizontal ray
        /// going left from (x, y), and each crossing flips the result. The first count entries of
        /// xs and ys are the vertices in order.
        /// </summary>
        public static bool IsPointInPolygon(int count, float[] xs, float[] ys, float x, float y)
        {
            bool flag = false;
            int index = 0;
            int num2 = count - 1;
            while (index < count)
            {
                // An edge counts when one end is strictly below y and the other is at or above it,
                // and its crossing x is left of the point. The straddle test makes the two y
                // values differ, so the division never has a zero divisor. Traced on the square
                // (0,0),(2,0),(2,2),(0,2) with point (1,1): only the left edge crosses at x=0, so
                // the result is true.
                if (((((ys[index] < y) && (ys[num2] >= y)) || ((ys[num2] < y) && (ys[index] >= y))) && ((xs[index] <= x) || (xs[num2] <= x))) && ((xs[index] + (((y - ys[index]) / (ys[num2] - ys[index])) * (xs[num2] - xs[index]))) < x))
                {
                    flag = !flag;
                }
                // Moves num2 to the vertex just visited. Because num2 starts at count-1, the first
                // edge checked is the closing edge from the last vertex to the first.
                num2 = index++;
            }
            return flag;
        }

        public static string TrimName(string name, int maxBytes, int maxLength)
        {
            return TrimName(name, maxBytes, maxLength, true);
        }

        /// <summary>
        /// A null or empty name comes back unchanged. Otherwise, when bFilter is set, every square
        /// and angle bracket becomes '*'. The string then loses its last character until its UTF-8
        /// size is strictly below maxBytes and its length is at most maxLength.
        /// </summary>
        public static string TrimName(string name, int maxBytes, int maxLength, bool bFilter)
        {
            string str = name;
            if (!string.IsNullOrEmpty(str))
            {
                if (bFilter)
                {
                    str = str.Replace("[", "*");
                    str = str.Replace("]", "*");
                    str = str.Replace("<", "*");
                    str = str.Replace(">", "*");
                }
                // The byte test uses >=, so a name whose size exactly equals maxBytes is still
                // shortened. With the defaults of 24 bytes and 16 characters, a 20-letter ASCII
                // name ends at 16 letters, and eight 3-byte characters (24 bytes) end at seven.
                while ((Encoding.UTF8.GetBytes(str).Length >= maxBytes) || (str.Length > maxLength))
                {
                    str = str.Substring(0, str.Length - 1);
                }
            }
            return str;
        }

        /// <summary>
        /// Applies the default limits of 0x18 (24) bytes and 0x10 (16) characters.
        /// </summary>
        public static string TrimName(string name, bool bFilter)
        {
            return TrimName(name, 0x18, 0x10, bFilter);
        }

        public static string TrimName(string name)
        {
            return TrimName(name, true);
        }
    }
}
