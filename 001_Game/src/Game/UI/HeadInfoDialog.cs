/*
 * Draws floating plates above characters and places each one by projecting the character's
 * position through the main camera into UI-camera space. Callers register characters with AddHead
 * and drop them with RemoveHead. The IDs are kept in headIds, so Init can pre-create 20 pooled
 * list items and rebuild plates for characters that EntityManager still finds. Plates come from a
 * linked-list pool: in-use entries gather at the front and free ones at the tail, ReleaseEntry
 * returns entries to the tail up to 50, and TrimEntries shrinks the pool toward 20. UpdateEntries
 * and ForceUpdate reposition plates through Translate, while Refresh rebuilds their content as
 * either an HP layout or a name/title layout, plus status icons.
 */
namespace Game.UI
{
    using Game;
    using Game.Common;
    using Game.Data;
    using Game.UI.UICommon;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// AddHead, RemoveHead and TrimEntries check base.Prepared before touching Panel; SetVisible,
    /// Refresh and the update loops act only on activeEntries, which AddHead fills only when
    /// Prepared.
    /// </summary>
    public class HeadInfoDialog : DlgBase<HeadInfoDialog, CharacterInfo>
    {
        /// <summary>
        /// Pool limits: ReleaseEntry deletes an entry instead of keeping it once the pool already
        /// holds 50, and Init pre-creates 20, the count TrimEntries shrinks back to; those methods
        /// write the numbers inline.
        /// </summary>
        private const int MaxPoolSize = 50;
        private const int InitialPoolSize = 20;
        /// <summary>
        /// Entries handed out are added at the front and freed entries at the back, so the tail is
        /// the first candidate for reuse and for trimming.
        /// </summary>
        private LinkedList<HeadInfoEntry> entryPool;
        /// <summary>
        /// IDs requested through AddHead, kept even while the panel is not prepared so Init can
        /// rebuild their plates.
        /// </summary>
        private List<uint> headIds;
        /// <summary>
        /// Maps a character ID to the entry currently showing its plate; a character has at most
        /// one entry here.
        /// </summary>
        private Dictionary<uint, HeadInfoEntry> activeEntries;

        public HeadInfoDialog()
        {
            LinkedList<HeadInfoEntry> list1 = new LinkedList<HeadInfoEntry>();
            this.entryPool = list1;
            this.headIds = new List<uint>();
            this.activeEntries = new Dictionary<uint, HeadInfoEntry>();
        }

        public override string fileName
        {
            get
            {
                return "DlgHeadInfo.UI";
            }
        }

        public override bool IsScriptUpdating
        {
            get
            {
                return false;
            }
        }

        public override bool Persist
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reuses the tail entry when it is free, otherwise creates a new list item on the panel;
        /// either way the entry goes to the pool's front. Returns null, after logging, when the
        /// panel does not yield a head-info item.
        /// </summary>
        private HeadInfoEntry AcquireEntry()
        {
            HeadInfoEntry item = null;
            // Only the tail is inspected; if it is in use, a new item is created rather than
            // searching the rest of the pool.
            if (((this.entryPool.Last != null) && (this.entryPool.Last.Value != null)) && !this.entryPool.Last.Value.InUse)
            {
                item = this.entryPool.Last.Value;
                this.entryPool.RemoveLast();
                if (item != null)
                {
                    item.InUse = true;
                }
            }
            else
            {
                IXUIListItem item2 = base.Panel.HeadInfoList.AddListItem();
                IXUIListItemHeadInfo info = item2 as IXUIListItemHeadInfo;
                if ((info != null) && (null != info.gameObject))
                {
                    // DontDestroyOnLoad keeps the item's GameObject alive across Unity scene
                    // loads, as Init does for the pre-created items.
                    UnityEngine.Object.DontDestroyOnLoad(info.gameObject);
                    item = new HeadInfoEntry(info);
                }
                else
                {
                    log.Error("DlgHeadInfo:AddHeadInfoEntity: null == listItem");
                }
            }
            if (item != null)
            {
                this.entryPool.AddFirst(item);
            }
            return item;
        }

        /// <summary>
        /// bNew separates a fresh request, which records the ID and ignores duplicates, from Init's
        /// replay of IDs already recorded. The ID is recorded even when the panel is not prepared,
        /// so the plate is then created later by Init.
        /// </summary>
        private void AddHead(CharacterBase character, bool bNew)
        {
            if (character != null)
            {
                if (bNew)
                {
                    if (this.headIds.Contains(character.Id))
                    {
                        return;
                    }
                    this.headIds.Add(character.Id);
                }
                if (base.Prepared)
                {
                    // Skipping a character that already has an entry keeps one plate per
                    // character.
                    if (!this.activeEntries.ContainsKey(character.Id))
                    {
                        HeadInfoEntry entity = this.AcquireEntry();
                        if (entity != null)
                        {
                            entity.EntityId = character.Id;
                            this.activeEntries.Add(entity.EntityId, entity);
                            // Positions first, then fills the content; Refresh finds the entry by
                            // character.Id, so the activeEntries insert above must come before it.
                            this.Translate(character, entity.HeadInfo, false);
                            this.Refresh(character);
                        }
                    }
                }
            }
        }

        public void AddHead(CharacterBase character)
        {
            this.AddHead(character, true);
        }

        /// <summary>
        /// Walks backward from the tail deleting free entries until the pool holds 20 or an in-use
        /// entry is met. Example: with 26 entries and six free at the tail, six are deleted; if the
        /// third node from the tail is in use, only two are deleted.
        /// </summary>
        public void TrimEntries()
        {
            if (base.Prepared)
            {
                LinkedListNode<HeadInfoEntry> key = this.entryPool.Last;
                while (key != null && this.entryPool.Count > 20)
                {
                    // Previous is read before Remove, because a removed LinkedListNode is detached
                    // and its Previous becomes null.
                    LinkedListNode<HeadInfoEntry> node2 = key.Previous;
                    if (key.Value.InUse)
                    {
                        break;
                    }
                    base.Panel.HeadInfoList.DelListItem(key.Value.HeadInfo);
                    this.entryPool.Remove(key);
                    key = node2;
                }
            }
        }

        /// <summary>
        /// Clears the entry and moves it to the tail so AcquireEntry reuses it next. Example: in a
        /// pool of 50 including this entry, removal leaves 49 and it is re-added; in a pool of 51,
        /// removal leaves 50 and its list item is deleted from the panel.
        /// </summary>
        private void ReleaseEntry(HeadInfoEntry entry)
        {
            entry.InUse = false;
            entry.EntityId = 0;
            this.entryPool.Remove(entry);
            if (this.entryPool.Count < 50)
            {
                this.entryPool.AddLast(entry);
            }
            else
            {
                base.Panel.HeadInfoList.DelListItem(entry.HeadInfo);
            }
        }

        /// <summary>
        /// Forgets the ID so Init will not rebuild the plate, and frees the active entry if there
        /// is one; unknown IDs change nothing.
        /// </summary>
        public void RemoveHead(CharacterBase player)
        {
            if (player != null)
            {
                this.headIds.Remove(player.Id);
                if (base.Prepared)
                {
                    HeadInfoEntry item = null;
                    if (this.activeEntries.TryGetValue(player.Id, out item))
                    {
                        this.activeEntries.Remove(player.Id);
                        this.ReleaseEntry(item);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-creates 20 free entries at the pool's tail, then rebuilds plates for each remembered
        /// ID whose entity EntityManager still finds. IDs it cannot find stay in headIds for a
        /// later Init.
        /// </summary>
        public override void Init()
        {
            int num;
            for (num = 0; num < 20; num++)
            {
                IXUIListItem item = base.Panel.HeadInfoList.AddListItem();
                IXUIListItemHeadInfo info = item as IXUIListItemHeadInfo;
                if ((info != null) && (null != info.gameObject))
                {
                    UnityEngine.Object.DontDestroyOnLoad(info.gameObject);
                    HeadInfoEntry item2 = new HeadInfoEntry(info) {
                        InUse = false
                    };
                    this.entryPool.AddLast(item2);
                }
                else
                {
                    log.Error("DlgHeadInfo: Init: null != listItem");
                }
            }
            // Clearing activeEntries lets AddHead's ContainsKey check accept every remembered ID
            // again.
            this.activeEntries.Clear();
            foreach (uint num2 in this.headIds)
            {
                CharacterBase entity = EntityManager.Instance.FindEntity(num2);
                if (entity != null)
                {
                    // With true, the Contains check would find the ID already listed and return
                    // without creating a plate; false also leaves headIds unmodified while it is
                    // being enumerated.
                    this.AddHead(entity, false);
                }
            }
        }

        /// <summary>
        /// Repositions each active plate but skips the player-role character while PlayerMover
        /// reports movement; unlike UpdateEntries, it does not refresh the skipped plate.
        /// </summary>
        public void ForceUpdate()
        {
            foreach (HeadInfoEntry info in this.activeEntries.Values)
            {
                if ((info != null) && (info.Character != null))
                {
                    bool flag = info.Character.IsPlayerRole();
                    if (!flag || !PlayerMover.Instance.IsMoving())
                    {
                        this.Translate(info.Character, info.HeadInfo, false);
                    }
                }
            }
        }

        /// <summary>
        /// Other characters are repositioned; the player-role character, while moving, is not moved
        /// by this loop and only has its content refreshed.
        /// </summary>
        public override void UpdateEntries()
        {
            foreach (HeadInfoEntry info in this.activeEntries.Values)
            {
                if ((info != null) && (info.Character != null))
                {
                    bool flag = info.Character.IsPlayerRole();
                    if (!flag || !PlayerMover.Instance.IsMoving())
                    {
                        this.Translate(info.Character, info.HeadInfo, false);
                        continue;
                    }
                    if (flag)
                    {
                        this.Refresh(info.Character);
                    }
                }
            }
        }

        /// <summary>
        /// Showing goes through Refresh, so the character's own state (ShowHeadName, whether its
        /// object is active) still decides the result, and an already visible plate is left as it
        /// is. Hiding only turns the plate off without touching its content. Characters without an
        /// active entry are ignored.
        /// </summary>
        public void SetVisible(CharacterBase character, bool visible)
        {
            HeadInfoEntry item = null;
            if (this.activeEntries.TryGetValue(character.Id, out item) && (item != null))
            {
                IXUIListItemHeadInfo headInfo = item.HeadInfo;
                if (headInfo != null)
                {
                    if (visible)
                    {
                        if (!headInfo.IsVisible())
                        {
                            this.Refresh(character);
                        }
                    }
                    else
                    {
                        headInfo.SetVisibleCheck(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a plate from the character. The plate is hidden when the character's object is
        /// missing or inactive; otherwise ShowHeadName decides whether it is shown, the blood flag
        /// picks one of two layouts, and status icons are added for heroes and monsters.
        /// </summary>
        public void Refresh(CharacterBase character)
        {
            // The HP layout needs ShowBlood set and IsBloodHidden false; if either fails, the
            // name/title layout is used.
            bool flag = character.ShowBlood;
            if (character.IsBloodHidden())
            {
                flag = false;
            }
            HeadInfoEntry item = null;
            if (this.activeEntries.TryGetValue(character.Id, out item) && (item != null))
            {
                IXUIListItemHeadInfo info = item.HeadInfo;
                if (info != null)
                {
                    if ((character.Object != null) && character.Object.activeSelf)
                    {
                        info.SetVisibleCheck(character.ShowHeadName);
                        if (character.ShowHeadName)
                        {
                            // HP layout: only the monster group is shown, with the element sprite
                            // chosen from bodyType.
                            if (flag)
                            {
                                if (info.Group_Monster != null)
                                {
                                    info.Group_Monster.SetVisibleCheck(true);
                                }
                                if (info.Group_Player != null)
                                {
                                    info.Group_Player.SetVisibleCheck(false);
                                }
                                if (info.Group_Status != null)
                                {
                                    info.Group_Status.SetVisibleCheck(false);
                                }
                                if (info.Group_Top != null)
                                {
                                    info.Group_Top.SetVisibleCheck(false);
                                }
                                if (info.Sprite_Element != null)
                                {
                                    info.Sprite_Element.SetSprite(GameUtils.GetElementName(character.bodyType));
                                }
                                if ((info.ProgressBar_Hp != null) && (character.IsHero() || character.IsMonster()))
                                {
                                    Fighter fighter = character as Fighter;
                                    // Hp/MaxHP clamped to 1: for example, Hp 30 of 120 gives 0.25,
                                    // and Hp 150 of 100 gives 1.5, clamped to 1. With MaxHP 0 the
                                    // bar keeps its previous value and no division happens.
                                    if ((fighter.MaxHP > 0) && flag)
                                    {
                                        float num = (character.Hp * 1f) / ((float) fighter.MaxHP);
                                        num = (num <= 1f) ? num : 1f;
                                        info.ProgressBar_Hp.value = num;
                                    }
                                }
                            }
                            else
                            {
                                if (info.Group_Monster != null)
                                {
                                    info.Group_Monster.SetVisibleCheck(false);
                                }
                                if (info.Group_Player != null)
                                {
                                    info.Group_Player.SetVisibleCheck(true);
                                }
                                if (info.Group_Status != null)
                                {
                                    info.Group_Status.SetVisibleCheck(false);
                                }
                                // flag2 records whether anything inside Group_Top (portrait, guild
                                // title or mood) is shown, so the group is hidden when it would be
                                // empty.
                                bool flag2 = false;
                                // A portrait is shown only for characters that have a HeadPic and
                                // are not the player role.
                                bool flag3 = (character.HeadPic != null) && !character.IsPlayerRole();
                                if (info.Texture_Head != null)
                                {
                                    info.Texture_Head.SetVisibleCheck(flag3);
                                    if (flag3)
                                    {
                                        flag2 = true;
                                        info.Texture_Head.SetTexture(character.HeadPic);
                                    }
                                }
                                if (info.Sprite_BG != null)
                                {
                                    info.Sprite_BG.SetVisibleCheck(flag3);
                                }
                                // Pivot passed to the title and mood labels: 4 normally, 3 when
                                // the portrait is shown.
                                int num2 = 4;
                                if (flag3)
                                {
                                    num2 = 3;
                                }
                                if (info.Label_Title != null)
                                {
                                    info.Label_Title.SetVisibleCheck(character.ShowGuildName);
                                    info.Label_Title.SetLabelPivot(num2);
                                    info.Label_Title.SetText(character.SubTitle);
                                    // The title background follows TitleBack and is cleared and
                                    // hidden when TitleBack is null or empty.
                                    if (!string.IsNullOrEmpty(character.TitleBack))
                                    {
                                        info.Sprite_Title.SetSprite(character.TitleBack);
                                        info.Sprite_Title.SetVisibleCheck(true);
                                    }
                                    else
                                    {
                                        info.Sprite_Title.SetSprite("");
                                        info.Sprite_Title.SetVisibleCheck(false);
                                    }
                                    if (character.ShowGuildName)
                                    {
                                        flag2 = true;
                                    }
                                }
                                if (info.Label_Sign != null)
                                {
                                    info.Label_Sign.SetVisibleCheck(character.ShowMood);
                                    info.Label_Sign.SetLabelPivot(num2);
                                    info.Label_Sign.SetText(character.MoodName);
                                    if (character.ShowMood)
                                    {
                                        flag2 = true;
                                    }
                                }
                                if (info.Group_Top != null)
                                {
                                    info.Group_Top.SetVisibleCheck(flag2);
                                }
                                if (info.Label_Name != null)
                                {
                                    info.Label_Name.SetVisibleCheck(character.ShowTitle);
                                    info.Label_Name.SetText(character.Name);
                                    // With GamePortal's _ShowCharacterAnim on, the current layer-0
                                    // animator state is appended to the name, for example "Name
                                    // run"; any state not listed leaves the plain name.
                                    if (GamePortal.Instance._ShowCharacterAnim && (character.ModelAnimator != null))
                                    {
                                        AnimatorStateInfo animatorStateInfo = character.ModelAnimator.GetCurrentAnimatorStateInfo(0);
                                        if (animatorStateInfo.IsName(CAnimName.idle))
                                        {
                                            info.Label_Name.SetText(character.Name + " idle");
                                        }
                                        else if (animatorStateInfo.IsName(CAnimName.run))
                                        {
                                            info.Label_Name.SetText(character.Name + " run");
                                        }
                                        else if (animatorStateInfo.IsName(CAnimName.idle_left))
                                        {
                                            info.Label_Name.SetText(character.Name + " idle_left");
                                        }
                                        else if (animatorStateInfo.IsName(CAnimName.idle_right))
                                        {
                                            info.Label_Name.SetText(character.Name + " idle_right");
                                        }
                                        else if (animatorStateInfo.IsName(CAnimName.idle_up))
                                        {
                                            info.Label_Name.SetText(character.Name + " idle_up");
                                        }
                                        else if (animatorStateInfo.IsName(CAnimName.idle_down))
                                        {
                                            info.Label_Name.SetText(character.Name + " idle_down");
                                        }
                                    }
                                }
                            }
                            // Runs after either layout: for heroes and monsters, while the fight
                            // is not over, it shows Group_Status again, overriding the hide above.
                            if ((character.IsHero() || character.IsMonster()) && (info.Group_Status != null))
                            {
                                Fighter fighter = character as Fighter;
                                if ((info.Group_Status != null) && !FightManager.Instance.IsFightOver())
                                {
                                    info.Group_Status.SetVisibleCheck(true);
                                    // Copying lStatus lets the loop work on a snapshot of the
                                    // statuses.
                                    List<SStatus> list = new List<SStatus>(fighter.lStatus);
                                    int num4 = 0;
                                    // Fills up to 10 slots in list order, and a status with no
                                    // DataStatus leaves its slot as it was. Example: 3 statuses
                                    // fill slots 0–2 and the loop below hides slots 3–9; 12
                                    // statuses fill all 10 slots, showing only the first 10.
                                    while (num4 < Math.Min(list.Count, 10))
                                    {
                                        DataStatus dataByStatusID = DataStatusManager.GetInstance().GetDataByStatusID(list[num4].ID);
                                        if (dataByStatusID != null)
                                        {
                                            info.Texture_Status[num4].SetTexture(dataByStatusID.GetIcon());
                                            info.Texture_Status[num4].SetVisibleCheck(true);
                                            info.Label_Time[num4].SetText(list[num4].uDuration.ToString());
                                            info.Label_Time[num4].SetVisibleCheck(true);
                                        }
                                        num4++;
                                    }
                                    if (list.Count < 10)
                                    {
                                        num4 = list.Count;
                                        while (num4 < 10)
                                        {
                                            if (info.Texture_Status[num4] != null)
                                            {
                                                info.Texture_Status[num4].SetVisibleCheck(false);
                                            }
                                            if (info.Label_Time[num4] != null)
                                            {
                                                info.Label_Time[num4].SetVisibleCheck(false);
                                            }
                                            num4++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing or inactive character object hides the whole plate.
                        info.SetVisible(false);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes each active plate; an entry whose Character is null only has InUse cleared and
        /// stays in activeEntries and at its place in the pool.
        /// </summary>
        protected override void OnRefresh()
        {
            using (Dictionary<uint, HeadInfoEntry>.Enumerator enumerator = this.activeEntries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<uint, HeadInfoEntry> current = enumerator.Current;
                    if (current.Value != null)
                    {
                        if (current.Value.Character != null)
                        {
                            this.Refresh(current.Value.Character);
                        }
                        else
                        {
                            current.Value.InUse = false;
                        }
                    }
                }
            }
        }

        public override void RegisterEventHandlers()
        {
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Proceeds when the character's object is missing or active and the list item is a
        /// head-info item with a GameObject; the public overload then does nothing if player.Object
        /// is null. Every call in this class passes bSmooth as false.
        /// </summary>
        private void Translate(CharacterBase player, IXUIListItem listItem, bool bSmooth)
        {
            if (listItem != null)
            {
                if (player == null)
                {
                    return;
                }
                IXUIListItemHeadInfo info = listItem as IXUIListItemHeadInfo;
                if (((player.Object == null) || player.Object.activeSelf) && (info != null) && (info.gameObject != null))
                {
                    this.Translate(player, listItem, info.gameObject, bSmooth);
                }
            }
        }

        /// <summary>
        /// Places a plate in UI space by projecting two world points, one low and one high on the
        /// body, through Camera.main to the screen and then through the UI camera back to world
        /// space.
        /// </summary>
        public void Translate(CharacterBase player, IXUIListItem listItem, GameObject gameObject, bool bSmooth)
        {
            if ((player.Object != null) && (gameObject != null))
            {
                // A local x at or below -1000 deactivates the plate instead of positioning it.
                if (player.Object.transform.localPosition.x <= -1000f)
                {
                    gameObject.SetActive(false);
                }
                else if (player.ShowHeadName)
                {
                    if (player.IsMonster() || player.IsHero())
                    {
                        Fighter fighter = player as Fighter;
                        // While m_nShakePosNum is positive the plate is left exactly as it is,
                        // including its active state.
                        if (fighter.m_nShakePosNum > 0)
                        {
                            return;
                        }
                    }
                    gameObject.SetActive(player.HeadInfoActive);
                    if (Singleton<UIManager>.singleton.UICamera != null)
                    {
                        // Low anchor: the character position (a hero's planeObject position when
                        // it has one) lowered by 0.15 of Height; with Height 2 that is 0.3 below.
                        Vector3 worldPos = player.Pos;
                        if (player.IsHero() && (player.planeObject != null))
                        {
                            worldPos = player.planeObject.transform.position;
                        }
                        worldPos.y -= player.Height * 0.15f;
                        Vector3 position = player.Pos;
                        if (player.IsHero() && (player.planeObject != null))
                        {
                            position = player.planeObject.transform.position;
                        }
                        // High anchor: raised by 1.1 Height in HP or fight mode, otherwise by 1.5;
                        // with Height 2 that is 2.2 or 3.0 above.
                        if (player.ShowBlood || FightManager.Instance.IsFighting())
                        {
                            position.y += player.Height * 1.1f;
                        }
                        else
                        {
                            position.y += player.Height * 1.5f;
                        }
                        // vector4 ends up as the low anchor and vector5 as the high anchor, both
                        // in UI-camera world space.
                        Vector3 vector3 = Camera.main.WorldToScreenPoint(worldPos);
                        Vector3 vector4 = Singleton<UIManager>.singleton.UICamera.ScreenToWorldPoint(vector3);
                        vector3 = Camera.main.WorldToScreenPoint(position);
                        Vector3 vector5 = Singleton<UIManager>.singleton.UICamera.ScreenToWorldPoint(vector3);
                        // In HP or fight mode the whole plate is placed at the high anchor; with
                        // bSmooth it moves 70% of the way from its current position on each call,
                        // so x moving from 10 toward 20 lands on 17.
                        if (player.ShowBlood || FightManager.Instance.IsFighting())
                        {
                            Vector3 position2 = gameObject.transform.position;
                            position2.z = 0f;
                            gameObject.transform.position = bSmooth ? Vector3.Lerp(position2, vector5, 0.7f) : vector5;
                            Vector3 localPosition = gameObject.transform.localPosition;
                            localPosition.z = 0f;
                            // Flooring the local x and y snaps the plate to whole units, and z is
                            // zeroed in both world and local space.
                            localPosition.x = Mathf.FloorToInt(localPosition.x);
                            localPosition.y = Mathf.FloorToInt(localPosition.y);
                            gameObject.transform.localPosition = localPosition;
                        }
                        else if (listItem != null)
                        {
                            IXUIListItemHeadInfo info = listItem as IXUIListItemHeadInfo;
                            if (info != null)
                            {
                                // Otherwise the plate itself stays put and only its player group
                                // moves to the low anchor, with the same smoothing and snapping.
                                IXUIObject group_Player = info.Group_Player;
                                if (group_Player != null)
                                {
                                    Vector3 position3 = group_Player.gameObject.transform.position;
                                    position3.z = 0f;
                                    group_Player.gameObject.transform.position = bSmooth ? Vector3.Lerp(position3, vector4, 0.7f) : vector4;
                                    Vector3 localPosition3 = group_Player.gameObject.transform.localPosition;
                                    localPosition3.z = 0f;
                                    localPosition3.x = Mathf.FloorToInt(localPosition3.x);
                                    localPosition3.y = Mathf.FloorToInt(localPosition3.y);
                                    group_Player.gameObject.transform.localPosition = localPosition3;
                                }
                                // Group_Top gets the same z zeroing and flooring of local x and y
                                // as Group_Player.
                                IXUIObject group_Top = info.Group_Top;
                                if (group_Top != null)
                                {
                                    Vector3 position4 = group_Top.gameObject.transform.position;
                                    position4.z = 0f;
                                    group_Top.gameObject.transform.position = bSmooth ? Vector3.Lerp(position4, vector4, 0.7f) : vector5;
                                    Vector3 localPosition2 = group_Top.gameObject.transform.localPosition;
                                    localPosition2.z = 0f;
                                    localPosition2.x = Mathf.FloorToInt(localPosition2.x);
                                    localPosition2.y = Mathf.FloorToInt(localPosition2.y);
                                    group_Top.gameObject.transform.localPosition = localPosition2;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
