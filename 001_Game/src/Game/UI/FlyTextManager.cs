/*
 * Manages pooled floating text lines on a UI list. Add either reuses a hidden item from the tail
 * of activeTexts or creates a new list item, fills it through SetupFlyText, and puts it at the
 * head. This keeps shown items at the front and hidden, reusable ones at the back. Each frame,
 * Update moves items that are still live through Translate and retires the rest. A retired item is
 * kept hidden for reuse while the list holds 50 or fewer items; otherwise its list item is
 * deleted. Subclasses change the lifetime and the setup, and the bulletin manager scrolls its text
 * and retires items by position.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.UI.UICommon;

namespace Game.UI
{
    /////////////////////////////////////////////////////////////////////////////////////////////////
    abstract class FlyTextBase 
    {
        /// <summary>
        /// Returns the live list itself, so callers see changes as they happen and can change the
        /// pool order directly.
        /// </summary>
        public LinkedList<Game.UI.FlyTextItem> Items
        {
            get { return activeTexts; }
        }

        protected IXUIList listControl;

        /// <summary>
        /// Ordering rule: visible items sit at the front, newest first, and hidden items sit at the
        /// tail. Add only checks Last for a free item, and Update stops at the first hidden node.
        /// </summary>
        protected LinkedList<Game.UI.FlyTextItem> activeTexts = new LinkedList<Game.UI.FlyTextItem>();

        /// <summary>
        /// Lifetime in seconds from an item's Delay timestamp; subclasses set 3 or 10.
        /// </summary>
        protected float duration = 1.0f;

        public int m_CurFrameID = 0;

        public int m_CurFrameFlyCnt = 0;

        /// <summary>
        /// Compared with fields 2 to 4 of a five-part text in the four-argument SetupFlyText, where
        /// a field equal to this string selects a prefix.
        /// </summary>
        public string neutralFlag = "1";

        /// <summary>
        /// Prefix strings fetched from Client on the first four-argument SetupFlyText call and
        /// cached in these fields afterwards.
        /// </summary>
        public string FlyText = null;

        public string killText = null;

        public string FloorText = null;

        public FlyTextBase(IXUIList list)
        {
            listControl = list;
        }

        /// <summary>
        /// Only the tail node is checked for reuse, so a hidden item elsewhere in the list is not
        /// picked up. When reusing, the node is unlinked before SetupFlyText runs, so a setup that
        /// walks activeTexts does not see the item it is filling.
        /// </summary>
        public virtual void Add(string text, string title, ActorUnit target,int textType)
        {
            // 获取 空闲 节点
            FlyTextItem item;
            if (activeTexts.Last != null && activeTexts.Last.Value.Visible == false)
            {
                item = activeTexts.Last.Value;
                activeTexts.RemoveLast(); // 删除末节点，成为空闲节点

                // 激活 空闲节点
                item.Visible = true;
                item.Alpha = 1.0f;  // 重置透明度
                item.OffsetY = 0f;  // 重置坐标
            }
            // 无空闲节点 ，重建 一个新的 节点
            else
            {
                // No hidden item at the tail, so a new list item is created and the pool grows by
                // one.
                Game.UI.UICommon.IXUIListItem listItem = listControl.AddListItem();
                item = new FlyTextItem(listItem,target);
            }

            // 激活 节点
            SetupFlyText(item, text, title, target, textType);
            // The item is added at the head only after setup, which keeps the newest visible item
            // first.
            activeTexts.AddFirst(item); // 加进头 节点

           
        }

        /// <summary>
        /// Same pooling steps as the titled overload, but it routes to the SetupFlyText that has no
        /// title.
        /// </summary>
        public virtual void Add(string text, ActorUnit target, int textType)
        {
            // 获取 空闲 节点
            FlyTextItem item;
            if (activeTexts.Last != null && activeTexts.Last.Value.Visible == false)
            {
                item = activeTexts.Last.Value;
                activeTexts.RemoveLast(); // 删除末节点，成为空闲节点
                
                // 激活 空闲节点
                item.Visible = true;
                item.Alpha = 1.0f;  // 重置透明度
                item.OffsetY = 0f;  // 重置坐标
            }
            // 无空闲节点 ，重建 一个新的 节点
            else
            {
                Game.UI.UICommon.IXUIListItem listItem = listControl.AddListItem();
                item = new FlyTextItem(listItem,target);
            }

            // 激活 节点
            SetupFlyText(item, text, target, textType);
            activeTexts.AddFirst(item); // 加进头 节点

           
        }

        /// <summary>
        /// Convenience overload: no target and text type 0.
        /// </summary>
        public void Add(string text)
        {
            Add(text, (ActorUnit)null, 0);
        }

        public void Add(string text, string title)
        {
            Add(text, title, (ActorUnit)null, 0);
        }

        /// <summary>
        /// Only visible items are matched, by their Text property. In the shown code, only
        /// AttrUpFlyTextManager sets Text, so for the other managers a match depends on what
        /// FlyTextItem holds by default.
        /// </summary>
        public bool IsExist(string text)
        {
            LinkedListNode<FlyTextItem> next;

            // 遍历 所有 激活节点
            for (var node = activeTexts.First; node != null; node = next)
            {
                next = node.Next;
                if (node.Value.Visible == false)
                {
                    continue;
                }

                FlyTextItem item = node.Value;

                if (item.Text == text)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Deletes every pooled item's list item, both visible and hidden, and empties activeTexts.
        /// The next node is saved before Remove, because a removed node no longer links to the rest
        /// of the list.
        /// </summary>
        public void ResetActive()
        {
            LinkedListNode<Game.UI.FlyTextItem> next;

            // 遍历 所有 激活节点
            for (var node = activeTexts.First; node != null; node = next)
            {
                next = node.Next;
                listControl.DelListItem(node.Value.ListItem);
                activeTexts.Remove(node);
            }
        }

        protected virtual void SetupFlyText(FlyTextItem item, string text, ActorUnit target,int textType)
        {
            // A text with exactly five ';'-separated parts is a coded value: part 0 is shown, and
            // parts 3, 2 and 4 in that order choose a kill, fly or floor prefix, with the first
            // match winning. Any other text is shown whole. For example, "120;0;1;0;1" becomes
            // FlyText + "120", because part 3 is "0" and part 2 is "1".
            string[] temp = text.Split(';');
            if (FlyText == null)
            {
                FlyText = Client.Instance.GetString("eFlyText_Fly");
                killText = Client.Instance.GetString("eFlyText_Kill");
                FloorText = Client.Instance.GetString("eFlyText_Floor");
            }
            string shownText = text;
            if (temp.Length == 5)
            {
                shownText = temp[0];
                if (temp[3] == neutralFlag)
                {
                    shownText = killText + shownText;
                }
                else if (temp[2] == neutralFlag)
                {
                    shownText = FlyText + shownText;
                }
                else if (temp[4] == neutralFlag)
                {
                    shownText = FloorText + shownText;
                }
            }
            if (item.Label != null) item.Label.SetText(shownText);
            if(item.HTMLLabel != null ) item.HTMLLabel.SetHtmlText(shownText);

            // Delay holds the start time, which Update subtracts from Time.time to get the item's
            // age.
            item.Delay = Time.time;
            item.Target = target;
            if (target != null)
            {
                item.WorldPosition = Vector3.zero;
            }
        }

        protected virtual void SetupFlyText(FlyTextItem item, string text, string title ,ActorUnit target, int textType)
        {            
          
            // Unlike the untitled overload, this one parses parts 2 to 4 as integers with
            // Convert.ToInt32, so "01" counts as 1 and a non-numeric part throws FormatException.
            // It uses the same kill, fly, floor precedence and looks the prefix strings up on
            // every call instead of caching them.
            string[] temp = text.Split(';');
            string shownText = text;

            int FlyType = 0;
            int KillType = 0;
            int FloorType = 0;
            if (temp.Length == 5)
            {
                shownText = temp[0];
                FlyType = System.Convert.ToInt32(temp[2]);
                KillType = System.Convert.ToInt32(temp[3]);
                FloorType = System.Convert.ToInt32(temp[4]);
                if (KillType == 1)
                {
                    shownText = Client.Instance.GetString("eFlyText_Kill") + shownText; // 击飞
                }
                else if (FlyType == 1)
                {
                    shownText = Client.Instance.GetString("eFlyText_Fly") + shownText; // 浮空
                }
                else if (FloorType == 1)
                {
                    shownText = Client.Instance.GetString("eFlyText_Floor") + shownText;
                }
            }

            if (item.Label != null) item.Label.SetText(shownText);
            if (item.HTMLLabel != null) item.HTMLLabel.SetHtmlText(shownText);
            
            item.LabelTitle.SetText(title);

            item.Delay = Time.time;
            item.Target = target;

            if (target != null)
            {
                item.WorldPosition = Vector3.zero;
            } 
        }

        
        /// <summary>
        /// The default motion copies the label's current alpha into the item; any fading comes from
        /// the label itself.
        /// </summary>
        protected virtual void Translate(ref FlyTextItem item, float elapsed)
        {            
            item.Alpha = item.Label.AlphaVar;
        }

        /// <summary>
        /// For example, with duration 1 and Delay 10.0, at Time.time 10.6 the item is updated
        /// through Translate, and at 11.2 it is retired.
        /// </summary>
        public virtual void Update()
        {
            float timer = Time.time;
            LinkedListNode<Game.UI.FlyTextItem> next;

            // 遍历 所有 激活节点
            for (var node = activeTexts.First; node != null; node = next)
            {
                next = node.Next;
                if (node.Value.Visible == false)
                {
                    // The pass ends at the first hidden node, because hidden items are kept at the
                    // tail.
                    return;
                }

                FlyTextItem item = node.Value;

                float delta = timer - item.Delay;
                if (delta < duration)
                {   // 刷新
                    Translate(ref item, delta);
                }
                // 超时
                else 
                {
                    // 停用： 移到 末节点。
                    if (activeTexts.Count <= 50)
                    {
                        item.Visible = false;
                        activeTexts.Remove(node);
                        activeTexts.AddLast(item);
                    }
                    else
                    {
                        listControl.DelListItem(item.ListItem);                      
                        activeTexts.Remove(node);
                    }
                }
            }
        }
    }


    //////////////////////////////////////////////////////////////////////////////////////////////////
    class AttrUpFlyTextManager : FlyTextBase, IUIElementRegistry
    {
        public AttrUpFlyTextManager(IXUIList list)
            : base(list)
        {
            // Items stay live for 3 seconds, and the empty Translate leaves their alpha unchanged
            // while they do.
            duration = 3f;
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target,int textType)
        {
            base.SetupFlyText(item, text, target, textType);
            // Replaces the prefixed text from the base setup with the raw text, and records it in
            // Text so that IsExist can match it.
            item.Text = text;
            item.Label.SetText(text);
            Animation animation = item.ListItem.gameObject.animation;
            if (null != animation)
            {
                // Stopping before Play restarts the item's animation from the beginning when a
                // pooled item is reused.
                animation.Stop();
                animation.Play();
            }
        }

        protected override void Translate(ref FlyTextItem item, float elapsed)
        {           
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    class RecycleFlyTextManager : FlyTextBase, IUIElementRegistry
    {
        public RecycleFlyTextManager(IXUIList list)
            : base(list)
        {
            // Items live for 10 seconds, and each new item hides the ones already showing.
            duration = 10;
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target,int textType)
        {
            base.SetupFlyText(item, text, target, textType);
            // Shows the raw text, overriding any kill, fly or floor prefix that the base setup
            // added.
            item.Label.SetText(text);
            Animation animation = item.ListItem.gameObject.animation;
            if (null != animation)
            {
                animation.Stop();
                animation.Play();
            }

            // Hides every currently visible item, so only the new one stays on screen. The new
            // item is not in activeTexts yet, and the walk stops at the first hidden node. The
            // hidden items stay where they are instead of moving to the tail.
            LinkedListNode<Game.UI.FlyTextItem> next;

            // 遍历 所有 激活节点
            for (var node = activeTexts.First; node != null; node = next)
            {
                next = node.Next;
                if (node.Value.Visible == false)
                {
                    return;
                }

                FlyTextItem activeItem = node.Value;
                activeItem.Visible = false;
                
            }
        }  

        protected override void Translate(ref FlyTextItem item, float elapsed)
        { 
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    class BulletinFlyTextManager : FlyTextBase, IUIElementRegistry
    {
       
        /// <summary>
        /// Horizontal speed in units per second; each setup refreshes it from the
        /// BulletinFlyTextSpeed config entry when that entry exists.
        /// </summary>
        private float scrollSpeed = 100;  // 飘字移动速率

        /// <summary>
        /// Number of bulletins on screen; it controls the background sprite, shown on a change from
        /// 0 to 1 and hidden on a change from 1 to 0.
        /// </summary>
        private int m_nBullNum = 0;

        public BulletinFlyTextManager(IXUIList list)
            : base(list)
        {
            duration = 10;
        }

        protected override void SetupFlyText(FlyTextItem item, string text, ActorUnit target,int textType)
        {
            base.SetupFlyText(item, text, target, textType);    
            item.HTMLLabel.SetHtmlText(text);
            DataStringConfig dataUnit = DataStringConfigManager.GetInstance().GetDataByIndex("BulletinFlyTextSpeed");
            if (dataUnit != null)
            {
                // The value is parsed with the invariant culture, so "120.5" reads the same on
                // every locale; a malformed value throws FormatException.
                scrollSpeed = float.Parse(dataUnit.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            
            Animation animation = item.ListItem.gameObject.animation;
            if (null != animation)
            {
                animation.Stop();
                animation.Play();
            }
            // Queues the new line behind the newest visible one: x is that item's x plus its width
            // plus 50, with a floor of 512. For example, with the first item at x 600 and width
            // 300, the new item starts at 950; with no visible item it starts at 512.
            Vector3 pos = Vector3.zero;

            if (activeTexts.First != null)
            {
                FlyTextItem firstItem = activeTexts.First.Value;
                if (firstItem.Visible)
                {
                    pos.x = firstItem.Transform.localPosition.x + firstItem.HTMLLabel.RelativeSize.x + 50;
                }
            }
            if (pos.x < 512)
            {
                pos.x = 512;
            }

            item.ListItem.gameObject.transform.localPosition = pos;   

            if(m_nBullNum == 0)
            {
                DlgBase<FlyTextDialog, FlyTextPanel>.singleton.Panel.uiSprite_BulletinBG.SetVisibleCheck(true);
            }
            m_nBullNum ++;
        }

        /// <summary>
        /// Movement uses the frame's deltaTime rather than the elapsed argument. At speed 100 and a
        /// 0.02 s frame, the item moves 2 units left.
        /// </summary>
        protected override void Translate(ref FlyTextItem item, float elapsed)
        {        
            Vector3 pos = item.Transform.localPosition;
            pos.x -= scrollSpeed * Time.deltaTime;
            item.Transform.localPosition = pos;
        }

        /// <summary>
        /// Retirement here depends on position, not time: an item is live while its right edge, x
        /// plus its width, is past -512. The 10-second duration is not checked.
        /// </summary>
        public override void Update()
        {
            float timer = Time.time;
            LinkedListNode<Game.UI.FlyTextItem> next;

            // 遍历 所有 激活节点
            for (var node = activeTexts.First; node != null; node = next)
            {
                next = node.Next;
                if (node.Value.Visible == false)
                {
                    return;
                }

                FlyTextItem item = node.Value;

                float delta = timer - item.Delay;
                float pos = item.Transform.localPosition.x + item.HTMLLabel.RelativeSize.x;
                if (pos > -512)
                {	// 刷新
                    Translate(ref item, delta);
                }
                // 超时
                else 
                {
                    // 停用： 移到 末节点。
                    if (activeTexts.Count <= 50)
                    {
                        item.Visible = false;
                        activeTexts.Remove(node);
                        activeTexts.AddLast(item);
                    }
                    else
                    {
                        listControl.DelListItem(item.ListItem);                      
                        activeTexts.Remove(node);
                    }
                    // Each retired bulletin lowers the count, and the shared background sprite is
                    // hidden when the last one leaves.
                    m_nBullNum --;
                    if(m_nBullNum == 0)
                    {
                        DlgBase<FlyTextDialog, FlyTextPanel>.singleton.Panel.uiSprite_BulletinBG.SetVisibleCheck(false);
                    }
                }
            }
        }
    }

   

    
}
