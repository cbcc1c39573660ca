using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Effects and skill colliders: the four files Client's loading thread reads from Data/config,
    // effect playback through the effect bundles under Data/sfx, the collider queries, and the
    // editor's bake tool. Bundles load in GamePortal's coroutines, so the start scene's portal is
    // built as UITests builds it (switched off, so Client does not start the launcher).
    [Collection("Static data")]
    public class EffectTests
    {
        public EffectTests()
        {
            UITests.EnsureStartScene();
        }

        static string Config(string name) { return AssetBundleManager.GetLocalPath("config/" + name); }

        // Collider data is looked up through a skill of the same id (SkillID = ColliderID), as the
        // skill table would hold it.
        static void WithSkill3001(System.Action test)
        {
            DataSkillManager.GetInstance().Entries[3001] = new DataSkill { SkillID = 3001, ColliderID = 3001 };
            try { test(); }
            finally { DataSkillManager.GetInstance().Entries.Remove(3001); }
        }

        [Fact]
        public void TheStartLoadsTheFourFiles()
        {
            Client.Instance.bLoadedAllRes = false;
            Client.Instance.Thread_LoadOtherXML();

            Assert.True(Client.Instance.bLoadedAllRes);
            // effect.dat, with each instance named after its bundle ("sfx/s_click.bundle").
            EffectInstanceData click = EffectManager.Instance.GetEffectData(10001).InstanceDatas[0];
            Assert.Equal(("sfx/s_click.bundle", "click", EffectInstanceBindType.Floor, 1f), (click.Path, click.ObjectName, click.BindType, click.Life));
            // The name the effect collider (EffectCollider.dat, checked below with collider.xml and
            // AnimCollider.dat) is found by is the effect's own.
            Assert.Equal("hit01", EffectManager.Instance.GetEffectData(20001).InstanceDatas[0].ObjectName);
        }

        [Fact]
        public void APlayedEffectGetsAnIdShowsAndEnds()
        {
            Assert.True(EffectManager.Instance.LoadDat(Config("effect.dat")));
            EffectManager.Instance.ParseEffectObjectName();
            Assert.Equal(-1, EffectManager.Instance.PlayEffect(4242, Vector3.zero, Vector3.zero, null));

            EngineLoop.RunFrame(); // the clock counts from now
            float start = Time.time;
            int id = EffectManager.Instance.PlayEffect(10001, new Vector3(1f, 0f, 2f), Vector3.zero, null);
            Assert.NotEqual(-1, id);
            int frames = 0;
            for (; frames < 50 && EffectManager.Instance.GetEffect(id) != null; frames++)
            {
                System.Threading.Thread.Sleep(100);
                EngineLoop.RunFrame();
                EffectManager.Instance.Update();
                // The bundle's object stands where the effect was played.
                if (frames == 1)
                    Assert.Equal(new Vector3(1f, 0f, 2f), EffectManager.Instance.GetEffectDirection(id));
            }
            // Its life is 1 s, then the id is free again.
            Assert.InRange(Time.time - start, 1f, 1.3f);
            Assert.Null(EffectManager.Instance.GetEffect(id));
        }

        [Fact]
        public void ADelayedEffectOnTheRealClockShowsAndEndsWhileTheGameIsPaused()
        {
            Assert.True(EffectManager.Instance.LoadDat(Config("effect.dat")));
            EffectInstanceData click = EffectManager.Instance.GetEffectData(10001).InstanceDatas[0];
            var data = new EffectData { Id = 4343, Life = 1f };
            data.InstanceDatas.Add(new EffectInstanceData { Path = click.Path, BindType = click.BindType, Life = 1f, StartDelay = 0.3f, UnTimeScale = true });
            EffectManager.Instance.EffectDatas[4343] = data;
            float oldScale = Time.timeScale;
            Time.timeScale = 0f;
            try
            {
                // 0.3 s delay and 1 s life on the real clock; frames of 0.1 s.
                int id = EffectManager.Instance.PlayEffect(4343, new Vector3(1f, 0f, 2f), Vector3.zero, null);
                bool shown = false;
                for (int frames = 0; frames < 30 && EffectManager.Instance.GetEffect(id) != null; frames++)
                {
                    System.Threading.Thread.Sleep(100);
                    EngineLoop.RunFrame();
                    EffectManager.Instance.Update();
                    shown |= EffectManager.Instance.GetEffectDirection(id) == new Vector3(1f, 0f, 2f);
                }
                Assert.True(shown);
                Assert.Null(EffectManager.Instance.GetEffect(id));
            }
            finally
            {
                Time.timeScale = oldScale;
                EffectManager.Instance.EffectDatas.Remove(4343);
            }
        }

        [Fact]
        public void ASkillsHitsComeFromColliderXml() { WithSkill3001(SkillsHitsComeFromColliderXml); }

        static void SkillsHitsComeFromColliderXml()
        {
            Assert.True(SkillColliderManager.Instance.LoadData(Config("collider.xml")));

            SkillColliderData skill = SkillColliderManager.Instance.GetSkillColliderData(3001);
            Assert.Equal(2f * GamePortal.Instance.fGriWidth, skill.fCastPosition);
            ColliderData first = skill.GetColliderData(0), second = skill.GetColliderData(1);
            Assert.Equal((0.3f, ColliderOffsetType.Offset_Target), (first.hittime, first.offsettype));
            Assert.Equal((0.6f, ColliderOffsetType.Offset_Me, 1f), (second.hittime, second.offsettype, second.hitback));
            ColliderSphere sphere = Assert.IsType<ColliderSphere>(first.lCollider[0]);
            Assert.Equal((new Vector3(0f, 1f, 0f), 0.5f), (sphere.center, sphere.radius));
            ColliderBox box = Assert.IsType<ColliderBox>(second.lCollider[0]);
            Assert.Equal((new Vector3(1f, 1f, 0f), new Vector3(2f, 1f, 1f)), (box.center, box.size));
            // The damage is shared by the gaps between hit times: two equal gaps, half each.
            Assert.Equal(0.5f, first.fDamageRate, 4);
            Assert.Equal(0.5f, second.fDamageRate, 4);
            // A collider id with no skill has no data.
            Assert.Null(SkillColliderManager.Instance.GetSkillColliderData(4242));
        }

        [Fact]
        public void ColliderFramesClampAndUnknownNamesGiveNothing()
        {
            SkillColliderManager colliders = SkillColliderManager.Instance;
            Assert.True(colliders.LoadColliderDat(Config("AnimCollider.dat")));
            Assert.True(colliders.LoadEffectColliderDat(Config("EffectCollider.dat")));
            // A second load replaces the tables.
            Assert.True(colliders.LoadEffectColliderDat(Config("EffectCollider.dat")));

            // Frames past the end keep the last one; before the start, the first.
            Assert.Equal(new Vector3(-0.2f, 1f, 0f), colliders.GetColPos("hero01", "hurt", 9)[0]);
            Assert.Equal(new Vector3(1f, 1f, 0f), colliders.GetSkillCastPosition("hero01", "attack1", 7));
            Assert.Equal(new Vector3(0.5f, 1f, 0f), colliders.GetEffectColPos("hit01", -3)[0]);
            Assert.Null(colliders.GetColPos("hero01", "fly", 0));
            Assert.Equal(Vector3.zero, colliders.GetSkillCastPosition("nobody", "attack1", 0));
            Assert.Null(colliders.GetEffectColSize("nothing"));
            Assert.False(colliders.LoadColliderDat(Config("missing.dat")));
        }

        [Fact]
        public void AHitVolumeOfAnUnknownSkillSwitchesOff()
        {
            // Volume name: owner id, skill id, stage, position.
            var volume = new GameObject("7_4242_0_0");
            volume.AddComponent<FightCollider>();
            var other = new GameObject("player5");
            volume.SendMessage("OnTriggerEnter", other.AddComponent<SphereCollider>());
            Assert.False(volume.activeSelf);
        }

        [Fact]
        public void TheBakeToolWritesWhatTheGameReads()
        {
            string project = Path.Combine(Path.GetTempPath(), "bake-" + Path.GetRandomFileName());
            string assets = Path.Combine(project, "Assets");
            Directory.CreateDirectory(Path.Combine(assets, "character"));
            Directory.CreateDirectory(Path.Combine(assets, "sfx", "skill", "character"));
            // A model whose hit sphere sits 1.2 above its Bip001 bone, and an effect with two spheres.
            File.WriteAllText(Path.Combine(assets, "character", "soldier.prefab"),
                "soldier | Animator runtimeAnimatorController=soldier\n" +
                "Bip001 pos=0,1,0\n" +
                "Bip001/col pos=0,1,0 | SphereCollider radius=0.4 center=0,0.2,0\n");
            File.WriteAllText(Path.Combine(assets, "sfx", "skill", "character", "Slash.prefab"),
                "slash | Animator\n" +
                "slash/a pos=1,1,0 | SphereCollider radius=0.3\n" +
                "slash/b pos=2,1,0 | SphereCollider radius=0.6\n");
            string oldDataPath = Application.dataPath;
            Application.dataPath = assets;
            var tool = new GameObject("clut").AddComponent<AnimatorColliderClut>();
            try
            {
                tool.StartClutAnim();
                tool.StartClutEffect();
            }
            finally
            {
                Application.dataPath = oldDataPath;
                Object.Destroy(tool.gameObject);
            }

            SkillColliderManager colliders = SkillColliderManager.Instance;
            Assert.True(colliders.LoadColliderDat(Path.Combine(assets, "AnimCollider.dat")));
            Assert.Equal(new List<Vector3> { new Vector3(0f, 2.2f, 0f) }, colliders.GetColPos("soldier", "idle", 0));
            Assert.True(colliders.LoadEffectColliderDat(Path.Combine(assets, "EffectCollider.dat")));
            Assert.Equal(new List<Vector3> { new Vector3(1f, 1f, 0f), new Vector3(2f, 1f, 0f) }, colliders.GetEffectColPos("slash", 0));
            Assert.Equal(new List<float> { 0.3f, 0.6f }, colliders.GetEffectColSize("slash"));
            Directory.Delete(project, true);
        }
    }
}
