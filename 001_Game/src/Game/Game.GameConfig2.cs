/*
 * Loads the game's global settings from a local XML file into one shared GameConfig2 object. Init
 * reads each direct child tagged "element" of the root and passes its id and value to
 * ParseSetting. ParseSetting converts known ids into typed properties and stores any other id as
 * raw text, which GetRawSetting returns later. Other code should call Init before it reads these
 * properties. Until Init finds a file, numbers are 0, strings and lists are null, and
 * Check512MDevice is true.
 */
namespace Game
{
    using System;
    using System.IO;
    using System.Globalization;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Security;
    using System.Security.Cryptography;
    using Mono.Xml;
    using SecurityParser = Mono.Xml.SecurityParser;
    using SecurityElement = System.Security.SecurityElement;

    /// <summary>
    /// 游戏全局配置
    /// </summary>
    sealed class GameConfig2
    {
        // --------------------------------------------------------------
        // DEFINES
        // --------------------------------------------------------------
        private const           String ConfigPath   = "config/gameconfig.xml";

        /// <summary>
        /// Instance
        /// </summary>
        private static readonly GameConfig2  instance = new GameConfig2();

        /// <summary>
        /// The object is created once when the type is first used, and the private constructor
        /// prevents any other copy.
        /// </summary>
        public static GameConfig2 Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// 接受任务音效ID
        /// </summary>
        public int AcceptableTaskEffectId
        { get; private set; }
        /// <summary>
        /// 附件邮件图标
        /// </summary>
        public string AccessoryMailIcon
        { get; private set; }
        /// <summary>
        /// iPad版App Store ID
        /// </summary>
        public int AppStoreAppIdForPadVersion
        { get; private set; }
        /// <summary>
        /// iPhone版App Store ID
        /// </summary>
        public int AppStoreAppIdForPhoneVersion
        { get; private set; }
        /// <summary>
        /// 徽章1
        /// </summary>
        public string Badge1
        { get; private set; }
        /// <summary>
        /// 徽章2
        /// </summary>
        public string Badge2
        { get; private set; }
        /// <summary>
        /// 徽章3
        /// </summary>
        public string Badge3
        { get; private set; }
        /// <summary>
        /// 徽章4
        /// </summary>
        public string Badge4
        { get; private set; }
        /// <summary>
        /// 首充时间开启
        /// </summary>
        private DateTime fareStart = new DateTime();
        /// <summary>
        /// 首充结束时间
        /// </summary>
        private DateTime fareEnd = new DateTime();
        /// <summary>
        /// 小于512M显存设备是否开启后处理效果
        /// </summary>
        public bool Check512MDevice
        { get; private set; }
        /// <summary>
        /// 排行每日评论任务ID
        /// </summary>
        public int CommentTask
        { get; private set; }
        /// <summary>
        /// 公用邮件图标
        /// </summary>
        public string CommonMailIcon
        { get; private set; }
        /// <summary>
        /// 最大并发数
        /// </summary>
        public int ConcurrentMaxCount
        { get; private set; }
        /// <summary>
        /// 奖励弹TIPS多久
        /// </summary>
        public float DelayToShowAward
        { get; private set; }
        /// <summary>
        /// 延迟多久显示评分
        /// </summary>
        public float DelayToShowRating
        { get; private set; }
        /// <summary>
        /// 任务完成的音效ID
        /// </summary>
        public int FinishedTaskEffectId
        { get; private set; }
        /// <summary>
        /// 是否请求登录
        /// </summary>
        public bool IsLoginRequested
        { get; set; }
        /// <summary>
        /// 是否需要更新
        /// </summary>
        public bool IsUpdateRequired
        { get; set; }
        /// <summary>
        /// 登录方式配置
        /// </summary>
        public int LoginDir
        { get; private set; }
        /// <summary>
        /// 附加文本
        /// </summary>
        public string ExtraText
        { get; set; }
        /// <summary>
        /// 付费邮件图标
        /// </summary>
        public string PayMailIcon
        { get; private set; }
        /// <summary>
        /// 心跳监测时间
        /// </summary>
        public float PeriodToPing
        { get; private set; }
        /// <summary>
        /// 心跳次数
        /// </summary>
        public int PingCount
        { get; private set; }
        /// <summary>
        /// 心跳间隔
        /// </summary>
        public float PingInterval
        { get; private set; }
        /// <summary>
        /// 奖励展示宠物ID
        /// </summary>
        public uint PrizeShowPetId
        { get; private set; }
        /// <summary>
        /// 邮件已经阅读状态的图标变灰度
        /// </summary>
        public float ReadMailAlpha
        { get; private set; }
        /// <summary>
        /// 重新连接多少次
        /// </summary>
        public float ReconnectCount
        { get; private set; }
        /// <summary>
        /// 每次重新连接间隔
        /// </summary>
        public float ReconnectPeriod
        { get; private set; }
        /// <summary>
        /// 提示框增量尺寸
        /// </summary>
        public UnityEngine.Vector2 TipIncrementSize
        { get; private set; }
        /// <summary>
        /// 宽度是否一致
        /// </summary>
        public bool TipSameWidth
        { get; private set; }
        /// <summary>
        /// 充值天数显示
        /// </summary>
        public int RechargeResetValue3
        { get; private set; }
        /// <summary>
        /// 充值天数添加计数
        /// </summary>
        public int RechargeResetValue2
        { get; private set; }
        /// <summary>
        /// 充值重置时间
        /// </summary>
        public int RechargeResetValue1
        { get; private set; }
        /// <summary>
        /// 全明星基本等级系数
        /// </summary>
        public List<int> SoulLevelMulti0
        { get; private set; }
        /// <summary>
        /// 全明星进阶等级系数
        /// </summary>
        public List<int> SoulLevelMulti1
        { get; private set; }
        /// <summary>
        /// 全明星星级系数
        /// </summary>
        public List<int> SoulLevelMulti2
        { get; private set; }
        /// <summary>
        /// 任务失效音效
        /// </summary>
        public int UnAcceptableTaskEffectId
        { get; private set; }

        /// <summary>
        /// 未完成任务音效
        /// </summary>
        public int UnFinishTaskEffectId
        { get; private set; }

        /// <summary>
        /// 是否已初始化
        /// </summary>
        public bool IsInitialized
        { get; set; }
        /// <summary>
        /// Default Constructor
        /// </summary>
        private GameConfig2()
        {
        }

        /// <summary>
        /// 说明：取出未解析的配置值
        /// </summary>
        /// <param name="id">配置id</param>
        /// <returns>对应文本/没有的话为空</returns>
        public string GetRawSetting(string id)
        {
            string text = string.Empty;
            // Only ids that matched no case in ParseSetting are stored here, so a known id such as
            // "LoginDir" returns an empty string even when it was configured.
            if (this.rawSettings.TryGetValue(id, out text))
            {
                return text;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            // This flag is set before the file is checked, so it reads true even when no file
            // exists or parsing stops on an exception.
            IsInitialized = true;
            IsLoginRequested = false;
            IsUpdateRequired = false;
            // This default holds unless the file contains a Check512MDevice entry.
            Check512MDevice = true;
            // Only the raw map is cleared. Typed properties keep the values from an earlier Init
            // when the new file lacks their keys.
            rawSettings.Clear();

            // A missing file ends Init quietly, and the properties keep their defaults or earlier
            // values.
            string path = AssetBundleManager.GetLocalPath(GameConfig2.ConfigPath);
            if (!File.Exists(path))
            {
                return;
            }

            string content;
            // The reader is disposed before parsing, so the file is not held open while the XML is
            // processed.
            using (StreamReader stream = File.OpenText(path))
            {
                content = stream.ReadToEnd();
            }
            // An empty file ends Init the same way a missing one does.
            if (content.Length == 0) return;

            SecurityParser xml = new SecurityParser();
            xml.LoadXml(content.ToString());

            SecurityElement root = xml.ToXml();
            if (null == root) return;

            // Only direct children of the root are examined. A typical entry is <element
            // id="PingCount" value="3"/>, and nested or differently tagged nodes are ignored.
            foreach (SecurityElement ele in root.Children)
            {
                if (ele.Tag != "element")
                {
                    continue;
                }

                string id = ele.Attribute("id");
                string value = ele.Attribute("value");
                // Attribute returns null for a missing attribute.
                // Elements with a missing or empty id or value are skipped.
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // Parse
                ParseSetting(id, value);
            }
        }

        /// <summary>
        /// Maps each unrecognised id to its raw text. A repeated id overwrites the earlier value,
        /// and Init clears the map at its start.
        /// </summary>
        private Dictionary<string, string> rawSettings = new Dictionary<string, string>();

        // ---------------------------------------------------------------- // 
        // Private methods
        // ---------------------------------------------------------------- // 
        private void ParseSetting(string id, string value)
        {
            // Ids match by exact, case-sensitive text, and a repeated id keeps its last value. A
            // malformed value makes the conversion throw, the exception leaves Init, and the
            // remaining elements are never applied.
            switch (id)
            {
                case "AcceptableTaskEffectId":
                    // Floats are parsed with the invariant culture, so decimal points do not depend
                    // on device locale; dates still use the current culture.
                    AcceptableTaskEffectId = Convert.ToInt32(value);
                    break;

                case "FinishedTaskEffectId":
                    // Convert.ToInt32 accepts only integer text with optional surrounding spaces.
                    // It throws FormatException for "1.5" and OverflowException above the int
                    // range.
                    FinishedTaskEffectId = Convert.ToInt32(value);
                    break;

                case "UnFinishTaskEffectId":
                    UnFinishTaskEffectId = Convert.ToInt32(value);
                    break;

                case "UnAcceptableTaskEffectId":
                    UnAcceptableTaskEffectId = Convert.ToInt32(value);
                    break;

                case "LoginDir":
                    LoginDir = Convert.ToInt32(value);
                    break;

                case "ReconnectPeriod":
                    // Because the invariant culture is used, "1.5" becomes 1.5 on any device
                    // locale. The double result is then narrowed to float.
                    ReconnectPeriod = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                case "ReconnectCount":
                    // The text must be an integer even though the property is a float: "3" gives
                    // 3.0f, while "3.5" throws.
                    ReconnectCount = Convert.ToInt32(value);
                    break;

                case "PeriodToPing":
                    PeriodToPing = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                // The key is matched as "PingInteval", spelled exactly this way. An entry written
                // as "PingInterval" matches no case and ends up in rawSettings instead.
                case "PingInteval":
                    PingInterval = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                case "PingCount":
                    PingCount = Convert.ToInt32(value);
                    break;

                case "TipIncrementSize":
                    // Split does not trim, but float.Parse tolerates surrounding spaces, so "10,
                    // 20" becomes (10, 20).
                    string[] tips = value.Split(new char[] { ',' });
                    // Any count other than two, such as "10" or "1,2,3", leaves TipIncrementSize
                    // unchanged.
                    if (tips.Length == 2)
                    {
                        TipIncrementSize = new Vector2(float.Parse(tips[0], CultureInfo.InvariantCulture), float.Parse(tips[1], CultureInfo.InvariantCulture));
                    }
                    break;

                case "TipSameWidth":
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, and numeric
                    // text such as "1" throws.
                    TipSameWidth = Convert.ToBoolean(value);
                    break;

                case "DelayToShowRating":
                    DelayToShowRating = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                case "DelayToShowAward":
                    DelayToShowAward = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                case "ConcurrentMaxCount":
                    ConcurrentMaxCount = Convert.ToInt32(value);
                    break;

                case "PayMailIcon":
                    // Icon names are stored exactly as written, with no lookup or checking.
                    PayMailIcon = value;
                    break;

                case "CommonMailIcon":
                    CommonMailIcon = value;
                    break;

                case "AccessoryMailIcon":
                    AccessoryMailIcon = value;
                    break;

                case "ReadMailAlpha":
                    ReadMailAlpha = (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    break;

                case "Badge1":
                    Badge1 = value;
                    break;

                case "Badge2":
                    Badge2 = value;
                    break;

                case "Badge3":
                    Badge3 = value;
                    break;

                case "Badge4":
                    Badge4 = value;
                    break;

                case "SoulLevelMulti0":
                    // 全明星基础等级
                    string[] soulLevals = value.Split(new char[] { ',' });
                    List<int> temp = new List<int>();
                    for (int i = 0; i < soulLevals.Length; ++i)
                    {
                        temp.Add(Convert.ToInt32(soulLevals[i]));
                    }
                    SoulLevelMulti0 = temp;
                    break;

                case "SoulLevelMulti1":
                    // 全明星进阶等级
                    string[] soulQualitys = value.Split(new char[] { ',' });
                    // This parses the same way as SoulLevelMulti0, producing a new list for the
                    // advanced-level factors.
                    List<int> temp1 = new List<int>();
                    for (int i = 0; i < soulQualitys.Length; ++i)
                    {
                        temp1.Add(Convert.ToInt32(soulQualitys[i]));
                    }
                    SoulLevelMulti1 = temp1;
                    break;

                case "SoulLevelMulti2":
                    // 全明星星级
                    string[] soulStars = value.Split(new char[] { ',' });
                    // This parses the same way again, producing a new list for the star factors.
                    List<int> temp2 = new List<int>();
                    for (int i = 0; i < soulStars.Length; ++i)
                    {
                        temp2.Add(Convert.ToInt32(soulStars[i]));
                    }
                    SoulLevelMulti2 = temp2;
                    break;

                case "RechargeResetTime":
                    // 充值重置时间
                    string[] resetTimes = value.Split(new char[] { ',' });
                    // The text must have exactly three items: "5,1,7" sets Value1=5, Value2=1 and
                    // Value3=7, and any other count leaves all three unchanged.
                    if (resetTimes.Length == 3)
                    {
                        RechargeResetValue1 = Convert.ToInt32(resetTimes[0]); // 充值重置时间
                        RechargeResetValue2 = Convert.ToInt32(resetTimes[1]); // 充值天数添加计数
                        RechargeResetValue3 = Convert.ToInt32(resetTimes[2]); // 充值天数显示
                    }
                    break;

                // The key ends in "ID" while the property ends in "Id". Convert.ToUInt32 throws
                // OverflowException for negative text such as "-1".
                case "PrizeShowPetID":
                    PrizeShowPetId = Convert.ToUInt32(value);
                    break;

                case "AppStoreAppIdForPhoneVersion":
                    AppStoreAppIdForPhoneVersion = Convert.ToInt32(value);
                    break;

                case "AppStoreAppIdForPadVersion":
                    AppStoreAppIdForPadVersion = Convert.ToInt32(value);
                    break;

                case "FareStart":
                    // DateTime.Parse reads the text using the current culture and throws
                    // FormatException for text it cannot read.
                    fareStart = DateTime.Parse(value);
                    break;

                case "FareEnd":
                    fareEnd = DateTime.Parse(value);
                    break;

                case "CommentTask":
                    CommentTask = Convert.ToInt32(value);
                    break;

                case "Check512MDevice":
                    // Only a positive number enables the flag: "2" gives true, while "0" or "-1"
                    // gives false.
                    int num = Convert.ToInt32(value);
                    if (num > 0)
                    {
                        Check512MDevice = true;
                    }
                    else
                    {
                        Check512MDevice = false;
                    }
                    break;

                default:
                    // The indexer assignment makes a repeated unknown id overwrite its earlier
                    // text instead of throwing.
                    this.rawSettings[id] = value;
                    break;
            }
        }
    }
}
