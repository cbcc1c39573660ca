/*
 * Gathers assorted helpers behind GameUtility, a lazily created shared instance, and
 * UIScriptHelper, a static class of batch UI calls. Many of the methods are one-line wrappers over
 * casts, unsigned arithmetic, string formatting and Unity calls, so callers get the plain C#
 * behaviour described at each method. GameUtility's only stored state is the offset table, and
 * InitCircular6x6Point2 must run before that list is read. Other methods read global managers
 * (Client, UIManager, CrashManager, PlayerHeadManager, ScriptInstanceState) and forward to them.
 * The two follow methods project a character position through a game camera and then through the
 * UI camera to place a head-info widget.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using Game;
using Game.UI;
using Game.UI.UICommon;
using UnityEngine;
using System.IO;


public class GameUtility
{ 
    /// <summary>
    /// Backing field for Instance; stays null until the first read of Instance.
    /// </summary>
    private static GameUtility Instance_ = null;
    public static GameUtility Instance
    {
        // Creates the object on the first read and returns that same object on every later read.
        get
        {
            if (Instance_ == null)
                Instance_ = new GameUtility();
            return Instance_;
        }
    }

    /// <summary>
    /// Grid offsets around an origin. The list stays empty until InitCircular6x6Point2 fills it.
    /// </summary>
    public List<Int2> m_Circular6x6 = new List<Int2>();

    public void InitCircular6x6Point2()
    {
        // Clearing first means that repeated calls rebuild the same 48 entries instead of
        // appending duplicates.
        m_Circular6x6.Clear();
        // Entries are grouped by Chebyshev distance from the origin: 0 here, then 1, 2 and 3 in
        // the blocks below. Code that walks the list in index order therefore visits nearer cells
        // first.
        m_Circular6x6.Add( new Int2(0, 0));
        // The distance-1 block runs counterclockwise from (1,0) through (1,1), (0,1) and on to
        // (1,-1).
        m_Circular6x6.Add(new Int2(1, 0));
        m_Circular6x6.Add(new Int2(1, 1));
        m_Circular6x6.Add(new Int2(0, 1));
        m_Circular6x6.Add(new Int2(-1, 1));
        m_Circular6x6.Add(new Int2(-1, 0));
        m_Circular6x6.Add(new Int2(-1, -1));
        m_Circular6x6.Add(new Int2(0, -1));
        m_Circular6x6.Add(new Int2(1, -1));

        // The distance-2 block starts at (0,-2), runs along y = -2 to x = 2, goes up x = 2, back
        // along y = 2, and ends at (-1,-2).
        m_Circular6x6.Add(new Int2(0, -2));
        m_Circular6x6.Add(new Int2(1, -2));
        m_Circular6x6.Add(new Int2(2, -2));
        m_Circular6x6.Add(new Int2(2, -1));
        m_Circular6x6.Add(new Int2(2, 0));
        m_Circular6x6.Add(new Int2(2, 1));
        m_Circular6x6.Add(new Int2(2, 2));
        m_Circular6x6.Add(new Int2(1, 2));
        m_Circular6x6.Add(new Int2(0, 2));
        m_Circular6x6.Add(new Int2(-1, 2));
        m_Circular6x6.Add(new Int2(-2, 2));
        m_Circular6x6.Add(new Int2(-2, 1));
        m_Circular6x6.Add(new Int2(-2, 0));
        m_Circular6x6.Add(new Int2(-2, -1));
        m_Circular6x6.Add(new Int2(-2, -2));
        m_Circular6x6.Add(new Int2(-1, -2));

        // The distance-3 block is added edge by edge: the bottom row first, then the right column,
        // the top row and the left column.
        m_Circular6x6.Add(new Int2(-3, -3));
        m_Circular6x6.Add(new Int2(-2, -3));
        m_Circular6x6.Add(new Int2(-1, -3));
        m_Circular6x6.Add(new Int2(0, -3));
        m_Circular6x6.Add(new Int2(1, -3));
        m_Circular6x6.Add(new Int2(2, -3));
        m_Circular6x6.Add(new Int2(3, -2));
        m_Circular6x6.Add(new Int2(3, -1));
        m_Circular6x6.Add(new Int2(3, 0));
        m_Circular6x6.Add(new Int2(3, 1));
        m_Circular6x6.Add(new Int2(3, 2));
        m_Circular6x6.Add(new Int2(3, 3));

        m_Circular6x6.Add(new Int2(-3, 3));
        m_Circular6x6.Add(new Int2(-2, 3));
        m_Circular6x6.Add(new Int2(-1, 3));
        m_Circular6x6.Add(new Int2(0, 3));
        m_Circular6x6.Add(new Int2(1, 3));
        m_Circular6x6.Add(new Int2(2, 3));

        m_Circular6x6.Add(new Int2(-3, -2));
        m_Circular6x6.Add(new Int2(-3, -1));
        m_Circular6x6.Add(new Int2(-3, 0));
        m_Circular6x6.Add(new Int2(-3, 1));
        m_Circular6x6.Add(new Int2(-3, 2));
    }

    public char GetStringIndex(string info, int index)
    {
        // Throws IndexOutOfRangeException when index is negative or not less than info.Length.
        return info[index];
    }
    // 适应低端机型
    public bool ProcessRenderLevel ( ){
        
        // Returns true for every device; the method does no detection.
        return true;
    }
    public bool IsIphone4Low()
    {
        // The check depends on the numeric order of Unity's iPhoneGeneration enum. Any generation
        // whose value is below iPad2Gen counts as low.
        iPhoneGeneration g = iPhone.generation;
        if( (int)g < (int)iPhoneGeneration.iPad2Gen)
        {
            return true;
        }

        return false;
    }

    public bool IsIphone4sLow()
    {
        // Same ordering test as IsIphone4Low, with a higher cutoff at iPad3Gen, so every device
        // that IsIphone4Low flags is also flagged here.
        iPhoneGeneration g = iPhone.generation;
        if ((int)g < (int)iPhoneGeneration.iPad3Gen)
        {
            return true;
        }

        return false;
    }

    public int Modulo(int s1, int s2)
    {
        // C# % keeps the sign of the dividend: Modulo(-7, 3) is -1, not 2. When s2 is zero it
        // throws DivideByZeroException.
        return s1 % s2;
    }

    public double Round(float s1, int digit)
    {
        // The float is widened to double before rounding, and midpoints round to even:
        // Round(0.125f, 2) gives 0.12, and Round(2.5f, 0) gives 2.
        return System.Math.Round( s1, digit);
    }

    public short ToShort(UInt16 sValue)
    {
        // In the default unchecked context the 16 bits are reinterpreted, so 65535 becomes -1 and
        // 32768 becomes -32768.
        return (short)sValue;
    }

    public GameObject InstantiateObject(GameObject temp)
    {
        GameObject obj = UnityEngine.Object.Instantiate(temp) as GameObject;
        return obj;
    }

    /// <summary>
    /// Returns the first '|' field of each ';' entry as a uint. The loop stops one entry short, so
    /// the piece after the last ';' is never read: "5|a;7|b;" yields [5, 7], but "5|a;7|b" yields
    /// only [5]. UInt32.Parse throws on non-numeric or negative fields.
    /// </summary>
    public List<uint> SplitStringForActDrop(string info)
    {
        List<uint> subid = new List<uint>();
        string[] items = info.Split(';');
        for (int i = 0; i < items.Length - 1; i++)
        {
            string item = items[i];
            var str = item.Split('|');
            var item0 =str[0];
            subid.Add(UInt32.Parse(item0));
        }
        return subid;
    }
    /// <summary>
    /// Reads "id|count" pairs separated by ';'. Any entry that does not split into exactly two
    /// fields is skipped, so "3|10;;4|2|x;9|1" yields (3,10) and (9,1). UInt32.Parse still throws
    /// when a two-field entry is not numeric.
    /// </summary>
    public List<ItemCountStruct> SplitStringForFirstPay(string info)
    {
        List<ItemCountStruct> subid = new List<ItemCountStruct>();
        string[] items = info.Split(';');
        for (int i = 0; i < items.Length; i++)
        {
            string item = items[i];
            var str = item.Split('|');
            if (str.Length == 2)
            {
                ItemCountStruct itemStruct = new ItemCountStruct();
                itemStruct.Id = (uint)UInt32.Parse(str[0]);
                itemStruct.Count = (uint)UInt32.Parse(str[1]);
                subid.Add(itemStruct);
            }
        }
        return subid;
    }


   
    /// <summary>
    /// 根据分割符把字符串分割为List
    /// </summary>
    public List<string> SplitString(string info, char separator)
    {
        // Empty pieces are kept, so "a,,b" with ',' gives three items, the middle one empty.
        string[] items = info.Split(separator);
        return items.ToList();
    }

    public int ToInt(UInt16 sValue)
    {
        // Widening conversion; the result is always in 0..65535.
        return sValue;
    }

    public sbyte ToSByte(UInt16 sValue)
    {
        // Only the low 8 bits survive in an unchecked cast: 200 becomes -56, and 300 becomes 44.
        return (sbyte)sValue;
    }

    public UInt16 AddFloatToUShort(float a, UInt16 b)
    {
        // a + b is computed as a float and the cast truncates toward zero: 1.7f + 3 gives 4.
        return (UInt16)(a + b);
    }
    public UInt16 Add(UInt16 a, UInt16 b)
    {
        // The sum is computed as an int and then cut to 16 bits: 65535 + 2 gives 1.
        return (UInt16)(a + b);
    }
    public UInt32 Subtract(UInt32 a, UInt32 b)
    {
        // Wraps instead of going negative: 3 - 5 gives 4294967294.
        return (UInt32)(a - b);
    }
    public UInt16 Subtract(UInt16 a, UInt16 b)
    {
        // The int difference is cut to 16 bits: 3 - 5 gives 65534.
        return (UInt16)(a - b);
    }
    /// <summary>
    /// The text Client returns for key a is used as a composite format string, with b filling {0}.
    /// string.Format throws FormatException if that text names a placeholder index beyond the
    /// arguments supplied. The overloads below differ only in how many arguments they pass.
    /// </summary>
    public string GetString(string a, object b)
    {
        return string.Format(Client.Instance.GetString(a), b);
    }

    public string GetString(string a, object b, object c)
    {
        return string.Format(Client.Instance.GetString(a), b, c);
    }

    public string GetString(string a, object b, object c, object d)
    {
        return string.Format(Client.Instance.GetString(a), b, c, d);
    }

    public string GetString(string a, object b, object c, object d, object e)
    {
        return string.Format(Client.Instance.GetString(a), b, c, d, e);
    }

    public string GetString(string a, object b, object c, object d, object e, object f)
    {
        return string.Format(Client.Instance.GetString(a), b, c, d, e, f);
    }

    public string GetString(string a, object b, object c, object d, object e, object f, object g)
    {
        return string.Format(Client.Instance.GetString(a), b, c, d, e, f, g);
    }
    /// <summary>
    /// 随机数
    /// </summary>
    public int GetRandom(int nMin, int nMax)
    {
        // Unity's int overload excludes the maximum: GetRandom(0, 3) returns 0, 1 or 2. When nMin
        // equals nMax it returns nMin.
        return UnityEngine.Random.Range(nMin, nMax);
    }


    public void AddFightCollider(GameObject go)
    {
        // The existence check keeps this method from stacking a second FightCollider on the same
        // object.
        if (go.GetComponent<FightCollider>() == null)
            go.AddComponent<FightCollider>();
    }
    public void SetRBodyVelocity(GameObject go, Vector3 vVelocity)
    {
        // Does nothing when the object has no Rigidbody. Otherwise it logs every call before
        // setting the velocity.
        Rigidbody rb = go.GetComponent<Rigidbody>();
        if (rb != null)
        {
            Debug.Log("SetRBodyVelocity");
            rb.velocity = vVelocity;
        }

    }


    public void RemoveFightCollider(GameObject go)
    {
        // Only the first FightCollider that GetComponent returns is removed. Unity's Destroy takes
        // effect at the end of the current frame, not immediately.
        FightCollider FC = go.GetComponent<FightCollider>();

        if (FC != null)
        {
            UnityEngine.GameObject.Destroy(FC);
        }
    }

    /// <summary>
    /// 获取玩家自己的头像
    /// </summary>
    public void WWWPlayImage(string image, WanderingCharacter player, bool bRefreshUI)
    {
        // Forwards unchanged; the download and any UI refresh are handled by PlayerHeadManager.
        PlayerHeadManager.Instance.TakePlayerImage(image, player , bRefreshUI);
    }

    /// <summary>
    /// WWW下载玩家装备头像
    /// </summary>
    public void WWWLiveImage(string image , uint uRoomID)
    {
        // Forwards unchanged, keyed by room id instead of by character.
        PlayerHeadManager.Instance.TakeLiveImage(image, uRoomID);
    }
    /// <summary>
    /// 保存unity中的二进制到文件头像文件
    /// </summary>
    public void SaveHeadBufferToFile(uint roleID, uint uCrc, byte[] buffer, bool bPlayer)
    {
        // Player heads and "live" heads use separate folders. For example, roleID 42, uCrc 7 and
        // bPlayer false give "playerimage/live42/7.bundle".
        string type = "";
        if (bPlayer == false)
        {
            type = "live";
        }
        string path = string.Format("playerimage/{0}{1}/{2}.bundle", type, roleID, uCrc);
        string canWritepath = AssetBundleManager.GetWritePath(path);
        // The crc in the file name acts as a cache key. If a file for this crc already exists,
        // nothing is deleted or written.
        if (!System.IO.File.Exists(canWritepath)) 
        {
            //保存新的头像前 先把旧的头像文件删除
            //旧的头像文件名和新的头像名是不一样的 所以不能保存后删除 
            string directoryPath = string.Format("playerimage/{0}{1}", type, roleID);
            string sDirectoryPath = AssetBundleManager.GetWritePath(directoryPath);

            if (Directory.Exists(sDirectoryPath))
            {
                // Directory.GetFiles lists only files directly in this folder; subfolders are left
                // alone.
                string[] files = Directory.GetFiles(sDirectoryPath);
                for (int i = 0; i < files.Length; i++)
                {
                    if (File.Exists(files[i]))
                    {
                        File.Delete(files[i]);
                    }
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(sDirectoryPath);
            }

            //保存新的头像下来
            using (System.IO.FileStream binarystream = new FileStream(canWritepath, System.IO.FileMode.CreateNew))
            {
                binarystream.Write(buffer, 0, buffer.Length);
                binarystream.Close();
            }
        }

    }

    /// <summary>
    /// check ui Type
    /// </summary>
    public IXUIObject CheckUIType(Transform trans , string type)
    {
        // Returns null when trans is null. Otherwise the XUIObjectBase component is returned only
        // if its runtime type implements an interface with the given name, for example
        // "IXUILabel".
        if (trans != null)
        {
            IXUIObject iVal = trans.GetComponent<XUIObjectBase>();
            if (iVal.GetType().GetInterface(type) != null)
            {
                return iVal;
            }
        }
        return null;
    }
    /// <summary>
    /// check iXUIObject Type
    /// </summary>
    public bool CheckUIType(IXUIObject iXUIObject, string type)
    {
        // Type.GetInterface matches the name case-sensitively against the implemented interfaces.
        return iXUIObject.GetType().GetInterface(type) != null;
    }

    /// <summary>
    /// Turns face tokens of the form &lt;#NN&gt;, where NN is exactly two digits, into the
    /// localized DlgChatMain_ChatFaceFormat text, with {0} as the two digits and {1} as the text
    /// after '&gt;'. Every other fragment is copied back with its '&lt;' restored. Example:
    /// "hi&lt;#05&gt;there" gives "hi" plus Format(fmt, "05", "there"). Text without any '&lt;' is
    /// returned unchanged.
    /// </summary>
    public string ParseChatFace(string rawText)
    {
        string text = rawText;

        string[] arrFormat = rawText.Split(new char[] { '<' });
        if (arrFormat.Count() > 1)
        {
            text = string.Empty;
            bool bFirstPiece = true;
            foreach (var item in arrFormat)
            {
                // The first piece comes before any '<', so only later pieces lost one to Split.
                if (bFirstPiece || item.IndexOf(">") == -1)
                {
                    text += bFirstPiece ? item : "<" + item;
                    bFirstPiece = false;
                    continue;
                }

                string strFormat = item.Insert(0, "<");
                // After the '<' is reinserted, '>' at index 4 means exactly '<', '#' and two
                // characters came before it. Longer tags such as "<#123>" therefore pass through
                // as plain text.
                if (strFormat.IndexOf(">") != 4)
                {
                    text += strFormat;
                    continue;
                }

                string strprefix = strFormat.Substring(1, 1);
                if (strprefix != "#")
                {
                    text += strFormat;
                    continue;
                }

                string strNum = strFormat.Substring(2, 2);
                bool isNumber = char.IsNumber(strNum, 0);
                if (isNumber == true && char.IsNumber(strNum, 1) == true)
                {
                    // Going through an int and "D2" gives back the same two digits, so "07" stays
                    // "07".
                    int iNum = Convert.ToInt32(strNum);
                    string strMsg = strFormat.Substring(5);
                    text += string.Format(Client.Instance.GetString("DlgChatMain_ChatFaceFormat"), iNum.ToString("D2"), strMsg);
                }
                else
                {
                    text += strFormat;
                }
            }
        }

        return text;

    }

    public DateTime ConvertDateTime(int year, int month, int day, int hour, int minute, int second)
    {
        // Throws ArgumentOutOfRangeException for an impossible date such as month 13 or February
        // 30.
        DateTime dt = new DateTime(year, month, day, hour, minute, second);
        return dt;
    }
    
    /// <summary>
    /// Places a head-info widget over a character and is meant to be called repeatedly. The widget
    /// is hidden when the character has no object, or when the object's local x is -1000 or less.
    /// Otherwise its active state follows HeadInfoActive, and positioning continues even when it is
    /// inactive.
    /// </summary>
    public void UIObjectFollowCharacter(CharacterBase player, IXUIListItem obj, bool bSmooth ,bool bTop)
    {
        GameObject pList = obj.gameObject;
        if (player.Object == null)
        {
            if (pList != null)
            {
                pList.SetActive(false);
            }
            return;
        }

        if (pList == null)
        {
            return;
        }

      

        if (player.Object.transform.localPosition.x <= -1000)
        {
            pList.SetActive(false);
            return;
        }

        pList.SetActive(player.HeadInfoActive);

        if (Game.Common.Singleton<Game.UIManager>.singleton.UICamera == null)
            return;

      

        Vector3 vPos = player.Pos;
        // The bottom anchor sits 15% of the height below Pos, and the top anchor sits 1.5 heights
        // above it, both along y.
        vPos.y -= player.Height * 0.15f;

        Vector3 vPosTop = player.Pos;
        vPosTop.y += player.Height * 1.5f;

        // Conversion runs from world to screen with the main camera, then from screen to UI-world
        // with the UI camera, so the widget appears over the character on screen.
        Vector3 vScreenPos = UnityEngine.Camera.main.WorldToScreenPoint(vPos);
        Vector3 vWorldPos = Game.Common.Singleton<Game.UIManager>.singleton.UICamera.ScreenToWorldPoint(vScreenPos);

        if (obj != null)
        {
            if (bTop == true)
            {
                vScreenPos = UnityEngine.Camera.main.WorldToScreenPoint(vPosTop);
                Vector3 vWorldPos2 = Game.Common.Singleton<Game.UIManager>.singleton.UICamera.ScreenToWorldPoint(vScreenPos);
                Vector3 vPreWorldPos = pList.transform.position;
                vPreWorldPos.z = 0;
                // With smoothing, each call moves 70% of the remaining distance: a widget at x 0
                // with a target of 10 goes to 7, then 9.1. The previous z is zeroed before the
                // lerp.
                pList.transform.position = bSmooth ? (Vector3.Lerp(vPreWorldPos, vWorldPos2, 0.7f)) : vWorldPos2;

                Vector3 vLocalPos = pList.transform.localPosition;
                vLocalPos.z = 0;
                // Flooring local x and y snaps the widget to whole local units after the move, and
                // z is forced to 0.
                vLocalPos.x = Mathf.FloorToInt(vLocalPos.x);
                vLocalPos.y = Mathf.FloorToInt(vLocalPos.y);
                pList.transform.localPosition = vLocalPos;
            }
            else
            {
                Vector3 vPreWorldPos = pList.transform.position;
                vPreWorldPos.z = 0;
                pList.transform.position = bSmooth ? (Vector3.Lerp(vPreWorldPos, vWorldPos, 0.7f)) : vWorldPos;

                Vector3 vLocalPos = pList.transform.localPosition;
                vLocalPos.z = 0;
                vLocalPos.x = Mathf.FloorToInt(vLocalPos.x);
                vLocalPos.y = Mathf.FloorToInt(vLocalPos.y);
                pList.transform.localPosition = vLocalPos;
            }
        }
    }

    /// <summary>
    /// Same placement as UIObjectFollowCharacter, with three differences: it projects through
    /// CrashManager's camera, it offsets along z instead of y, and it returns without hiding
    /// anything when the fighter has no object.
    /// </summary>
    public void UIObjectFollowClashCharacter(ClashFighter player, IXUIListItem obj, bool bSmooth ,bool bTop )
    {
        GameObject pList = obj.gameObject;
        if (player.Object == null || pList == null )
        {
            return;
        }


        if (player.Object.transform.localPosition.x <= -1000)
        {
            pList.SetActive(false);
            return;
        }

        pList.SetActive(player.HeadInfoActive);

      
        if (Game.Common.Singleton<Game.UIManager>.singleton.UICamera == null)
            return;
        if ( Game.CrashManager.Instance.GetCamera() == null )
            return;

        Vector3 vPos = player.transformPos;
        vPos.z -= player.Height * 0.15f;

        Vector3 vPosTop = player.transformPos;
        // The top anchor scales with the fighter: Height 2 and Scale 1.5 lift it by 1.5 along z.
        // The bottom anchor ignores Scale.
        vPosTop.z += player.Height / 2f * player.Scale;



        if (obj != null)
        {
            if (bTop == true)
            {
                Vector3 vScreenPos = Game.CrashManager.Instance.GetCamera().WorldToScreenPoint(vPosTop);
                Vector3 vWorldPos2 = Game.Common.Singleton<Game.UIManager>.singleton.UICamera.ScreenToWorldPoint(vScreenPos);
                Vector3 vPreWorldPos = pList.transform.position;
                vPreWorldPos.z = 0;
                pList.transform.position = bSmooth ? (Vector3.Lerp(vPreWorldPos, vWorldPos2, 0.7f)) : vWorldPos2;

                Vector3 vLocalPos = pList.transform.localPosition;
                vLocalPos.z = 0;
                vLocalPos.x = Mathf.FloorToInt(vLocalPos.x);
                vLocalPos.y = Mathf.FloorToInt(vLocalPos.y);
                pList.transform.localPosition = vLocalPos;
            }
            else
            {
                Vector3 vScreenPos = Game.CrashManager.Instance.GetCamera().WorldToScreenPoint(vPos);
                Vector3 vWorldPos = Game.Common.Singleton<Game.UIManager>.singleton.UICamera.ScreenToWorldPoint(vScreenPos);
                Vector3 vPreWorldPos = pList.transform.position;
                vPreWorldPos.z = 0;
                pList.transform.position = bSmooth ? (Vector3.Lerp(vPreWorldPos, vWorldPos, 0.7f)) : vWorldPos;

                Vector3 vLocalPos = pList.transform.localPosition;
                vLocalPos.z = 0;
                vLocalPos.x = Mathf.FloorToInt(vLocalPos.x);
                vLocalPos.y = Mathf.FloorToInt(vLocalPos.y);
                pList.transform.localPosition = vLocalPos;
            }
        }
    }


    public long TryParseLong(string strTime)
    {
        // Returns 0 both for "0" and for text that is not a number, so callers cannot tell the two
        // apart. Parsing uses the current culture.
        long lValue = 0; ;
        if (Int64.TryParse(strTime, out lValue))
        {
            return lValue;
        }
        return 0;
    }

    public DateTime TryParseDateTime(string strTime)
    {
        DateTime t;
        t = new DateTime(0);
        // When parsing fails, TryParse writes DateTime.MinValue, which is the same value as new
        // DateTime(0). The pre-assignment therefore does not change the result.
        if (DateTime.TryParse(strTime, out t))
        {
            return t;
        }

        return t;
    }

    public int DivRem(int a, int b)
    {
        int c = -1;
        // Only the remainder is returned, the same as a % b: DivRem(7, 3) is 1 and DivRem(-7, 3)
        // is -1. When b is zero it throws DivideByZeroException.
        System.Math.DivRem(a, b, out c);
        return c;
    }
    public string GetSkillDesc(DataSkill selectSkill, uint curSkillLevel)
    {
        // Converts a 1-based level into the number of upgrades applied. Level 3 gives 2, and both
        // 0 and 1 give 0.
        uint skillLevelVal = curSkillLevel;
        if (skillLevelVal != 0)
            skillLevelVal--;

        XDebug.Log("GetSkillDesc " + selectSkill.SkillID + "  " + curSkillLevel);

        string desc = selectSkill.GetDesc(); 
        // The multiplier becomes a whole percentage, truncated toward zero, so 0.905 shows as 90.
        int rate = (int)(selectSkill.DamageRate * 100);
        desc = desc.Replace("DamageRate", rate.ToString());	// 释放者攻击力的倍率伤害(90.000%植物伤害)
        // Example: level 3 with DmgLvUp 4 and DamageAdd 5 gives 2 * 4 + 5 = 13.
        int damageadd = (int)(skillLevelVal * selectSkill.DmgLvUp) + selectSkill.DamageAdd;
        desc = desc.Replace("DamageAdd", damageadd.ToString());	// 每次涂色附加的伤害值(9植物伤害)  
        float statusdamage = selectSkill.StatusDamage + skillLevelVal * selectSkill.StatusDamageUp;
        XDebug.Log("StatusDamage " + selectSkill.StatusDamage + "  StatusDamageUp " + selectSkill.StatusDamageUp);
        // "F1" always shows one decimal place, so 10 becomes "10.0".
        desc = desc.Replace("StatusDamage", statusdamage.ToString("F1")); // 药水技能时候的伤害 (10.0干重力)
        // Replace works on plain substrings. Each placeholder name is replaced wherever it occurs
        // in the text, including inside longer words.
        desc = desc.Replace("DamagePlusRate", selectSkill.DamagePlusRate.ToString());	// 释放者攻击力的倍率伤害(90.000%植物伤害)

        return desc;
    }

    public void CallFunction(string scriptname, string funcName, int paramID)
    {
        // Passes the static parameter type alongside the value; the int, bool and string overloads
        // differ only in the type sent.
        ScriptInstanceState.Instance.CallFunction(scriptname, funcName, typeof(int), paramID);
    }
     public void CallFunction(string scriptname, string funcName, bool paramID)
    {
        ScriptInstanceState.Instance.CallFunction(scriptname, funcName, typeof(bool), paramID);
    }
     public void CallFunction(string scriptname, string funcName, string paramID)
     {
         ScriptInstanceState.Instance.CallFunction(scriptname, funcName, typeof(string), paramID);
     }

    public void CallFunction2(string scriptname, string funcName, string paramID1, string paramID2)
    {
        // Two-argument form; both values are declared as string.
        ScriptInstanceState.Instance.CallFunction2(scriptname, funcName, typeof(string), paramID1,typeof(string),paramID2);
    }
}

/// <summary>
/// Static wrappers that apply one UI call to several objects, or send Unity messages by name. Every
/// object argument must be non-null. Calls run in argument order, so an exception part way through
/// leaves the earlier objects already changed.
/// </summary>
public static class UIScriptHelper
{
    public static void Script_SetDlgVisibleCheckNULL( string pDlgName , bool fVisable)
    {
        // The literal text "NULL" means "no dialog", so a caller can pass it to skip the call.
        if ("NULL" != pDlgName)
        {
            Game.Common.Singleton<Game.UIManager>.singleton.SetVisibleCheck( pDlgName , fVisable, "");
        }
    }

    public static void Script_HideAllUI( bool bOpen)
    {
        // Besides the camera check, toggles camera culling for the "HUD" and "UI Character"
        // layers.
        Game.Common.Singleton<Game.UIManager>.singleton.EnabelCheckCamera(bOpen);
        Game.Common.Singleton<Game.UIManager>.singleton.CullingMask(LayerMask.NameToLayer("HUD"), bOpen);
        Game.Common.Singleton<Game.UIManager>.singleton.CullingMask(LayerMask.NameToLayer("UI Character"), bOpen);
    }

    public static void Script_SetObjectVisible( IXUIObject obj, IXUIObject obj1, IXUIObject obj2, IXUIObject obj3, bool fVisable)
    {
        obj.SetVisible( fVisable );
        obj1.SetVisible(fVisable);
        obj2.SetVisible(fVisable);
        obj3.SetVisible(fVisable);
    }

    public static void Script_SetObjectVisible(IXUIObject obj, IXUIObject obj1, bool fVisable)
    {
        obj.SetVisible(fVisable);
        obj1.SetVisible(fVisable);
    }

    public static void Script_SetObjectVisibleCheck(IXUIObject obj, IXUIObject obj1, IXUIObject obj2, bool fVisable)
    {
        obj.SetVisibleCheck(fVisable);
        obj1.SetVisibleCheck(fVisable);
        obj2.SetVisibleCheck(fVisable);
    }

    public static void Script_SetObjectVisibleCheck(IXUIObject obj, IXUIObject obj1, IXUIObject obj2, IXUIObject obj3, bool fVisable)
    {
        obj.SetVisibleCheck(fVisable);
        obj1.SetVisibleCheck(fVisable);
        obj2.SetVisibleCheck(fVisable);
        obj3.SetVisibleCheck(fVisable);
    }

    public static void Script_SetObjectVisibleCheck(IXUIObject obj, IXUIObject obj1, bool fVisable)
    {
        obj.SetVisibleCheck(fVisable);
        obj1.SetVisibleCheck(fVisable);
    }

    public static void Script_SetObjectVisible(IXUIObject obj, IXUIObject obj1, IXUIObject obj2, bool fVisable)
    {
        obj.SetVisible(fVisable);
        obj1.SetVisible(fVisable);
        obj2.SetVisible(fVisable);
    }

    public static void Script_SetText(IXUILabel obj, IXUILabel obj1, IXUILabel obj2, IXUILabel obj3, string name)
    {
        obj.SetText(name);
        obj1.SetText(name);
        obj2.SetText(name);
        obj3.SetText(name);
    }

    public static void Script_SetObjectHide(IXUIObject obj, IXUIObject obj1, IXUIObject obj2, IXUIObject obj3, bool fVisable)
    {
        // The flag is passed to SetHide unchanged despite its name.
        obj.SetHide(fVisable);
        obj1.SetHide(fVisable);
        obj2.SetHide(fVisable);
        obj3.SetHide(fVisable);
    }

    public static void Script_SetObjectHide(IXUIObject obj, IXUIObject obj1, IXUIObject obj2, bool fVisable)
    {
        obj.SetHide(fVisable);
        obj1.SetHide(fVisable);
        obj2.SetHide(fVisable);
      
    }

    public static void Script_GameObjectSendMsg(string ObjName, string strFunction, string strArg)
    { 
        // GameObject.Find searches by name among active objects only. When nothing matches, the
        // message is silently skipped.
        var obj = GameObject.Find(ObjName);
        if (obj)
        {
            obj.SendMessage(strFunction, strArg);
        }
    } 

    public static void Script_GameObjectSendMsg(string ObjName, string strFunction, string[] strArg)
    {
        var obj = GameObject.Find(ObjName);
        if (obj)
        {
            // The whole array reaches the receiver as its single argument.
            obj.SendMessage(strFunction, strArg);
        }
    }

    public static void Script_SendMsgOnPress(IXUIObject obj, bool bVal)
    {
        // Calls any OnPress(bool) handler on the object's components, as if input had reached it.
        // With SendMessage's default option, Unity logs an error if no component handles the
        // message.
        obj.gameObject.SendMessage("OnPress", bVal);
    }
    public static void Script_SendMsgOnClick(IXUIObject obj)
    {
        obj.gameObject.SendMessage("OnClick");
    }
    public static void Script_SendMsgOnButtonClick(IXUIObject obj)
    {
        obj.gameObject.SendMessage("OnButtonClick");
    }
    public static void Script_SendMsgOnDrag(IXUIObject obj)
    {
        obj.gameObject.SendMessage("OnDrag");
    }
    public static void Script_SetObjectHide(IXUIObject obj, IXUIObject obj1, bool fVisable)
    {
        obj.SetHide(fVisable);
        obj1.SetHide(fVisable);
    }
}
