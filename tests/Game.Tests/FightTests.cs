using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Common;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The turn-based fight: its rules (damage and heal, element relation, the seeded generator and
    // odds, fighter ids, SP and power, score and rank) on fighters made as the script makes them
    // (FightTeam.SetHero and SetMonster), and a whole fight set up as the script sets it, played
    // through the fight dialog's commands from its start to its end.
    [Collection("Static data")]
    public class FightTests : System.IDisposable
    {
        static FightManager Fight { get { return FightManager.Instance; } }

        // The start scene as the other tests build it: the main camera, the UI root with XUITool,
        // and GamePortal (switched off, so Client does not start the launcher).
        public FightTests()
        {
            UITests.EnsureStartScene();
        }

        // Each test's fighters leave with it, the fight dialog closes and the config is as before.
        public void Dispose()
        {
            EntityManager.Instance.ReleaseAllEntities();
            DlgBase<DlgFight, DlgFightBehaviour>.singleton.SetVisible(false, "");
            Dictionary<string, DataConfig> config = DataConfigManager.GetInstance().ConfigsByIndex;
            foreach (var kv in m_oldConfig)
            {
                if (kv.Value == null)
                    config.Remove(kv.Key);
                else
                    config[kv.Key] = kv.Value;
            }
        }

        readonly Dictionary<string, DataConfig> m_oldConfig = new Dictionary<string, DataConfig>();

        // A GameConfig key (the config table's row).
        void Config(string key, float value)
        {
            Dictionary<string, DataConfig> config = DataConfigManager.GetInstance().ConfigsByIndex;
            if (!m_oldConfig.ContainsKey(key))
                m_oldConfig[key] = config.TryGetValue(key, out DataConfig old) ? old : null;
            config[key] = new DataConfig { Index = key, Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
        }

        // Two sides as the script sets them: heroes 101 and 102 for the player, monster 201 against
        // them; both teams then start from their reset state.
        static (Fighter hero, Fighter hero2, Fighter monster) TwoSides()
        {
            Fight.m_SceneType = FightSceneType.PVE;
            Fight.m_bRoleRound = true;
            Fight.m_RoleTeam.SetHero(new uint[] { 101, 102 }, false);
            Fight.m_EnemyTeam.SetMonster(new uint[] { 201 });
            Fight.m_RoleTeam.Reset();
            Fight.m_EnemyTeam.Reset();
            Fighter hero = Fight.RoleFighter[0], hero2 = Fight.RoleFighter[1], monster = Fight.EnemyFighter[0];
            foreach (Fighter f in new[] { hero, hero2, monster })
            {
                f.BaseHPMax = 5000;
                f.Hp = 5000;
                // The status layers start from their neutral values once processed.
                f.ProcessStatus(false, false, false);
                f.ProcessPassiveStatus(false, false, false);
            }
            return (hero, hero2, monster);
        }

        static SkillColliderData Hits(int count)
        {
            SkillColliderData data = new SkillColliderData();
            for (int i = 0; i < count; i++)
                data.data.Add(new ColliderData());
            return data;
        }

        [Fact]
        public void TheSeededGeneratorRepeatsAndOddsCompareItsDraw()
        {
            Fight.SetRandomSeed(1);
            Assert.Equal(new uint[] { 16838, 5758, 10113 }, new[] { Fight.random(0), Fight.random(0), Fight.random(0) });

            // The next draws from seed 1 are 17515 and 31051: 7515 and 1051 out of 10000.
            Fight.SetRandomSeed(1);
            Fight.random(0); Fight.random(0); Fight.random(0);
            Assert.False(Fight.CheckOdds(0, 0.75f));
            Assert.True(Fight.CheckOdds(0, 0.11f));
            Assert.True(Fight.CheckOdds(0, 1f));
            Fight.SetRandomSeed(1);
            Assert.False(Fight.CheckOdds(0, 0f));
        }

        [Fact]
        public void ElementsBeatInACircleAndTheTwoLastBeatEachOther()
        {
            // 2 beats 1, 1 beats 3, 3 beats 2; 4 and 5 beat each other; the rest is neutral.
            Assert.Equal(1, Fight.GetElementRelation(2, 1));
            Assert.Equal(1, Fight.GetElementRelation(1, 3));
            Assert.Equal(1, Fight.GetElementRelation(3, 2));
            Assert.Equal(2, Fight.GetElementRelation(1, 2));
            Assert.Equal(2, Fight.GetElementRelation(3, 1));
            Assert.Equal(2, Fight.GetElementRelation(2, 3));
            Assert.Equal(1, Fight.GetElementRelation(4, 5));
            Assert.Equal(1, Fight.GetElementRelation(5, 4));
            Assert.Equal(0, Fight.GetElementRelation(1, 1));
            Assert.Equal(0, Fight.GetElementRelation(1, 4));
        }

        [Fact]
        public void DamageRunsThroughElementDefenceCritAndItsShare()
        {
            var (hero, _, monster) = TwoSides();
            Config("ElementDamageBoost", 1.5f);
            Config("ElementDamageResist", 0.5f);
            hero.BaseDamage = 1000;
            hero.bodyType = 2;
            monster.bodyType = 1;
            // Defence 25 against a defence factor of 100 lets 1 - 25/125 = 0.8 through.
            monster.BaseDefense = 25f;
            monster.fDefFact = 100f;
            DataSkill skill = new DataSkill { SkillID = 9001, DamageRate = 1.5f, DamageAdd = 100 };

            sbyte relation; int style; bool fly, floor; SDamageCalc calc;
            // (1000 * 1.5 + 100) * 1.5 (element) * 0.8 = 1920, half of it for this hit.
            uint damage = Fight.CalcSkillDamage(hero, monster, skill, Hits(2), 2, 0.5f, out relation, out style, false, out fly, out floor, 0f, out calc);
            Assert.Equal((960u, (sbyte)1, 45), (damage, relation, style));

            // A crit adds 0.5 plus the crit damage rate: 1920 * (1 + 0.5 + 0.25) = 3360.
            hero.BaseCritDamageRate = 0.25f;
            Assert.Equal(3360u, Fight.CalcSkillDamage(hero, monster, skill, Hits(1), 1, 1f, out relation, out style, true, out fly, out floor, 0f, out calc));

            // The other way round the element resists: 1600 * 0.5 * 0.8 = 640.
            monster.BaseDamage = 1000;
            hero.BaseDefense = 25f;
            hero.fDefFact = 100f;
            Assert.Equal(640u, Fight.CalcSkillDamage(monster, hero, skill, Hits(1), 1, 1f, out relation, out style, false, out fly, out floor, 0f, out calc));
            Assert.Equal(2, relation);

            // Defence never keeps back more than 35%, and a cap on the skill holds the hit down.
            monster.BaseDefense = 10000f;
            Assert.Equal(1560u, Fight.CalcSkillDamage(hero, monster, skill, Hits(1), 1, 1f, out relation, out style, false, out fly, out floor, 0f, out calc));
            skill.MaxDamageRate = 1f;
            Assert.Equal(1000u, Fight.CalcSkillDamage(hero, monster, skill, Hits(1), 1, 1f, out relation, out style, false, out fly, out floor, 0f, out calc));
        }

        [Fact]
        public void HealIsSharedOverTheHitsAndTruncated()
        {
            var (hero, hero2, _) = TwoSides();
            hero.BaseDamage = 1000;
            DataSkill skill = new DataSkill { SkillID = 9002, DamageRate = 0.5f, DamageAdd = 10, DmgLvUp = 5f };
            // 1000 * 0.5 + 10 + 5 * (3 - 1) = 520 over 3 hits: 173 each.
            Assert.Equal(173u, Fight.CalcSkillHeal(hero, hero2, skill, Hits(3), false, 3));
        }

        [Fact]
        public void FighterIdsShowSideCounterSlotAndTableId()
        {
            // Heroes and monsters share one counter: (1000 + n) and (2000 + n + 1) millions.
            uint hero = Fight.AllocHeroID(5);
            uint n = hero / 1000000 - 1000;
            Assert.Equal(5u, hero % 1000000);
            Assert.Equal((2000 + n + 1) * 1000000 + 7, Fight.AllocMonsterID(7));

            // PVP ids come from the slot; the sides swap when the round limit is off.
            Assert.Equal(1002000009u, Fight.AllocPVPID(9, true, 2));
            Assert.Equal(2002000009u, Fight.AllocPVPID(9, false, 2));
            Fight.IsRoundLimitDisabled = true;
            try { Assert.Equal(2002000009u, Fight.AllocPVPID(9, true, 2)); }
            finally { Fight.IsRoundLimitDisabled = false; }

            // A fighter added to a free slot is entity 10000 + id, or 20000 + id as a PVP enemy.
            FightTeam team = new FightTeam();
            team.m_FighterList.AddRange(new Fighter[] { null, null });
            Assert.True(team.AddFighter(31, 0, false, FighterType.eHero, Vector3.zero, 0f));
            Assert.True(team.AddFighter(32, 1, true, FighterType.eHero, Vector3.zero, 0f));
            Assert.False(team.AddFighter(33, 1, true, FighterType.eHero, Vector3.zero, 0f));
            Assert.Equal(new uint[] { 10031, 20032 }, new[] { team.GetFighter(0).Id, team.GetFighter(1).Id });
        }

        [Fact]
        public void SpGrowsWithTheRoundsBestComboAndPowerStaysInItsRange()
        {
            var (hero, hero2, monster) = TwoSides();
            FightTeam team = Fight.m_RoleTeam;
            Config("HitCountSPRate", 0.1f);
            Config("MAXSP", 100f);
            team.AddSP(10f);
            team.RoundReset();
            // start 10 + added 20 * (1 + best combo 5 * 0.1) - used 5 = 35
            team.m_uRoundMaxComboNum = 5;
            team.AddSP(20f);
            team.AddSP(-5f);
            Assert.Equal(35f, team.GetSP(), 3);
            team.AddSP(500f);
            Assert.Equal(100f, team.GetSP(), 3);

            Fight.PowerMax = 100f;
            Assert.True(team.AddPower(hero.Id, 70f));
            Assert.True(team.AddPower(hero.Id, 70f));
            Assert.Equal(100f, team.GetPower(hero.Id), 3);
            Assert.True(team.AddPower(hero.Id, -300f));
            Assert.Equal(0f, team.GetPower(hero.Id), 3);
            // Id 0 gives every living fighter of the team the same; a fighter of the other side
            // is not the team's.
            hero2.Hp = 0;
            Assert.True(team.AddPower(0, 30f));
            Assert.Equal((30f, 0f), (team.GetPower(hero.Id), team.GetPower(hero2.Id)));
            Assert.False(team.AddPower(monster.Id, 30f));
        }

        [Fact]
        public void AnEffectOnOneRandomFoeWithNoneAliveHitsNobody()
        {
            var (hero, _, monster) = TwoSides();
            monster.Hp = 0;
            Assert.Empty(Fight.GetAddStatusFighter(4, hero));
        }

        [Fact]
        public void TheScoreRanksCombosAndSpecialHitsAndFewAttacksCapTheRank()
        {
            TwoSides();
            foreach (var kv in new Dictionary<string, float> { { "ComboHitBaseScore", 100f }, { "SpecialHitBaseScore", 50f },
                { "ScoreB", 100f }, { "ScoreA", 200f }, { "ScoreS", 300f }, { "ScoreSS", 400f }, { "ScoreSSS", 500f } })
                Config(kv.Key, kv.Value);
            DlgFight dialog = DlgBase<DlgFight, DlgFightBehaviour>.singleton;
            dialog.SetVisible(true, "");
            for (int i = 0; i < 100 && !dialog.IsDlgVisible(); i++)
                UiFrame();
            DlgFightBehaviour panel = dialog.Panel;
            var ranks = new[] { panel.m_Sprite_scoreC, panel.m_Sprite_scoreB, panel.m_Sprite_scoreA, panel.m_Sprite_scoreS, panel.m_Sprite_scoreSS, panel.m_Sprite_scoreSSS };
            // (Widgets change their visibility on the next frame.)
            System.Func<int> shown = () => { UiFrame(); return System.Array.FindIndex(ranks, r => r.gameObject.activeSelf); };

            // 12 combo hits over 4 attack hits: 300; 3 air and floor hits over the 3 others: 50.
            FightTeam team = Fight.m_RoleTeam;
            team.m_uCalcComboNum = 12;
            team.m_uRoundAttackHit = 4;
            team.m_uRoundAirHitNum = 2;
            team.m_uRoundFloorHitNum = 1;
            team.MaxAttackNum = 10;
            Fight.CalcFightScore();
            Assert.Equal((int)EFightRank.S, shown());
            // Fewer than three attacks in the team reach an A at best.
            team.MaxAttackNum = 2;
            Fight.CalcFightScore();
            Assert.Equal((int)EFightRank.A, shown());
            // 100 is just a B.
            team.m_uCalcComboNum = 4;
            team.m_uRoundAirHitNum = 0;
            team.m_uRoundFloorHitNum = 0;
            Fight.CalcFightScore();
            Assert.Equal((int)EFightRank.B, shown());
            // A single attack hit has no special score: 100 is still a B.
            team.m_uRoundAttackHit = 1;
            team.m_uCalcComboNum = 1;
            team.m_uRoundAirHitNum = 1;
            Fight.CalcFightScore();
            Assert.Equal((int)EFightRank.B, shown());
        }

        [Fact]
        public void ATimedDamageShareKeepsItsLinkThroughThePassivePass()
        {
            var (hero, hero2, _) = TwoSides();
            // Hero 2 takes half of hero's damage for two rounds.
            hero.lStatus.Add(new SStatus { attr = EStatusAttr.伤害分担, Elapsed = 0.5f, uRealDuration = 2, uCasterID = hero2.Id });
            hero.ProcessStatus(true, true, false);
            hero.ProcessPassiveStatus(true, true, false);
            Assert.Equal((hero2.Id, 0.5f), (hero.uDamageShareID, hero.fDamageShareRate));
        }

        [Fact]
        public void ALifeLinkSplitsAHitOverTheLinkedLivingOnly()
        {
            var (hero, hero2, monster) = TwoSides();
            hero.m_bStatusLifeLink = hero2.m_bStatusLifeLink = true;
            DataSkill skill = new DataSkill { SkillID = 9003 };
            // 1000 over the two links: the defender keeps 500 of it and hero 2 takes the other 500.
            new AttackAction().ApplyDamage(monster, hero, skill, 1000, 0, 0, false, false, false, false, false, 1, 1f, new SDamageCalc());
            Assert.Equal((4500u, 4500u), (hero.Hp, hero2.Hp));
            // A further hit on a defender already down, with no linked fighter left alive, is its
            // own.
            hero.Hp = hero2.Hp = 0;
            new AttackAction().ApplyDamage(monster, hero, skill, 1000, 0, 0, false, false, false, false, false, 1, 1f, new SDamageCalc());
            Assert.Equal((0u, 0u), (hero.Hp, hero2.Hp));
        }

        [Fact]
        public void AStateChangeLeavesTheOldStateBeforeEnteringTheNew()
        {
            List<string> calls = new List<string>();
            GStateMachine machine = new GStateMachine(1);
            foreach (int id in new[] { 1, 2 })
                machine.RegisterState(id, new GState("s" + id, () => calls.Add("enter" + id), null, () => calls.Add("exit" + id)));
            machine.ChangeState(1);
            machine.ChangeState(2);
            Assert.Equal(new[] { "enter1", "exit1", "enter2" }, calls);
        }

        [Fact]
        public void TheEndOfThePvpSpeedIntroPutsItsAnchorBack()
        {
            DlgFight dialog = DlgBase<DlgFight, DlgFightBehaviour>.singleton;
            dialog.SetVisible(true, "");
            RunUntil(() => dialog.IsDlgVisible(), 100);
            Vector3 centre = dialog.Panel.m_Anchor_Center.GetLocalPos();
            // PVP hides the panel and the intro lifts its centre anchor out of the hidden depth.
            dialog.Hide();
            dialog.ShowSpeed();
            dialog.OnArenaSpeedFinish();
            Assert.Equal((0f, centre), (dialog.Panel.transform.localPosition.z, dialog.Panel.m_Anchor_Center.GetLocalPos()));
        }

        [Fact]
        public void AWalkAskedForAfterAFastMoveHasEndedRuns()
        {
            var (hero, _, _) = TwoSides();
            hero.Pos = Vector3.zero; // (fighters wait off the arena)
            // Each event runs on the next update and the walk takes one fixed step.
            hero.EnqueueEvent(new MoveEvent { Type = MoveType.FastMove, Target = new Vector3(1f, 0f, 0f), Speed = 1000f });
            hero.Update();
            hero.FixedUpdate();
            hero.EnqueueEvent(new MoveEvent { Type = MoveType.Normal, Target = new Vector3(2f, 0f, 0f), Speed = 1000f });
            hero.Update();
            hero.FixedUpdate();
            Assert.Equal(new Vector3(2f, 0f, 0f), hero.Pos);
        }

        // Skills of the fight run (the skill table's rows). 9101: the heroes' one-target attack
        // that walks up to its target; 9102: the heroes' special skill on the whole other side,
        // costing 50 power; 9201: the monster's attack. Their names, actions and the model path of
        // the fighter rows are indexes into the string tables (language, base).
        static readonly string[] Language = { "", "Slash", "Storm", "Bite" };
        static readonly string[] Base = { "", "attack1", "skill", "run", "character/c_fighter.bundle" };

        static void SkillRows()
        {
            Dictionary<int, DataSkill> skills = DataSkillManager.GetInstance().Entries;
            skills[9101] = new DataSkill { SkillID = 9101, ColliderID = 9101, NameIndex = 1, SkillActionIndex = 1, MoveActionIndex = 3, IntonateActionIndex = 1, DamageRate = 1f, SelectRange = 5 };
            skills[9102] = new DataSkill { SkillID = 9102, ColliderID = 9102, NameIndex = 2, SkillActionIndex = 2, MoveActionIndex = 3, IntonateActionIndex = 2, DamageRate = 2f, AttackType = 1, MaxLevel = 50, SelectRange = 5 };
            skills[9201] = new DataSkill { SkillID = 9201, ColliderID = 9201, NameIndex = 3, SkillActionIndex = 1, MoveActionIndex = 3, IntonateActionIndex = 1, DamageRate = 1f, SelectRange = 5 };
            foreach (int id in new[] { 9101, 9102, 9201 })
            {
                // No statuses.
                skills[id].SkillValues = new List<float>();
                skills[id].AddStatus = new List<uint>();
                skills[id].SelfStatus = new List<uint>();
                skills[id].TeamStatus = new List<uint>();
            }
            // Their hits (collider.xml rows): one hit half-way through the attack, two for the
            // special skill, which also names a camera path.
            SkillColliderManager.Instance.LoadDataFromXml(
                "<ColliderPool>" +
                "<Collider><SkillID>9101</SkillID><CastPosition>2</CastPosition><SkillTime>1</SkillTime><CastMove>False</CastMove><CastAline>True</CastAline>" +
                "<Hit><Time>0.5</Time><Offest>Offset_Target</Offest><Sphere><Center><X>0</X><Y>1</Y><Z>0</Z></Center><Radius>0.5</Radius></Sphere></Hit></Collider>" +
                "<Collider><SkillID>9102</SkillID><CastPosition>0</CastPosition><SkillTime>1</SkillTime><CastMove>False</CastMove><CastAline>False</CastAline><CameraPath>closeup</CameraPath>" +
                "<Hit><Time>0.3</Time><Offest>Offset_Target</Offest><Sphere><Center><X>0</X><Y>1</Y><Z>0</Z></Center><Radius>1</Radius></Sphere></Hit>" +
                "<Hit><Time>0.6</Time><Offest>Offset_Target</Offest><Sphere><Center><X>0</X><Y>1</Y><Z>0</Z></Center><Radius>1</Radius></Sphere></Hit></Collider>" +
                "<Collider><SkillID>9201</SkillID><CastPosition>2</CastPosition><SkillTime>1</SkillTime><CastMove>False</CastMove><CastAline>True</CastAline>" +
                "<Hit><Time>0.5</Time><Offest>Offset_Target</Offest><Sphere><Center><X>0</X><Y>1</Y><Z>0</Z></Center><Radius>0.5</Radius></Sphere></Hit></Collider>" +
                "</ColliderPool>");
        }

        // The part of the game's main script a fight asks for: the cards, which copy a hero's
        // character row and a monster's unit row into the fighter, and the special-monster check
        // (no monster of these fights runs away at the start of its round).
        const string MainScript = @"
class ScriptMain
{
    void Hero_RefreshLogicCard1(uint id, bool ui)
    {
        a773 f = a279.Instance.FindEntity(id) as a773;
        CharacterData row = CharacterDataManager.GetInstance().GetById(f.SessionId);
        f.ModelPath = row.GetModelPath();
        f.bodyType = row.Element;
        f.BaseHPMax = (uint)row.HP;
        f.Hp = f.BaseHPMax;
        f.BaseDamage = (uint)row.Attack;
        f.BaseDefense = row.Defence;
        f.fDefFact = 100f;
        // The last skill of the row is the special one, the others are the attacks in order.
        f.SkillCount = row.SkillList.Count - 1;
        f.ManualSkillList.Clear();
        for (int i = 0; i < f.SkillCount; i++)
            f.ManualSkillList.Add(row.SkillList[i]);
        f.ManualSkillId = row.SkillList[f.SkillCount];
    }

    void a6376(uint id, bool ui)
    {
        a773 f = a279.Instance.FindEntity(id) as a773;
        UnitData row = UnitDataManager.GetInstance().GetById(f.SessionId);
        f.ModelPath = row.GetModelPath();
        f.BaseHPMax = (uint)row.DataVar[0];
        f.Hp = f.BaseHPMax;
        f.BaseDamage = (uint)row.DataVar[1];
        f.fDefFact = 100f;
        f.m_SkillID.AddRange(row.Skill);
    }

    bool CheckSpecialMonsterLive(a773 fighter) { return true; }
}";

        // The heroes' character rows and the monsters' unit rows.
        static void FighterRows()
        {
            foreach (uint id in new uint[] { 101, 102 })
                CharacterDataManager.GetInstance().Entries[id] = new CharacterData { ID = id, ModelPathIndex = 4, HP = 3000f, Attack = 900f, SkillList = new List<int> { 9101, 9101, 9102 } };
            foreach (uint id in new uint[] { 201, 202 })
                UnitDataManager.GetInstance().Entries[id] = new UnitData { ID = id, ModelPathIndex = 4, DataVar = new List<float> { 5000f, 300f }, Skill = new List<int> { 9201 } };
        }

        // The arena markers the scene's position bundle holds.
        const string Arena =
            "location\n" +
            "location/hero0 pos=-2,0,0\nlocation/hero1 pos=-3,0,1\nlocation/hero2 pos=-3,0,-1\nlocation/hero3 pos=-4,0,0\n" +
            "location/PVP0 pos=2,0,0\nlocation/PVP1 pos=3,0,1\nlocation/PVP2 pos=3,0,-1\nlocation/PVP3 pos=4,0,0\n" +
            "location/monster0 pos=2,0,0\nlocation/monster1 pos=2,0,1.5\nlocation/monster2 pos=2,0,-1.5\n" +
            "location/monster3 pos=3.5,0,0\nlocation/monster4 pos=3.5,0,1.5\nlocation/monster5 pos=3.5,0,-1.5\n" +
            "location/monster6 pos=5,0,0\nlocation/monster7 pos=5,0,1.5\nlocation/monster8 pos=5,0,-1.5\n";

        static void UiFrame()
        {
            EngineLoop.RunFrame();
            Singleton<UIManager>.singleton.Update();
        }

        // One frame as Client runs it: the fixed step (camera path, fight, entities), the update,
        // the timers and the camera.
        static void Frame()
        {
            UiFrame();
            Game.Logic.CustomTimerMgr.GetInstance().Update();
            CameraTestDataMgr.Instance.FixedUpdate();
            Fight.PerFixedUpdate();
            EffectManager.Instance.FixedUpdate();
            EntityManager.Instance.FixedUpdate();
            if (!CrashManager.Instance.Update())
                Fight.FixedUpdate();
            EntityManager.Instance.Update();
            AssetBundleManager.Instance.Update();
            Fight.Update();
            EffectManager.Instance.Update();
            CameraManager.Instance.LateUpdate();
        }

        static void Tap(DlgFight dialog)
        {
            for (int i = 0; i < Fight.RoleFighter.Count; i++)
            {
                if (Fight.RoleFighter[i] != null && Fight.RoleFighter[i].m_nAttackNum > 0 && Fight.GetState() == FightState.Round_Fight)
                    dialog.OnSprite_PressClick(i);
            }
        }

        // The fight states in the order they came.
        static List<string> States = new List<string>();

        static int RunUntil(System.Func<bool> done, int maxFrames)
        {
            int frames = 0;
            if (States.Count > 0 && States[States.Count - 1] != Fight.GetState().ToString())
                States.Add(Fight.GetState().ToString());
            while (!done() && frames < maxFrames)
            {
                FightState before = Fight.GetState();
                System.Threading.Thread.Sleep(8); // the real clock, at the fight's speed 4 (TimeScale1)
                Frame();
                frames++;
                if (Fight.GetState() != before) States.Add(Fight.GetState().ToString());
            }
            Assert.True(done(), "still " + Fight.GetState() + " after " + frames + " frames; states " + string.Join(",", States));
            return frames;
        }

        [Fact]
        public void AFightSetUpAsTheScriptSetsItRunsItsRoundsToTheEnd()
        {
            // The game's data with the tests' fighter model (character/c_fighter.bundle).
            string dataPath = Application.dataPath, root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fight" + System.Guid.NewGuid().ToString("N"));
            StartTests.CopyDir(System.IO.Path.GetFullPath(dataPath + "/../Data"), root + "/Data");
            StartTests.CopyDir(UpdateTests.RepoRoot() + "/tests/Game.Tests/Data/character", root + "/Data/character");
            Application.dataPath = root + "/Game_Data";
            Game.Platform.Interface.Create();
            foreach (var kv in new Dictionary<string, float> {
                { "AttackMoveSpeed", 10f }, { "FightMoveSpeed", 5f }, { "PowerMax", 100f }, { "PowerCost", 100f },
                { "TimeScale1", 4f }, { "TimeScale2", 4f }, { "TimeScale3", 4f }, { "MonsterAttackInterval", 0.3f },
                { "RoleRoundEndWaitTime", 0.3f }, { "EnemyRoundEndWaitTime", 0.3f }, { "FightOverWaitTime", 0.3f },
                { "DeadWaitTime", 0.2f }, { "HitBackLimit", 6f }, { "BackJumpDistance", 1f }, { "PVEAttackAddPower1", 60f }, { "SkillNumDamageRate2", 1.5f } })
                Config(kv.Key, kv.Value);
            SkillRows();
            FighterRows();
            Game.Data.StringDataStore strings = Game.Data.StringDataStore.GetInstance();
            string[] oldLanguage = strings.LanguageString, oldBase = strings.BaseString;
            strings.LanguageString = Language;
            strings.BaseString = Base;
            global::ScriptBridge.Instance.Reset(null);
            global::ScriptBridge.Instance.Engine.AddScript("ScriptMain", global::ScriptBridge.Instance.Engine.Parser.Parse(MainScript));
            ScriptInstanceState.Instance.Init();
            ScriptInstanceState.Instance.OnInit("ScriptMain");
            Fight.OnInit();
            CameraManager.Instance.MainCamera = Camera.main;
            var path = new CameraTestData { Name = "closeup1" };
            path.AddNodes(new Vector3(0f, 1.5f, -5f), new Vector3(10f, 0f, 0f));
            // The second place is held for 20 samples (0.66 s), so that a frame on the real clock lands on it.
            for (int i = 0; i < 20; i++)
                path.AddNodes(new Vector3(2f, 1.5f, -4f), new Vector3(10f, -25f, 0f));
            CameraTestDataMgr.Instance.m_CameraDatas["closeup1"] = path;
            // The path goes on with its second recording, from that one's start.
            var path2 = new CameraTestData { Name = "closeup2" };
            for (int i = 0; i < 20; i++)
                path2.AddNodes(new Vector3(3f, 1.5f, -3f), new Vector3(10f, 0f, 0f));
            CameraTestDataMgr.Instance.m_CameraDatas["closeup2"] = path2;
            try
            {
                // The script's part: no clash fight left running (it would hold the turn fight),
                // the mode, the seed, both teams (whose cards the script fills from their rows),
                // the arena.
                CrashManager.Instance.End(2);
                Fight.m_SceneType = FightSceneType.PVE;
                Fight.SetRandomSeed(7);
                Fight.m_uCurrentBattleSeed = 7;
                Fight.m_RoleTeam.SetHero(new uint[] { 101, 102 }, false);
                Fight.m_EnemyTeam.SetMonster(new uint[] { 201, 202 });
                // The fight scene: the arena markers, and the fight dialog open.
                SceneManager.Instance.LoadFighterPos(ViewLoader.Parse(Arena, "location"));
                DlgFight dialog = DlgBase<DlgFight, DlgFightBehaviour>.singleton;
                dialog.SetVisible(true, "");
                RunUntil(() => dialog.IsDlgVisible(), 100);

                // (The clock has run a while before a fight: a state entered at time 0 reads as
                // not yet timed.)
                Frame();
                States.Clear();
                Fight.SetFightState(4);
                // The models load, every fighter is set up, and the first round starts.
                RunUntil(() => Fight.GetState() == FightState.Round_Fight, 300);
                // The controller's clip lengths (the animator floats "<clip>Length").
                foreach (Fighter f in Fight.RoleFighter.Concat(Fight.EnemyFighter))
                    foreach (var clip in new Dictionary<string, float> { { "idle", 1f }, { "run", 0.6f }, { "attack1", 0.9f }, { "skill", 1.2f }, { "hurt", 0.4f } })
                        f.ModelAnimator.SetFloat(clip.Key + "Length", clip.Value);
                Assert.True(Fight.m_bRoleRound);
                Assert.All(Fight.RoleFighter, f => Assert.Equal(2, f.m_nAttackNum));
                // Both attacks show on hero 0's button, packed 0.3 s later from the first one's
                // place (0,80): two skills land at +17 and +51.
                Game.UI.UICommon.IXUIListItem button0 = dialog.Panel.m_List_Fighter.GetItemByIndex(0);
                RunUntil(() => button0.GetUIObject("Sprite_Attack2").GetLocalPos().x == 51f, 200);
                Assert.Equal(new Vector3(17f, 80f, 0f), button0.GetUIObject("Sprite_Attack1").GetLocalPos());
                Fighter hero0 = Fight.RoleFighter[0], hero1 = Fight.RoleFighter[1];
                Fighter monster0 = Fight.EnemyFighter[0], monster1 = Fight.EnemyFighter[1];
                // The opening power of slot 1.
                Assert.Equal(60f, Fight.m_RoleTeam.GetPower(hero1.Id), 3);

                // A drag on hero 1's button casts its special skill: 50 power, both monsters hit.
                dialog.__OnSprite_Back_Drag(new Vector2(150f, 0f));
                dialog.OnPressProcess(1);
                Assert.Equal(FightState.Round_ManualSkill, Fight.GetState());
                Assert.Equal(10f, Fight.m_RoleTeam.GetPower(hero1.Id), 3);
                // Its camera path plays first ("closeup1", then "closeup2": node by node from the
                // staging area, 10000 along x, where the caster stands), then the fight goes on.
                var seen = new List<Vector3>();
                RunUntil(() => { if (CameraTestDataMgr.Instance.IsPlay()) seen.Add(Camera.main.transform.localPosition); return Fight.GetState() != FightState.Round_ManualSkill; }, 600);
                Assert.Contains(new Vector3(10000f, 1.5f, -5f), seen);
                Assert.Contains(new Vector3(10002f, 1.5f, -4f), seen);
                Assert.Contains(new Vector3(10003f, 1.5f, -3f), seen);
                // 900 * 2 * 0.99 (defence) * 1.5 (two-attack heroes) in two halves of 1337.
                Assert.Equal((FightState.Round_Fight, 5000u - 2674, 5000u - 2674), (Fight.GetState(), monster0.Hp, monster1.Hp));

                // Taps on the two buttons until both heroes have made their two attacks (891 each,
                // on the front monster) and the round passes to the monsters.
                RunUntil(() => { Tap(dialog); return Fight.RoleFighter.All(f => f.m_nAttackNum == 0); }, 900);
                RunUntil(() => !Fight.m_bRoleRound, 900);
                Assert.True(monster0.IsDead());
                Assert.False(monster1.IsDead());

                // The monsters' round: the one left walks up and hits a hero for 300 * 0.99.
                RunUntil(() => Fight.m_bRoleRound && Fight.GetState() == FightState.Round_Fight, 900);
                Assert.Equal(6000u - 297, hero0.Hp + hero1.Hp);
                Assert.All(Fight.RoleFighter, f => Assert.Equal(2, f.m_nAttackNum));

                // The next round finishes it; the fight is over, then ended.
                RunUntil(() => { Tap(dialog); return Fight.GetState() == FightState.Fight_Over; }, 900);
                Assert.True(Fight.m_EnemyTeam.CheckAllDead());
                RunUntil(() => Fight.GetState() == FightState.Fight_End, 300);
                // The player's round ends as its attacks run out, the monsters' through the jump
                // state.
                Assert.Equal(new[] { "Round_Start", "Round_Fight", "Round_ManualSkill", "Round_Fight", "Round_End",
                                     "Round_Start", "Round_Fight", "Fight_Jump", "Round_End",
                                     "Round_Start", "Round_Fight", "Fight_Over", "Fight_End" }, States);
            }
            finally
            {
                Time.timeScale = 1f;
                strings.LanguageString = oldLanguage;
                strings.BaseString = oldBase;
                CameraTestDataMgr.Instance.m_CameraDatas.Remove("closeup1");
                CameraTestDataMgr.Instance.m_CameraDatas.Remove("closeup2");
                foreach (int id in new[] { 9101, 9102, 9201 })
                    DataSkillManager.GetInstance().Entries.Remove(id);
                foreach (uint id in new uint[] { 101, 102 })
                    CharacterDataManager.GetInstance().Entries.Remove(id);
                foreach (uint id in new uint[] { 201, 202 })
                    UnitDataManager.GetInstance().Entries.Remove(id);
                ScriptInstanceState.Instance.OnExit("ScriptMain");
                global::ScriptBridge.Instance.Reset(null);
                Application.dataPath = dataPath;
                Game.Platform.Interface.Create();
                System.IO.Directory.Delete(root, true);
            }
        }
}
}
