using System.Collections.Generic;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The turn-based fight: its rules (damage and heal, element relation, the seeded generator and
    // odds, fighter ids, SP and power) on fighters made as the script makes them (FightTeam.SetHero
    // and SetMonster, then the table values the script's card refresh would copy in).
    [Collection("Static data")]
    public class FightTests
    {
        static FightManager Fight { get { return FightManager.Instance; } }

        // The start scene's portal, built as the other tests build it (switched off, so Client does
        // not start the launcher).
        public FightTests()
        {
            if (GamePortal.Instance != null && XUITool.Instance != null)
                return;
            var root = new GameObject("UI Root");
            root.AddComponent<UIRoot>();
            var cam = new GameObject("Camera");
            cam.transform.parent = root.transform;
            cam.AddComponent<Camera>();
            cam.AddComponent<UICamera>();
            cam.AddComponent<XUITool>();
            var portal = new GameObject("GamePortal");
            portal.SetActive(false);
            GamePortal gp = portal.AddComponent<GamePortal>();
            gp.uiRoot = cam.transform;
            portal.SetActive(true);
            gp.enabled = false;
        }

        static void Config(string key, float value)
        {
            DataConfigManager.GetInstance().ConfigsByIndex[key] = new DataConfig { Index = key, Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture) };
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
    }
}
