/*
 * Routes fly text such as damage numbers, system notices, bulletins, attribute gains and status
 * text to fifteen manager objects, each bound to a list on the panel. It also updates FPS, GC and
 * fight-time labels. Init fills every slot of flyTextManagers. The Add methods pick a slot by
 * fixed index or by FlyTextType value, and Update ticks all fifteen managers each frame. Public
 * entry points return early until the dialog is Prepared, so text sent before then is dropped.
 */
using System;
using System.Text;
using System.Linq;
using UnityEngine;
using Game.UI;

namespace Game.UI
{
    public class FlyTextDialog : DlgBase<FlyTextDialog, FlyTextPanel>
    {
        /// <summary>
        /// Set by SetStageId and read in OnShow to decide whether the system-info and bulletin
        /// lists are shown.
        /// </summary>
        private int stageId;
        /// <summary>
        /// Managers indexed by slot. AddFlyTextTyped indexes with the FlyTextType value, so those
        /// enum values must fall on slots filled in Init.
        /// </summary>
        private IUIElementRegistry[] flyTextManagers;

        public override string fileName
        {
            get { return "DlgFlyText.UI"; }
        }

        public override bool IsScriptUpdating
        {
            get { return false; }
        }

        public void AddFlyTextNotice(string text)
        {
            if (!Prepared) return;
            flyTextManagers[10].Add(text);
        }

        public void AddFlyTextPlain(string text)
        {
            // Both the two-character escape sequence and real newlines are removed, so the
            // bulletin stays on one line.
            text = text.Replace("\\n", "");
            text = text.Replace("\n", "");
            if (!Prepared) return;
            flyTextManagers[8].Add(text);
        }

        public void AddFlyText(string text, ActorUnit actor)
        {
            AddFlyTextTyped(text, actor, FlyTextType.eFlyTextType_Damage, 0);
        }

        public void AddFlyTextTyped(string text, ActorUnit actor, FlyTextType type, int value)
        {
            if (!Prepared) return;

            flyTextManagers[(int)type].Add(text, actor, value);
        }

        public void AddUniqueSystemInfo(string text)
        {
            if (!Prepared) return;
            // Slot 9 gets the text only when its manager does not already hold it, so repeats show
            // once.
            if (!flyTextManagers[9].IsExist(text))
            {
                flyTextManagers[9].Add(text);
            }
        }

        public System.Text.StringBuilder sb = new System.Text.StringBuilder();
        private float fLastGCTime = 0.0f;
        private float fLastGCCostTime = 0.0f;
        public void AddSystemInfoIcon(string strIconAtlasName, string text)
        {
            if (!Prepared) return;
            if(!flyTextManagers[14].IsExist(text))
            {
                flyTextManagers[14].Add(text, strIconAtlasName);
            }
        }
        public void AddSystemInfo3(string text, bool bSkip)
        {
            if (!Prepared) return;
            // bSkip forces the add even when the text already exists.
            if(!flyTextManagers[9].IsExist(text) || bSkip)
            {
                flyTextManagers[9].Add(text);
            }
        }

        public void AddSystemInfo2(string text, bool bSkip)
        {
            if (!Prepared) return;
            if(!flyTextManagers[11].IsExist(text) || bSkip)
            {
                flyTextManagers[11].Add(text);
            }
        }

        public void AddAttrUp(string text)
        {
            if (!Prepared) return;
            flyTextManagers[12].Add(text);
        }

        public override void Init()
        {
            // All slots from 0 to 14 are assigned below, which Update needs because it calls every
            // entry. Slots 1 to 4 share the damage list, and slots 5 and 6 share the dot list.
            flyTextManagers = new IUIElementRegistry[15];
            flyTextManagers[0] = new ExpFlyTextManager(Panel.FlyTextExpList);
            flyTextManagers[1] = new FlyText(Panel.FlyTextDamageList);
            flyTextManagers[2] = new DodgeFlyTextManager(Panel.FlyTextDamageList);
            flyTextManagers[3] = new ColoredFlyText(Panel.FlyTextDamageList);
            flyTextManagers[4] = new BlockFlyText(Panel.FlyTextDamageList);
            flyTextManagers[5] = new ShakeFlyTextManager(Panel.FlyTextDotList);
            flyTextManagers[6] = new ShakeFlyTextManager(Panel.FlyTextDotList);
            flyTextManagers[7] = new StackedFlyText(Panel.FlyTextCritList);
            flyTextManagers[9] = new FlyTextStack(Panel.FlyTextSystemInfoList);
            flyTextManagers[8] = new BulletinFlyTextManager(Panel.FlyTextBulletinList);
            flyTextManagers[10] = new RecycleFlyTextManager(Panel.FlyTextBcList);
            flyTextManagers[11] = new FlyTextStack(Panel.uiList_FlyTextSystemInfo2);
            flyTextManagers[14] = new FlyTextStack(Panel.uiList_FlyTextSystemInfoIcon);
            flyTextManagers[12] = new AttrUpFlyTextManager(Panel.uiList_FlyTextAttrUp);
            flyTextManagers[13] = new StatusFlyTextManager(Panel.uiList_FlyTextStatus);

            Panel.SpriteBgLine.SetVisible(false);

            Panel.uiSprite_BulletinBG.SetVisible(false);
        }

        public override void OnShow()
        {
            base.OnShow();

            // Only stage ids 1001 to 1012 hide these lists; 1000 and 1013 keep them.
            if (1000 < stageId && stageId < 1013)
            {
                Panel.FlyTextSystemInfoList.SetVisible(false);
                Panel.FlyTextBulletinList.SetVisible(false);
            }
            else
            {
                Panel.FlyTextSystemInfoList.SetVisible(true);
                Panel.FlyTextBulletinList.SetVisible(true);
            }
        }

        public override void RegisterEventHandlers()
        {
        }

        public override void Reset()
        {
        }

        public void SetStageId(int id)
        {
            stageId = id;
            // Re-applies the current visibility after the stage id changes.
            SetVisible(IsVisible());
        }

        public void UpdateFps(int fps)
        {
            if (!Prepared) return;
            // Priority goes to the GC readout, then QA mode with a prefix, then plain FPS. With
            // none of them set, the label keeps its old text.
            if (GamePortal.Instance._ShowGC)
            {
                int nGCCount = System.GC.CollectionCount(0);
                float currentTime = Time.time;
                int nMemory = (int)System.GC.GetTotalMemory(false);
                // A zero nInitGCNum marks the first sample, so the baseline count and time are
                // recorded and the cost starts at 0.
                if (GamePortal.Instance.nInitGCNum == 0)
                {
                    GamePortal.Instance.nInitGCNum = nGCCount;
                    GamePortal.Instance.fInitGCTime = currentTime;
                    GamePortal.Instance.nLastGCNum = nGCCount;
                    fLastGCTime = currentTime;
                    fLastGCCostTime = 0.0f;
                }
                // When the gen-0 collection count has changed, min and max FPS are updated, and
                // fLastGCCostTime becomes the seconds between the last two observed changes.
                if(nGCCount != GamePortal.Instance.nLastGCNum)
                {
                    GamePortal.Instance.nMinFps = Math.Min(GamePortal.Instance.nMinFps, fps);
                    GamePortal.Instance.nMaxFps = Math.Max(GamePortal.Instance.nMaxFps, fps);
                    GamePortal.Instance.nLastGCNum = nGCCount;
                    fLastGCCostTime = currentTime - fLastGCTime;
                    fLastGCTime = currentTime;
                }
                sb.AppendFormat("{0} {1} {2} {3}", fps.ToString(), nGCCount, fLastGCCostTime, fLastGCTime);
                Panel.uiLabel_FPS.SetText(sb.ToString());
                // Clearing the builder lets the same instance be reused on the next call.
                sb.Length = 0;
            }
            else if(Platform.AutoPath.Instance.m_bQAMode)
            {
                Panel.uiLabel_FPS.SetText("Inside" + fps.ToString());
            }
            else if(GamePortal.Instance._ShowFPS)
            {
                Panel.uiLabel_FPS.SetText(fps.ToString());
            }
        }

        public bool bShowFightTime = true;
        public void EnabelFightTime(bool enable)
        {
            if (!Prepared) return;
            Panel.uiLabel_FightTime.SetVisible(enable);
        }
        public void UpdateFightTime(int seconds)
        {
            if (!Prepared) return;
            // EnabelFightTime only toggles the label, while bShowFightTime separately stops text
            // updates.
            if(bShowFightTime == false)return;
            // 计算分钟和秒
            string s = "";
            // 125 seconds shows as 02:05. Minutes are not wrapped at 60, so 3700 seconds shows as
            // 61:40.
            s = string.Format("{0}:{1}", (seconds / 60).ToString("D2"), (seconds % 60).ToString("D2"));
            Panel.uiLabel_FightTime.SetText(s);
        }

        public void ResetFightFlyText()
        {
            if (!Prepared) return;
            // Resets only the FlyText, StackedFlyText and StatusFlyTextManager slots.
            flyTextManagers[1].ResetActive();
            flyTextManagers[7].ResetActive();
            flyTextManagers[13].ResetActive();
        }

        public override void Update()
        {
            if (!Prepared) return;
            foreach (var manager in flyTextManagers)
            {
                manager.Update();
            }
        }
    }
}
