/*
 * Builds the start scene's cameras, UI root and GamePortal once per process, then drives dialogs
 * by pumping engine frames and UIManager.Update until a condition holds or a round limit is
 * reached. The tests cover message box loading, button routing, the countdown, and switched-off
 * buttons. They also check fly text, reshowing before unload, name sorting, the log overlay's cap,
 * and the typewriter label.
 */
using System;
using System.Linq;
using Game;
using Game.Common;
using Game.UI;
using Game.UI.UICommon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The dialogs as the start scene joins them: the main camera, the UI root with the UI camera and
    // XUITool, and GamePortal, whose Awake runs UIManager.Init. The portal is then switched off, so Client does
    // not start the launcher; the tests run the frames and UIManager.Update as Client.Update does.
    // Views come from Data/ui and Data/Resources.
    [Collection("Static data")]
    public class UITests
    {
        /// <summary>
        /// Each test instance runs the setup, which does nothing once the scene exists.
        /// </summary>
        public UITests()
        {
            EnsureStartScene();
        }

        internal static void EnsureStartScene()
        {
            // A main camera is added only when none is tagged yet.
            if (Camera.main == null)
            {
                var main = new GameObject("Main Camera");
                main.tag = "MainCamera";
                main.AddComponent<Camera>();
                main.AddComponent<AudioSource>();
                main.AddComponent<XCameraMovement>();
            }
            // Once both singletons exist the UI root has been built, so repeated calls add no
            // second root.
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
            // The portal starts inactive so uiRoot is assigned before its Awake runs on
            // activation.
            portal.SetActive(false);
            GamePortal gp = portal.AddComponent<GamePortal>();
            gp.uiRoot = cam.transform;
            portal.SetActive(true);
            gp.enabled = false;
        }

        /// <summary>
        /// Up to 300 rounds of a 10 ms sleep, one frame and one UIManager update. The result is the
        /// condition's final value, so a timeout shows up as false.
        /// </summary>
        static bool RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                System.Threading.Thread.Sleep(10);
                EngineLoop.RunFrame();
                Singleton<UIManager>.singleton.Update();
            }
            return done();
        }

        static void Frames(int n)
        {
            // The condition counts n down as it is checked. With n = 1, the first check sees 1 and
            // fails, one round runs, and the second check sees 0 and stops, so exactly n rounds
            // run.
            RunUntil(() => n-- <= 0);
        }

        [Fact]
        public void MessageBoxLoadsItsViewShowsTheYesNoGroupRoutesNoAndUnloads()
        {
            MessageBox box = DlgBase<MessageBox, MessageBoxDialog>.singleton;
            var answers = new System.Collections.Generic.List<MessageBox.ButtonResult>();
            // A YesNo box with "Yes" and "No" texts; the callback records every answer.
            box.Show("Leave the fight?", "Quit", MessageBox.MessageType.YesNo, "Yes", "No", null, (r, data) => answers.Add(r), null);

            // The view is ready once it is prepared and the two-button group is shown.
            Assert.True(RunUntil(() => box.Prepared && box.Panel.Group2.gameObject.activeInHierarchy));
            MessageBoxDialog panel = box.Panel;
            Assert.Equal("Leave the fight?", panel.InfoLabel.GetText());
            Assert.Equal("Quit", panel.TitleLabel.GetText());
            // In YesNo mode the other button group stays hidden.
            Assert.False(panel.ButtonGroup.gameObject.activeInHierarchy);
            Assert.Equal("No", panel.No2Button.gameObject.GetComponentInChildren<UILabel>().text);

            // Click reports whether the click reached a handler; here it reaches the No button's
            // handler.
            Assert.True(UICamera.Click(panel.No2Button.gameObject));
            Assert.Equal(new[] { MessageBox.ButtonResult.No }, answers);

            // With no prompt left the box hides, and being bImmediatelyUnload, drops its view.
            Assert.True(RunUntil(() => !box.Prepared));
            // One more frame lets the hide take effect before visibility and the view object are
            // checked.
            Frames(1);
            Assert.False(box.IsVisible());
            Assert.Null(GameObject.Find("UI Root/Camera/Dlg_MessageBox"));
        }

        [Fact]
        public void MessageBoxAnswersItsDefaultWhenTheCountdownRunsOut()
        {
            MessageBox box = DlgBase<MessageBox, MessageBoxDialog>.singleton;
            var answers = new System.Collections.Generic.List<MessageBox.ButtonResult>();
            // This overload's default answer is No.
            box.Show("Retry?", "Network", 1f, (r, data) => answers.Add(r));
            Assert.True(RunUntil(() => box.Prepared));
            // Right after loading, the countdown has not run out, so no answer has been given yet.
            Assert.Empty(answers);
            Assert.True(RunUntil(() => answers.Count > 0));
            Assert.Equal(new[] { MessageBox.ButtonResult.No }, answers);
            Assert.True(RunUntil(() => !box.Prepared));
        }

        [Fact]
        public void ButtonSwitchedOffTakesNoClickOrOnlyShowsItsTip()
        {
            MessageBox box = DlgBase<MessageBox, MessageBoxDialog>.singleton;
            var answers = new System.Collections.Generic.List<MessageBox.ButtonResult>();
            box.Show("Buy?", "Shop", MessageBox.MessageType.OK, "OK", null, null, (r, data) => answers.Add(r), null);
            Assert.True(RunUntil(() => box.Prepared && box.Panel.OkButton.gameObject.activeInHierarchy));
            IXUIButton ok = box.Panel.OkButton;
            var tips = new System.Collections.Generic.List<string>();
            XUITool.Instance.SetUITipEventHandler(tips.Add);
            try
            {
                // A button switched off takes no click at all.
                ok.SetEnable(false);
                Assert.False(UICamera.Click(ok.gameObject));

                // With only the background switched off and a tip set, the click is taken but only
                // shows the tip, so no answer is given.
                ok.SetEnableBG(false, true);
                ok.SetClickTip("Not enough gold");
                Assert.True(UICamera.Click(ok.gameObject));
                Assert.Empty(answers);
                Assert.Equal(new[] { "Not enough gold" }, tips);

                ok.SetEnable(true);
                Assert.True(UICamera.Click(ok.gameObject));
                Assert.Equal(new[] { MessageBox.ButtonResult.OK }, answers);
            }
            finally
            {
                // The tip handler is set back to TipManager's so later tests get the normal
                // handler.
                XUITool.Instance.SetUITipEventHandler(Singleton<TipManager>.singleton.LogAndTips);
            }
            Assert.True(RunUntil(() => !box.Prepared));
        }

        [Fact]
        public void FlyTextShowsASystemLineOnce()
        {
            FlyTextDialog fly = DlgBase<FlyTextDialog, FlyTextPanel>.singleton;
            fly.SetVisible(true, "");
            Assert.True(RunUntil(() => fly.Prepared && fly.Panel.gameObject.activeInHierarchy));

            fly.AddUniqueSystemInfo("Saved");
            // The second identical call adds nothing, so one "Saved" line is expected.
            fly.AddUniqueSystemInfo("Saved");
            Frames(1);

            // Lines of earlier notices may still be showing; this one shows once.
            IXUIList list = fly.Panel.FlyTextSystemInfoList;
            int shown = 0;
            for (int i = 0; i < list.Count; i++)
                if (list.GetItemByIndex(i).gameObject.transform.FindChild("Label_FlyText").GetComponent<UILabel>().text == "Saved") shown++;
            Assert.Equal(1, shown);

            fly.SetVisible(false, "");
            Frames(1);
            Assert.False(fly.Panel.gameObject.activeInHierarchy);
        }

        [Fact]
        public void DialogShownAgainBeforeItsUnloadKeepsItsPanel()
        {
            FlyTextDialog fly = DlgBase<FlyTextDialog, FlyTextPanel>.singleton;
            fly.SetVisible(true, "");
            Assert.True(RunUntil(() => fly.Prepared));
            FlyTextPanel panel = fly.Panel;
            try
            {
                // The unload waits 30 s; the dialog is shown and loaded again before that.
                fly.SetVisible(false, "");
                // The unload is only scheduled, so the reshow and load below find the panel still
                // in place.
                fly.UnLoad();
                fly.SetVisible(true, "");
                fly.Load();
                Frames(20);
                // The same panel object must come back, not a newly loaded one.
                Assert.Same(panel, fly.Panel);
            }
            finally
            {
                fly.SetVisible(false, "");
                Frames(1);
            }
        }

        [Fact]
        public void NamesSortByTheInitialOfEachCharacterChineseAfterLatin()
        {
            // 中 (zhong), 八 (ba) and 啊 (a) sort by their initials, after the Latin letters.
            var names = new[] { "中", "八", "啊", "z", "Ba" }.Select(n => SortByChines.GetSort(n, 0)).ToList();
            names.Sort();
            Assert.Equal(new[] { "Ba", "z", "啊", "八", "中" }, names.Select(n => n.Name));
        }

        [Fact]
        public void LogOverlayKeepsTheNewestLines()
        {
            DlgLog log = DlgBase<DlgLog, DlgLogBehaviour>.singleton;
            // The UI log flag is saved and restored around the lines it lets through.
            bool was = Client.Instance.bEnableUILog;
            Client.Instance.bEnableUILog = true;
            try
            {
                log.Infos.Clear();
                for (int i = 0; i < 60; i++)
                    log.AddInfo("line" + i);
            }
            finally
            {
                Client.Instance.bEnableUILog = was;
            }
            // Sixty lines were added and 51 are kept, so line0 to line8 were dropped and line9
            // comes first.
            Assert.Equal(51, log.Infos.Count);
            Assert.Equal("line9", log.Infos.First());
            Assert.Equal("line59", log.Infos.Last());
        }

        [Fact]
        public void TypewriterLabelStartsEmptyAndEndsOnATap()
        {
            var go = new GameObject("Label_Note");
            UILabel ui = go.AddComponent<UILabel>();
            XUILabel label = go.AddComponent<XUILabel>();
            label.Init();

            // Empty text is refused and the label is left untouched.
            Assert.False(label.SetTypewriterText("note", "", "ScriptMain", "Done"));
            Assert.True(label.SetTypewriterText("note", "Welcome, hero", "ScriptMain", "Done"));
            Assert.Equal("", ui.text);
            Assert.False(label.IsTypewriteOver());

            // Ending the typewriter shows the full text at once, as a tap does.
            label.TypewriterTextEnd();
            Assert.Equal("Welcome, hero", ui.text);
            Assert.True(label.IsTypewriteOver());
            UnityEngine.Object.Destroy(go);
        }
    }
}
