/*
 * Two fly-text variants built on list-backed base classes. FlyTextStack shows notice text with a
 * background sized to the wrapped text and lays its items out as a short vertical stack. Each new
 * item goes to the origin, and up to two visible entries of activeTexts are stacked above it by
 * label height. Any further visible entries are hidden and moved to the tail of the list. It sets
 * a fixed duration of 3 and adds nothing in Translate, so position comes only from that layout.
 * BlockFlyText only prefixes its label text with "抵挡".
 */
using UnityEngine;
namespace Game.UI
{
    using System.Collections.Generic;
    using UICommon;

    /// <summary>
    /// 飘字公告实现。
    /// </summary>
    class FlyTextStack : FlyTextBase, IUIElementRegistry
    {
        #region ctor
        /// <summary>
        /// 构造
        /// </summary>
        public FlyTextStack(IXUIList list) : base(list)
        {
            // Assigned after base(list) has run, so it replaces whatever duration the base
            // constructor left.
            duration = 3f;
        }
        #endregion

        #region methord
        /// <summary>
        /// Entry point for text with no map name; the pMapName overload below repeats the same
        /// steps.
        /// </summary>
        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, target, index);

            // 设置Label文本。
            item.Text = text;
            item.Label.SetText(text);
            
            // 设置背景
            if (null != item.Sprite)
            {
                int lines = 0;
                // fontCount estimates characters per line as label width over font size. For
                // example, width 300 and size 20 give 15, so a 32-character text needs 32/15 = 2
                // lines plus one for the remainder of 2, which is 3. If the label is narrower than
                // one font size, fontCount is 0, lines stays 0 and the division is skipped.
                int fontCount = (int)(item.Label.RelativeSize.x / item.Label.GetFontSize());
                if (fontCount > 0)
                {
                    lines = (text.Length / fontCount);
                    if (text.Length % fontCount > 0)
                    {
                        lines++;
                    }
                }
                // The background is the label width plus 10 wide, and lines times InitHeight plus
                // 20 high; with 3 lines and InitHeight 24 that is 72 + 20 = 92.
                item.Sprite.MakeWidget(item.Label.RelativeSize.x+10.0f, lines * item.InitHeight +20.0f);
            }

            // 动画
            Animation anim = item.ListItem.gameObject.animation;
            if (null != anim)
            {
                // Stop before Play so a reused item replays its animation from the start.
                anim.Stop();
                anim.Play();
            }

            // 重新设置Item的间距.
            int i = 0;
            Vector3 vPos = Vector3.zero;
            // The new item sits at the origin, and vPos starts one label height above it for the
            // next entry.
            item.Transform.localPosition = vPos;
            vPos.y = vPos.y+ item.Label.RelativeSize.y;
            LinkedListNode<FlyTextItem> next;
            // next is read before the body because the current node may be removed and re-added at
            // the tail; items moved there are hidden, so the walk returns when it reaches them.
            for (LinkedListNode<FlyTextItem> iter = activeTexts.First; null != iter; iter = next)
            {
                next = iter.Next;
                if (false == iter.Value.Visible)
                {
                    // Hidden items collect at the tail, so the first hidden one ends the layout
                    // pass.
                    return;
                }

                FlyTextItem curItem = iter.Value;

                // Only the first two visible entries stay on screen. For example, with four
                // visible, the third and fourth are hidden and moved behind the others.
                if (i >= 2)
                {
                    curItem.Visible = false;
                    activeTexts.Remove(iter);
                    activeTexts.AddLast(curItem);
                }
                else
                {
                    curItem.ListItem.gameObject.transform.localPosition = vPos;
                    vPos.y = vPos.y+ curItem.Label.RelativeSize.y;
                }
                ++i;
            }
        }

        /// <summary>
        /// Same background, animation and layout as the overload above; pMapName is only passed on
        /// to the base.
        /// </summary>
        protected override void SetupFlyText(FlyTextItem item, string text, string pMapName, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, pMapName, target, index);

            // 设置Label文本
            item.Text = text;
            item.Label.SetText(text);

            // 设置背景
            if (null != item.Sprite)
            {
                int lines = 0;
                int fontCount = (int)(item.Label.RelativeSize.x / item.Label.GetFontSize());
                if (fontCount > 0)
                {
                    lines = (text.Length / fontCount);
                    if (text.Length % fontCount > 0)
                    {
                        lines++;
                    }
                }
                item.Sprite.MakeWidget(item.Label.RelativeSize.x + 10.0f, lines * item.InitHeight + 20.0f);
            }

            // 动画
            Animation anim = item.ListItem.gameObject.animation;
            if (null != anim)
            {
                anim.Stop();
                anim.Play();
            }

            // 重新设置Item的间距.
            int i = 0;
            Vector3 vPos = Vector3.zero;
            item.Transform.localPosition = vPos;
            vPos.y = vPos.y + item.Label.RelativeSize.y;
            LinkedListNode<FlyTextItem> next;
            for (LinkedListNode<FlyTextItem> iter = activeTexts.First; null != iter; iter = next)
            {
                next = iter.Next;
                if (false == iter.Value.Visible)
                {
                    return;
                }

                FlyTextItem curItem = iter.Value;

                if (i >= 2)
                {
                    curItem.Visible = false;
                    activeTexts.Remove(iter);
                    activeTexts.AddLast(curItem);
                }
                else
                {
                    curItem.ListItem.gameObject.transform.localPosition = vPos;
                    vPos.y = vPos.y + curItem.Label.RelativeSize.y;
                }
                ++i;
            }
        }

        /// <summary>
        /// Left empty, so this class adds no per-frame movement.
        /// </summary>
        protected override void Translate(ref FlyTextItem item, float value)
        {
        }
        #endregion
    }

    /// <summary>
    /// 抵挡飘字的实现
    /// </summary>
    class BlockFlyText : FlyText
    {
        #region Ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        public BlockFlyText(IXUIList list) : base(list)
        {
        }
        #endregion

        #region OverRides
        /// <summary>
        /// The base setup runs first, so this SetText is the last write to the label and the prefix
        /// is always shown.
        /// </summary>
        protected override void SetupFlyText(FlyTextItem item, string sText, ActorUnit target, int index)
        {
            base.SetupFlyText(item, sText, target, index);

            item.Label.SetText("抵挡"+sText);
        }
        #endregion
    }
}
