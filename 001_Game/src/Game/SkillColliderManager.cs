/*
 * Holds collider data for skills and effects and uses it to detect hits during a fight.
 * SkillColliderManager is one shared instance with four tables: per-skill collider records loaded
 * from or saved to XML, per-animation collider points and cast positions read by LoadColliderDat,
 * and per-effect collider points and radii read by LoadEffectColliderDat. Lookups by frame clamp
 * the index into the stored range and return null or Vector3.zero when nothing is loaded, so the
 * loaders must run before a fight needs data. EffectCollider is created per effect: Init places a
 * helper GameObject at the attacker and copies the effect's radii, then each UpdateCollision call
 * reads the points for the current frame and calls OnColliderTrigger when a point crosses the
 * target's x position, which hands the hit to the attacker's AttackAction.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Collections.Generic;
using UnityEngine;
using Mono.Xml;

namespace Game
{
    /// <summary>
    /// Sealed, with one eager static instance; its tables live for the whole program and are only
    /// replaced by the loaders or the ColliderDatas setter.
    /// </summary>
    public sealed class SkillColliderManager
    {
        #region field/attribute defined 
        /// <summary>
        /// Skill collider records keyed by skill ID; filled by LoadData or LoadDataFromXml and
        /// grown on demand by GetSkillColliderData.
        /// </summary>
        private Dictionary<int, SkillColliderData> m_mapSkillColliderPool = new Dictionary<int, SkillColliderData>();
        /// <summary>
        /// Exposes the live dictionary, not a copy; assigning replaces the pool that every later
        /// lookup and SaveData uses.
        /// </summary>
        public Dictionary<int, SkillColliderData> ColliderDatas
        {
            get { return m_mapSkillColliderPool; }
            set { m_mapSkillColliderPool = value; }
        }
        /// <summary>
        /// Control name, then animation name, then one cast position per frame.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<Vector3>>> m_dicSkillCastPosition = new Dictionary<string, Dictionary<string, List<Vector3>>>();
        /// <summary>
        /// Control name, then animation name, then per frame a list of collider points.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<List<Vector3>>>> m_dicAnimCollider = new Dictionary<string, Dictionary<string, List<List<Vector3>>>>();
        /// <summary>
        /// Effect name, then per frame a list of collider points; EffectCollider pairs point n with
        /// radius n from the same effect's size list.
        /// </summary>
        private Dictionary<string, List<List<Vector3>>> m_dicEffectCollider = new Dictionary<string, List<List<Vector3>>>();
        /// <summary>
        /// Effect name to one radius per collider point, read right after that effect's frames.
        /// </summary>
        private Dictionary<string, List<float>> m_dicEffectColliderSize = new Dictionary<string, List<float>>();
        #endregion

        #region public static member method
        /// <summary>
        /// Created when the class is first used, so Instance never returns null.
        /// </summary>
        private static readonly SkillColliderManager m_instance = new SkillColliderManager();
        public static SkillColliderManager Instance
        {
            get
            {
                return m_instance;
            }
        }
        #endregion

        #region public member method
        // 通过技能编号获得collider
        public SkillColliderData GetSkillColliderData(int id)
        {
            // An ID that DataSkillManager has no skill for returns null, so no record is created
            // for it.
            if (DataSkillManager.GetInstance().GetDataBySkillID(id) == null)
            {
                return null;
            }
            if (m_mapSkillColliderPool.ContainsKey(id))
            {
                return m_mapSkillColliderPool[id];
            }
            else
            {
                // An unknown but valid ID gets an empty record holding only the ID, cached so
                // later calls return the same object.
                SkillColliderData data = new SkillColliderData();
                data.nSkillID = id;
                m_mapSkillColliderPool.Add(id, data);
                return m_mapSkillColliderPool[id];
            }
        }

        /// <summary>
        /// Clamps nFrame into the stored frames: with 5 frames, 9 gives frame 4 and -2 gives frame
        /// 0. Returns null for an unknown control or animation or an empty frame list; the list
        /// returned is the stored one, so changing it changes the table.
        /// </summary>
        public List<Vector3> GetColPos(string strControlName, string strAnimName, int nFrame)
        {
            if (m_dicAnimCollider.ContainsKey(strControlName))
            {
                if (m_dicAnimCollider[strControlName].ContainsKey(strAnimName))
                {
                    if (m_dicAnimCollider[strControlName][strAnimName].Count > 0)
                    {
                        int frame = Math.Max(0, Math.Min(m_dicAnimCollider[strControlName][strAnimName].Count - 1, nFrame));
                        return m_dicAnimCollider[strControlName][strAnimName][frame];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same clamping as GetColPos; a null name returns null instead of reaching ContainsKey,
        /// which would throw on null.
        /// </summary>
        public List<Vector3> GetEffectColPos(string strEffectName, int nFrame)
        {
            if (strEffectName != null && m_dicEffectCollider.ContainsKey(strEffectName))
            {
                if (m_dicEffectCollider[strEffectName].Count > 0)
                {
                    int frame = Math.Max(0, Math.Min(m_dicEffectCollider[strEffectName].Count - 1, nFrame));
                    return m_dicEffectCollider[strEffectName][frame];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the stored radius list itself, or null; EffectCollider.Init copies it before
        /// changing entries.
        /// </summary>
        public List<float> GetEffectColSize(string strEffectName)
        {
            if (strEffectName != null && m_dicEffectColliderSize.ContainsKey(strEffectName))
            {
                return m_dicEffectColliderSize[strEffectName];
            }
            return null;
        }
        /// <summary>
        /// Same lookup and clamping as GetColPos, but a missing entry yields Vector3.zero, so a
        /// caller cannot tell it from a real zero position.
        /// </summary>
        public Vector3 GetSkillCastPosition(string strControlName, string strAnimName, int nFrame)
        {
            if (m_dicSkillCastPosition.ContainsKey(strControlName))
            {
                if (m_dicSkillCastPosition[strControlName].ContainsKey(strAnimName))
                {
                    if (m_dicSkillCastPosition[strControlName][strAnimName].Count > 0)
                    {
                        int frame = Math.Max(0, Math.Min(m_dicSkillCastPosition[strControlName][strAnimName].Count - 1, nFrame));
                        return m_dicSkillCastPosition[strControlName][strAnimName][frame];
                    }
                }
            }
            return Vector3.zero;
        }
        public bool LoadColliderDat(string strPath)
        {
            try
            {
                // Each loader clears only its own tables (the effect tables are cleared by
                // LoadEffectColliderDat).
                m_dicSkillCastPosition.Clear();
                m_dicAnimCollider.Clear();

                // File layout: an int32 byte count, then that many bytes holding the data, read
                // whole into memory before parsing. A missing file throws FileNotFoundException,
                // an IOException, so the method returns false.
                Stream fstrmRead = new FileStream(strPath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fstrmRead);

                int nBufferLen = br.ReadInt32();
                // A short file gives a shorter buffer; the parse below then throws
                // EndOfStreamException, also an IOException, when it needs bytes past the end, and
                // the method returns false with the tables partly filled.
                byte[] buffer = br.ReadBytes(nBufferLen);
                fstrmRead.Close();
                MemoryStream mStream = new MemoryStream();
                BinaryReader mfstrmRead = new BinaryReader(mStream);
                mStream.Write(buffer, 0, buffer.Length);
                mStream.Seek(0, SeekOrigin.Begin);

                // First section: for each control, its name as a BinaryReader length-prefixed
                // string, an animation count, and per animation a frame count, then per frame a
                // point count and that many x, y, z floats.
                int nControlCount = mfstrmRead.ReadInt32();
                for (int i = 0; i < nControlCount; i++)
                {
                    string strControlName = mfstrmRead.ReadString();
                    int nAnimationCount = mfstrmRead.ReadInt32();
                    Dictionary<string, List<List<Vector3>>> dicNewControl = new Dictionary<string, List<List<Vector3>>>();
                    for (int j = 0; j < nAnimationCount; j++)
                    {
                        string strAnimationName = mfstrmRead.ReadString();
                        int nFrameCount = mfstrmRead.ReadInt32();
                        List<List<Vector3>> listPosition = new List<List<Vector3>>();
                        for (int k = 0; k < nFrameCount; k++)
                        {
                            int nPosCount = mfstrmRead.ReadInt32();
                            List<Vector3> listVector = new List<Vector3>();
                            for (int l = 0; l < nPosCount; l++)
                            {
                                Vector3 v = new Vector3();
                                v.x = mfstrmRead.ReadSingle();
                                v.y = mfstrmRead.ReadSingle();
                                v.z = mfstrmRead.ReadSingle();
                                listVector.Add(v);
                            }
                            listPosition.Add(listVector);
                        }
                        // A repeated animation or control name makes Add throw ArgumentException,
                        // which is not an IOException and so leaves this method uncaught.
                        dicNewControl.Add(strAnimationName, listPosition);
                    }
                    m_dicAnimCollider.Add(strControlName, dicNewControl);
                }

                // Second section: cast positions, laid out like the first but with exactly one x,
                // y, z per frame.
                int nSkillPositionCount = mfstrmRead.ReadInt32();
                for (int i = 0; i < nSkillPositionCount; i++)
                {
                    string strControlName = mfstrmRead.ReadString();
                    int nAnimationCount = mfstrmRead.ReadInt32();
                    Dictionary<string, List<Vector3>> dicNewControl = new Dictionary<string, List<Vector3>>();
                    for (int j = 0; j < nAnimationCount; j++)
                    {
                        string strAnimationName = mfstrmRead.ReadString();
                        int nFrameCount = mfstrmRead.ReadInt32();
                        List<Vector3> listVector = new List<Vector3>();
                        for (int k = 0; k < nFrameCount; k++)
                        {
                            float x = mfstrmRead.ReadSingle();
                            float y = mfstrmRead.ReadSingle();
                            float z = mfstrmRead.ReadSingle();
                            listVector.Add(new Vector3(x, y, z));
                        }
                        dicNewControl.Add(strAnimationName, listVector);
                    }
                    m_dicSkillCastPosition.Add(strControlName, dicNewControl);
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }
        public bool LoadEffectColliderDat(string strPath)
        {
            try
            {
                // Cleared first, so a second load replaces the tables instead of throwing on
                // names already added.
                m_dicEffectCollider.Clear();
                m_dicEffectColliderSize.Clear();

                Stream fstrmRead = new FileStream(strPath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fstrmRead);

                // Same length-prefixed buffer as LoadColliderDat.
                int nBufferLen = br.ReadInt32();
                byte[] buffer = br.ReadBytes(nBufferLen);
                fstrmRead.Close();
                MemoryStream mStream = new MemoryStream();
                BinaryReader mfstrmRead = new BinaryReader(mStream);
                mStream.Write(buffer, 0, buffer.Length);
                mStream.Seek(0, SeekOrigin.Begin);
                // Per effect: name, frame count, per frame a point count and its points, then a
                // radius count and that many floats.
                int nEffectCount = mfstrmRead.ReadInt32();
                for (int n = 0; n < nEffectCount; n++)
                {
                    string strEffectName = mfstrmRead.ReadString();
                    int nFrameCount = mfstrmRead.ReadInt32();
                    List<List<Vector3>> listCol = new List<List<Vector3>>();
                    for (int k = 0; k < nFrameCount; k++)
                    {
                        int nPosCount = mfstrmRead.ReadInt32();
                        List<Vector3> listVector = new List<Vector3>();
                        for (int l = 0; l < nPosCount; l++)
                        {
                            Vector3 v = new Vector3();
                            v.x = mfstrmRead.ReadSingle();
                            v.y = mfstrmRead.ReadSingle();
                            v.z = mfstrmRead.ReadSingle();
                            listVector.Add(v);
                        }
                        listCol.Add(listVector);
                    }
                    m_dicEffectCollider.Add(strEffectName, listCol);

                    // The radius count is stored separately and need not match the point count;
                    // UpdateCollision stops at the shorter of the two.
                    int nColCount = mfstrmRead.ReadInt32();
                    List<float> listColSize = new List<float>();
                    for (int l = 0; l < nColCount; l++)
                    {
                        listColSize.Add(mfstrmRead.ReadSingle());
                    }
                    m_dicEffectColliderSize.Add(strEffectName, listColSize);
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }

        // 读取Collider
        public bool LoadData(string path)
        {
            // The pool is cleared before the existence check, so a missing file leaves it empty
            // and returns false.
            m_mapSkillColliderPool.Clear();
            if (!File.Exists(path))
            {
                return false;
            }
            StreamReader reader = File.OpenText(path);
            string text = reader.ReadToEnd();
            reader.Close();
            SecurityParser parser = new SecurityParser();
            parser.LoadXml(text.ToString());
            SecurityElement root = parser.ToXml();
            foreach (SecurityElement child in root.Children)
            {
                // Children with other tags are ignored.
                if (child.Tag == "Collider")
                {
                    SkillColliderData data = new SkillColliderData();
                    if (data.Load(child))
                    {
                        // The first Collider element for a skill ID wins; later ones with the same
                        // ID are dropped.
                        if (!m_mapSkillColliderPool.ContainsKey(data.nSkillID))
                        {
                            // Takes the hittime of the first entry with positive hitfly as the
                            // hit-fly time and of the first with negative hitfly as the hit-down
                            // time; zero hitfly is ignored. For example entries with hitfly 0, 2,
                            // -1, 3 and hittime 100, 200, 300, 400 give 200 and 300. A time of 0
                            // counts as unset, so a later matching entry can still replace it.
                            float fHitFlyTime = 0;
                            float fHitDownTime = 0;
                            for (int i = 0; i < data.data.Count; ++i)
                            {
                                if (data.data[i].hitfly > 0.0f && fHitFlyTime == 0)
                                {
                                    fHitFlyTime = data.data[i].hittime;
                                }
                                else if (data.data[i].hitfly < 0.0f && fHitDownTime == 0)
                                {
                                    fHitDownTime = data.data[i].hittime;
                                }
                            }
                            data.fHitFlyTime = fHitFlyTime;
                            data.fHitDownTime = fHitDownTime;
                            m_mapSkillColliderPool.Add(data.nSkillID, data);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Writes the same XML to the paths from GetLocalPath and GetDevPath, and returns true
        /// whatever the writes do.
        /// </summary>
        public bool SaveData()
        {
            SaveData(AssetBundleManager.GetLocalPath("config/collider.xml"));
            SaveData(AssetBundleManager.GetDevPath("config/collider.xml"));
            return true;
        }
        public bool SaveData(string path)
        {
            // Overwrites the file; new UTF8Encoding() writes no byte-order mark.
            StreamWriter writer = new StreamWriter(path, false, new System.Text.UTF8Encoding());
            StringBuilder stringBuilder = new StringBuilder();
            Encoding utf8 = System.Text.Encoding.UTF8;
            SecurityElement root = new SecurityElement("ColliderPool");
            foreach (KeyValuePair<int, SkillColliderData> i in m_mapSkillColliderPool)
            {
                // Null records are skipped; each other record adds its own elements under the
                // ColliderPool root through Save.
                if (i.Value != null)
                {
                    i.Value.Save(root);
                }
            }
            // Appending the element uses its ToString, which renders the whole tree as XML text.
            stringBuilder.Append(root);
            writer.Write(stringBuilder.ToString());
            writer.Close();
            return true;
        }
        /// <summary>
        /// Parses XML text like LoadData but does not compute fHitFlyTime or fHitDownTime, so
        /// records loaded here keep whatever Load sets.
        /// </summary>
        public bool LoadDataFromXml(string strXml)
        {
            m_mapSkillColliderPool.Clear();
            SecurityParser parser = new SecurityParser();
            parser.LoadXml(strXml);
            SecurityElement root = parser.ToXml();
            foreach (SecurityElement child in root.Children)
            {
                if (child.Tag == "Collider")
                {
                    SkillColliderData data = new SkillColliderData();
                    if (data.Load(child))
                    {
                        if (!m_mapSkillColliderPool.ContainsKey(data.nSkillID))
                            m_mapSkillColliderPool.Add(data.nSkillID, data);
                    }
                }
            }

            return true;
        }
        #endregion

    }
    /// <summary>
    /// Hit tracker for one effect aimed at one target; Init must run before UpdateCollision, which
    /// is called once per update.
    /// </summary>
    public class EffectCollider
    {
        public GameObject colliderObject = null;

        // 特效攻击碰撞
        private List<float> listColRaduis = new List<float>();
        /// <summary>
        /// Last signed x offset from each collider point to the target; 0 means no offset recorded
        /// yet.
        /// </summary>
        private List<float> listTargetDis = new List<float>();

        private Fighter attacker;
        private Fighter target;
        private int nSkillID;
        private string strObjectName;
        /// <summary>
        /// Fight time at Init, in the units of m_nCurrFrameTime; UpdateCollision measures elapsed
        /// time from it.
        /// </summary>
        private int nStartTime;
        private int nFrame;
        private int nHitNum;

        public void Init(Fighter objAtk, Fighter objTarget, int SkillID, string ObjectName, List<float> fColSize)
        {
            attacker = objAtk;
            target = objTarget;
            nSkillID = SkillID;
            strObjectName = ObjectName;
            nStartTime = FightManager.Instance.m_nCurrFrameTime;

            // The helper object shares the attacker's parent, position and facing, so
            // TransformPoint maps the effect's local points into the attacker's space.
            colliderObject = new GameObject(SkillID + " Col");
            colliderObject.transform.parent = objAtk.Object.transform.parent;
            colliderObject.transform.position = objAtk.Pos;
            colliderObject.transform.forward = objAtk.Object.transform.forward;
            // A negative x scale on the attacker is copied as a mirrored x scale, so stored point
            // offsets flip to the other side; otherwise x is kept positive.
            if (objAtk.Object.transform.localScale.x < 0)
            {
                Vector3 scale = colliderObject.transform.localScale;
                scale.x = -scale.x;
                colliderObject.transform.localScale = scale;
            }
            else
            {
                Vector3 scale = colliderObject.transform.localScale;
                scale.x = Mathf.Abs(scale.x);
                colliderObject.transform.localScale = scale;
            }

            //特效碰撞
            listColRaduis.Clear();
            listTargetDis.Clear();
            if (fColSize != null)
            {
                // Copied so zeroing a spent radius in UpdateCollision does not change the
                // manager's shared size list.
                listColRaduis = new List<float>(fColSize.ToArray());
                // One 0 slot per point of frame 1 (clamped to the last frame if the effect has
                // fewer), meaning no offset seen yet; with null fColSize both lists stay empty and
                // no point is ever tested.
                List<Vector3> vList = SkillColliderManager.Instance.GetEffectColPos(strObjectName, 1);
                if (vList != null)
                {
                    foreach (Vector3 v in vList)
                    {
                        listTargetDis.Add(0f);
                    }
                }
            }

            nFrame = 0;
            nHitNum = 0;
        }
        // 当碰撞触发
        private void OnColliderTrigger(Vector3 vPos, float fRaduis, float fTargetDis, Vector3 vCollider)
        {
            if (!UserSettings.Instance.ShowPlayerName)
            {
                return;
            }
            if (FightManager.Instance.IsEnableFightLog())
            {
                FightManager.Instance.AddFightLog(attacker, target, FightManager.Instance.IsManualSkillState(), nSkillID, nFrame, null);
            }
            // Counts all radii, including ones already zeroed, so each point is an equal share of
            // the hit: 4 radii give a factor of 0.25.
            int nColCount = listColRaduis.Count;
            DataSkill datar = DataSkillManager.GetInstance().GetDataBySkillID(nSkillID);
            // A skill ID with no skill data has no collider data either: no hit.
            if (null == datar)
            {
                return;
            }
            // The collider record is fetched by the skill's ColliderID, not its skill ID.
            SkillColliderData data = SkillColliderManager.Instance.GetSkillColliderData(datar.ColliderID);
            if (null == data)
            {
                return;
            }
            ColliderData col = null;
            if (attacker != null && target != null && datar != null)
            {
                // Hit resolution is handed to the attacker's Attack action; without one the
                // trigger does nothing.
                AttackAction arrow = (attacker.Actions[ActionState.Attack] as AttackAction);
                if (null == arrow)
                {
                    return;
                }
                col = data.GetColliderData(0);
                if (attacker.IsHero())
                {
                    // Hits by hero attackers are counted per skill ID in the fight manager.
                    if (FightManager.Instance.m_dicSkillHit.ContainsKey(datar.SkillID))
                    {
                        ++FightManager.Instance.m_dicSkillHit[datar.SkillID];
                    }
                    else
                    { 
                        FightManager.Instance.m_dicSkillHit.Add(datar.SkillID, 1);
                    }
                }
                arrow.OnAttackHit(attacker, target, datar, data, nHitNum, nColCount, 1.0f / nColCount);
            }
        }

        private float Distance(Vector3 v1, Vector3 v2)
        {
            return (float)Math.Sqrt((v1.x - v2.x) * (v1.x - v2.x) + (v1.y - v2.y) * (v1.y - v2.y));
        }

        public bool UpdateCollision()
        {
            // Frame index is elapsed fight time divided by 33 with integer division: 100 elapsed
            // gives frame 3, and the lookup clamps it to the effect's last frame.
            nFrame = (FightManager.Instance.m_nCurrFrameTime - nStartTime) / 33;
            List<Vector3> vList = SkillColliderManager.Instance.GetEffectColPos(strObjectName, nFrame);
            // False here means the effect has no collider frames.
            if (vList == null)
            {
                return false;
            }

            if (target != null && target.Object != null)
            {
                // Moves the target's object to its logical position before comparing.
                target.Object.transform.position = target.Pos;
            }

            bool bFound = false;
            for (int n = 0; n < vList.Count; n++)
            {
                Vector3 v = vList[n];
                // Points beyond the radius list are never tested.
                if (n >= listColRaduis.Count)
                {
                    break;
                }
                Vector3 vTransform = colliderObject.transform.TransformPoint(v);
                float fColTestRaduis = listColRaduis[n];
                // A radius of 0 marks a spent point, so each point can hit at most once.
                if (target != null && fColTestRaduis > 0)
                {
                    bFound = true;
                    // Only the x offset matters: the test is whether the point has passed the
                    // target along x, not whether it is within the radius.
                    float fTargetDis = vTransform.x - target.Pos.x;
                    if (FightManager.Instance.bEnableFileLog)
                    {
                        float fCurrTime = FightManager.Instance.m_fCurrFrameTime - FightManager.Instance.fRoundStartTryAttackTime;
                        FightManager.Instance.LogToFile(fCurrTime + " " + nSkillID + " " + fTargetDis + " " + listTargetDis[n] + " " + nFrame + " Target:" + target.Pos.x + " " + attacker.Pos.x + " " + vTransform.x + " "  + colliderObject.transform.position.x);
                    }
                    // A first sighting only records the offset.
                    if (listTargetDis[n] == 0)
                    {
                        listTargetDis[n] = fTargetDis;
                    }
                    else
                    {
                        // A hit is a sign change from the recorded offset: recorded -1.5 then 0.4
                        // triggers, after which the radius is zeroed; the same sign just updates
                        // the record.
                        if (fTargetDis > 0 && listTargetDis[n] <= 0 ||
                            fTargetDis < 0 && listTargetDis[n] >= 0)
                        {
                            OnColliderTrigger(vTransform, fColTestRaduis, fTargetDis, v);
                            listColRaduis[n] = 0;
                        }
                        else
                        {
                            listTargetDis[n] = fTargetDis;
                        }
                    }
                }
            }
            // True while any point still has a radius and a target exists; false once every point
            // has hit, or with no target.
            return bFound;
        }
    }
}
