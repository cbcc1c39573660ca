/*
 * Holds the player's client preferences in one instance, pushes some of them into other managers
 * as they are set, and stores them as an XML list of id/value elements under the writable config
 * path. LoadUserConfig fills the fields from that file and then applies sound volume and the
 * quality level. SaveUserConfig rewrites the whole file from the current fields. The city camera
 * setters, SetPushSystem and SetCustomString save at once, while most other setters only change
 * memory and wait for a later save. Quality levels 0 to 2 map to Unity QualitySettings plus
 * outline and particle flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

using UnityEngine;

using Game.Platform;
using Game.Common;
using Game.Data;

namespace Game
{
    public class UserSettings
    {
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(UserSettings));
        /// <summary>
        /// Created during type initialization, so the constructor runs before the first use of
        /// Instance. TextManager, EntityManager and EffectManager must be usable by then, because
        /// the constructor calls into all three.
        /// </summary>
        private static readonly UserSettings instance = new UserSettings();
        public static UserSettings Instance
        {
            get
            {
                return instance;
            }
        }

        public const int DefaultMaxEffectNum = 100;
        public const int DefaultMaxPushSlots = 10;
        private const int CustomStringCount = 5;

        private float cityCameraDistance = 0.0f;
        /// <summary>
        /// Each assignment rewrites the whole config file, and so does the CityCameraHeight setter.
        /// </summary>
        public float CityCameraDistance { 
            get
            {
                return cityCameraDistance;
            }
            set
            {
                cityCameraDistance = value;
                SaveUserConfig();
            }
        }

        private float cityCameraHeight = 0.0f;
        public float CityCameraHeight
        {
            get 
            {
                return cityCameraHeight;
            }
            set 
            {
                cityCameraHeight = value;
                SaveUserConfig();
            }
        }

        private float fightCameraDistance = 0.0f;
        /// <summary>
        /// Setting this does not save. The value reaches the file only with the next save started
        /// elsewhere.
        /// </summary>
        public float FightCameraDistance 
        {
            get
            {
                return fightCameraDistance;
            }
            set 
            {
                fightCameraDistance = value;
            }
        }

        private string udid = string.Empty;

        /// <summary>
        /// Sized literally to five entries. Load and save loop over customStrings.Length, so the
        /// ids written are customstring0 to customstring4.
        /// </summary>
        private string[] customStrings = new string[5];
        /// <summary>
        /// Returns the array itself, so element writes by callers change the settings without
        /// saving. SetCustomString does save.
        /// </summary>
        public string[] CustomStrings { get { return customStrings; } }

        private bool showCharacter = true;
        public bool ShowCharacter { get { return showCharacter; } set { showCharacter = value; } }
        private bool showPlayerName = true;

        private bool hideHeadInfo = false;
        public bool HideHeadInfo
        {
            get
            {
                return hideHeadInfo;
            }
            set
            {
                hideHeadInfo = value;
            }
        }

        /// <summary>
        /// SaveUserConfig does not write these particle fields or ParticelPart. SetUseQuailtyLevel
        /// sets the two flags.
        /// </summary>
        public bool m_HideParticle = false;
        public bool m_HideEffectParticle = false;

        public float m_fParticelPart = 1.0f;

        public float ParticelPart { get { return m_fParticelPart; } set { m_fParticelPart = value; } }

        private bool m_bCharacterOutline = false;
        public bool CharacterOutline { 
            get{ return m_bCharacterOutline; }
            // The field is stored before ProcessOutline runs, so the outline pass sees the new
            // value.
            set { m_bCharacterOutline = value; EntityManager.Instance.ProcessOutline(); }
        }

        // 出生随机坐标
        public Vector2 vPlayerPos = Vector2.zero;

        private bool isSetChatBubble = false; // 气泡
        public bool IsSetChatBubble { get { return isSetChatBubble; } set { isSetChatBubble = value; } }

        private int maxEffectNum = DefaultMaxEffectNum;
        public int MaxEffectNum { get { return maxEffectNum; } set { maxEffectNum = value; } }

        private bool muteMusic = false;
        public bool MuteMusic { get { return muteMusic; } set { muteMusic = value; } }

        private bool muteSound = false;
        public bool MuteSound { get { return muteSound; } set { muteSound = value; } }

        private bool autoPlayVoice = true;
        public bool AutoPlayVoice { get { return autoPlayVoice; } set { autoPlayVoice = value; } }

        public void ProcessSound()
        {
            // Only MuteSound is applied here, as full or zero volume. MuteMusic is not read.
            if (MuteSound) Common.Singleton<UIManager>.singleton.uiTool.SetSoundVolume(0.0f);
            else Common.Singleton<UIManager>.singleton.uiTool.SetSoundVolume(1.0f);
        }

        private bool noEffect = false;
        public bool NoEffect
        {
            get
            {
                return noEffect;
            }
            set
            {
                noEffect = value;
                // True maps to CastMode.None and false to CastMode.Normal, applied at once on
                // every assignment, including during construction and load.
                EffectManager.Instance.State = noEffect ? EffectManager.CastMode.None : EffectManager.CastMode.Normal;
            }
        }

        public bool ShowPlayerName
        {
            get { return showPlayerName; }
            set
            {
                showPlayerName = value;
            }
        }

        private int operationType = 0;
        public int OperationType { get { return operationType; } set { operationType = value; } }
        public enum InteractionType : int
        {
            Bar = 0x1,
            Click = 0x2,
        }

        public string UDID
        {
            get
            {
                // On iPhone the id is fetched once, kept in udid and saved, so later reads and
                // later launches use the stored copy.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (string.IsNullOrEmpty(udid) || udid == "")
                    {
                        udid = Game.Platform.Interface.Instance.GetUDID();
                        SaveUserConfig();
                    }

                    return udid;
                }

                // On other platforms every read asks the platform interface again, and the udid
                // field keeps whatever was loaded.
                return Game.Platform.Interface.Instance.GetUDID();
            }
        }

        private bool battleShowMiss = true;
        public bool BattleShowMiss { get { return battleShowMiss; } set { battleShowMiss = value; } }

        private bool hideOtherPlayers = false;
        public bool HideOtherPlayers { get { return hideOtherPlayers; } set { hideOtherPlayers = value; } }

        private int maxPlayerNumber = 20;
        public int MaxPlayerNumber { get { return maxPlayerNumber; } set { maxPlayerNumber = value; } }

        /// <summary>
        /// Does not read the config file. LoadUserConfig must be called to replace these defaults.
        /// </summary>
        private UserSettings()
        {
            MuteMusic = false;
            MuteSound = false;
            AutoPlayVoice = true;
            MaxPlayerNumber = 20;
            HideOtherPlayers = false;
            BattleShowMiss = true;
            HideHeadInfo = false;
            // Goes through the property, so EntityManager.ProcessOutline already runs during
            // construction.
            CharacterOutline = true;
            MaxEffectNum = DefaultMaxEffectNum;
            // With both flags OR-ed onto 0 the default is 3 (1 | 2).
            OperationType |= (int)InteractionType.Bar; //启用摇杆操作
            OperationType |= (int)InteractionType.Click;//启用点击操作
            NoEffect = false;

            for (int i = 0; i < customStrings.Length; i++)
            {
                // Defaults come from localized strings keyed CustomString0 to CustomString4.
                // Non-empty saved values replace them on load.
                customStrings[i] = TextManager.Instance.GetLocalString( string.Format("CustomString{0}", i) );
            }
        }

        //一些相互冲突的设置可以在这里判断.QualitySettings
        public bool IsFullyEnabled()
        {
            // True only when all five hide and mute flags are on. MaxPlayerNumber, quality and
            // effect count are not checked.
            return HideHeadInfo && HideOtherPlayers && NoEffect && MuteMusic && MuteSound;
        }

        public bool IsDefaultState()
        {
            // Requires MaxPlayerNumber == 20, the value the constructor sets.
            return !HideHeadInfo && !HideOtherPlayers && !NoEffect && MaxPlayerNumber == 20 && !MuteMusic && !MuteSound;
        }

        //外部已经设置了此值
        public int  m_nQualityLevel     = 2;
        /// <summary>
        /// -1 means no recommendation. When it is 0 or more and the player is entering the world
        /// for the first time, it replaces whatever level the caller passes.
        /// </summary>
        public int FirstStartRecommendLevel = -1;
        /// <summary>
        /// Levels 0, 1 and 2 each apply a full preset. Any other value is stored in m_nQualityLevel
        /// but changes nothing else. Example: level 0 disables anisotropic filtering, uses two bone
        /// weights, turns outlines off and sets m_HideParticle; level 2 forces anisotropic
        /// filtering, uses four bones and turns outlines on.
        /// </summary>
        public void SetUseQuailtyLevel(int nLevel, bool bAllSet)
        {
            if (FirstStartRecommendLevel > -1 && Data.UserHistory.Instance.bFirstEnterWorld)
            {
                nLevel = FirstStartRecommendLevel;
            }

            m_nQualityLevel = nLevel;
            if ( 0 == m_nQualityLevel)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                QualitySettings.blendWeights = BlendWeights.TwoBones;

                // Writes the field directly rather than the CharacterOutline property, then calls
                // ProcessOutline once at the end of the block.
                Instance.m_bCharacterOutline = false;
                Instance.m_HideParticle = true;
                Instance.m_HideEffectParticle = false;
                EntityManager.Instance.CloseAllParticle(false);
                EntityManager.Instance.ProcessOutline();
            } 
            if (1 == m_nQualityLevel)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                QualitySettings.blendWeights = BlendWeights.FourBones;

                Instance.m_bCharacterOutline = false;
                Instance.m_HideParticle = false;
                Instance.m_HideEffectParticle = false;
                EntityManager.Instance.CloseAllParticle(true);
                EntityManager.Instance.ProcessOutline();
            }
            if (2 == m_nQualityLevel)
            {
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
                QualitySettings.blendWeights = BlendWeights.FourBones;

                Instance.m_bCharacterOutline = true;
                Instance.m_HideParticle = false;
                Instance.m_HideEffectParticle = false;
                EntityManager.Instance.CloseAllParticle(true);
                EntityManager.Instance.ProcessOutline();
            }
        }

        /// <summary>
        /// Relative path, resolved by AssetBundleManager to the writable or local location.
        /// </summary>
        private const string ConfigPath = "config/user/userconfig.xml";
        /// <summary>
        /// Prefers the writable copy; falls back to the path from GetLocalPath and silently keeps defaults
        /// if neither file exists or it is empty.
        /// </summary>
        public void LoadUserConfig()
        {
            string path = AssetBundleManager.GetWritePath(ConfigPath);
            if (!File.Exists(path))
            {
                path = AssetBundleManager.GetLocalPath(ConfigPath);
                if (!File.Exists(path))
                {
                    return;
                }
            }

            // Reads the whole file before parsing. This method has no try block, so a read, parse
            // or conversion error reaches the caller.
            StreamReader file = File.OpenText(path);
            string xml = file.ReadToEnd();
            file.Close();
            if (xml.Length == 0) return;

            Mono.Xml.SecurityParser securityParser = new Mono.Xml.SecurityParser();
            securityParser.LoadXml(xml.ToString());
            System.Security.SecurityElement rootElement = securityParser.ToXml();
            if (rootElement == null) return;

            foreach (System.Security.SecurityElement subElement in rootElement.Children)
            {
                // Only children tagged element are read. Each needs an id attribute, because id is
                // used below without a null check.
                if (subElement.Tag == "element")
                {
                    string id = subElement.Attribute("id");
                    string value = subElement.Attribute("value");

                    // The suffix after the prefix is the push type. Example: id pushsystem3 with
                    // value 1 stores PushSystem[3] = 1. An empty value skips the entry.
                    if (id.IndexOf("pushsystem") == 0)
                    {
                        uint type = System.Convert.ToUInt32( id.Substring("pushsystem".Length) );
                        if (type >= 0 && value != "")
                        {
                            int state = int.Parse(value);
                            // The first entry for a type wins, and later duplicates in the same
                            // file are ignored.
                            if (!PushSystem.ContainsKey(type))
                            {
                                PushSystem.Add(type, state);
                            }
                        }

                        continue;
                    }

                    if (id.IndexOf("customstring") == 0)
                    {
                        // Example: customstring2 with a non-empty value replaces slot 2. Indexes
                        // outside 0 to 4 are skipped.
                        int index = System.Convert.ToInt32(id.Substring("customstring".Length));
                        if (index >= 0 && index < customStrings.Length && value != "")
                        {
                            customStrings[index] = value;
                        }

                        continue;
                    }

                    // Matching is case-sensitive, and the camera keys are mixed case exactly as
                    // SaveUserConfig writes them. Unknown ids are skipped.
                    switch (id)
                    {
                        case "mutemusic":
                            // Flags written as 1 or 0 are read back with ToInt32, so any nonzero
                            // number counts as true.
                            MuteMusic = System.Convert.ToInt32(value) != 0;
                            break;
                        case "mutesound":
                            MuteSound = System.Convert.ToInt32(value) != 0;
                            break;
                        case "autoplayvoice":
                            AutoPlayVoice = System.Convert.ToInt32(value) != 0;
                            break;
                        case "maxplayernumber":
                            MaxPlayerNumber = System.Convert.ToInt32(value);
                            break;
                        case "unvisibleplayer":
                            HideOtherPlayers = System.Convert.ToInt32(value) != 0;
                            break;
                        case "battleshowmiss":
                            BattleShowMiss = System.Convert.ToInt32(value) != 0;
                            break;
                        case "hideheadinfo":
                            HideHeadInfo = System.Convert.ToUInt32(value) != 0;
                            break;
                        case "operationtype":
                            OperationType = System.Convert.ToInt32(value);
                            break;
                        case "maxeffectnum":
                            MaxEffectNum = System.Convert.ToInt32(value);
                            break;
                        case "issetchatbubble":
                            // This flag and noeffect are saved with bool.ToString and read with
                            // ToBoolean, which accepts True or False in any case but not 1 or 0.
                            IsSetChatBubble = System.Convert.ToBoolean(value);
                            break;
                        case "noeffect":
                            NoEffect = System.Convert.ToBoolean(value);
                            break;
                        case "mestery":
                            // Restores the value that the iPhone branch of UDID caches.
                            udid = value;
                            break;
                        case "qualitylevel":
                            // Only stored here. The SetUseQuailtyLevel call at the end applies it.
                            m_nQualityLevel = System.Convert.ToInt32(value);
                            break;
                        case "CityCameraDistance":
                            // Camera values go to the backing fields, not the properties, because
                            // the city camera setters call SaveUserConfig and would rewrite the
                            // file in the middle of the load.
                            cityCameraDistance = Convert.ToSingle(value);
                            break;
                        case "FightCameraDistance":
                            fightCameraDistance = Convert.ToSingle(value);
                            break;
                        case "CityCameraHeight":
                            cityCameraHeight = Convert.ToSingle(value);
                            break;
                        case "playerposx":
                            // The stored z coordinate lands in the vector's y component.
                            // SaveUserConfig writes it back under playerposz.
                            vPlayerPos.x = Convert.ToSingle(value);
                            break;
                        case "playerposz":
                            vPlayerPos.y = Convert.ToSingle(value);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Reached only when a non-empty file was parsed. The early returns above skip applying
            // sound and quality, which leaves the constructor's state in place.
            ProcessSound();
            // FirstStartRecommendLevel can still replace the loaded level inside this call.
            SetUseQuailtyLevel(m_nQualityLevel, true);
        }

        public void HandleMessage(Game.Startup.NetMessage message)
        {
            if (message == null) return;
        }

        /// <summary>
        /// Rewrites the whole file each call; any exception is only logged. The file is opened
        /// only after the content has been built.
        /// </summary>
        public void SaveUserConfig()
        {
            // Directory creation sits outside the try block, so a failure there reaches the
            // caller.
            string path = AssetBundleManager.GetWritePath(ConfigPath);
            string dirPath = Path.GetDirectoryName(path);

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            try
            {
                System.Security.SecurityElement rootElement = new System.Security.SecurityElement("root");

                System.Security.SecurityElement mutemusic = new System.Security.SecurityElement("element");
                mutemusic.AddAttribute("id", "mutemusic");
                // Most flags are written as 1 or 0, matching the ToInt32 parse on load.
                mutemusic.AddAttribute("value", MuteMusic ? 1.ToString() : 0.ToString());
                rootElement.AddChild(mutemusic);

                System.Security.SecurityElement mutesound = new System.Security.SecurityElement("element");
                mutesound.AddAttribute("id", "mutesound");
                mutesound.AddAttribute("value", MuteSound ? 1.ToString() : 0.ToString());
                rootElement.AddChild(mutesound);

                System.Security.SecurityElement maxplayernumber = new System.Security.SecurityElement("element");
                maxplayernumber.AddAttribute("id", "maxplayernumber");
                maxplayernumber.AddAttribute("value", MaxPlayerNumber.ToString());
                rootElement.AddChild(maxplayernumber);

                System.Security.SecurityElement unvisibleplayer = new System.Security.SecurityElement("element");
                unvisibleplayer.AddAttribute("id", "unvisibleplayer");
                unvisibleplayer.AddAttribute("value", HideOtherPlayers ? 1.ToString() : 0.ToString());
                rootElement.AddChild(unvisibleplayer);

                System.Security.SecurityElement hideheadinfo = new System.Security.SecurityElement("element");
                hideheadinfo.AddAttribute("id", "hideheadinfo");
                hideheadinfo.AddAttribute("value", HideHeadInfo ? 1.ToString() : 0.ToString());
                rootElement.AddChild(hideheadinfo);

                System.Security.SecurityElement operationtype = new System.Security.SecurityElement("element");
                operationtype.AddAttribute("id", "operationtype");
                operationtype.AddAttribute("value", OperationType.ToString());
                rootElement.AddChild(operationtype);

                System.Security.SecurityElement maxeffectnum = new System.Security.SecurityElement("element");
                maxeffectnum.AddAttribute("id", "maxeffectnum");
                maxeffectnum.AddAttribute("value", MaxEffectNum.ToString());
                rootElement.AddChild(maxeffectnum);

                System.Security.SecurityElement qualitylevel = new System.Security.SecurityElement("element");
                qualitylevel.AddAttribute("id", "qualitylevel");
                qualitylevel.AddAttribute("value", m_nQualityLevel.ToString());
                rootElement.AddChild(qualitylevel);

                System.Security.SecurityElement issetchatbubble = new System.Security.SecurityElement("element");
                issetchatbubble.AddAttribute("id", "issetchatbubble");
                // Written as True or False, matching the ToBoolean parse on load.
                issetchatbubble.AddAttribute("value", IsSetChatBubble.ToString());
                rootElement.AddChild(issetchatbubble);

                System.Security.SecurityElement noeffect = new System.Security.SecurityElement("element");
                noeffect.AddAttribute("id", "noeffect");
                noeffect.AddAttribute("value", NoEffect.ToString());
                rootElement.AddChild(noeffect);

                System.Security.SecurityElement mestery = new System.Security.SecurityElement("element");
                mestery.AddAttribute("id", "mestery");
                mestery.AddAttribute("value", udid.ToString());
                rootElement.AddChild(mestery);

                System.Security.SecurityElement CityCameraDistance = new System.Security.SecurityElement("element");
                CityCameraDistance.AddAttribute("id", "CityCameraDistance");
                CityCameraDistance.AddAttribute("value", cityCameraDistance.ToString());
                rootElement.AddChild(CityCameraDistance);

                System.Security.SecurityElement FightCameraDistance = new System.Security.SecurityElement("element");
                FightCameraDistance.AddAttribute("id", "FightCameraDistance");
                FightCameraDistance.AddAttribute("value", fightCameraDistance.ToString());
                rootElement.AddChild(FightCameraDistance);

                System.Security.SecurityElement CityCameraHeight = new System.Security.SecurityElement("element");
                CityCameraHeight.AddAttribute("id", "CityCameraHeight");
                // this. is needed because the local SecurityElement shares the property's name.
                // The same holds for BattleShowMiss and AutoPlayVoice below.
                CityCameraHeight.AddAttribute("value", this.CityCameraHeight.ToString());
                rootElement.AddChild(CityCameraHeight);

                System.Security.SecurityElement PlayerPosX = new System.Security.SecurityElement("element");
                PlayerPosX.AddAttribute("id", "playerposx");
                PlayerPosX.AddAttribute("value", vPlayerPos.x.ToString());
                rootElement.AddChild(PlayerPosX);

                System.Security.SecurityElement PlayerPosZ = new System.Security.SecurityElement("element");
                PlayerPosZ.AddAttribute("id", "playerposz");
                PlayerPosZ.AddAttribute("value", vPlayerPos.y.ToString());
                rootElement.AddChild(PlayerPosZ);

                System.Security.SecurityElement BattleShowMiss = new System.Security.SecurityElement("element");
                BattleShowMiss.AddAttribute("id", "battleshowmiss");
                BattleShowMiss.AddAttribute("value", this.BattleShowMiss ? 1.ToString() : 0.ToString());
                rootElement.AddChild(BattleShowMiss);

                System.Security.SecurityElement AutoPlayVoice = new System.Security.SecurityElement("element");
                AutoPlayVoice.AddAttribute("id", "autoplayvoice");
                AutoPlayVoice.AddAttribute("value", this.AutoPlayVoice ? 1.ToString() : 0.ToString());
                rootElement.AddChild(AutoPlayVoice);

                // Every push type held in memory is written, including types that were only loaded
                // from the file.
                foreach (KeyValuePair<uint, int> kvp in PushSystem)
                {
                    System.Security.SecurityElement pushsystem = new System.Security.SecurityElement("element");
                    pushsystem.AddAttribute("id", string.Format("pushsystem{0}", kvp.Key));
                    pushsystem.AddAttribute("value", kvp.Value.ToString());
                    rootElement.AddChild(pushsystem);
                }

                for (int i = 0; i < customStrings.Length; ++i)
                {
                    System.Security.SecurityElement customstring = new System.Security.SecurityElement("element");
                    customstring.AddAttribute("id", string.Format("customstring{0}", i));
                    // SecurityElement.AddAttribute throws ArgumentException for values it treats
                    // as invalid, such as ones containing < or >. Such a throw lands in the catch
                    // below before the file is opened, so the old file stays as it was.
                    customstring.AddAttribute("value", customStrings[i]);
                    rootElement.AddChild(customstring);
                }

                string content = rootElement.ToString();
                using (StreamWriter outStream = new StreamWriter(path))
                {
                    outStream.Write(content);
                }
            }
            catch (Exception e)
            {
                XDebug.Log(e.Message);
            }
        }
        public void ResetSettings()
        {
        }

        public Dictionary<uint, int> PushSystem = new Dictionary<uint, int>();
        /// <summary>
        /// Types with no entry count as open, and only a stored 0 closes one. Example: with {5: 0,
        /// 7: 2}, types 5, 6 and 7 give false, true and true.
        /// </summary>
        public bool IsPushOpen(uint type)
        {
            if (PushSystem.ContainsKey(type))
            {
                if(PushSystem[type] == 0) return false ;
            }

            return true;
        }

        /// <summary>
        /// Adds or overwrites the state, then rewrites the whole file.
        /// </summary>
        public void SetPushSystem(uint type, int state)
        {
            if (PushSystem.ContainsKey(type))
            {
                PushSystem[type] = state;
            }
            else
            {
                PushSystem.Add(type, state);
            }
            SaveUserConfig();
        }

        /// <summary>
        /// Out-of-range indexes are ignored without saving. A valid index rewrites the whole file.
        /// </summary>
        public void SetCustomString(int index, string text)
        {
            if (index < 0 || index >= customStrings.Length)
            {
                return;
            }

            customStrings[index] = text;
            SaveUserConfig();
        }
    }

}
