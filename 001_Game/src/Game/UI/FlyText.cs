/*
 * Places floating text labels over actors in UI space. When a label is set up, StackedFlyText and
 * FlyText push the other visible labels on the same actor upward, place the new label where the
 * actor's screen position maps into the UI camera, and restart its animation. Translate re-anchors
 * a label to its target's current position plus its accumulated OffsetY whenever the base class
 * calls it. ColoredFlyText adds the "[adff23]+" prefix to the text and then reuses FlyText's
 * setup.
 */
using Game;
using Game.Common;
using System;
using UnityEngine;
using Game.UI.UICommon;

namespace Game.UI
{
    class StackedFlyText : FlyTextBase, IUIElementRegistry
    {
        private const float kxFlyDuration = 2.0f;

        private const float kxStretchDuration = 0.20f;

        public int StackIndex = -2;
        public StackedFlyText(IXUIList _linklist)
            : base(_linklist)
        {
            // Each instance sets the inherited duration to 3 seconds.
            duration = 3.0f;
        }
        protected override void SetupFlyText(FlyTextItem info, string txt, ActorUnit target, int type)
        {
            // Runs first, because the code below reads info.ListItem, info.Transform and
            // activeTexts as the base setup leaves them.
            base.SetupFlyText(info, txt, target, type);
            var succList = activeTexts;

            // Walks activeTexts and saves Next before each step. Every other visible label on the
            // same actor gains 60 in OffsetY. After three hits on one actor, the first label has
            // gained 120 and the second 60.
            var node = succList.First;
            while (node != null)
            {
                var next = node.Next;
                if (node.Value.Visible)
                {
                    FlyTextItem flytxt = node.Value;
                    // Matched by list index, so the label being set up is never pushed up by its
                    // own arrival.
                    if (flytxt.ListItem.Index == info.ListItem.Index)
                    {
                        node = next;
                        continue;
                    }
                    if (flytxt.Target.Id == target.Id)
                        flytxt.OffsetY += 60;
                }
                node = next;
            }

            // Converts the actor's world position to screen pixels with the main camera, then back
            // into the UI camera's world space. If UICamera is null, UIMainCamera is used instead.
            Vector3 pos = target.Pos;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            Camera cam = Singleton<UIManager>.singleton.UICamera;
            if (cam == null)
            {
                cam = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 vv = cam.ScreenToWorldPoint(screenPos);
            // Depth is zeroed in world space and again in local space, so the label sits at z 0
            // inside its parent.
            vv.z = 0f;
            info.Transform.position = vv;
            Vector3 tmpLP = info.Transform.localPosition;
            tmpLP.z = 0;
            info.Transform.localPosition = tmpLP;
            Animation animation = info.ListItem.gameObject.animation;
            Vector3 zero = Vector3.zero;
            if (null != animation)
            {
                // Calling Stop before Play makes the clip start again from the beginning when a
                // list item is reused.
                animation.Stop();
                animation.Play();
            }
        }
        protected override void Translate(ref FlyTextItem info, float dt)
        {
            Vector3 pos = info.Target.Pos;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            Camera cam = Singleton<UIManager>.singleton.UICamera;
            if (cam == null)
            {
                cam = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 vv = cam.ScreenToWorldPoint(screenPos);
            vv.z = 0f;
            info.Transform.position = vv;
            Vector3 tmpLP = info.Transform.localPosition;
            // OffsetY is added in local space after the snap to the actor, so stacked labels keep
            // their spacing while they follow a moving target.
            tmpLP.y += info.OffsetY;
            tmpLP.z = 0;
            info.Transform.localPosition = tmpLP;
        }
    }

    class FlyText : FlyTextBase, IUIElementRegistry
    {
        private const float kxFlyDuration = 2.0f;

        private const float kxStretchDuration = 0.20f;

        public int StackIndex = -2;
        private bool mbInited = false;
        public FlyText(IXUIList _linklist)
            : base(_linklist)
        {
            duration = 3.0f;
        }
        protected override void SetupFlyText(FlyTextItem info, string txt, ActorUnit target, int type)
        {
            // Same flow as StackedFlyText.SetupFlyText, except that it sets mbInited and stacks
            // older labels in steps of 20 instead of 60.
            mbInited = true;
            base.SetupFlyText(info, txt, target, type);
            var succList = activeTexts;

            var node = succList.First;
            while (node != null)
            {
                var next = node.Next;
                if (node.Value.Visible)
                {
                    FlyTextItem flytxt = node.Value;
                    if (flytxt.ListItem.Index == info.ListItem.Index)
                    {
                        node = next;
                        continue;
                    }
                    if (flytxt.Target.Id == target.Id)
                        flytxt.OffsetY += 20;
                }
                node = next;
            }

            Vector3 pos = target.Pos;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            Camera cam = Singleton<UIManager>.singleton.UICamera;
            if (cam == null)
            {
                cam = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 vv = cam.ScreenToWorldPoint(screenPos);
            vv.z = 0f;
            info.Transform.position = vv;
            Vector3 tmpLP = info.Transform.localPosition;
            tmpLP.z = 0;
            info.Transform.localPosition = tmpLP;
            Animation animation = info.ListItem.gameObject.animation;
            Vector3 zero = Vector3.zero;
            if (null != animation)
            {
                animation.Stop();
                animation.Play();
                // Resets the label's local rotation, because negating Vector3.zero still gives a
                // zero rotation.
                info.Label.gameObject.transform.localEulerAngles = -zero;
            }
        }
        protected override void Translate(ref FlyTextItem info, float dt)
        {
            Vector3 pos = info.Target.Pos;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            Camera cam = Singleton<UIManager>.singleton.UICamera;
            if (cam == null)
            {
                cam = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 vv = cam.ScreenToWorldPoint(screenPos);
            vv.z = 0f;
            info.Transform.position = vv;
            Vector3 tmpLP = info.Transform.localPosition;
            tmpLP.y += info.OffsetY;
            tmpLP.z = 0;
            info.Transform.localPosition = tmpLP;
        }
        /// <summary>
        /// A static field, so every FlyText shares it. It starts at -1.
        /// </summary>
        public
            static float fFightFlyTextHightScale = -1;
    }
    class ColoredFlyText : FlyText
    {
        public ColoredFlyText(IXUIList _linklist)
            : base(_linklist)
        {
        }
        protected override void SetupFlyText(FlyTextItem info, string txt, ActorUnit target, int type)
        {
            // Prepends the prefix, so "50" becomes "[adff23]+50", and passes that string on to
            // FlyText's setup.
            txt = "[adff23]+" + txt;
            base.SetupFlyText(info, txt, target, type);
            // Sets the label again after the base setup, so the label ends up showing the prefixed
            // string.
            info.Label.SetText(txt);
        }
    }
}
