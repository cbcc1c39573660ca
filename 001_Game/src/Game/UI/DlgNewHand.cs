/*
 * Drives a tutorial overlay: each refresh reads the current step from DlgNewHand_ScriptData and
 * rebuilds the overlay for it. A step shows one of three things: a speech box with portrait and
 * typewriter text at index DlgShow, an arrow and note anchored to the referenced UI object, or a
 * floating info panel. It can also add a dark mask with a cut-out around the target and can freeze
 * game time. Full-screen clicks advance the step only when no portrait is pending (bWait), the
 * typewriter text has finished and the fDelayNext timestamp has passed. Clicks on the dark mask
 * flash click tips beside visible arrows, and the skip button hands off to NewHandMgr.FastSkip.
 */
using UnityEngine;
using System;
using Game.UI.UICommon;
using Game.Data;
using Game.Logic;
using Game.UI;
using Game.Common;

namespace Game.UI
{
    public class DlgNewHand : DlgBase<DlgNewHand, DlgNewHandBehaviour>
    {
        

        override public string fileName
        {
            get
            {
                return "DlgNewHand.UI";
            }
        }

        override public bool IsScriptUpdating
        {
            get
            {
                return false;
            }
        }

        #region NewHand
        public float NoteOffsetX = 0.0f;
        public float NoteOffsetY = 0.0f;
        //对话的名称
        public string strName = "";
        //是否在等待中，等待头像加载完毕
        public bool bWait = false;
        /// <summary>
        /// Absolute Time.realtimeSinceStartup value before which full-screen clicks are rejected; 0
        /// means no wait. It is set by OnTypewriterTextFinish and reset to 0 whenever new
        /// typewriter text starts.
        /// </summary>
        public float fDelayNext = 0;

        /// <summary>
        /// Start time of the pending sound delay, with 0 meaning not started. Example: the first
        /// refresh at t=10 with SoundDelayTime 2 stores 10; a refresh at t=12.5 plays the sound and
        /// resets this to 0.
        /// </summary>
        private float fDelaySoundTime = 0f;

        #endregion

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Routes refreshes through the Panel null check before rebuilding the overlay.
        /// </summary>
        protected override void OnRefresh()
        {
            TryProcessCurrentNewHand();
        }

        /// <summary>
        /// The int cast truncates x toward zero (3.7 becomes 3, -3.7 becomes -3); y and z are
        /// copied unchanged.
        /// </summary>
        public Vector3 XRound(Vector3 vPos)
        {
            Vector3 vDest = new Vector3(vPos.x, vPos.y, vPos.z);
            int x = (int)vDest.x;
            vDest.x = x;
            return vDest;
        }

        public float TextureSizeBase = 1024.0f;
        /// <summary>
        /// Passed to MakeUVRect with the portrait offsets to map pixel offsets on a 1024-pixel
        /// texture into UV space.
        /// </summary>
        public float fInv1024 = 1.0f / 1024.0f;
        public float fVal_1_5 = 1.5f;
        public float ScaleDouble = 2.0f;

        //隐藏所有
        public void HideAll(bool bVisibleNotes)
        {
            // Hides the close-all object. Fight-note boxes are hidden only when bVisibleNotes is
            // true; ProcessCurrentNewHand passes false and sets their visibility itself in its
            // final loop.
            if (Panel == null)
                return;

            Singleton<UIManager>.singleton.SetObjectVisibleCheck(Panel.uiAllClose, false);
            if (bVisibleNotes)
            {
                for (int i = 0; i < Panel.Arrow_FightNotes.Count; i++)
                {
                    Panel.Arrow_FightNotes[i].SetVisibleCheck(false);
                }
            }
        }

        /// <summary>
        /// Fallback highlight cut-out size for a 1136-pixel-wide reference screen, scaled by the
        /// real screen width. DarkSpriteHeight is the height given to the upper and lower mask
        /// strips.
        /// </summary>
        public float DefaultHighlightWidth = 200.0f;
        public float DefaultHighlightHeight = 300.0f;
        public float DarkSpriteHeight = 800.0f;
        public void FullSprite()
        {
            Panel.uiSprite_Full.SetVisible(true);
        }

        /// <summary>
        /// Expects Panel and CurrentNewhand to be non-null; TryProcessCurrentNewHand checks only
        /// Panel. Steps run in order: reset, full-screen catcher, sound, one of three display
        /// modes, fight-note visibility, dark mask, then time freeze.
        /// </summary>
        public void ProcessCurrentNewHand()
        {
            DataNewHand curNewHand = DlgNewHand_ScriptData.GetInstance().CurrentNewhand;

            // Clears any wait left over from the previous step; it is set again below if this
            // step's portrait texture is not ready.
            bWait = false;

            //隐藏所有特有的临时UI
            HideAll(false);
            //先都显示move箭头
            Panel.uiGroup_Arrow.SetVisibleCheck(true);

            // The full-screen sprite receives the clicks that advance the step
            // (__OnSprite_FullClick), so it is shown only for click-to-advance steps.
            if (curNewHand.ClickNext == 1)
            {
                Panel.uiSprite_Full.SetVisible(true);
            }
            else
            {
                Panel.uiSprite_Full.SetVisible(false);
            }

            // Stays -1 unless a speech box is filled, so in arrow and info modes the loop near the
            // end hides every fight-note box.
            int DlgShow = -1;
            Vector3 pos = Vector3.zero;


            //战斗提示
            int showIndex = curNewHand.DlgShow;
            //是否左右
            int Dir = curNewHand.Dir;

            // The skip button is hidden by default and is shown again only when a speech box is
            // filled.
            Panel.uiButton_Skip.SetVisibleCheck(false);

            //声音
            if (!DlgBase<MapLoadingDialog, LoadingPanel>.singleton.IsVisible())
            {
                // Sound is held back while the map loading dialog is visible. The delay clock
                // starts on the first refresh after that.
                if (fDelaySoundTime <= 0.0f)
                {
                    fDelaySoundTime = Time.realtimeSinceStartup;
                }

                // The elapsed check runs once per refresh, so the sound plays on the first refresh
                // that comes at or after SoundDelayTime seconds.
                if (Time.realtimeSinceStartup - fDelaySoundTime >= curNewHand.SoundDelayTime)
                {
                    fDelaySoundTime = 0;
                    Panel.uiGroup_Sound.PlaySound(curNewHand.GetSoundPath(), false, 100f);
                }

            }



            //把UI跟新手引导绑定
            IXUIObject pObj = DlgNewHand_ScriptData.GetInstance().refObject;

            // A non-negative DlgShow selects speech-box mode; otherwise the step is bound to a UI
            // object or shown as floating info. The note text "NULL" means no note.
            if (showIndex >= 0)//战斗引导
            {
                if (curNewHand.GetNote() != "NULL")
                {
                    // An index past the fight-note list is ignored, leaving DlgShow at -1 and
                    // hiding every box.
                    if (showIndex < Panel.Arrow_FightNotes.Count)
                    {
                        Panel.uiButton_Skip.SetVisibleCheck(true);

                        //显示BOX文本
                        string noteText = curNewHand.GetNote().Replace("\\n", "\n");
                        // Literal backslash-n sequences in the data become real line breaks, and
                        // {name} becomes the player's name.
                        noteText = noteText.Replace("{name}", PlayerMover.Instance.Name);

                        //判断是不是用了流动文本
                        bool bTypeWriter = Panel.Html_FightNotes[showIndex].SetTypewriterText("DlgNewHand_" + curNewHand.ID, noteText, "ScriptMain", "NewHand_OnTypewriterTextFinish");
                        // When typing is animated, any previous click delay is cleared and the
                        // next marker is hidden until typing finishes.
                        if (bTypeWriter)
                        {
                            fDelayNext = 0;
                            Panel.Next_FightNotes[showIndex].SetVisibleCheck(false);
                        }

                        //显示头像
                        string Name = curNewHand.GetName();
                        Name = Name.Replace("{name}", PlayerMover.Instance.Name);
                        Panel.Arrow_DlgHeroHead[showIndex].SetVisible(true);
                        Panel.Arrow_DlgHeroName[showIndex].SetText(Name);

                        // A false result means the portrait is not ready: it is hidden and bWait
                        // blocks full-screen clicks until bWait is cleared. The box index is
                        // recorded in both branches, so the speech box still appears.
                        if (Panel.Arrow_DlgHeroHead[showIndex].SetTexture(curNewHand.GetPicPath()))
                        {
                            DlgShow = showIndex;
                        }
                        else
                        {
                            Panel.Arrow_DlgHeroHead[showIndex].SetVisible(false);
                            DlgShow = showIndex;
                            bWait = true;
                        }
                        Panel.Arrow_DlgHeroHead[showIndex].MakeUVRect(curNewHand.PicOffsetX, curNewHand.PicOffsetY, fInv1024);
                    }
                }
            }
            //需要绑定UI的引导
            else
            {
                if (pObj != null)
                {
                    // Arrow mode. Dir indexes Arrow_Pics, Arrow_Notes and Html_Notes, so it must
                    // be within all three lists.
                    if (DlgNewHand_ScriptData.GetInstance().bUIPoint)//显示箭头型的
                    {
                        if (pObj != null)
                        {
                            // Anchors the arrow picture to the target, passing ListID and the
                            // step's point offset.
                            Singleton<UIManager>.singleton.FollowObject(Panel.Arrow_Pics[Dir], pObj, TypeDefineValue.bZero,curNewHand.ListID, new Vector2(curNewHand.PointOffsetX, curNewHand.PointOffsetY));
                        }

                        //显示箭头
                        IXUIGroup group = Panel.Arrow_Notes[Dir];
                        if (curNewHand.GetNote() != "NULL")
                        {
                            // Moves the note by the step's offsets and keeps the group's current
                            // z.
                            group.SetLocalPos(new Vector3(curNewHand.NoteOffsetX,curNewHand.NoteOffsetY, group.GetLocalPos().z));
                            group.SetVisible(true);

                            //显示箭头文字
                            Panel.Html_Notes[Dir].SetText(curNewHand.GetNote());
                        }
                        else
                        {
                            //没有箭头就隐藏
                            group.SetVisibleCheck(false);
                        }
                    }
                }

                else
                {
                    // Without a target object, the note goes into the floating info group at the
                    // step's offsets.
                    if (curNewHand.GetNote() != "NULL")
                    {
                        Panel.uiGroup_Mult_FightInfo.SetLocalPos(new Vector3(curNewHand.NoteOffsetX, curNewHand.NoteOffsetY, Panel.uiGroup_Mult_FightInfo.GetLocalPos().z));
                        Panel.uiGroup_Mult_FightInfo.SetVisibleCheck(true);
                        Panel.uiMult_FightInfo_Desc.SetText(curNewHand.GetNote());
                    }

                }
            }



            //设置最终选择的要显示的箭头
            for (int i = 0; i < Panel.Arrow_FightNotes.Count; i++)
            {
                // At most one fight-note box ends up visible: the one whose index matches DlgShow.
                Panel.Arrow_FightNotes[i].SetDelayVisibleCheck(i == DlgShow);
            }

            // Dark mask with a cut-out. Without a target, the cut-out uses the default size scaled
            // by Screen.width/1136; at 2272 pixels wide that gives 400 by 600. With a target,
            // RelativeSize is used, replaced by the list item's own size only when both of its
            // dimensions are larger.
            if (curNewHand.forcedark > 0)
            {
                Singleton<UIManager>.singleton.SetSpriteAlpha(Panel.uiUIDarkSprite, true, TypeDefineValue.fSameFloat);
                Vector3 pos1 = Vector3.zero;
                float Manager_Scale = Singleton<UIManager>.singleton.UIRoot.parent.localScale.x;
                float Screen_Rate = (float)Screen.width / 1136.0f;
                Vector2 size1 = new Vector2(DefaultHighlightWidth * Screen_Rate, DefaultHighlightHeight * Screen_Rate);
                if (pObj != null)
                {
                    pos1 = pObj.GetPos();
                    Vector2 size = Vector2.zero;

                    IXUIListItem xul = pObj as IXUIListItem;
                    if (xul != null)
                    {
                        size = xul.GetSize();
                    }

                    size1 = pObj.RelativeSize;

                    if (size.x > size1.x && size.y > size1.y)
                    {
                        size1 = size;
                    }


                    // A non-zero ListID on a list target moves the cut-out to that item's position
                    // and size. Example: item size (300,120) replaces a RelativeSize of (250,100).
                    if (curNewHand.ListID != 0)
                    {
                        IXUIList xulList = pObj as IXUIList;
                        if (xulList != null)
                        {
                            IXUIListItem pListItem = xulList.GetItemById(curNewHand.ListID);
                            if (pListItem != null)
                            {
                                pos1 = pListItem.GetPos();
                                size1 = pListItem.GetSize();
                            }
                        }
                    }
                }

                // The mask pieces are arranged around pos1 and size1, and the upper and lower
                // strips take the cut-out's width.
                Singleton<UIManager>.singleton.SetSpriteCombination(Panel.uiUIDarkGroup, pos1, size1, new Vector2(curNewHand.PointOffsetX, curNewHand.PointOffsetY));
                Panel.uiSprite_Dark_Up.MakeWidget(size1.x, DarkSpriteHeight);
                Panel.uiSprite_Dark_Down.MakeWidget(size1.x, DarkSpriteHeight);
            }

            // The click delay and the sound delay are measured with Time.realtimeSinceStartup,
            // which timeScale does not affect, so they keep counting while time is stopped.
            if (curNewHand.TimeStop == 1)
            {
                Time.timeScale = TypeDefineValue.fZero;
            }
        }

        public void TryProcessCurrentNewHand()
        {
            if (Panel == null)
                return;
            ProcessCurrentNewHand();
        }

        /// <summary>
        /// Shows the left fight group and its texture, hides the right group, and clears bWait so
        /// clicks are accepted again.
        /// </summary>
        public bool __OnTexture_Show_LeftFightTextureFinished(IXUIObject xUIPic)
        {
            if (!Panel.uiGroup_LeftFight.IsVisible())
                Panel.uiGroup_LeftFight.SetDelayVisibleCheck(true);
            Panel.uiGroup_FightRight.SetDelayVisibleCheck(false);
            Panel.uiTexture_Show_LeftFight.SetVisible(true);
            bWait = false;
            return true;
        }

        /// <summary>
        /// The left group is hidden only when the right group was not already visible; the right
        /// group and its texture are then shown and bWait is cleared.
        /// </summary>
        public bool __OnTexture_Show_FightRightTextureFinished(IXUIObject xUIPic)
        {
            if (!Panel.uiGroup_FightRight.IsVisible())
                Panel.uiGroup_LeftFight.SetDelayVisibleCheck(false);
            Panel.uiGroup_FightRight.SetDelayVisibleCheck(true);
            Panel.uiTexture_Show_FightRight.SetVisible(true);
            bWait = false;
            return true;
        }


        #region Dark Sprite Click
        /// <summary>
        /// Uses four fixed indices, so Arrow_Pics and uiClickTip need at least four entries. Each
        /// visible arrow whose tip is inactive shows the tip, plays its animation and schedules
        /// CloseClickTips after 0.5 seconds.
        /// </summary>
        public void ClickTipsProcess()
        {
            for (int i = 0; i < 4; i++)
            {
                if (Panel.Arrow_Pics[i].IsVisible())
                {
                    IXUIObject ixui = Panel.uiClickTip[i];
                    if (!ixui.gameObject.activeSelf)
                    {
                        Panel.uiClickTip[i].SetVisible(true);
                        ((IXUIObject)Panel.uiClickTip[i]).PlayAnim();

                        CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_NewHandClickTipsCloseProcess, new System.Action(CloseClickTips), 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Hides all four tips whether or not they were shown.
        /// </summary>
        public void CloseClickTips()
        {
            for (int i = 0; i < 4; i++)
                Panel.uiClickTip[i].SetVisible(false);
        }

        /// <summary>
        /// All four dark mask strips route to ClickTipsProcess, so a click outside the highlight
        /// flashes the hint beside the arrow.
        /// </summary>
        public bool __OnSprite_Dark_UpClick(IXUISprite sprite)
        {
            ClickTipsProcess();
            return true;
        }

        public bool __OnSprite_Dark_LeftClick(IXUISprite sprite)
        {
            ClickTipsProcess();
            return true;
        }

        public bool __OnSprite_Dark_RightClick(IXUISprite sprite)
        {
            ClickTipsProcess();
            return true;
        }

        public bool __OnSprite_Dark_DownClick(IXUISprite sprite)
        {
            ClickTipsProcess();
            return true;
        }
        #endregion

        #region Full Sprite Click
        /// <summary>
        /// The gates run in order: pending portrait, missing step, unfinished typing, then the
        /// fDelayNext time. Example: typing finishes at t=20 with ActHelpDelayNext 1.5, so
        /// fDelayNext is 21.5 and a click at t=21 is rejected.
        /// </summary>
        public bool __OnSprite_FullClick(IXUISprite sprite)
        {
            if (bWait == true)
                return false;


            DataNewHand curNewHand = DlgNewHand_ScriptData.GetInstance().CurrentNewhand;
            if (curNewHand == null)
                return false;


            int DlgShow = curNewHand.DlgShow;
            if (DlgShow >= 0)
            {
                if (Panel.Html_FightNotes[DlgShow].IsVisible())
                {
                    // A click during typing completes the text at once and does not advance the
                    // step.
                    if (!Panel.Html_FightNotes[DlgShow].IsTypewriteOver())
                    {
                        Panel.Html_FightNotes[DlgShow].TypewriterTextEnd();
                        return false;
                    }
                }
            }

            if (Time.realtimeSinceStartup < fDelayNext)
            {
                return false;
            }

            if (curNewHand.ClickNext == 1)
            {
                //如果当前是黑幕状态就点击不能通过
                if (!Singleton<UIManager>.singleton.IsVisible("Dlg_ScreenBox"))
                {
                    // The Dlg_ScreenBox visibility check above stops repeated clicks from
                    // advancing twice during the 0.3-second transition. This block stops the
                    // sound, shows the screen box, queues WaitNextNewHand and then processes the
                    // current step.
                    Panel.uiGroup_Sound.StopSound();

                    Singleton<UIManager>.singleton.ShowDlgImmediate("Dlg_ScreenBox", true, "");
                    CustomTimerMgr.GetInstance().SetTimer(TimeActionDefine.ENewHand_WaitNewHand, "ScriptMain", "WaitNextNewHand", 0.3f);
                    NewHandMgr.GetInstance().ProcessCurrent(false);
                }

                

                return true;
            }

            // When ClickNext is not 1, the click is still reported as handled but nothing
            // advances.
            return true;
        }
        #endregion

        /// <summary>
        /// Prepares the typewriter text for the given step, using the same index and "NULL" checks
        /// as ProcessCurrentNewHand. It leaves the portrait, sound and skip button alone.
        /// </summary>
        public void FillHTMLNotes(DataNewHand nextNewhand)
        {
            if (Panel == null)
                return;

            int DlgShow = nextNewhand.DlgShow;
            if (DlgShow >= 0)
            {
                if (nextNewhand.GetNote() != "NULL")
                {
                    if (DlgShow < Panel.Arrow_FightNotes.Count)
                    {
                        string noteText = nextNewhand.GetNote().Replace("\\n", "\n");
                        noteText = noteText.Replace("{name}", PlayerMover.Instance.Name);

                        //判断是不是用了流动文本
                        bool bTypeWriter = Panel.Html_FightNotes[DlgShow].SetTypewriterText("DlgNewHand_" + nextNewhand.ID, noteText, "ScriptMain", "NewHand_OnTypewriterTextFinish");
                        if (bTypeWriter)
                        {
                            fDelayNext = 0;
                            Panel.Next_FightNotes[DlgShow].SetVisibleCheck(false);
                        }
                    }
                }
            }
        }

        public void OnTypewriterTextFinish()
        {
            if (Panel == null)
                return;

            DataNewHand curNewHand = DlgNewHand_ScriptData.GetInstance().CurrentNewhand;
            if (curNewHand == null)
                return;

            //设置下一个显示间隔
            float fDelayNextTime = 0;
            // If the ActHelpDelayNext config entry is missing, the delay stays 0. It is parsed
            // with the invariant culture so "1.5" reads the same on every locale; a malformed
            // value makes float.Parse throw.
            DataStringConfig hdHotData = DataStringConfigManager.GetInstance().GetDataByIndex("ActHelpDelayNext");
            if (hdHotData != null)
            {
                fDelayNextTime = float.Parse(hdHotData.Value, System.Globalization.CultureInfo.InvariantCulture);
            }


            fDelayNext = Time.realtimeSinceStartup + fDelayNextTime;
            // The same delay both gates clicks and schedules the next marker, so the marker
            // appears as clicks become accepted.
            CustomTimerMgr.GetInstance().SetTimerAction(TimeActionDefine.ESystem_NewHandNextFightNotes, new System.Action(ShowNextFightNotes), fDelayNextTime);
        }

        /// <summary>
        /// Shows the next marker only if the current step has a speech box whose text is still
        /// visible. Unlike its siblings, this method does not check Panel for null.
        /// </summary>
        public void ShowNextFightNotes()
        {
            DataNewHand curNewHand = DlgNewHand_ScriptData.GetInstance().CurrentNewhand;
            if (curNewHand == null)
                return;
            int DlgShow = curNewHand.DlgShow;
            if (DlgShow >= 0)
            {
                if (Panel.Html_FightNotes[DlgShow].IsVisible())
                {
                    Panel.Next_FightNotes[DlgShow].SetVisibleCheck(true);
                }
            }
        }

        #region HideBox Sprite Click
        public override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Showing the dialog rebuilds it for the current step. Hiding it hides the arrows and the
        /// close-all object, clears every portrait and makes fight notes accept input again.
        /// </summary>
        public void OnSetVisible(bool b)
        {
            if (b == true)
            {
                OnRefresh();
            }
            else
            {
                if (Panel != null)
                {
                    Panel.uiGroup_Arrow.SetVisible(false);
                    Singleton<UIManager>.singleton.SetObjectVisibleCheck(Panel.uiAllClose, false);

                    for (int i = 0; i < Panel.Arrow_DlgHeroHead.Count; i++)
                        Panel.Arrow_DlgHeroHead[i].Clear();

                    for (int i = 0; i < Panel.Arrow_FightNotes.Count; i++)
                        Panel.Arrow_FightNotes[i].SetIgnoreInput(false);
                }
            }
        }
        #endregion


        #region skip button
        /// <summary>
        /// Hides the button and stops the voice line before NewHandMgr fast-skips.
        /// </summary>
        public bool __OnButton_SkipClick(IXUIButton button)
        {
            Panel.uiButton_Skip.SetVisibleCheck(false);

            //停止声音
            Panel.uiGroup_Sound.StopSound();

            NewHandMgr.GetInstance().FastSkip();

            return true;
        }
        #endregion

        /// <summary>
        /// Binds the full-screen sprite, all four dark strips and the skip button; only the upper
        /// and lower strips are resized by ProcessCurrentNewHand.
        /// </summary>
        public override void RegisterEventHandlers()
        {
            Panel.uiSprite_Full.RegisterSpriteClickEventHandler(__OnSprite_FullClick);

            Panel.uiSprite_Dark_Left.RegisterSpriteClickEventHandler(__OnSprite_Dark_LeftClick);
            Panel.uiSprite_Dark_Right.RegisterSpriteClickEventHandler(__OnSprite_Dark_RightClick);
            Panel.uiSprite_Dark_Up.RegisterSpriteClickEventHandler(__OnSprite_Dark_UpClick);
            Panel.uiSprite_Dark_Down.RegisterSpriteClickEventHandler(__OnSprite_Dark_DownClick);

            Panel.uiButton_Skip.RegisterClickEventHandler(__OnButton_SkipClick);
        }
    }
}
