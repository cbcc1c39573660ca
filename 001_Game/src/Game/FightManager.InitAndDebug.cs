/*
 * Part of the fight manager: it loads combat tuning values from GameConfig, draws IMGUI debug
 * windows, starts the role side's round once every fighter is set up, and applies passive skills.
 * OnInit has to run first, because it fills the fighter position lists and starts the
 * "FightSceneMgr_Script" instance that the debug windows and replay buttons later call by name.
 * Most methods work over the shared RoleFighter and EnemyFighter lists and skip null slots. Only
 * CheckRoundSwitch changes round state: it sets m_bRoleRound, resets skill counts and colliders,
 * and switches the camera state. ProcessPassiveSkill pushes statuses between the two lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game
{
    public partial class FightManager
    {
        /// <summary>
        /// Fight state is kept only in CameraShaker here, so this just forwards the value.
        /// </summary>
        public void SetFightState(int nState)
        {
            CameraShaker.ChangeState(nState);
        }

        public void OnInit()
        {
            GameConfig config = GameConfig.Instance;
            // PowerRegenRate is read from the "XPDamageHitRate" key, not from a key of its own
            // name.
            PowerRegenRate = config.GetFloat("XPDamageHitRate");
            PowerDropHitRate = config.GetFloat("PowerDropHitRate");
            // The usable cost is set 0.01 below the configured one, and the next lines keep their
            // ratio. For example, a configured 1.0 gives PowerCost 0.99 and PowerCostSrcPer 0.99.
            // A configured 0 makes the ratio negative infinity.
            PowerCost = config.GetFloat("PowerCost") - 0.01f;
            PowerCostSrc = config.GetFloat("PowerCost");
            PowerCostSrcPer = PowerCost / PowerCostSrc;
            PowerMax = config.GetFloat("PowerMax");
            PowerDrop = config.GetFloat("PowerDrop");
            FightMoveSpeed = config.GetFloat("FightMoveSpeed");
            AttackMoveSpeed = config.GetFloat("AttackMoveSpeed");
            // Only the exact value 1 turns this on; any other integer turns it off.
            bBreakMoveCast = config.GetInt("BreakMoveCast") == 1;
            BreakModeOdds = config.GetFloat("BreakModeOdds");
            BackJumpTime = config.GetFloat("BackJumpTime");
            HitInterval = config.GetFloat("HitInterval");
            APDropOdds = config.GetFloat("APDropOdds");
            Gravity = config.GetFloat("Gravity");
            GravityModifyHeight = config.GetFloat("GravityModifyHeight");
            AirXSpeedLimit = config.GetFloat("AirXSpeedLimit");
            Friction = config.GetFloat("Friction");
            HPDropNormalHitRate = config.GetFloat("HPDropNormalHitRate");
            HPDropXPHitRate = config.GetFloat("HPDropXPHitRate");
            ComboDamageRate = config.GetFloat("ComboDamageRate");
            CC_GetHPEffectID = config.GetInt("GetHPEffect");
            CC_HPBallDropNum = config.GetInt("HPBallDropNum");
            AirHitAddPowerRate = config.GetFloat("AirHitAddPowerRate");
            DefaultHitFlyLimit = config.GetFloat("DefaultHitFlyLimit");
            BeXPAttackPowerRate = config.GetFloat("BeXPAttackPowerRate");
            BlockRecoverInterval = config.GetFloat("BlockRecoverInterval");
            DefaultHitFly = config.GetFloat("DefaultHitFly");
            BlockEffect = config.GetInt("BlockEffect");
            BlockShakeTime = config.GetFloat("BlockShakeTime");
            // The three-argument Color constructor leaves alpha at 1.
            BlockFlashColor = new Color(config.GetFloat("BlockFlashColorR"), config.GetFloat("BlockFlashColorG"), config.GetFloat("BlockFlashColorB"));
            BlockOverPauseTime = config.GetFloat("BlockOverPauseTime");
            BlockOverEffect = config.GetInt("BlockOverEffect");
            BlockOverShakeNum = config.GetInt("BlockOverShakeNum");
            BlockOverShakeTime = config.GetFloat("BlockOverShakeTime");
            BlockOverFlashTime = config.GetFloat("BlockOverFlashTime");

            // The script must be started here before any later CallFunction on
            // "FightSceneMgr_Script".
            ScriptInstanceState.Instance.OnInit("FightSceneMgr_Script");

            // Three step durations are added under key 10 in this order: the first comes from
            // config and the next two are fixed at 0.1 seconds.
            CameraShaker.AddStepDuration(10, config.GetFloat("ManualSkillAlphaTime"));
            CameraShaker.AddStepDuration(10, 0.1f);
            CameraShaker.AddStepDuration(10, 0.1f);

            // The lists are cleared first so that calling OnInit again rebuilds them instead of
            // adding more entries.
            lAllFighterPos.Clear();
            lHeroFightPos.Clear();
            lHeroFightIndex.Clear();
            for (int pos = 0; pos < 9; pos++)
            {
                lAllFighterPos.Add(pos);
            }
            // Each of the nine slots maps to a hero index, with -1 for slots that hold no hero.
            // lHeroFightIndex is the reverse map: slot 5 gives hero 2, and lHeroFightIndex[2] is
            // 5.
            lHeroFightPos.AddRange(new int[] { -1, 0, -1, 1, -1, 2, -1, 3, -1 });
            lHeroFightIndex.AddRange(new int[] { 1, 3, 5, 7 });
        }

        /// <summary>
        /// windowID goes unused; the int parameter matches the IMGUI window callback signature.
        /// </summary>
        public void ShowFightStatusWindow(int windowID)
        {
            EntityManager.Instance.ShowStatus();
        }

        /// <summary>
        /// Enemy details go in the left column at x 5 and role details in the right column at x
        /// 300. Each fighter takes two 21-pixel rows below the two header rows.
        /// </summary>
        public void ShowFightInfoWindow(int windowID)
        {
            GUI.TextField(new Rect(5f, 2f, 295f, 20f), "最大能量:" + Instance.m_EnemyTeam.GetMaxPower());
            GUI.TextField(new Rect(300f, 2f, 295f, 20f), "最大能量:" + Instance.m_RoleTeam.GetMaxPower());
            GUI.TextField(new Rect(5f, 22f, 295f, 40f), "队长:" + Instance.m_uEnemyLeaderID + " 队长技:" + Instance.m_nEnemyLeaderSkillID + " Time:" + Instance.m_fFightRealTime);
            GUI.TextField(new Rect(300f, 22f, 295f, 40f), "队长:" + Instance.m_uRoleLeaderID + " 队长技:" + Instance.m_nRoleLeaderSkillID + " Time:" + Instance.m_fFightRealTime);

            int x = 300;
            int y = 45;
            // Null slots are skipped and use no rows, so the rows stay packed.
            for (int i = 0; i < RoleFighter.Count; i++)
            {
                Fighter fighter = RoleFighter[i];
                if (fighter == null)
                {
                    continue;
                }
                GUI.TextField(new Rect(x, y, 295f, 20f),
                    fighter.Index + " " + fighter.SubTitle + ":" + fighter.Hp + "/" + fighter.MaxHP
                    + " Power:" + CountFightersById(fighter.Id)
                    + " " + fighter.ManualSkillCooldown + "/" + fighter.m_ManualSkillInitCD
                    + " " + fighter.strCurrAnim + " " + fighter.nCurrAnimFrame + "/" + fighter.nCurrAnimMaxFrame);
                y += 21;
                // Passive status IDs are joined with a space after each one, including the last.
                string passive = "";
                foreach (SStatus status in fighter.lPassiveStatus)
                {
                    passive = passive + status.ID.ToString() + " ";
                }
                GUI.TextField(new Rect(x, y, 295f, 20f), "Passive:" + passive);
                y += 21;
            }

            x = 2;
            y = 45;
            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                Fighter fighter = EnemyFighter[i];
                if (fighter == null)
                {
                    continue;
                }
                // Enemy lines are drawn in red, and the color is reset to white afterwards so the
                // controls that follow are not tinted.
                GUI.contentColor = new Color(1f, 0f, 0f);
                GUI.TextField(new Rect(x, y, 295f, 20f),
                    fighter.Index + " " + fighter.SubTitle + ":" + fighter.Hp + "/" + fighter.MaxHP
                    + " Power:" + CountFightersById(fighter.Id)
                    + " " + fighter.ManualSkillCooldown + "/" + fighter.m_ManualSkillInitCD
                    + " " + (fighter.m_bStun ? "眩晕" : " ")
                    + " " + fighter.strCurrAnim + " " + fighter.nCurrAnimFrame + "/" + fighter.nCurrAnimMaxFrame);
                GUI.contentColor = new Color(1f, 1f, 1f);
                y += 21;
                string passive = "";
                foreach (SStatus status in fighter.lPassiveStatus)
                {
                    passive = passive + status.ID.ToString() + " ";
                }
                GUI.TextField(new Rect(x, y, 295f, 20f), "Passive:" + passive);
                y += 21;
            }

            // The script is called every time the window is drawn, just before m_record is shown.
            ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "RefreshFightRecord");

            // The record line goes at the y where the enemy loop stopped. It sits in the left
            // column during the role round and in the right column otherwise.
            float recordX = m_bRoleRound ? 5f : 300f;
            GUI.TextField(new Rect(recordX, y, 295f, 20f), m_record.srcIndex + " - " + m_record.dstIndex + " : " + m_record.nOffset);
        }

        public void ShowFightReplay(int windowID)
        {
            // The replay folder and all its subfolders are searched again each time the window is
            // drawn.
            string[] files = Directory.GetFiles(AssetBundleManager.GetLocalPath("../Replay/"), "*.rep", SearchOption.AllDirectories);
            m_vReplayScrollPos = GUI.BeginScrollView(new Rect(5f, 5f, 210f, 200f), m_vReplayScrollPos, new Rect(5f, 5f, 210f, 200f), false, false);
            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i];
                // Only the part after the last '/' is shown. If the path uses '\' separators,
                // LastIndexOf returns -1, start becomes 0, and the full path is shown.
                int start = fileName.LastIndexOf("/") + 1;
                fileName = fileName.Substring(start, fileName.Length - start);
                // The selection is kept as a full path. Toggling on another entry selects it, and
                // toggling off the selected entry clears it, so at most one entry is selected.
                bool selected = strSelectRepFile.CompareTo(files[i]) == 0;
                if (GUI.Toggle(new Rect(10f, 10 + i * 18, 200f, 18f), selected, fileName))
                {
                    strSelectRepFile = files[i];
                }
                else if (selected)
                {
                    strSelectRepFile = "";
                }
            }
            GUI.EndScrollView();

            // GUI.Button is evaluated first, so the button is always drawn; loading also needs a
            // selection and a file that exists.
            if (GUI.Button(new Rect(5f, 205f, 100f, 30f), "播放录像") && strSelectRepFile.Length > 0 && File.Exists(strSelectRepFile))
            {
                using (FileStream stream = new FileStream(strSelectRepFile, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // A replay file holds a 4-byte little-endian length followed by that many
                    // packet bytes. If the file is shorter, ReadBytes returns fewer bytes.
                    int length = reader.ReadInt32();
                    m_replayPacket = new ReplayPacket(reader.ReadBytes(length));
                    ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "StartReplayFile");
                }
            }

            // This loads the file the same way as playback, but then asks the script to export it
            // instead of starting a replay.
            if (GUI.Button(new Rect(105f, 205f, 100f, 30f), "输出XLS") && strSelectRepFile.Length > 0 && File.Exists(strSelectRepFile))
            {
                using (FileStream stream = new FileStream(strSelectRepFile, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int length = reader.ReadInt32();
                    m_replayPacket = new ReplayPacket(reader.ReadBytes(length));
                    ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OutputReplayFile");
                }
            }
        }

        public void ShowDamageRecord(int windowID)
        {
            // The script is called before lRecordString is drawn, once per draw.
            ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "ShowRecordData");
            int y = 25;
            // The font size is set on the shared skin, so it also applies to every later label
            // that uses that skin.
            GUI.skin.label.fontSize = 12;
            foreach (string record in lRecordString)
            {
                GUI.Label(new Rect(5f, y, 195f, 15f), record);
                y += 20;
            }
        }

        /// <summary>
        /// The first 150-pixel column shows memory figures. Role fighters are laid out to the right
        /// at y 5, and enemies sit below them at y 255, starting at the same x.
        /// </summary>
        public void ShowMemoryWindow(int windowID)
        {
            int x = 10;
            CameraShaker.DrawDebugWindow("回合状态", x, 5, m_bRoleRound, 12);
            // GetTotalMemory(true) forces a full garbage collection each time the window is drawn,
            // before it reports.
            GUI.Button(new Rect(x, 370f, 150f, 25f), GC.GetTotalMemory(true).ToString());
            GUI.Button(new Rect(x, 400f, 150f, 25f), Profiler.usedHeapSize.ToString());

            int collections = 0;
            // A collection of a higher generation also counts for the lower ones, so this sum
            // counts a generation 2 collection once per generation. Each count is also logged on
            // every draw.
            for (int generation = 0; generation <= GC.MaxGeneration; generation++)
            {
                collections += GC.CollectionCount(generation);
                XDebug.Log("CollectionCount" + generation + " " + GC.CollectionCount(generation));
            }
            GUI.Button(new Rect(x, 430f, 150f, 25f), collections.ToString());

            x += 155;
            int fightersX = x;
            for (int i = 0; i < RoleFighter.Count; i++)
            {
                Fighter fighter = RoleFighter[i];
                if (fighter != null)
                {
                    fighter.DrawDebugInfo(fighter.Id.ToString(), x, 5);
                    x += 155;
                }
            }

            // The close button sits just right of the last role fighter column.
            if (GUI.Button(new Rect(x, 5f, 25f, 25f), "X"))
            {
                GamePortal.Instance._ShowStateWindow = false;
            }

            x = fightersX;
            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                Fighter fighter = EnemyFighter[i];
                if (fighter != null)
                {
                    fighter.DrawDebugInfo(fighter.Id.ToString(), x, 255);
                    x += 155;
                }
            }
        }

        public void CheckBackJumpTimeout(int nState)
        {
        }

        /// <summary>
        /// Nothing happens until positions are initialized and every non-null fighter on both sides
        /// reports IsSetUp. If any enemy is not set up, the role side is not checked at all.
        /// Because the method just returns, it has to be called again until it succeeds.
        /// </summary>
        public void CheckRoundSwitch(int nState)
        {
            bool allSetUp = true;
            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                Fighter fighter = EnemyFighter[i];
                if (fighter != null && !fighter.IsSetUp)
                {
                    allSetUp = false;
                    break;
                }
            }
            if (allSetUp)
            {
                for (int i = 0; i < RoleFighter.Count; i++)
                {
                    Fighter fighter = RoleFighter[i];
                    if (fighter != null && !fighter.IsSetUp)
                    {
                        allSetUp = false;
                        break;
                    }
                }
            }

            if (!IsPositionsInitialized || !allSetUp)
            {
                return;
            }

            // Each role fighter gets 3 skills and the same attack count, and its temporary
            // collider is turned off; enemies get theirs turned on.
            for (int i = 0; i < RoleFighter.Count; i++)
            {
                Fighter fighter = RoleFighter[i];
                if (fighter != null)
                {
                    fighter.SkillCount = 3;
                    fighter.m_nAttackNum = fighter.SkillCount;
                    fighter.TempColliderObject.SetActive(false);
                }
            }
            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                Fighter fighter = EnemyFighter[i];
                if (fighter != null)
                {
                    fighter.TempColliderObject.SetActive(true);
                }
            }
            // An object is made only for role fighters that don't have one yet, so repeated
            // switches reuse it.
            for (int i = 0; i < RoleFighter.Count; i++)
            {
                Fighter fighter = RoleFighter[i];
                if (fighter != null && fighter.ShadowObject == null)
                {
                    // The object is named "<Id>_AtkObj" even though it is stored as ShadowObject.
                    GameObject attackObject = new GameObject(fighter.Id + "_AtkObj");
                    attackObject.layer = LayerMask.NameToLayer("Collider");
                    fighter.ShadowObject = attackObject;
                }
            }

            // Zero means no active effect, so the ID is reset after the effect is destroyed.
            if (ActiveEffectCasterId != 0)
            {
                EffectManager.Instance.DestroyEffect(ActiveEffectCasterId);
                ActiveEffectCasterId = 0;
            }

            SetFightState(14);
            RequestSkillCountUpdate();
            m_bRoleRound = true;

            // The drop box's screen position under the UI camera is given the main camera's depth
            // for RolePositions[0], then turned into a world point. If "DropBoxItem" is not found,
            // DropUIWorldPos keeps its previous value.
            m_DropUIObj = GameObject.Find("DropBoxItem");
            if (m_DropUIObj != null)
            {
                Vector3 screenPos = Game.Common.Singleton<UIManager>.singleton.UICamera.WorldToScreenPoint(m_DropUIObj.transform.position);
                screenPos.z = Camera.main.WorldToScreenPoint(RolePositions[0]).z;
                DropUIWorldPos = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }

        /// <summary>
        /// Type 0 targets the caster. Type 1 targets slot 0 if it is alive, otherwise slots 1 and 2
        /// if both are alive, otherwise slot 3, which is not checked. Types 2 and 3 return the
        /// caster's own or the opposing team list itself, null and dead entries included, so
        /// changing the result changes that list. Type 4 targets one living opponent. Any other
        /// type returns an empty list.
        /// </summary>
        public List<Fighter> GetAddStatusFighter(int nTargetType, Fighter caster)
        {
            List<Fighter> targets = new List<Fighter>();
            switch (nTargetType)
            {
                case 0:
                    targets.Add(caster);
                    break;
                case 1:
                {
                    // Slots are read directly by index, so the team list needs enough entries for
                    // the branch that is reached, up to index 3.
                    List<Fighter> team = caster.IsRoleSide() ? RoleFighter : EnemyFighter;
                    if (team[0] != null && !team[0].IsDead())
                    {
                        targets.Add(team[0]);
                    }
                    else if (team[1] != null && !team[1].IsDead() && team[2] != null && !team[2].IsDead())
                    {
                        targets.Add(team[1]);
                        targets.Add(team[2]);
                    }
                    else
                    {
                        targets.Add(team[3]);
                    }
                    break;
                }
                case 2:
                    targets = caster.IsRoleSide() ? RoleFighter : EnemyFighter;
                    break;
                case 3:
                    targets = caster.IsRoleSide() ? EnemyFighter : RoleFighter;
                    break;
                case 4:
                {
                    List<Fighter> opponents = caster.IsRoleSide() ? EnemyFighter : RoleFighter;
                    List<Fighter> alive = new List<Fighter>();
                    for (int i = 0; i < opponents.Count; i++)
                    {
                        if (opponents[i] != null && !opponents[i].IsDead())
                        {
                            alive.Add(opponents[i]);
                        }
                    }
                    // Picks one living opponent at random; none when every opponent is dead.
                    if (alive.Count > 0)
                        targets.Add(alive[(int)random(222222) % alive.Count]);
                    break;
                }
            }
            return targets;
        }

        /// <summary>
        /// Role passives are applied before enemy passives, so the role side's team statuses are
        /// added first. Each living fighter then processes its passive statuses with the
        /// start-of-fight flag.
        /// </summary>
        public void ProcessPassiveSkill(bool bStartFight)
        {
            ApplyPassiveSkills(RoleFighter, EnemyFighter);
            ApplyPassiveSkills(EnemyFighter, RoleFighter);

            for (int i = 0; i < RoleFighter.Count; i++)
            {
                if (RoleFighter[i] != null && !RoleFighter[i].IsDead())
                {
                    RoleFighter[i].ProcessPassiveStatus(false, false, bStartFight);
                }
            }
            for (int i = 0; i < EnemyFighter.Count; i++)
            {
                if (EnemyFighter[i] != null && !EnemyFighter[i].IsDead())
                {
                    EnemyFighter[i].ProcessPassiveStatus(false, false, bStartFight);
                }
            }
        }

        /// <summary>
        /// For each living owner, every passive skill ID is looked up. If awake data exists for the
        /// owner's awake level, the skill is swapped for the one whose ID is TriggerParam1.
        /// SelfStatus goes to the owner. TeamStatus goes to every living receiver, with the owner
        /// as the source.
        /// </summary>
        private void ApplyPassiveSkills(List<Fighter> team, List<Fighter> opponents)
        {
            for (int i = 0; i < team.Count; i++)
            {
                Fighter owner = team[i];
                if (owner == null || owner.IsDead() || owner.m_PassiveSkill.Count <= 0)
                {
                    continue;
                }
                for (int j = 0; j < owner.m_PassiveSkill.Count; j++)
                {
                    int skillId = owner.m_PassiveSkill[j];
                    DataSkill skill = DataSkillManager.GetInstance().GetDataBySkillID(skillId);
                    // The level comes from the original skill ID, so a swapped-in awake skill
                    // still uses the base skill's level.
                    int skillLevel = owner.GetSkillLevel(skillId);
                    if (skill != null)
                    {
                        DataSkillAwake awake = DataSkillAwakeManager.GetInstance().GetDataBySkillID(skill.SkillID, (sbyte)owner.GetSkillAwakeLevel((uint)skill.SkillID));
                        if (awake != null)
                        {
                            skill = DataSkillManager.GetInstance().GetDataBySkillID((int)awake.TriggerParam1);
                        }
                    }
                    // If either the base lookup or the awake replacement lookup finds nothing, the
                    // skill is skipped.
                    if (skill == null)
                    {
                        continue;
                    }

                    for (int k = 0; k < skill.SelfStatus.Count; k++)
                    {
                        owner.AddPassiveStatus(skill.SelfStatus[k], skillLevel, owner);
                    }

                    if (skill.TeamStatus.Count > 0)
                    {
                        // A CastTarget of 0 sends team statuses to the opposing list; any other
                        // value sends them to the owner's own team.
                        List<Fighter> receivers = skill.CastTarget == 0 ? opponents : team;
                        for (int k = 0; k < skill.TeamStatus.Count; k++)
                        {
                            for (int r = 0; r < receivers.Count; r++)
                            {
                                if (receivers[r] != null && !receivers[r].IsDead())
                                {
                                    receivers[r].AddPassiveStatus(skill.TeamStatus[k], skillLevel, owner);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
