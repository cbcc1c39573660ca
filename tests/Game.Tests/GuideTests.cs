using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Game.Common;
using Game.Data;
using Game.Logic;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The guides and timers as Client runs them each frame: FixedUpdate steps NewHandMgr and
    // ActHelperMgr, Update runs CustomTimerMgr (the frames below do both, with UIManager.Update).
    // The UI root is built as in UITests. The tests' Data/config/newhand.dat holds the string tables
    // (StringDataStore.OnEnter) then the guide rows 1001 and 1002 (DataNewHandManager.Read).
    [Collection("Static data")]
    public class GuideTests
    {
        // The script's part of a guide (ScriptMain is content that is not in the tree): it makes a
        // step current, completes the step whose target was clicked, and marks the 0.3 s wait.
        const string Script = @"
class ScriptMain
{
    void SetCurrentNewHand(global::Game.DataNewHand step) { global::Game.Logic.NewHandMgr.GetInstance().CurrentNewhand1 = step; }
    void Act_SetCurrentNewHand(global::Game.DataActHelp step) { global::Game.Logic.ActHelperMgr.GetInstance().CurrentNewhand1 = step; }
    void UIManager_OnClick(string path)
    {
        global::Game.DataNewHand step = global::Game.Logic.NewHandMgr.GetInstance().CurrentNewhand1;
        if (step != null && step.ControlPath == path)
            global::Game.Logic.NewHandMgr.GetInstance().ProcessCurrent(false);
    }
    void WaitNextNewHand() { new global::UnityEngine.GameObject(""GuideTests.Waited""); }
}";

        public GuideTests()
        {
            Time.timeScale = 1f; // a fight run before may have left the clock scaled
            UITests.EnsureStartScene();
        }

        static void Frame()
        {
            EngineLoop.RunFrame();
            Client.Instance.FixedUpdate();
            Singleton<UIManager>.singleton.Update();
            CustomTimerMgr.GetInstance().Update();
        }

        // Frames on the real clock (the guide's delays read realtimeSinceStartup).
        static bool RunUntil(Func<bool> done, int frames = 200)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                System.Threading.Thread.Sleep(10);
                Frame();
            }
            return done();
        }

        // Frames of 0.1 s, timers only.
        static void TimerFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                System.Threading.Thread.Sleep(100);
                EngineLoop.RunFrame();
                CustomTimerMgr.GetInstance().Update();
            }
        }

        static void LoadScript()
        {
            var bridge = global::ScriptBridge.Instance;
            bridge.Reset(null);
            bridge.Engine.CompileProject(new Dictionary<string, IList<ScriptSyntax>> { { "ScriptMain.cs", bridge.Engine.Parser.Parse(Script) } }, true);
            ScriptInstanceState.Instance.Init();
            // A ScriptMain object made by an earlier test would answer in its place.
            ScriptInstanceState.Instance.OnExit("ScriptMain");
        }

        static void UnloadScript()
        {
            ScriptInstanceState.Instance.OnExit("ScriptMain");
            global::ScriptBridge.Instance.Reset(null);
        }

        // What the script's data loader does for the guide: the string tables (the help rows read
        // them too), then the rows.
        static void LoadGuideRows()
        {
            if (Game.Platform.Interface.Instance == null)
                Game.Platform.Interface.Create();
            var data = new ByteBuffer(File.ReadAllBytes(Path.Combine(UpdateTests.RepoRoot(), "tests/Game.Tests/Data/config/newhand.dat")));
            StringDataStore.GetInstance().OnEnter(data);
            if (DataNewHandManager.GetInstance().GetById(1001) == null)
                DataNewHandManager.GetInstance().Read(data);
        }

        [Fact]
        public void StepPointsAtItsTargetOnAStartDialogATapAdvancesAfterItsDelayAndSkipEndsIt()
        {
            LoadGuideRows();
            LoadScript();
            NewHandMgr guide = NewHandMgr.GetInstance();
            LoadingDialog connect = DlgBase<LoadingDialog, LoadingDialogData>.singleton;
            DlgNewHand overlay = DlgBase<DlgNewHand, DlgNewHandBehaviour>.singleton;
            try
            {
                connect.SetVisible(true, "");
                Assert.True(RunUntil(() => connect.Prepared && connect.ScriptVisibleTime < 0.01f));
                GameObject target = Singleton<UIManager>.singleton.FindUIObject("DlgConnect/Sprite_Wait").gameObject;

                ScriptInstanceState.Instance.CallFunction("ScriptMain", "SetCurrentNewHand", typeof(DataNewHand), DataNewHandManager.GetInstance().GetById(1001));
                Assert.True(RunUntil(() => overlay.Prepared && overlay.Panel.uiGroup_Arrow_UpLeft.IsVisible()));
                DlgNewHandBehaviour panel = overlay.Panel;
                Assert.Equal("Tap here to go on.", panel.uiUpLeft_Desc.GetText());
                Assert.Equal(target.transform.position, panel.uiGroup_Arrow_UpLeft.GetPos());
                Assert.True(panel.uiGroup_Dark_Left.IsVisible() && panel.uiGroup_Dark_Down.IsVisible());
                Assert.False(panel.uiButton_Skip.IsVisible());

                // The tap completes the step once its 0.2 s delay has passed.
                float tapped = Time.realtimeSinceStartup;
                Assert.True(UICamera.Click(target));
                Frame();
                Assert.Equal(1001, guide.CurrentNewhand1.ID);
                Assert.False(panel.uiGroup_Arrow_UpLeft.IsVisible());
                Assert.True(RunUntil(() => guide.CurrentNewhand1.ID == 1002));
                Assert.True(Time.realtimeSinceStartup - tapped >= 0.2f);
                // The 0.3 s wait timer calls the script back.
                Assert.True(RunUntil(() => GameObject.Find("GuideTests.Waited") != null));

                // The next step is a note in the left box, with its name and the Skip button.
                Assert.True(RunUntil(() => panel.uiButton_Skip.IsVisible() && panel.uiGroup_LeftFight.IsVisible()));
                Assert.Equal("Guide", panel.uiLabel_Show_LeftName.GetText());

                Assert.True(UICamera.Click(panel.uiButton_Skip.gameObject));
                Assert.Null(guide.CurrentNewhand1);
                Frame();
                Assert.False(overlay.IsVisible());
            }
            finally
            {
                UnloadScript();
                guide.ClearData();
                connect.SetVisible(false, "");
                UnityEngine.Object.Destroy(GameObject.Find("GuideTests.Waited"));
                Frame();
            }
        }

        [Fact]
        public void ActHelpStepAddsItsHeroesAndMonstersToTheFightOnce()
        {
            LoadGuideRows();
            LoadScript();
            FightManager fight = FightManager.Instance;
            ActHelperMgr help = ActHelperMgr.GetInstance();
            // A zero keeps its slot, so the help's fighters land in the second slot of each side.
            var step = new DataActHelp
            {
                ID = 9301, ControlPath = new string[0], TriggerAddHero = new uint[] { 0, 102 },
                TriggerAddMonster = new uint[] { 0, 202 }, TriggerAddPower = new uint[0], DlgShow = -1,
            };
            DataActHelpManager.GetInstance().HelpsById[step.ID] = step;
            try
            {
                fight.m_SceneType = FightSceneType.PVE;
                fight.m_RoleTeam.SetHero(new uint[] { 101, 0 }, false);
                fight.m_EnemyTeam.SetMonster(new uint[] { 201, 0 });

                help.TiggerNewHelper(step.ID);
                Assert.Same(step, help.CurrentNewhand1);
                Assert.Equal(new uint[] { 101, 102 }, fight.RoleFighter.ConvertAll(f => f.SessionId));
                Assert.Equal(new uint[] { 201, 202 }, fight.EnemyFighter.ConvertAll(f => f.SessionId));

                // The same step triggered again adds nothing, even to a slot left empty.
                fight.m_RoleTeam.m_FighterList[1] = null;
                help.TiggerNewHelper(step.ID);
                Assert.Null(fight.RoleFighter[1]);
            }
            finally
            {
                UnloadScript();
                help.ClearData();
                DataActHelpManager.GetInstance().HelpsById.Remove(step.ID);
            }
        }

        [Fact]
        public void OneShotTimerFiresOnceAfterItsTimeAndRepeatIdsFireUntilRemoved()
        {
            CustomTimerMgr timers = CustomTimerMgr.GetInstance();
            int once = 0, repeat = 0;
            EngineLoop.RunFrame(); // the clock counts from now
            timers.SetTimerAction(9101, () => once++, 0.25f);
            timers.SetTimerAction(29101, () => repeat++, 0.25f);

            TimerFrames(2);
            Assert.Equal((0, 0), (once, repeat));
            TimerFrames(1);
            Assert.Equal((1, 1), (once, repeat));

            TimerFrames(6);
            Assert.Equal((1, 3), (once, repeat));
            Assert.False(timers.HasTimer(9101));

            timers.RemoveTimer(29101);
            TimerFrames(6);
            Assert.Equal(3, repeat);
            Assert.False(timers.HasTimer(29101));
        }

        [Fact]
        public void OneShotTimerSetAgainByItsOwnCallbackFiresAgain()
        {
            CustomTimerMgr timers = CustomTimerMgr.GetInstance();
            int fired = 0;
            EngineLoop.RunFrame(); // the clock counts from now
            Action tick = null;
            tick = () => { if (++fired < 3) timers.SetTimerAction(9102, tick, 0.15f); };
            timers.SetTimerAction(9102, tick, 0.15f);

            TimerFrames(10);
            Assert.Equal(3, fired);
            Assert.False(timers.HasTimer(9102));
        }

        [Fact]
        public void FastSkipToANextStepWithNoRowEndsTheGuide()
        {
            LoadGuideRows();
            NewHandMgr guide = NewHandMgr.GetInstance();
            // Like row 1002 (no target, dialog indexes 0 read "NULL"), but its next step has no row.
            guide.CurrentNewhand1 = new DataNewHand { ID = 9498, ControlPath = "NULL", NextID = 9499 };
            try
            {
                guide.FastSkip();
                Assert.Null(guide.CurrentNewhand1);
            }
            finally
            {
                guide.ClearData();
                CustomTimerMgr.GetInstance().RemoveTimer(TimeActionDefine.ENewHand_WaitNewHand);
                Frame();
            }
        }

        [Fact]
        public void CurrentStepsNoteTypesOut()
        {
            LoadGuideRows();
            LoadScript();
            DataNewHand step = DataNewHandManager.GetInstance().GetById(1002);
            DlgNewHand overlay = DlgBase<DlgNewHand, DlgNewHandBehaviour>.singleton;
            try
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "SetCurrentNewHand", typeof(DataNewHand), step);
                Assert.True(RunUntil(() => overlay.Prepared && overlay.Panel.Html_FightNotes[step.DlgShow].GetText() == step.GetNote(), 400));
            }
            finally
            {
                UnloadScript();
                NewHandMgr.GetInstance().ClearData();
                Frame();
            }
        }
    }
}
