/*
 * Holds the running state of one fight: per-side counters, timers, replay records and tuning
 * values, with helpers that read and change that state. Most accessors pick the role team or the
 * enemy team by m_bRoleRound, so the same call returns the attacking side's fighters, team and
 * skill-count dictionaries, and flipping that flag redirects all of them at once. Odds checks come
 * from a seeded linear congruential sequence, so a fight can be reproduced from its seed as long
 * as random is called in the same order; AP drop odds use the separate m_fightRandom instead. The
 * rest allocate fighter IDs with side prefixes, place fighters at indexed positions, queue fly
 * text and hit effects under small caps, record HP and AP drops by round and compute skill
 * bonuses, status bonuses and per-hit heals.
 */
using UnityEngine;

namespace Game
{
    public partial class FightManager
    {
        public bool m_bExit;
        public float m_fFightStartTime;
        public float m_fFightRealTime;
        public int m_nFightPower;
        public int m_nFightLevel;
        public int m_nEnemyFightPower;
        public int m_nEnemyFightLevel;
        public int m_nXPCount;
        public int m_nEnemyXPCount;
        public int m_nManualSkillCount;
        public int m_nEnemyManualSkillCount;
		public uint m_nTotalDamage;
		public uint m_nEnemyTotalDamage;
        private GameObject apDropObject;
        public Vector3 DropUIWorldPos;
        private float roundStartTime;
        private float roundEndTime;
        public int m_nCurrFrameTime;
        private float PendingTimeScale
        {
            get => roundTimer;
            set => roundTimer = value;
        }
        /// <summary>
        /// Converts the integer frame clock from milliseconds to seconds, e.g. 1500 becomes 1.5;
        /// the random and AddHPDrop logs subtract fRoundStartTryAttackTime from this value to stamp
        /// entries relative to the round.
        /// </summary>
        public float m_fCurrFrameTime
        {
            get => m_nCurrFrameTime / 1000f;
        }
        public float fRoundStartTryAttackTime;
        public FightSceneType m_RecordSceneType;
        public FightSceneType m_SceneType;
        public bool m_bReplay;
        public bool m_bCrossArena;
        public string m_strFightTime;
        public bool m_bSaintsMode;
        public bool m_bIsZodiaMode;
        public uint MaxHitDamageCap;
        public uint MaxTotalDamageCap;
        public int RecordSkillId;
        public ushort RecordWaveIndex;
        public uint m_nRecordActID;
        public uint[] m_RecordHeroList;
        public uint[] m_RecordMonsterList;
        public bool m_RecordFirst;
        public uint m_RecordRandomSeed;
        public Vector2 m_vScrollPos = Vector2.zero;
        public float HitStopDuration;
        public float ShakeDuration;
        public int RoleDropCount;
        public int EnemyDropCount;
        public uint uLastDropID = uint.MaxValue;
        public int RoleComboHits;
        public int EnemyComboHits;
        public int RoleBlockCount;
        public int nStartAttackFrame = -1;
        public int nEnemyStartAttackFrame = -1;
        public bool bAutoFight;
        public float fFightButtonX;
        public float fFightButtonY;
        public float fFightButtonZ;
        public uint m_uSelectFighterRow;
        public int m_nSelectFighterFrontRow;
        public int m_nSelectFighterBackRow;
        public float RoleHitDelay;
        public uint m_uAttackNum;
        public uint m_uDemageNum;
        public uint m_uMissHurt;
        public uint m_uEnemyRoundNum;
        public uint m_uRealRoundNum;
        public uint CurrRoundNum;
        public float m_fLastHitTime;
        private static readonly FightManager instance;
        public float PowerRegenRate;
        public float PowerDropHitRate = 0.2f;
        public float PowerCost = 20.0f;
        public float PowerCostSrc;
        public float PowerCostSrcPer = 0.75f;
        public float PowerMax = 100.0f;
        public float PowerDrop;
        public float FightMoveSpeed;
        public float AttackMoveSpeed;
        public float BreakModeOdds;
        public float BackJumpTime;
        public float HitInterval;
        public float APDropOdds;
        public float Gravity;
        public float GravityModifyHeight;
        public float AirXSpeedLimit;
        public float Friction;
        public float HPDropNormalHitRate;
        public float HPDropXPHitRate;

        public float ComboDamageRate;
        public bool bBreakMoveCast;
        public Color BlockFlashColor;
        public float BlockOverPauseTime;
        public int BlockOverShakeNum;
        public float BlockOverShakeTime;
        public float BlockOverFlashTime;
        public Vector2 m_vReplayScrollPos = Vector2.zero;
        public bool bWaitFightAction;
        public bool m_bRoleRound;
        public uint MakeParam(ushort high, ushort low)
        {
            return (ushort)(high & 0xFFFF) | ((uint)low & 0xFFFF) << 16;
        }
        public uint LowParam(uint uParam)
        {
            return (ushort)(uParam & 0xFFFF);
        }
        public uint HighParam(uint uParam)
        {
            return (ushort)(uParam >> 16 & 0xFFFF);
        }
        private static int mRefreashUIFrame = 0;
        private static int mUpdateFrame;
        public Vector3 RoleFlyPosition;
        public Vector3 EnemyFlyPosition;
        private bool isFrozen;
        private bool inFight;
        private float roundTimer;
        private float lastHitTime;
        private float hitStopTimer;
        private float pauseTime;
        private float lastXPTime;
        private float shakeTimer;
        private float flashTimer;
        private int comboCount;
        private int hitCount;
        private bool canAttack;
        private bool canDefend;
        private bool missPause;
        private bool bPendingSwap;
        private bool bPendingFlag;

        /// <summary>
        /// Each of the six skill dictionaries below returns its A map while m_bRoleRound is true
        /// and its B map otherwise, so cast, hit and HP-drop counts land on the side whose round it
        /// is; a caller that holds a returned map across a round switch keeps writing to the old
        /// side.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillCast
        {
            get  { return m_bRoleRound ? m_dicSkillCastA : m_dicSkillCastB; }
        }
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillHitPoint
        {
           get { return m_bRoleRound ? m_dicSkillHitPointA : m_dicSkillHitPointB; }
        }
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillHit
        {
           get { return m_bRoleRound ? m_dicSkillHitA : m_dicSkillHitB; }
        }
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillAirHit
        {
            get { return m_bRoleRound ? m_dicSkillAirHitA : m_dicSkillAirHitB; }
        }
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillFloorHit
        {
            get { return m_bRoleRound ? m_dicSkillFloorHitA : m_dicSkillFloorHitB; }
        }
        public System.Collections.Generic.Dictionary<int, uint> m_dicSkillHPDropCount
        {
           get { return m_bRoleRound ? m_dicSkillHPDropCountA : m_dicSkillHPDropCountB; }
        }
        /// <summary>
        /// Parses the name into EStatusAttr and maps five members to indices 0 to 4, returning -1
        /// for any other member; Enum.Parse throws for a name that is not a member, so attrName
        /// must match a member name exactly, including case.
        /// </summary>
        public int ConvertStatusAttr(string attrName)
        {
            switch ((EStatusAttr)System.Enum.Parse(typeof(EStatusAttr), attrName))
            {
                case EStatusAttr.攻击:
                    return 0;
                case EStatusAttr.回复:
                    return 1;
                case EStatusAttr.防御:
                    return 2;
                case EStatusAttr.暴击:
                    return 3;
                case EStatusAttr.生命上限:
                    return 4;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Does nothing unless Instance.bTrack is set, so tracing costs only a flag check when off.
        /// </summary>
        public static void OutputCallStack(string fileName, string message)
        {
            if (!Instance.bTrack)
            {
                return;
            }
            var stack = new System.Diagnostics.StackTrace();
            var frames = stack.GetFrames();
            string info = "";
            // Starts at frame 1 to skip this method itself and stops before index 6, so at most
            // five callers are written, nearest first, each followed by " < "; a stack of 3 frames
            // gives just two entries.
            for (int i = 1; i < System.Math.Min(frames.Length, 6); i++)
            {
                var method = frames[i].GetMethod();
                info += method.DeclaringType.FullName + "." + method.Name;
                info += " < ";
            }
            // Appends rather than overwrites, so every call adds one line to fileName plus
            // "_track.log" under the write path; the writer is closed before returning, so each
            // line is flushed before the next call.
            string path = AssetBundleManager.GetWritePath(fileName + "_track.log");
            System.IO.StreamWriter sw = System.IO.File.AppendText(path);
            sw.Write(message + "  " + info + "\r\n");
            sw.Close();
        }
        /// <summary>
        /// Advances the shared sequence and returns a value in 0 to 32767, taken from bits above
        /// the low 16 of the new state. Every call changes m_ulNextSeq, so an extra or missing call
        /// anywhere shifts all later results; a replay from the same seed only matches if calls
        /// happen in the same order. nReason is used only for logging.
        /// </summary>
        public uint random(int nReason)
        {
            m_ulNextSeq = m_ulNextSeq * 1103515245 + 12345;
            // Dividing by 65536 drops the low 16 bits and the modulo keeps the next 15, which is
            // why the result never exceeds 32767.
            uint result = (uint)(m_ulNextSeq / 65536) % 32768;
            if (Instance.IsEnableFightLog())
            {
                // Logging happens after the state is advanced and never feeds back into the
                // result, so enabling the fight log or file log does not change the sequence.
                AddFightLog(CurrTeam.GetFighter(0), CurrTeam.GetFighter(0), IsManualSkillState(), 11111111, nReason, null);
            }
            if (bEnableFileLog)
            {
                float time = m_fCurrFrameTime - fRoundStartTryAttackTime;
                LogToFile(time + " random " + nReason + " " + result);
            }
            return result;
        }
        /// <summary>
        /// Reads the value the last random call returned without advancing the state or logging, so
        /// it can be called any number of times without affecting a replay.
        /// </summary>
        public uint CurrRandom()
        {
            uint result = (uint)(m_ulNextSeq / 65536) % 32768;
            return result;
        }
        /// <summary>
        /// Replaces the whole state; every value random yields afterwards is fixed by this seed.
        /// </summary>
        private void srand(uint seed)
        {
            m_ulNextSeq = seed;
        }
        /// <summary>
        /// Scales the probability to parts per 10000 and draws one value from the shared sequence.
        /// For fOdds 0.25, odds is 2500 and the check passes when the draw modulo 10000 is 0 to
        /// 2499. fOdds of 1 or more always passes and 0 never does, but a draw is consumed either
        /// way, keeping the sequence aligned with replays.
        /// </summary>
        public bool CheckOdds(int nReason, float fOdds)
        {
            uint odds = (uint)(fOdds * 10000);
            uint rand = random(nReason) % 10000;
            if (bEnableFileLog)
            {
                LogToFile("CheckOdds " + nReason + " " + rand + "<" + odds);
            }
            return rand < odds;
        }
        /// <summary>
        /// Draws from m_fightRandom rather than the seeded sequence, so AP drop checks leave the
        /// order of random calls untouched.
        /// </summary>
        public bool CheckAPOdds()
        {
            uint odds = (uint)((APDropOdds * 10000));
            return m_fightRandom.Next() % 10000 < odds;
        }
        public bool IsFightPaused { get => isFrozen; set => isFrozen = value; }
        public bool bInFight { get => inFight; set => inFight = value; }
        /// <summary>
        /// Builds an ID whose leading part is 1000 plus the running counter and whose last six
        /// digits are the CSV row, e.g. counter 3 and row 42 give 1003000042. The counter is shared
        /// with AllocMonsterID and increments on every call, so no two allocations reuse a prefix;
        /// uCsvID must stay below 1000000 to fit the low digits.
        /// </summary>
        public uint AllocHeroID(uint uCsvID)
        {
            uint uID = (1000 + m_uAllocID) * 1000000 + uCsvID;
            m_uAllocID++;
            return uID;
        }
        /// <summary>
        /// Same scheme as AllocHeroID with a base of 2000, e.g. counter 5 and row 42 give
        /// 2005000042.
        /// </summary>
        public uint AllocMonsterID(uint uCsvID)
        {
            uint uID = (2000 + m_uAllocID) * 1000000 + uCsvID;
            m_uAllocID++;
            return uID;
        }
        /// <summary>
        /// Unlike the hero and monster allocators this uses nIndex instead of the shared counter,
        /// so the same side, index and row always give the same ID, e.g. index 2, row 7 on the 1000
        /// side gives 1002000007.
        /// </summary>
        public uint AllocPVPID(uint uCsvID, bool bMine, int nIndex)
        {
            int nBaseID = 1000;
            // Which side gets the 2000 base flips with IsRoundLimitDisabled: when it is set the
            // local side takes 2000, otherwise the opposing side does.
            if (IsRoundLimitDisabled)
            {
                if (bMine)
                {
                    nBaseID = 2000;
                }
            }
            else
            {
                if (!bMine)
                {
                    nBaseID = 2000;
                }
            }
            uint uID = (uint)((nBaseID + nIndex) * 1000000 + uCsvID);
            return uID;
        }
        public void AddDelayFlyText(string Text, uint nTagetID, Game.UI.FlyTextType Type, int nStyle)
        {
            // New text is dropped once the queue holds more than 24 entries, so it grows to at
            // most 25 and excess text is lost, not delayed.
            if (DelayFlyTex.Count > 24)
            {
                return;
            }
            SDelayFlyText st = default(SDelayFlyText);
            st.Text = Text;
            st.nTagetID = nTagetID;
            st.Type = Type;
            st.Style = nStyle;
            Instance.DelayFlyTex.Enqueue(st);
        }
        public void AddDelayEffect(int ColliderHitEffect, uint ColliderHitPlayerID, string SoundPath, int nRepeatNum)
        {
            // Same guard as the fly-text queue with a limit of 12, so at most 13 effects wait at
            // once.
            if (ColliderEffectQueue.Count > 12)
            {
                return;
            }
            SColliderEffect data = default(SColliderEffect);
            data.ColliderHitEffect = ColliderHitEffect;
            data.ColliderHitPlayerID = ColliderHitPlayerID;
            // A null sound path is stored as an empty string, so readers of the queued effect
            // never see null here.
            if (SoundPath != null) data.SoundPath = SoundPath; else
            {
                data.SoundPath = System.String.Empty;
            }
            Instance.ColliderEffectQueue.Enqueue(data);
        }
        /// <summary>
        /// Public entry to srand; call it before the first random of a fight or replay so the
        /// sequence starts from the recorded seed.
        /// </summary>
        public void SetRandomSeed(uint Seed)
        {
            srand(Seed);
        }
        public bool IsDayActivePVE()
        {
            return m_SceneType == FightSceneType.DailyActivty;
        }
        public bool IsPVE()
        {
            return m_SceneType == FightSceneType.PVE;
        }
        public bool IsPVP()
        {
            return m_SceneType == FightSceneType.PVP;
        }
        public bool IsAutoPVP()
        {
            return m_SceneType == FightSceneType.AutoPVP;
        }
        public bool IsReplay()
        {
            return m_bReplay;
        }
        public bool IsNoReplay()
        {
            return m_bReplay == false;
        }
        public bool IsCrossArena()
        {
            return m_bCrossArena;
        }
        /// <summary>
        /// Only raises m_bSwitchRound and sets fight state 12; no team or flag such as m_bRoleRound
        /// is changed inside this call.
        /// </summary>
        public void SwitchFightRound()
        {
            m_bSwitchRound = true;
            SetFightState(12);
        }
        public System.Collections.Generic.List<Fighter> RoleFighter
        {
            get => m_RoleTeam.m_FighterList;
        }
		public float GetRoleRoundTimer()
		{
			return LimitXMin;
		}
		public float GetEnemyRoundTimer()
		{
			return EnemyRoundTimer;
		}
        public System.Collections.Generic.List<Fighter> EnemyFighter
        {
            get => m_EnemyTeam.m_FighterList;
        }
        /// <summary>
        /// Attack and defend lists always point at opposite teams, chosen by m_bRoleRound, so the
        /// role team attacks during role rounds and defends otherwise.
        /// </summary>
        public System.Collections.Generic.List<Fighter> AttackFighter
        {
            get => m_bRoleRound ? m_RoleTeam.m_FighterList : m_EnemyTeam.m_FighterList;
        }
        public System.Collections.Generic.List<Fighter> DefendFighter
        {
           get => m_bRoleRound ? m_EnemyTeam.m_FighterList : m_RoleTeam.m_FighterList;
        }
        /// <summary>
        /// CurrTeam is the attacking team; AddHPDrop, AddAPDrop and random's fight log all act on
        /// it, so which team they touch follows m_bRoleRound at the moment of the call.
        /// </summary>
        public FightTeam CurrTeam
        {
            get => m_bRoleRound ? m_RoleTeam : m_EnemyTeam;
        }
        public FightTeam DefendTeam
        {
            get => m_bRoleRound ? m_EnemyTeam : m_RoleTeam;
        }
        public float LastHitTime
        {
            get => lastHitTime;
            set => lastHitTime = value;
        }
        public float HitStopTimer
        {
            get => hitStopTimer;
            set => hitStopTimer = value;
        }
        public float NextAttackTime
        {
            get => pauseTime;
            set => pauseTime = value;
        }
        public float fLastXPTime
        {
            get => lastXPTime;
            set => lastXPTime = value;
        }
        public float EnemyAttackTimer
        {
            get => shakeTimer;
            set => shakeTimer = value;
        }
        private float FlashTimer
        {
            get => flashTimer;
            set => flashTimer = value;
        }
        public int ActiveEffectCasterId
        {
            get => comboCount;
            set => comboCount = value;
        }
        public int HitCount
        {
            get => hitCount;
            set => hitCount = value;
        }
        public bool CanAttack
        {
            get => canAttack;
            set => canAttack = value;
        }
        public bool CanDefend
        {
            get => canDefend;
            set => canDefend = value;
        }
        public bool bIsMISSPause
        {
            get => missPause;
            set => missPause = value;
        }
        /// <summary>
        /// Setting the round number also refreshes the fight dialog's fast-level display when
        /// m_nFastLevelType is 1; the getter has no side effect.
        /// </summary>
        public uint RoundNum
        {
            get => CurrRoundNum;
            set
            {
                CurrRoundNum = value;
                if (m_nFastLevelType == 1)
                {
                    Game.UI.DlgBase<Game.UI.DlgFight, DlgFightBehaviour>.singleton.UpdateFastLevel();
                }
            }
        }
        /// <summary>
        /// Heroes are placed at role positions by their index, falling back to position 0 when the
        /// index is past the table.
        /// </summary>
        public bool AddHero(uint uFighterID, int Index, float fMoveDistance)
        {
            bool result = m_RoleTeam.AddFighter(uFighterID, Index, false, FighterType.eHero, GetRolePosition((uint)Index), fMoveDistance);
            return result;
        }
        /// <summary>
        /// In PVP and auto PVP the enemy side is made of heroes placed at role positions offset by
        /// 4, so index 0 stands at role position 4; in other scenes enemies are monsters placed
        /// from the enemy position table.
        /// </summary>
        public bool AddEnemy(uint uFighterID, int Index, float fMoveDistance)
        {
            bool result = false;
            if (IsPVP() || IsAutoPVP())
            {
                result = m_EnemyTeam.AddFighter(uFighterID, Index, true, FighterType.eHero, GetRolePosition((uint)Index + 4), fMoveDistance);
            }
            else
            {
                result = m_EnemyTeam.AddFighter(uFighterID, Index, true, FighterType.eMonster, GetEnemyPosition((uint)Index), fMoveDistance);
            }
            return result;
        }
        /// <summary>
        /// Picks a side from GetFighterIndexById: a result of -1 returns the role team, any other
        /// result returns the enemy team. Only non-null fighters that are not dead are included,
        /// and a new list is built on each call, so the caller may modify it freely.
        /// </summary>
        public System.Collections.Generic.List<Fighter> GetTargetFighters(uint uFighterID)
        {
            System.Collections.Generic.List<Fighter> results = new System.Collections.Generic.List<Fighter>();
            Fighter f = null;
            int i;
            if (GetFighterIndexById(uFighterID) == -1)
            {
                foreach (Fighter item in RoleFighter)
                {
                    f = item;
                    if (f != null && !f.IsDead())
                    {
                        results.Add(f);
                    }
                }
            }
            else
            {
                for (i = 0; i < EnemyFighter.Count; i++)
                {
                    f = EnemyFighter[i];
                    if (f != null && !f.IsDead())
                    {
                        results.Add(f);
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Sums GetPower for the ID from both teams, so an ID that one team does not hold
        /// contributes whatever that team's GetPower returns for it.
        /// </summary>
        public float CountFightersById(uint uFighterID)
        {
            return m_RoleTeam.GetPower(uFighterID) + m_EnemyTeam.GetPower(uFighterID);
        }
        /// <summary>
        /// Credits the attacking team's B combo bonuses, both for this round and in total, then
        /// records an HP drop keyed by nRound at vPos with its recovery rate.
        /// </summary>
        public void AddHPDrop(Vector3 vPos, int nRound, float fRecoverRate)
        {
            CurrTeam.RoundComboBonusB++;
            CurrTeam.ComboBonusB++;
            RecoverRecord info = new RecoverRecord();
            info.Round = nRound;
            info.type = DropType.eDrop_HP;
            info.Position = vPos;
            info.fRecoverRate = fRecoverRate;
            DropList.Add(info);
            if (bEnableFileLog)
            {
                float time = m_fCurrFrameTime - fRoundStartTryAttackTime;
                LogToFile(time + " AddHPDrop " + fRecoverRate);
            }
        }
        /// <summary>
        /// Mirrors AddHPDrop for AP drops, crediting the A bonuses; no recovery rate is set and
        /// nothing is written to the file log.
        /// </summary>
        public void AddAPDrop(Vector3 vPos, int nRound)
        {
            CurrTeam.RoundComboBonusA++;
            CurrTeam.ComboBonusA++;
            RecoverRecord info = new RecoverRecord();
            info.Round = nRound;
            info.type = DropType.eDrop_AP;
            info.Position = vPos;
            DropList.Add(info);
        }
        /// <summary>
        /// Moves only the first drop recorded with this round; a round of -1 is ignored and an
        /// unknown round changes nothing. The element is read, changed and stored back, so the
        /// change reaches the list itself.
        /// </summary>
        public void UpdateDropPosition(int nRound, Vector3 vPos)
        {
            if (nRound == -1)
            {
                return;
            }
            for (int i = 0; i < DropList.Count; i++)
            {
                if (DropList[i].Round == nRound)
                {
                    RecoverRecord item = DropList[i];
                    item.Position = vPos;
                    DropList[i] = item;
                    return;
                }
            }
        }
        /// <summary>
        /// Only raises RefreshPending; no refresh work runs inside this call, and repeated requests
        /// before it is cleared set the same flag.
        /// </summary>
        public void RequestRefresh()
        {
            RefreshPending = true;
        }
        public void RequestSkillCountUpdate()
        {
            bNeedUpdateSkillCnt = true;
        }
        public void UpdateFeatureToggle()
        {
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "UpdateFeatureToggle");
        }
        /// <summary>
        /// With no scene light nothing happens, including the timer. A positive fTime sets
        /// m_fSceneColorTime to that many seconds of unscaled real time from now; zero or negative
        /// leaves the previous deadline in place.
        /// </summary>
        public void SetSceneLight(bool bLight, float fTime)
        {
            if (m_SceneLight != null)
            {
                m_SceneLight.active = bLight;
                if (fTime > 0f)
                {
                    m_fSceneColorTime = Time.realtimeSinceStartup + fTime;
                }
            }
        }
        public void FlashSceneColorRGB(float r, float g, float b, float fTime, float fFlashTime)
        {
            Color backcolor = new Color(r, g, b);
            FlashSceneColor(backcolor, backcolor, fTime, fFlashTime);
        }
        /// <summary>
        /// Records start, midpoint and end of the flash on the unscaled real-time clock, e.g. fTime
        /// 0.4 at time 10 gives 10, 10.2 and 10.4. Setting the culling mask to 0 makes Camera.main
        /// draw nothing but its background color, which becomes backcolor until
        /// m_fFlashBackgroundTime.
        /// </summary>
        public void FlashSceneColor(Color lightcolor, Color backcolor, float fTime, float fFlashTime)
        {
            m_FlashColor = lightcolor;
            m_fFlashColorStartTime = Time.realtimeSinceStartup;
            m_fFlashColorCenterTime = Time.realtimeSinceStartup + fTime / 2;
            m_fFlashColorEndTime = Time.realtimeSinceStartup + fTime;
            // The mask is saved only when it is non-zero, so a second flash started while one is
            // running does not overwrite the saved mask with the 0 set by the first.
            if (Camera.main.cullingMask != 0)
            {
                m_FlashMask = Camera.main.cullingMask;
            }
            Camera.main.cullingMask = 0;
            Camera.main.backgroundColor = backcolor;
            m_fFlashBackgroundTime = Time.realtimeSinceStartup + fFlashTime;
        }
        /// <summary>
        /// Any index past the table returns position 0, so out-of-range fighters stack on the first
        /// slot instead of throwing.
        /// </summary>
        private Vector3 GetRolePosition(uint index)
        {
            if (index < RolePositions.Length)
            {
                return RolePositions[index];
            }
            return RolePositions[0];
        }
        /// <summary>
        /// Moves the enemy slot by the scene's repeat spacing each call; the index is not checked,
        /// so it must be inside EnemyPositions.
        /// </summary>
        public void ShiftEnemyPosition(uint index)
        {
            EnemyPositions[index].x += SceneManager.Instance.repeatSpacing;
        }
        /// <summary>
        /// Shifts the role slot and the matching EnemyPositionsAlt slot together and, if a fighter
        /// already stands in that slot, its InitPos too, so a fighter that returns to its start
        /// point lands on the shifted slot.
        /// </summary>
        public void ShiftRolePosition(uint index)
        {
            RolePositions[index].x += SceneManager.Instance.repeatSpacing;
            EnemyPositionsAlt[index].x += SceneManager.Instance.repeatSpacing;
            if (index < RoleFighter.Count && RoleFighter[(int)index] != null)
            {
                RoleFighter[(int)index].InitPos.x += SceneManager.Instance.repeatSpacing;
            }
        }
        /// <summary>
        /// For PVP scenes this uses the same offset of 4 into role positions as AddEnemy, so
        /// lookups agree with where enemies were placed.
        /// </summary>
        public Vector3 GetEnemyPosition(uint index)
        {
            if (IsPVP() || IsAutoPVP())
            {
                return GetRolePosition(index + 4);
            }
            else
            {
                if (index < EnemyPositions.Length)
                {
                    return EnemyPositions[index];
                }
                return EnemyPositions[0];
            }
        }
        /// <summary>
        /// Returns a bonus equal to one attribute of either fighter times a level-scaled rate. Both
        /// rates must be positive or zero for the early exit; if either is positive the bonus is
        /// computed. The attribute name is lowercased and parsed into EFightAttrType, which throws
        /// if it matches no member.
        /// </summary>
        public float GetSkillPlusValue(Fighter caster, Fighter target, DataSkill skill, int nSkillLevel)
        {
            if (skill.DamagePlusRate <= 0.0f && skill.DamagePlusRateUp <= 0.0f)
            {
                return 0.0f;
            }
            string Who = skill.GetDamagePlusType();
            EFightAttrType fightAttrType = (EFightAttrType)System.Enum.Parse(typeof(EFightAttrType),
                                                                             Who.ToLower());
            Fighter fighter = null;
            // DamagePlusTarget 0 reads the target's attribute; every other value reads the
            // caster's.
            switch (skill.DamagePlusTarget)
            {
                case 0:
                    fighter = target;
                    break;
                default:
                    fighter = caster;
                    break;
            }
            // The rate grows linearly from level 1, e.g. rate 0.1, growth 0.02 and level 3 give
            // 0.14, so an AttackPower of 1000 yields a bonus of 140.
            float plusRate = skill.DamagePlusRate + skill.DamagePlusRateUp * (nSkillLevel - 1);
             switch (fightAttrType)
            {
                case EFightAttrType.damage:
                    return (float)fighter.AttackPower * plusRate;
				case EFightAttrType.recover:
					return (float)fighter.RecoverPower * plusRate;

				case EFightAttrType.defence:
					return fighter.DefensePower * (float)plusRate;

				case EFightAttrType.crit:
					return fighter.CritRateTotal * (float)plusRate;

				case EFightAttrType.critdamage:
					return (float)fighter.CritDamageRate * plusRate;

				case EFightAttrType.hpmax:
					return (float)fighter.MaxHP * plusRate;

				case EFightAttrType.hp:
					return (float)fighter.Hp * plusRate;

            }
            return 0.0f;
        }
        public float GetStatusPlusValue(Fighter caster, Fighter target, DataStatus status, int nLevel)
        {
            // Unlike the skill version this exits only when both rates are exactly zero, so
            // negative rates still produce a negative bonus.
            if (status.AttrValuePlusRate == 0.0f && status.AttrValuePlusRateUp == 0.0f)
            {
                return 0.0f;
            }
            string Who = status.GetAttrValuePlusType();
            EFightAttrType fightAttrType = (EFightAttrType)System.Enum.Parse(typeof(EFightAttrType),
                                                                             Who.ToLower());
            Fighter fighter = null;
            // AttrValuePlusTarget 0 reads the target; any other value reads the caster.
            switch (status.AttrValuePlusTarget)
            {
                case 0:
                    fighter = target;
                    break;
                default:
                    fighter = caster;
                    break;
            }
            float plusRate = status.AttrValuePlusRate + status.AttrValuePlusRateUp * (nLevel - 1);
            switch (fightAttrType)
            {
                case EFightAttrType.damage:
                    return ((float)fighter.AttackPower * plusRate);
				case EFightAttrType.recover:
					return ((float)fighter.RecoverPower * plusRate);
				case EFightAttrType.defence:
					return (float)fighter.DefensePower * plusRate;
				case EFightAttrType.crit:
					return (float)fighter.CritRateTotal * plusRate;
				case EFightAttrType.critdamage:
					return (float)fighter.CritDamageRate * plusRate;
				case EFightAttrType.hpmax:
					return (float)fighter.MaxHP * plusRate;
				case EFightAttrType.hp:
					return (float)fighter.Hp * plusRate;

            }
            return 0.0f;
        }
        /// <summary>
        /// Computes the whole heal from the caster's attack power, flat add and per-level growth,
        /// adds the skill bonus, then splits it evenly across the collider's hits. For attack 1000,
        /// rate 0.5, add 100, growth 20, level 3 and 4 hits: 500 + 100 + 40 = 640, plus any bonus,
        /// then 160 per hit.
        /// </summary>
        public uint CalcSkillHeal(Fighter caster, Fighter target, DataSkill skill, SkillColliderData colliderData,
                                  bool bMustCrit, int nSkillLevel)
        {
            float Heal = (float)caster.AttackPower * skill.DamageRate +
                         skill.DamageAdd + skill.DmgLvUp * (nSkillLevel - 1);
            if (bEnableFileLog)
            {
                LogToFile("CalcSkillHeal " + caster.AttackPower + "*" + skill.DamageRate + "+" + skill.DamageAdd + "+(" + skill.DmgLvUp + "*(" + nSkillLevel + "-" + "1)) = " + Heal);
            }
            Heal += GetSkillPlusValue(caster, target, skill, nSkillLevel);

            if (bEnableFileLog)
            {
                LogToFile("CalcSkillHeal Plus " + Heal + " " + Heal / colliderData.data.Count);
            }

            // The per-hit value is truncated toward zero when cast to uint, so a total of 641 over
            // 4 hits gives 160 and the remainder is dropped; colliderData.data must have at least
            // one entry.
            uint result = (uint)(Heal / colliderData.data.Count);
            if (GamePortal.Instance.bOutputDamageCalc)
            {
                // The debug output is switched on only for these two lines and switched off again,
                // so damage-calc logging does not leave XDebug enabled.
                XDebug.bEnabel = true;
                XDebug.Log("Heal / HitCount " + colliderData.data.Count);
                XDebug.Log("Heal = " + result);
                XDebug.bEnabel = false;
            }
            if (bEnableFileLog)
            {
                LogToFile("CalcSkillHeal Heal " + result);
            }
            return result;
        }
        /// <summary>
        /// Plays the HP pickup effect at vPos and registers OnRecoverEffectPlayed, so when the
        /// delayable effect reports back, its position is written into the drop with the matching
        /// round.
        /// </summary>
        public int PlayRecoverEffect(Vector3 vPos)
        {
            return EffectManager.Instance.PlayEffectDelayable(CC_GetHPEffectID, vPos, vPos, OnRecoverEffectPlayed, true);
        }
        /// <summary>
        /// Goes through Instance, so the drop list of the shared manager is updated no matter which
        /// object received the callback.
        /// </summary>
        public void OnRecoverEffectPlayed(Vector3 vPos, int nRound)
        {
            Instance.UpdateDropPosition(nRound, vPos);
        }
    }
}
