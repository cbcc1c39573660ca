/*
 * Floating combat text over actors: each manager subclass styles and places pooled list items
 * wrapped in FlyTextItem, on top of its base class's setup and Translate. Placement uses one
 * chain: project the target's world position to the screen through Camera.main, map it back into
 * world space through the UI camera (or the UI main camera when that is null), then zero the
 * depth. The shake, exp and status managers redo that projection on every Translate, so the text
 * follows a moving actor. FlyTextItem finds its label, title, background sprite and HTML label by
 * child name when constructed.
 */
using System;
using UnityEngine;
using Game.UI.UICommon;
using Game.Common;

namespace Game.UI
{
    //闪避
    class DodgeFlyTextManager : FlyText
    {

        /// <summary>
        /// Derives from FlyText rather than FlyTextBase, like the other managers here. Positioning
        /// and movement are left to that base; only the text and colour are set in this class.
        /// </summary>
        public DodgeFlyTextManager(IXUIList list)
            : base(list)
        {

        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, target, index);
            // Written after base.SetupFlyText, so if the base sets the label text, this prefixed
            // text is what remains.
            item.Label.SetText("闪避" + text);
            // Opaque green (42, 212, 46). The same value appears as the hex code 2ad42e in the exp
            // text below.
            item.Label.Color = (UnityEngine.Color)new Color32(42, 212, 46, 255);
        }
    }

    //普通damage
    class ShakeFlyTextManager : FlyTextBase, IUIElementRegistry
    {
        /// <summary>
        /// Scales two things: the anchor height, which is 0.7 of the target's height, and the drift
        /// radius. With a shake offset of length 1, the text ends 0.7 world units from its anchor.
        /// </summary>
        private const float offsetScale = 0.7f;

        public ShakeFlyTextManager(IXUIList list)
            : base(list)
        {
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, target, index);
            // A random point inside the unit circle, kept for the item's whole life. Translate
            // maps its x and y onto world x and z, so each hit drifts in its own horizontal
            // direction.
            item.ShakeOffset = UnityEngine.Random.insideUnitCircle;

            Vector3 worldPos = item.Target.Pos;
            worldPos.y += item.Target.Height * offsetScale;

            // The screen point keeps the camera depth in z, and ScreenToWorldPoint uses that depth
            // before z is cleared below.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
            // z is cleared in world space and again in local space, because a parent transform can
            // leave a non-zero local z after the world position is set.
            uiPos.z = 0f;
            item.Transform.position = uiPos;
            Vector3 localPosition = item.Transform.localPosition;
            localPosition.z = 0f;
            item.Transform.localPosition = localPosition;
        }

        protected override void Translate(ref FlyTextItem item, float elapsed)
        {
            base.Translate(ref item, elapsed);
            // progress runs from 0 to 1 over duration, and sin(pi/2 * progress) eases out. For
            // example, progress 0.5 gives about 0.707 and progress 1 gives 1, so the drift starts
            // fast and settles at the full offset.
            float progress = elapsed / duration;
            float num = (float)Math.Sin(1.5707963267948966 * (double)progress);
            // During the shake the text is anchored at the same raised height used in setup.
            Vector3 worldPos = item.Target.Pos;
            worldPos.y += item.Target.Height * offsetScale;
            // ShakeOffset.y feeds world z, not y, which keeps the drift horizontal.
            worldPos.x += num * item.ShakeOffset.x * offsetScale;
            worldPos.z += num * item.ShakeOffset.y * offsetScale;

            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
            // Unlike in SetupFlyText, uiPos.z is not cleared before this assignment; only the
            // local z is zeroed afterwards.
            item.Transform.position = uiPos;
            Vector3 localPosition = item.Transform.localPosition;
            localPosition.z = 0f;
            item.Transform.localPosition = localPosition;
        }
    }
    //经验
    class ExpFlyTextManager : FlyTextBase, IUIElementRegistry
    {
        public ExpFlyTextManager(IXUIList list)
            : base(list)
        {
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, target, index);
            Vector3 worldPos = target.Pos;
            // The anchor sits 0.2 world units above the top of the target, while shake text
            // anchors at 0.7 of the target's height.
            worldPos.y += target.Height + 0.2f;

            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
            uiPos.z = 0f;
            item.Transform.position = uiPos;
            Vector3 localPosition = item.Transform.localPosition;
            localPosition.z = 0f;
            item.Transform.localPosition = localPosition;

            // Calling Stop before Play restarts the item's Animation from its beginning on every
            // setup. Items without an Animation component skip this.
            Animation component = item.ListItem.gameObject.GetComponent<Animation>();
            if (null != component)
            {
                component.Stop();
                component.Play();
            }
            // The caption and the value are each preceded by a bracketed hex code; the first code
            // equals the dodge green.
            item.Label.SetText("[2ad42e]exp+[f5c134]" + text);
        }

        protected override void Translate(ref FlyTextItem item, float elapsed)
        {
            base.Translate(ref item, elapsed);

            Vector3 worldPos = item.Target.Pos;
            worldPos.y += item.Target.Height + 0.2f;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);

            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 vec = uiCamera.ScreenToWorldPoint(screenPos);

            // The item does not snap. Each call moves it 10% of the way toward the projected
            // point: from x 0 toward 1 it goes to 0.1, then 0.19, then 0.271. z stays 0 because v3
            // starts from Vector3.zero.
            Vector3 v3 = Vector3.zero;
            v3.x = Mathf.Lerp(item.Transform.position.x, vec.x, 0.1f);
            v3.y = Mathf.Lerp(item.Transform.position.y, vec.y, 0.1f);
            item.Transform.position = v3;
        }
    }

    /// <summary>
    /// Wraps one list item, together with the widgets inside it and the per-item state the managers
    /// read and write. A widget missing from the hierarchy leaves its field null.
    /// </summary>
    class FlyTextItem 
    {
        private IXUILabel m_uiTitle;
        private IXUILabel m_uiLabel;
        private IXUIHtml m_uiHTMLLabel;
        private IXUISprite m_uiSprite;
        /// <summary>
        /// Height of the background sprite at construction. It stays 0 when there is no Sprite_BG
        /// child or that child has no XUISprite.
        /// </summary>
        private float m_fInitHeight;

        private string m_strText;
        public bool Visible
        {
            get 
            {
                // Visibility is read from the HTML label first, then from the plain label, and is
                // false when the item has neither. The setter writes to both.
                if (m_uiHTMLLabel != null) return m_uiHTMLLabel.IsVisible();
                else if (m_uiLabel != null) return m_uiLabel.IsVisible();
                else return false;
            }
            set 
            {
                if (m_uiHTMLLabel != null) m_uiHTMLLabel.SetVisible(value);
                if (m_uiLabel != null) m_uiLabel.SetVisible(value);
            }
        }

        private string m_strTitle;
        public float Alpha
        {
            get
            {
                // Alpha exists only through the plain label. Without one, reading returns 0 and
                // writing is ignored.
                if (m_uiLabel != null) return m_uiLabel.Alpha;
                return 0f;
            }
            set
            {
                if (m_uiLabel != null) m_uiLabel.Alpha = value;

            }
        }
        private Vector2 m_shakeOffset;

        public Vector2 ShakeOffset
        {
            get
            {
                return m_shakeOffset;
            }
            set
            {
                m_shakeOffset = value;
            }
        }
        private ActorUnit m_target;
        private Vector3 m_worldPosition;
        private float m_delay;
        private IXUIListItem m_listItem;


        public float m_fOffsetY = 0f;
        public IXUIListItem ListItem
        {
            get
            {
                return m_listItem;
            }
        }

        public float OffsetY
        {
            get
            {
                return m_fOffsetY;
            }
            set
            {
                m_fOffsetY = value;
            }
        }

        public IXUILabel Label
        {
            get
            {
                return m_uiLabel;
            }
            set
            {
                m_uiLabel = value;
            }
        }

        public IXUIHtml HTMLLabel
        {
            get{ return m_uiHTMLLabel; }
            set { m_uiHTMLLabel = value; }
        }
        public IXUILabel LabelTitle
        {
            get { return m_uiTitle; }
            set { m_uiTitle = value; }
        }

        public IXUISprite Sprite
        {
            get { return m_uiSprite; }
            set { m_uiSprite = value; }
        }
        public Vector3 WorldPosition
        {
            get
            {
                return m_worldPosition;
            }
            set
            {
                m_worldPosition = value;
            }
        }
        public ActorUnit Target
        {
            get
            {
                return m_target;
            }
            set
            {
                m_target = value;
            }
        }
        public float Delay
        {
            get
            {
                return m_delay;
            }
            set
            {
                m_delay = value;
            }
        }
        public Transform Transform
        {
            get
            {
                // Read from the list item on every access rather than cached.
                return m_listItem.gameObject.transform;
            }
        }

        public float InitHeight
        {
            get
            {
                return m_fInitHeight; 
            }
        }

        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                m_strText = value;
            }
        }

        public string Title
        {
            get
            {
                return m_strTitle;
            }
            set
            {
                m_strTitle = value;
            }
        }

 
        public FlyTextItem(IXUIListItem listItem, ActorUnit target)
        {
            this.m_target = target;
            this.m_listItem = listItem;
            // Children are found by fixed names and components by type-name string. The as-casts
            // leave a field null instead of throwing when a child or component is absent.
            Transform transform = this.m_listItem.gameObject.transform.FindChild("Label_FlyText");
            if (null != transform)
            {
                m_uiLabel = transform.GetComponent("XUILabel") as IXUILabel;
            }

            Transform uiTitle = this.m_listItem.gameObject.transform.FindChild("Label_FlyTextTitle");
            if (null != uiTitle)
            {
                m_uiTitle = uiTitle.GetComponent("XUILabel") as IXUILabel;
            }
            OffsetY = 0;
            m_uiSprite = null;
            Transform transformBg = this.m_listItem.gameObject.transform.FindChild("Sprite_BG");
            if (null != transformBg)
            {
                m_uiSprite = transformBg.GetComponent("XUISprite") as IXUISprite;
                if (m_uiSprite != null)
                {
                    m_fInitHeight = m_uiSprite.RelativeSize.y;
                }
                
            }

            Transform HTMLTrans = this.m_listItem.gameObject.transform.FindChild("Html_Label");
            if( null != HTMLTrans )
            {
                m_uiHTMLLabel = HTMLTrans.GetComponent("XUIHtml") as IXUIHtml;
            }

            
        }
    }

    class StatusFlyTextManager : FlyTextBase, IUIElementRegistry
    {
        public static float fFightFlyTextHightScale = -1f;
        public int Layer = -2;

        public StatusFlyTextManager(IXUIList list)
            : base(list)
        {
            // Assigned after the base constructor has run, so this 3-second duration replaces the
            // base's value.
            duration = 3f;
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target, int index)
        {
            base.SetupFlyText(item, text, target, index);
            // Anchored at the target's position itself, with no height offset, unlike the other
            // managers.
            Vector3 worldPos = target.Pos;
            Vector3 screenPos = UnityEngine.Camera.main.WorldToScreenPoint(worldPos);

            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
            uiPos.z = 0f;
            item.Transform.position = uiPos;
            Vector3 localPosition = item.Transform.localPosition;
            localPosition.z = 0f;
            Animation component = item.ListItem.gameObject.GetComponent<Animation>();
            Vector3 euler = Vector3.zero;
            item.Transform.localPosition = localPosition;
            // euler is never changed from zero, so this resets the label's local rotation to zero,
            // and only for items that have an Animation.
            if (null != component)
            {
                component.Stop();
                component.Play();
                item.Label.gameObject.transform.localEulerAngles = -euler;
            }

            

        }
        /// <summary>
        /// Does not call base.Translate. Each call only places the item back over the target's
        /// projected position.
        /// </summary>
        protected override void Translate(ref FlyTextItem item, float elapsed)
        {
            Vector3 worldPos = item.Target.Pos;
            Vector3 screenPos = UnityEngine.Camera.main.WorldToScreenPoint(worldPos);
            UnityEngine.Camera uiCamera = Singleton<UIManager>.singleton.UICamera;
            if (uiCamera == null)
            {
                uiCamera = Singleton<UIManager>.singleton.UIMainCamera;
            }
            Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
            
            uiPos.z = 0f;
            item.Transform.position = uiPos;
            Vector3 localPosition = item.Transform.localPosition;
            localPosition.z = 0f;
            item.Transform.localPosition = localPosition;
        }
    }

}
