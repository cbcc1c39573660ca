using System.Collections.Generic;
using Game;
using Game.NavMesh;
using Game.Platform;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // CrashManager and EntityManager are process-wide; the tests of this class run one after another.
    public class ClashTests
    {
        // Data/config/nav.txt: two banks (x 0..15 and 17..32, z 0..18) with a river between them,
        // two bridges (z 3..5 and 13..15) and an island (x 15.5..16.5, z 8..10) linked to nothing.
        static CrashManager LoadShippedMesh()
        {
            Interface.Create();
            CrashManager.Instance.LoadMesh(AssetBundleManager.GetLocalPath("config/nav.txt"));
            return CrashManager.Instance;
        }

        static List<Vector3> Path(float x1, float z1, float x2, float z2)
        {
            return CrashManager.Instance.FindPath(new navVec3(x1, 0f, z1), new navVec3(x2, 0f, z2));
        }

        static void AssertPoints(List<Vector3> path, params float[] xz)
        {
            Assert.Equal(xz.Length / 2, path.Count);
            for (int i = 0; i < path.Count; i++)
            {
                Assert.Equal(xz[2 * i], path[i].x, 3);
                Assert.Equal(xz[2 * i + 1], path[i].z, 3);
            }
        }

        // What the script does first: Start, the clash scene loads (its named objects), StartFight.
        static CrashManager StartClash()
        {
            CrashManager clash = LoadShippedMesh();
            if (GameObject.Find("CrashCamera") == null)
                new GameObject("CrashCamera").AddComponent<Camera>();
            foreach (string name in new[] { "red_00", "red_01", "red_10", "red_11", "mousemask", "AoeArea" })
                new GameObject(name);
            clash.Start(1, 1, 7, 0, false);
            clash.OnSceneLoaded();
            clash.StartFight();
            return clash;
        }

        // The unit as the script's Clash_RefreshProperty leaves it, added through AddUnit; its model
        // then arrives (the loader's part: the loaded model becomes Object and modelObject).
        static ClashFighter AddUnit(uint id, uint csvId, eClashFighterType type, float x, float z, bool mirrored, uint startTick)
        {
            ClashFighter unit = (ClashFighter)EntityManager.Instance.CreatePooledEntity(id, FighterType.eClash);
            unit.FightType = type;
            unit.ModelPath = "clash_unit;clash_unit_b";
            unit.Scale = 1f;
            CrashManager.Instance.AddUnit(id, csvId, 100, 0, mirrored ? 2u : 1u, x, z, mirrored, CrashManager.Instance.GetTimeTick(), startTick);
            unit.Object = unit.modelObject = new GameObject("clash_" + id);
            return unit;
        }

        [Fact]
        public void StartLoadsTheShippedMeshAndPathsTurnAtTheBridgeCorners()
        {
            LoadShippedMesh();

            // Across the river by the nearer bridge, its corners kept 0.1 from the bridge ends.
            AssertPoints(Path(10f, 8f, 22f, 8f), 15f, 4.9f, 17f, 4.9f, 22f, 8f);
            AssertPoints(Path(10f, 10f, 22f, 10f), 15f, 13.1f, 17f, 13.1f, 22f, 10f);
            // The path turns round the lower end of the first edge, then the upper end of the second.
            AssertPoints(Path(14f, 2f, 18f, 16f), 15f, 3.1f, 17f, 4.9f, 18f, 16f);
            // Inside one polygon: straight to the end.
            AssertPoints(Path(5f, 5f, 10f, 15f), 10f, 15f);
        }

        [Fact]
        public void UnreachableOrOffMeshPointsGiveNoPath()
        {
            CrashManager clash = LoadShippedMesh();

            Assert.Empty(Path(10f, 8f, 16f, 9f));   // the island is linked to nothing
            Assert.Empty(Path(-1f, 0f, 5f, 5f));    // start off the mesh
            Assert.Empty(Path(10f, 8f, 16f, 7f));   // end in the river
            Assert.False(clash.CheckPoly(new navVec3(16f, 0f, 9f)));
            Assert.True(clash.CheckPoly(new navVec3(16f, 0f, 4f)));
        }

        [Fact]
        public void ClashStartedLikeTheScriptTicksWalksAcrossTheMeshAndAttacks()
        {
            CrashManager clash = StartClash();
            ClashFighter tower = AddUnit(13001, 1, eClashFighterType.eFighter_Tower, 3f, 9f, true, 0);
            ClashFighter unit = AddUnit(13002, 7, eClashFighterType.eFighter_Footman, 5f, 6f, false, 0);
            Assert.Same(tower, clash.enemyTower);
            Assert.Equal("clash_unit", tower.ModelPath);

            // The enemy tower's x is seen mirrored: 32 - 3.
            unit.SetDestination(tower);
            AssertPoints(unit.lNavPath, 15f, 4.9f, 17f, 4.9f, 29f, 9f);

            List<Vector3> path = new List<Vector3>(unit.lNavPath);
            Vector3 last = unit.pos;
            uint ticks = 0;
            foreach (Vector3 point in path)
            {
                clash.OnUnitMove(unit.Id, point.x, point.z, 3f);
                while (unit.vMoveTarget != Vector3.zero)
                {
                    Assert.True(clash.Update());
                    ticks++;
                    // One tick is 0.033 s at speed 3: at most 0.099 along the way, on the mesh.
                    Assert.InRange((unit.pos - last).magnitude, 0f, 0.0991f);
                    Assert.True(clash.CheckPoly(new navVec3(unit.pos)));
                    last = unit.pos;
                    Assert.True(ticks < 1000);
                }
            }
            Assert.Equal(29f, unit.pos.x, 3);
            Assert.Equal(9f, unit.pos.z, 3);
            Assert.Equal(unit.pos, unit.modelObject.transform.position);
            Assert.Equal(ticks, clash.GetTimeTick());
            Assert.Equal(ticks * 0.033f, clash.Time, 3);

            // The attack stops the unit; the script then reports the tower's hp.
            clash.OnUnitMove(unit.Id, 20f, 9f, 3f);
            clash.OnUnitAttack(unit.Id, tower.Id);
            clash.Update();
            Assert.Equal(29f, unit.pos.x, 3);
            clash.OnUnitHPChange(tower.Id, 0, 0, false, 0);
            Assert.True(tower.bDead);
            clash.Update();
            Assert.True(tower.bDeadOver);
            Assert.False(tower.modelObject.activeSelf);

            clash.End(0);
            Assert.False(clash.Update());
        }

        [Fact]
        public void UnitsWaitForTheirStartTick()
        {
            CrashManager clash = StartClash();
            clash.Update();
            clash.Update();
            ClashFighter unit = AddUnit(13011, 7, eClashFighterType.eFighter_Footman, 5f, 6f, false, 10);
            Assert.Equal(12u, unit.uStartTimeTick);
            clash.OnUnitMove(unit.Id, 10f, 6f, 3f);

            for (int i = 0; i < 9; i++)
                clash.Update();
            Assert.Equal(5f, unit.pos.x);
            clash.Update();                       // tick 12: it wakes and takes its first step
            Assert.Equal(0u, unit.uStartTimeTick);
            Assert.Equal(5.099f, unit.pos.x, 4);
        }

        [Fact]
        public void AttackAndAttackSpeedFollowStatusesAndRush()
        {
            ClashFighter unit = new ClashFighter();
            unit.CurrentAtk = 100f;
            unit.TowerAtk = 40f;
            unit.fStatusAtkPer = 0.2f;
            unit.fStatusAtk = 10f;
            Assert.Equal(130f, unit.CurrentAtk, 3);
            Assert.Equal(58f, unit.TowerAtk, 3);
            unit.fStackAtk = 20f;
            unit.bRush = true;
            unit.fRushAtk = 0.5f;
            Assert.Equal(225f, unit.CurrentAtk, 3);
            Assert.Equal(117f, unit.TowerAtk, 3);
            // The percentage never takes the value below the flat bonus.
            unit.fStatusAtkPer = -2f;
            unit.bRush = false;
            Assert.Equal(30f, unit.CurrentAtk, 3);

            unit.AttackSpeed = 1f;
            unit.fStatusAtkSpeed = 0.3f;
            Assert.Equal(0.7f, unit.AttackSpeed, 4);
            unit.fStatusAtkSpeed = 0.95f;
            Assert.Equal(0.1f, unit.AttackSpeed, 4);
        }

        [Fact]
        public void MirroredUnitsAreShownAtThirtyTwoMinusX()
        {
            CrashManager clash = StartClash();
            ClashFighter enemy = AddUnit(13021, 7, eClashFighterType.eFighter_Footman, 10f, 6f, true, 0);
            ClashFighter flyer = AddUnit(13022, 8, eClashFighterType.eFighter_Airman, 20f, 9f, false, 0);

            // Without a model the mirrored logical x is shown as 32 - x; with one, the model's place.
            enemy.modelObject = null;
            Assert.Equal(22f, enemy.transformPos.x);
            enemy.pos.x = 20f;
            Assert.Equal(12f, enemy.transformPos.x);
            enemy.pos.x = 10f;
            enemy.modelObject = enemy.Object;

            // A flyer heads straight for the target, seen in its own frame: 32 - 10.
            flyer.SetDestination(enemy);
            AssertPoints(flyer.lNavPath, 22f, 6f);

            clash.OnUnitMove(enemy.Id, 12f, 6f, 3f);
            clash.Update();
            Assert.Equal(10.099f, enemy.pos.x, 4);
            Assert.Equal(21.901f, enemy.modelObject.transform.position.x, 4);
        }
    }
}
