/*
 * Positions the fighters for a fight and runs its per-frame and fixed-step updates, and answers
 * the fight UI's queries about attacks, rounds, combo rates, power and manual skills.
 * UpdateFighterPos must run first: it rounds and mirrors RolePositions, places both sides, builds
 * the invisible floor collider and finds the foreground and scene light, and only then does
 * IsLoaded report true. Update handles timed visual effects in real time, so they keep running
 * while the time scale is zero. FixedUpdate drives combat each fixed step, and PerFixedUpdate
 * drains the queued fly texts and hit effects a little at a time. The manual-skill methods share
 * the selected target and the lManualSkillRangeEffect and lManualSkillSelectEffect lists, which
 * ShowManualSkillRange empties and refills.
 */
using Game.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Game
{
    public partial class FightManager
    {
        /// <summary>
        /// Writes the current layout to location.xml in the working directory, replacing any
        /// earlier file: eight Pos entries from RolePositions, then the two centres and the two X
        /// limits.
        /// </summary>
        public void SaveLocation()
        {
            // The writer is opened with overwrite and UTF-8; nothing in the method catches a write
            // failure, so an I/O error leaves the writer unclosed.
            System.IO.StreamWriter streamWriter = new System.IO.StreamWriter("location.xml", false, new System.Text.UTF8Encoding());
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            System.Security.SecurityElement securityElement = new System.Security.SecurityElement("Root");
            // Only the first eight RolePositions slots are saved, so the array must hold at least
            // eight entries.
            for (int i = 0; i < 8; i++)
            {
                System.Security.SecurityElement securityElement2 = new System.Security.SecurityElement("Pos");
                securityElement2.AddAttribute("X", this.RolePositions[i].x.ToString("G"));
                // Height is always written as "0"; only X and Z come from the stored vectors, each
                // in the "G" format.
                securityElement2.AddAttribute("Y", "0");
                securityElement2.AddAttribute("Z", this.RolePositions[i].z.ToString("G"));
                securityElement.AddChild(securityElement2);
            }
            // Both centre entries share the element name Center, so a reader can tell them apart
            // only by their order: the role centre comes first, then m_UnRoleCenterPos.
            System.Security.SecurityElement securityElement3 = new System.Security.SecurityElement("Center");
            securityElement3.AddAttribute("X", this.m_RoleCenterPos.x.ToString("G"));
            securityElement3.AddAttribute("Y", "0");
            securityElement3.AddAttribute("Z", this.m_RoleCenterPos.z.ToString("G"));
            securityElement.AddChild(securityElement3);
            System.Security.SecurityElement securityElement4 = new System.Security.SecurityElement("Center");
            securityElement4.AddAttribute("X", this.m_UnRoleCenterPos.x.ToString("G"));
            securityElement4.AddAttribute("Y", "0");
            securityElement4.AddAttribute("Z", this.m_UnRoleCenterPos.z.ToString("G"));
            securityElement.AddChild(securityElement4);
            // The two limits are text elements rather than attributes. The upper bound that
            // UpdateFighterPos keeps in EnemyRoundTimer is written under the LimitXMax name.
            System.Security.SecurityElement child = new System.Security.SecurityElement("LimitXMin", this.LimitXMin.ToString("G"));
            securityElement.AddChild(child);
            System.Security.SecurityElement child2 = new System.Security.SecurityElement("LimitXMax", this.EnemyRoundTimer.ToString("G"));
            securityElement.AddChild(child2);
            // Appending the root element calls its ToString, which renders the whole tree as XML
            // text, children included.
            stringBuilder.Append(securityElement);
            streamWriter.Write(stringBuilder.ToString());
            streamWriter.Close();
        }
        /// <summary>
        /// Overrides one enemy slot. The alternate array is written too, but only when it is long
        /// enough to hold that slot, so a shorter alternate layout is left as it is.
        /// </summary>
        public void SetFighterPos(int pos, Vector3 vPos)
        {
            this.EnemyPositions[pos] = vPos;
            if (this.EnemyPositionsAlt.Length > pos)
            {
                this.EnemyPositionsAlt[pos] = vPos;
            }
        }
        /// <summary>
        /// Turns true only after UpdateFighterPos has run, so callers can wait on it before they
        /// use fighter positions.
        /// </summary>
        public bool IsLoaded()
        {
            return this.IsPositionsInitialized;
        }
        /// <summary>
        /// Lays out the battlefield: it rounds and mirrors the slot positions, sets the knock-back
        /// X limits, places every fighter, builds a floor collider, marks the foreground to draw
        /// last and picks the scene light.
        /// </summary>
        public void UpdateFighterPos()
        {
            Debug.Log("UpdateFighterPos");
            this.IsPositionsInitialized = true;
            this.m_nCurrFrameTime = 0;
            for (int i = 0; i < this.RolePositions.Length; i++)
            {
                // Rounds each coordinate to two decimals, for example 3.14159 becomes 314.159,
                // which Math.Round turns into 314, giving 3.14.
                this.RolePositions[i].x = (float)Math.Round((double)(this.RolePositions[i].x * 100f)) / 100f;
                this.RolePositions[i].z = (float)Math.Round((double)(this.RolePositions[i].z * 100f)) / 100f;
            }
            // The mirror line is the midpoint between slot 0 and slot 4. With slot 0 at x = -2 and
            // slot 4 at x = 4, num3 = 4 + (-6)/2 = 1.
            float num3 = this.RolePositions[4].x + (this.RolePositions[0].x - this.RolePositions[4].x) / 2f;
            for (int j = 4; j < 8; j++)
            {
                // Each of slots 4 to 7 becomes the reflection of the slot four below it, x =
                // 2·num3 − x[j−4]. With centre 1, slot 1 at -3 gives slot 5 at 5, and slot 4 lands
                // back on 4. Z values stay unchanged.
                this.RolePositions[j].x = num3 - (this.RolePositions[j - 4].x - num3);
            }
            // The knock-back limits are placed symmetrically around the mirror line, each
            // HitBackLimit away from it: LimitXMin to the left and EnemyRoundTimer to the right.
            this.LimitXMin = num3 - GameConfig.Instance.GetFloat("HitBackLimit");
            this.EnemyRoundTimer = num3 + GameConfig.Instance.GetFloat("HitBackLimit");
            for (int l = 0; l < this.RoleFighter.Count; l++)
            {
                Fighter a = this.RoleFighter[l];
                if (a != null)
                {
                    // Role fighters take the position of their Index slot and face +X, one unit
                    // ahead at the default height.
                    a.InitPos = this.RolePositions[a.Index];
                    a.MoveToXZ(a.InitPos.x, a.InitPos.z);
                    a.LookAt.Set(a.InitPos.x + 1f, GamePortal.Instance.DefaultHeight, a.InitPos.z);
                }
            }
            for (int m = 0; m < this.EnemyFighter.Count; m++)
            {
                Fighter a2 = this.EnemyFighter[m];
                if (a2 != null)
                {
                    // Enemy positions come from GetEnemyPosition and are lifted to the default
                    // height. They face −X, toward the role side.
                    a2.InitPos = this.GetEnemyPosition(a2.Index);
                    a2.InitPos.y = GamePortal.Instance.DefaultHeight;
                    a2.Pos = a2.InitPos;
                    a2.LookAt.Set(a2.InitPos.x - 1f, GamePortal.Instance.DefaultHeight, a2.InitPos.z);
                }
            }
            // The scene bounds are the X coordinates of role slots 0 to 3, as returned by
            // GetRolePosition.
            this.SceneBoundX[0] = this.GetRolePosition(0u).x;
            this.SceneBoundX[1] = this.GetRolePosition(1u).x;
            this.SceneBoundX[2] = this.GetRolePosition(2u).x;
            this.SceneBoundX[3] = this.GetRolePosition(3u).x;
            // A 100× plane at the origin on the Floor layer, with its renderer turned off. It
            // works as an invisible ground collider and uses the portal's default physics material
            // when it has a MeshCollider.
            GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.localScale = new Vector3(100f, 100f, 100f);
            gameObject.layer = LayerMask.NameToLayer("Floor");
            gameObject.GetComponent<MeshRenderer>().enabled = false;
            MeshCollider component = gameObject.GetComponent<MeshCollider>();
            if (component != null)
            {
                component.material = GamePortal.Instance.m_DefPhyMaterial;
            }
            this.InitFightScene();
            // InitFightScene runs first, and then the scene root named "changjing" is looked up.
            // Its children whose names contain "qianjing" are treated as foreground.
            this.SceneRoot = GameObject.Find("changjing");
            if (this.SceneRoot != null)
            {
                for (int n = 0; n < this.SceneRoot.transform.childCount; n++)
                {
                    if (this.SceneRoot.transform.GetChild(n).name.IndexOf("qianjing") != -1)
                    {
                        CharacterBase.SetLayerRecursive(this.SceneRoot.transform.GetChild(n), LayerMask.NameToLayer("Player0"));
                        // Render queue 4500 lies above Unity's Overlay queue of 4000, so these
                        // meshes draw after the other geometry. Only the first material of each
                        // child's renderer is changed.
                        this.SceneRoot.transform.GetChild(n).gameObject.GetComponent<Renderer>().material.renderQueue = 4500;
                        // If several children match, m_ForegroundObj keeps the last one, although
                        // every match gets the layer and render queue.
                        this.m_ForegroundObj = this.SceneRoot.transform.GetChild(n).gameObject;
                    }
                }
            }
            else
            {
                // When no "changjing" root exists, a single object named "foreground" is used
                // instead, and every MeshRenderer below it gets the late render queue.
                this.m_ForegroundObj = GameObject.Find("foreground");
                if (this.m_ForegroundObj != null)
                {
                    CharacterBase.SetLayerRecursive(this.m_ForegroundObj.transform, LayerMask.NameToLayer("Player0"));
                    MeshRenderer[] componentsInChildren = this.m_ForegroundObj.GetComponentsInChildren<MeshRenderer>();
                    for (int num4 = 0; num4 < componentsInChildren.Length; num4++)
                    {
                        MeshRenderer meshRenderer = componentsInChildren[num4];
                        meshRenderer.material.renderQueue = 4500;
                    }
                }
            }
            // Chooses the first light whose culling mask is -1, meaning it lights all layers. If
            // no light matches, m_SceneLight keeps its earlier value.
            Light[] array2 = UnityEngine.Object.FindObjectsOfType(typeof(Light)) as Light[];
            Light[] array3 = array2;
            for (int num5 = 0; num5 < array3.Length; num5++)
            {
                Light light = array3[num5];
                if (light.cullingMask == -1)
                {
                    this.m_SceneLight = light;
                    break;
                }
            }
        }
        /// <summary>
        /// The fight flow counts as finished only when CameraShaker.GetState returns 5.
        /// </summary>
        public bool IsFightFlowFinished()
        {
            return this.CameraShaker.GetState() == 5;
        }
        /// <summary>
        /// A round may end when every non-null enemy is dead, or when no role fighter has attacks
        /// left. Empty lists satisfy both tests, so the result is then true.
        /// </summary>
        public bool IsRoundReadyToEnd()
        {
            bool flag = true;
            bool flag2 = true;
            for (int i = 0; i < this.EnemyFighter.Count; i++)
            {
                Fighter a = this.EnemyFighter[i];
                if (a != null && !a.IsDead())
                {
                    flag = false;
                    break;
                }
            }
            for (int j = 0; j < this.RoleFighter.Count; j++)
            {
                Fighter a2 = this.RoleFighter[j];
                if (a2 != null && a2.m_nAttackNum > 0)
                {
                    flag2 = false;
                    break;
                }
            }
            return flag2 || flag;
        }
        /// <summary>
        /// Plain 2D Euclidean distance, for example from (0,0) to (3,4) it gives 5.
        /// </summary>
        public float Distance(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((double)((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));
        }
        /// <summary>
        /// Casts a ray from the main camera through the mouse for up to 1000 units against
        /// DefaultMaskA. It returns the fighter only if the hit object maps to a hero or a monster,
        /// and null otherwise.
        /// </summary>
        public Fighter GetFighterUnderMouse()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit raycastHit;
            if (Physics.Raycast(ray, out raycastHit, 1000f, Game.Data.GameUtils.DefaultMaskA))
            {
                Fighter a = EntityManager.Instance.FindEntityByObject(raycastHit.collider.gameObject) as Fighter;
                if (a != null && (a.IsHero() || a.IsMonster()))
                {
                    return a;
                }
            }
            return null;
        }
        /// <summary>
        /// Per-frame work, timed with Time.realtimeSinceStartup so it still advances while
        /// Time.timeScale is frozen. When an exit was requested, the method only ends the fight and
        /// skips the rest.
        /// </summary>
        public void Update()
        {
            // The exit request waits for this frame. The flag is cleared after End so that the
            // request is served once.
            if (this.bNextExitFight)
            {
                FightManager.Instance.m_bExit = true;
                this.End();
                this.bNextExitFight = false;
            }
            else
            {
                // The active effect's caster follows EffectCasterId only while the role side is
                // idle on its own turn; at any other time both caster ids are cleared to 0.
                if (this.ActiveEffectCasterId != 0)
                {
                    if (this.IsRoleIdle() && this.IsYouRound())
                    {
                        EffectManager.Instance.SetEffectCaster(this.ActiveEffectCasterId, this.EffectCasterId, this.EffectCasterId);
                    }
                    else
                    {
                        EffectManager.Instance.SetEffectCaster(this.ActiveEffectCasterId, 0u, 0u);
                    }
                }
                // The per-frame hit-effect id set is emptied each frame, so it only guards against
                // repeats within one frame.
                this.FrameHitEffectID.Clear();
                // nFrameFlyTexNum and nFrameEffectNum only grow: they record the largest queue
                // length seen so far.
                if (this.DelayFlyTex.Count > this.nFrameFlyTexNum)
                {
                    this.nFrameFlyTexNum = this.DelayFlyTex.Count;
                }
                if (this.ColliderEffectQueue.Count > this.nFrameEffectNum)
                {
                    this.nFrameEffectNum = this.ColliderEffectQueue.Count;
                }
                // While a stop-time window is open, time is stopped again on each frame. Once real
                // time passes its end, the base time scale comes back and the window is closed by
                // zeroing its end time.
                if (this.StopTimeEndTime > 0f)
                {
                    if (Time.realtimeSinceStartup >= this.StopTimeEndTime)
                    {
                        this.StopTimeEndTime = 0f;
                        Time.timeScale = this.GetBaseTimeScale();
                    }
                    else
                    {
                        Game.Common.TimeSystem.StopTime();
                    }
                }
                // A scene-colour timer of 0 means none is pending. When the timer expires, the
                // scene light is turned back on once.
                if (this.m_fSceneColorTime != 0f && Time.realtimeSinceStartup >= this.m_fSceneColorTime)
                {
                    this.m_fSceneColorTime = 0f;
                    this.SetSceneLight(true, 0f);
                }
                // The flash has three real-time points: start, centre and end. The colour eases
                // from white to m_FlashColor, then back to white, and on the way the saved camera
                // culling mask is put back once.
                if (!(this.m_fFlashColorStartTime == 0f))
                {
                    Color color = default(Color);
                    if (Time.realtimeSinceStartup >= this.m_fFlashColorEndTime)
                    {
                        if (this.m_FlashMask != 0)
                        {
                            Camera.main.cullingMask = this.m_FlashMask;
                            this.m_FlashMask = 0;
                        }
                        this.m_fFlashColorStartTime = 0f;
                        this.SetSceneLight(true, 0f);
                    }
                    else if (Time.realtimeSinceStartup >= this.m_fFlashColorCenterTime)
                    {
                        if (this.m_FlashMask != 0)
                        {
                            Camera.main.cullingMask = this.m_FlashMask;
                            this.m_FlashMask = 0;
                        }
                        // In the fade-out the colour moves back to white on a square curve. With a
                        // red value of 0.2 and num = 0.5, red = 0.2 + 0.8·0.25 = 0.4.
                        float num = (Time.realtimeSinceStartup - this.m_fFlashColorCenterTime) / (this.m_fFlashColorEndTime - this.m_fFlashColorCenterTime);
                        color.r = this.m_FlashColor.r + (1f - this.m_FlashColor.r) * num * num;
                        color.g = this.m_FlashColor.g + (1f - this.m_FlashColor.g) * num * num;
                        color.b = this.m_FlashColor.b + (1f - this.m_FlashColor.b) * num * num;
                        this.SetSceneLight(false, 0f);
                    }
                    else
                    {
                        // In the fade-in the colour moves from white to the flash colour on a
                        // square curve. With a red value of 0.2, centre 1 s after start and t =
                        // 0.5 s, red = 1 − 0.8·0.25 = 0.8.
                        float num2 = (Time.realtimeSinceStartup - this.m_fFlashColorStartTime) / (this.m_fFlashColorCenterTime - this.m_fFlashColorStartTime);
                        color.r = 1f - (1f - this.m_FlashColor.r) * num2 * num2;
                        color.g = 1f - (1f - this.m_FlashColor.g) * num2 * num2;
                        color.b = 1f - (1f - this.m_FlashColor.b) * num2 * num2;
                        this.SetSceneLight(false, 0f);
                    }
                    // Before the background deadline, the camera background follows its own
                    // fade-in from start to m_fFlashBackgroundTime. This colour replaces the one
                    // worked out above.
                    if (Time.realtimeSinceStartup < this.m_fFlashBackgroundTime)
                    {
                        float num3 = (Time.realtimeSinceStartup - this.m_fFlashColorStartTime) / (this.m_fFlashBackgroundTime - this.m_fFlashColorStartTime);
                        color.r = 1f - (1f - this.m_FlashColor.r) * num3 * num3;
                        color.g = 1f - (1f - this.m_FlashColor.g) * num3 * num3;
                        color.b = 1f - (1f - this.m_FlashColor.b) * num3 * num3;
                        Camera.main.backgroundColor = color;
                        // The early return skips the mask restore below. The mask is still put
                        // back in the centre or end phase, or once the background deadline passes.
                        return;
                    }
                    if (this.m_FlashMask != 0)
                    {
                        Camera.main.cullingMask = this.m_FlashMask;
                        this.m_FlashMask = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Runs once per rendered frame, and on every second call it drains the queues: at most one
        /// fly text and two collider effects per pass. For example, six queued effects take three
        /// working passes.
        /// </summary>
        public void PerFixedUpdate()
        {
            // The static frame stamp makes repeated calls in the same frame do nothing, whichever
            // instance makes them.
            if (FightManager.mUpdateFrame == Time.frameCount)
            {
                return;
            }
            // The toggle flips on every call that gets past the frame guard, so the queues are
            // worked on alternating frames.
            this.bNextUpdate = !this.bNextUpdate;
            if (this.bNextUpdate)
            {
                int num = 1;
                while (this.DelayFlyTex.Count > 0 && num > 0)
                {
                    num--;
                    SDelayFlyText sDelayFlyText = this.DelayFlyTex.Dequeue();
                    CharacterBase a = EntityManager.Instance.FindEntity(sDelayFlyText.nTagetID);
                    // The text is already dequeued, so if its target entity no longer exists the
                    // entry is dropped rather than kept for later.
                    if (a != null)
                    {
                        Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.AddFlyTextTyped(sDelayFlyText.Text, a, sDelayFlyText.Type, sDelayFlyText.Style);
                    }
                }
                // A collider effect with a non-empty sound path plays with that sound. Otherwise
                // it plays without one, with the hit player as both ends.
                int num2 = 2;
                while (this.ColliderEffectQueue.Count > 0 && num2 > 0)
                {
                    num2--;
                    SColliderEffect sColliderEffect = this.ColliderEffectQueue.Dequeue();
                    if (sColliderEffect.SoundPath.Length > 0)
                    {
                        EffectManager.Instance.PlayEffectWithSound(sColliderEffect.ColliderHitEffect, sColliderEffect.ColliderHitPlayerID, sColliderEffect.ColliderHitPlayerID, 1f, sColliderEffect.SoundPath);
                    }
                    else
                    {
                        EffectManager.Instance.PlayEffectBetween(sColliderEffect.ColliderHitEffect, sColliderEffect.ColliderHitPlayerID, sColliderEffect.ColliderHitPlayerID);
                    }
                }
            }
            // The stamp is written even on frames that skipped the queues, so the next call in
            // this frame returns at once.
            FightManager.mUpdateFrame = Time.frameCount;
        }
        /// <summary>
        /// Shows whole seconds of game time since fFightTime while fighting. A fight time of 0
        /// means no start time is set, and nothing is shown then.
        /// </summary>
        public void TickUpdate()
        {
            if (!this.IsFighting())
            {
                return;
            }
            if (this.fFightTime > 0f)
            {
                // The elapsed time is cut to an int, so 12.9 s shows as 12.
                float num = Time.time - this.fFightTime;
                Game.UI.DlgBase<Game.UI.FlyTextDialog, FlyTextPanel>.singleton.UpdateFightTime((int)num);
            }
        }
        /// <summary>
        /// One fixed step of combat: it advances the counters, processes replay and PVP, sorts the
        /// fighters for render layers, refreshes the UI, runs auto-fight, updates both teams, then
        /// the camera shake and the fight camera.
        /// </summary>
        public void FixedUpdate()
        {
            // Real fight time counts every fixed step of the enemy's turn. On the role's turn it
            // counts only while the role side is not idle, so time the player spends choosing is
            // left out.
            if (this.IsFighting() && !this.IsFightOver())
            {
                if (this.m_bRoleRound)
                {
                    if (!this.IsRoleIdle())
                    {
                        this.m_fFightRealTime += Time.fixedDeltaTime;
                    }
                }
                else
                {
                    this.m_fFightRealTime += Time.fixedDeltaTime;
                }
            }
            this.FixedFrameCount++;
            // The frame clock grows by a fixed 33 per step, whatever Time.fixedDeltaTime is.
            // UpdateFighterPos resets it to zero.
            this.m_nCurrFrameTime += 33;
            if (this.PendingRoleEvent != 0u)
            {
                this.PendingRoleEvent = 0u;
            }
            if (this.PendingEnemyEvent != 0u)
            {
                this.PendingEnemyEvent = 0u;
            }
            // A replay is processed before the fighting check, so recorded actions still play back
            // when IsFighting is false.
            if (this.IsReplay())
            {
                this.ProcessFightRecord();
            }
            // When the fight is not running, nothing else below happens in this step, neither
            // sorting nor teams nor camera.
            if (!this.IsFighting())
            {
                // The PVP end dialog opens once, on the enemy's turn; clearing bWaitFightAction
                // keeps it from being opened again.
                if (this.IsPVP() && !this.m_bRoleRound && this.bWaitFightAction)
                {
                    this.bWaitFightAction = false;
                    Game.Common.Singleton<UIManager>.singleton.SetVisible("DlgArenaFightEnd", true, "");
                }
                return;
            }
            // The PVP heartbeat script runs at most once every 10 seconds of game time. A stored
            // time of 0 turns this off, and so does a replay.
            if (this.IsPVP() && this.fLastPVPHeartBeat != 0f && Time.time >= this.fLastPVPHeartBeat + 10f && !this.IsReplay())
            {
                this.fLastPVPHeartBeat = Time.time;
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnPVPHeartBeatOver");
            }
            // Only fighters that have a live object and have layer sorting turned on are gathered
            // from both sides, then ordered by FighterDepthComparer.
            this.SortedFighters.Clear();
            for (int i = 0; i < this.RoleFighter.Count; i++)
            {
                Fighter a = this.RoleFighter[i];
                if (a != null && a.Object != null && a.m_bSortLayer)
                {
                    this.SortedFighters.Add(a);
                }
            }
            for (int j = 0; j < this.EnemyFighter.Count; j++)
            {
                Fighter a2 = this.EnemyFighter[j];
                if (a2 != null && a2.Object != null && a2.m_bSortLayer)
                {
                    this.SortedFighters.Add(a2);
                }
            }
            this.SortedFighters.Sort(new FightManager.FighterDepthComparer());
            // The layer counter rises only after a role-side fighter, so an enemy shares the next
            // role fighter's layer. For the order [role, enemy, role] the layers are 0, 1 and 1.
            int num = 0;
            for (int k = 0; k < this.SortedFighters.Count; k++)
            {
                Fighter a3 = this.SortedFighters[k];
                a3.SetRenderLayer(num);
                if (a3.IsRoleSide())
                {
                    num++;
                }
            }
            this.RefreshFightUI();
            if (this.IsPVP() && this.m_bRoleRound && this.lFightActionRecord.Count > 0 && !this.IsReplay())
            {
                ScriptInstanceState.Instance.CallFunction("ScriptMain", "a5085");
            }
            // A pending time scale is applied once and then reset to 0, which means none is
            // pending.
            if (this.PendingTimeScale != 0f)
            {
                Time.timeScale = this.PendingTimeScale;
                this.PendingTimeScale = 0f;
            }
            Fighter a4 = this.GetSelectedTarget();
            // A selected target that has finished its death sequence is deselected by setting id
            // 0.
            if (a4 != null && a4.IsDead() && a4.State == FightFlags.eFight_DeadOver)
            {
                this.SetSelectedTarget(0u);
            }
            if (this.IsPVP() && !this.IsYouRound() && !this.IsReplay())
            {
                this.ProcessUnRolePvpActions();
            }
            // Auto-fight runs on the role's turn during Round_Fight or Fight_Break, outside
            // replays, when auto mode, the auto result or VR mode is on, once the next auto time
            // is reached and while no guide or help dialog is open.
            if (this.m_bRoleRound && (this.GetState() == FightState.Round_Fight || this.GetState() == FightState.Fight_Break) && !this.IsReplay() && (this.m_bAutoFight || this.m_bAutoFightResult || GamePortal.Instance.VRMode) && this.m_fCurrFrameTime >= this.m_fAutoFightTime && !Game.UI.DlgBase<Game.UI.DlgNewHand, DlgNewHandBehaviour>.singleton.IsVisible() && !Game.Common.Singleton<UIManager>.singleton.IsVisible("DlgActHelp") && !Game.Common.Singleton<UIManager>.singleton.IsVisible("DlgComeStage"))
            {
                this.bNextRoleAutoFight = true;
                this.OnRoleAutoFight();
                // The next auto action is scheduled AutoPVPAttackInterval later on the
                // m_fCurrFrameTime clock.
                this.m_fAutoFightTime = this.m_fCurrFrameTime + GameConfig.Instance.GetFloat("AutoPVPAttackInterval");
            }
            this.m_RoleTeam.Update();
            this.m_EnemyTeam.Update();
            if (!this.bStopFight)
            {
                // BackJumpStartTime is held at 0 while the current team reports CheckHave(8u) or a
                // manual skill or target choice is active. Otherwise it records the first time it
                // becomes free and keeps that value.
                if (this.CurrTeam.CheckHave(8u) || this.IsManualSkillState() || this.IsManualSelectTarget())
                {
                    this.BackJumpStartTime = 0f;
                }
                else
                {
                    if (this.BackJumpStartTime == 0f)
                    {
                        this.BackJumpStartTime = this.m_fCurrFrameTime;
                    }
                }
                this.CameraShaker.Process();
            }
            // The fight camera updates on every step that reaches this point, even when bStopFight
            // skips the camera shake.
            FightCamera.Instance.Update();
        }
        /// <summary>
        /// Adds up the attacks left on living attacking fighters; null and dead fighters add
        /// nothing.
        /// </summary>
        public int GetTotalAttackNum()
        {
            int num = 0;
            for (int i = 0; i < this.AttackFighter.Count; i++)
            {
                Fighter a = this.AttackFighter[i];
                if (a != null && !a.IsDead())
                {
                    num += a.m_nAttackNum;
                }
            }
            return num;
        }
        /// <summary>
        /// Gives the attack-count label for a role slot: SpriteZero in a replay, on the enemy turn
        /// and for a missing or dead fighter, "∞" during a fight break, and the remaining count
        /// otherwise.
        /// </summary>
        public string GetAttackNumText(int index)
        {
            if (this.IsReplay() || !this.m_bRoleRound)
            {
                return this.SpriteZero;
            }
            Fighter a = this.RoleFighter[index];
            if (a == null || a.IsDead())
            {
                return this.SpriteZero;
            }
            if (this.IsFightBreak() && a != null && !a.IsDead())
            {
                return "∞";
            }
            if (a != null)
            {
                return a.m_nAttackNum.ToString();
            }
            return this.SpriteZero;
        }
        /// <summary>
        /// Returns the manual-skill cooldown of the role fighter in that slot, or 0 for an empty
        /// slot. The index must lie within RoleFighter.
        /// </summary>
        public int GetRoleFighterValue(int index)
        {
            if (this.RoleFighter[index] != null)
            {
                return this.RoleFighter[index].ManualSkillCooldown;
            }
            return 0;
        }
        /// <summary>
        /// The round label is one-based, for example RecordSkillId 2 with MaxRoundCount 5 gives
        /// "3/5".
        /// </summary>
        public string GetRoundText()
        {
            return string.Concat(new object[]
            {
                this.RecordSkillId + 1,
                "/",
                this.MaxRoundCount
            });
        }
        public int GetFighterAttackNumById(uint id)
        {
            for (int i = 0; i < this.RoleFighter.Count; i++)
            {
                Fighter a = this.RoleFighter[i];
                if (a != null && a.Id == id)
                {
                    return a.m_nAttackNum;
                }
            }
            return 0;
        }
        /// <summary>
        /// The rate getters turn a fraction into a whole percent by adding 0.5 and cutting off the
        /// rest, which rounds non-negative values, for example 0.237 gives 24.2, so 24.
        /// </summary>
        public int GetAirDamageRate()
        {
            return (int)(this.CurrTeam.m_fAirDamageRate * 100f + 0.5f);
        }
        public int GetFloorDamageRate()
        {
            return (int)(this.CurrTeam.m_fFloorDamageRate * 100f + 0.5f);
        }
        public int GetHPDropRate()
        {
            // The HP drop mixes normal and XP combo counts with their own rates, for example 3
            // normal hits at 0.02 plus 1 XP hit at 0.05 gives 0.11, so 11.
            return (int)(((float)this.CurrTeam.m_NormalComboNum * this.HPDropNormalHitRate + (float)this.CurrTeam.m_XPComboNum * this.HPDropXPHitRate) * 100f + 0.5f);
        }
        public int GetComboDamageRate()
        {
            // The combo bonus weights normal combos by ComboDamageRate and XP combos by
            // PowerRegenRate, then adds the team's flat bonus before turning it into a percent.
            return (int)(((float)this.CurrTeam.m_NormalComboNum * this.ComboDamageRate + (float)this.CurrTeam.m_XPComboNum * this.PowerRegenRate + this.CurrTeam.m_fComboDamageRateAdd) * 100f + 0.5f);
        }
        public int GetXPComboDamageRate()
        {
            // The XP bonus per combo is PowerRegenRate·12 divided by the team's total maximum
            // attacks. With a rate of 0.1, a total of 24 and 4 combos: 4·(1.2/24) = 0.2, so 20.
            return (int)((float)this.CurrTeam.m_uCalcComboNum * (this.PowerRegenRate * 12f / this.CurrTeam.GetTotalMaxAttackNum()) * 100f + 0.5f);
        }
        /// <summary>
        /// Gives the role team's power as a fraction of PowerCostSrc times the number of living
        /// fighters, for example 150 power, 3 living fighters and a cost of 100 give 0.5. It
        /// returns 0 when nobody is alive, which avoids dividing by zero.
        /// </summary>
        public float GetShowXPValPer()
        {
            int num = 0;
            for (int i = 0; i < this.m_RoleTeam.m_FighterList.Count; i++)
            {
                Fighter a = this.m_RoleTeam.m_FighterList[i];
                if (a != null && !a.IsDead())
                {
                    num++;
                }
            }
            if (num == 0)
            {
                return 0f;
            }
            float num2 = (float)num * this.PowerCostSrc;
            return this.m_RoleTeam.GetAllPower() / num2;
        }
        /// <summary>
        /// Gives power to a fighter id: the current team is tried first, and the defending team
        /// gets it only when the current team's AddPower returns false. Test fights ignore the
        /// call.
        /// </summary>
        public void ChangePower(uint id, float value)
        {
            if (this.m_bFightTest)
            {
                return;
            }
            // Setting IsHpChanged afterwards marks the bars for refresh, whichever team took the
            // change.
            if (!this.CurrTeam.AddPower(id, value))
            {
                this.DefendTeam.AddPower(id, value);
            }
            this.IsHpChanged = true;
        }
        /// <summary>
        /// Takes a share of max HP from every living role fighter. The amount is cut to a whole
        /// number, so MaxHP 1000 at rate 0.15 loses 150, and 0.0015 loses 1, not 1.5.
        /// </summary>
        public void DecRoleHP(float rate)
        {
            for (int i = 0; i < this.RoleFighter.Count; i++)
            {
                Fighter a = this.RoleFighter[i];
                if (a != null && !a.IsDead())
                {
                    // The subtraction uses an unsigned amount, so rate must not be negative.
                    a.Hp -= (uint)((float)a.MaxHP * rate);
                }
            }
            this.IsHpChanged = true;
        }
        public void DecEnemyHP(float rate)
        {
            for (int i = 0; i < this.EnemyFighter.Count; i++)
            {
                Fighter a = this.EnemyFighter[i];
                if (a != null && !a.IsDead())
                {
                    a.Hp -= (uint)((float)a.MaxHP * rate);
                }
            }
            this.IsHpChanged = true;
        }
        /// <summary>
        /// Works like ChangePower, but the fighter is found by its data-table id, through
        /// AddPowerByCsvID on each team.
        /// </summary>
        public void AddPowerByCsvID(uint id, float value)
        {
            if (this.m_bFightTest)
            {
                return;
            }
            if (!this.CurrTeam.AddPowerByCsvID(id, value))
            {
                this.DefendTeam.AddPowerByCsvID(id, value);
            }
            this.IsHpChanged = true;
        }
        /// <summary>
        /// Confirms a manual-skill target in a role slot, only on the player's turn during target
        /// selection or the manual-skill state. It takes the skill's cost from the caster's power,
        /// stores the target, moves the fight to state 10 and sets the caster's cooldown to 1.
        /// </summary>
        public void SelectCastTarget(int index)
        {
            if (!this.IsYouRound())
            {
                return;
            }
            if (this.GetState() != FightState.Round_SelectTarget && this.GetState() != FightState.Round_ManualSkill)
            {
                return;
            }
            Fighter a = this.RoleFighter[index];
            if (a == null)
            {
                XDebug.Log("Target IS null");
                return;
            }
            else
            {
                XDebug.Log("Target is " + a.Id);
            }
            // A skill of DamageType 2 may only pick another fighter who is dead; it rejects the
            // caster and any living fighter. Every other skill type rejects dead targets.
            if (this.m_Manualskilldata.DamageType == 2L && (a.Id == this.m_ManualSkillHero.Id || !a.IsDead()))
            {
                return;
            }
            if (this.m_Manualskilldata.DamageType != 2L && a.IsDead())
            {
                return;
            }
            // The cost taken here is the skill data's MaxLevel, the same amount CheckSP compares
            // with the team's power.
            if (this.m_Manualskilldata != null)
            {
                FightManager.Instance.CurrTeam.AddPower(this.m_ManualSkillHero.Id, -this.m_Manualskilldata.MaxLevel);
                FightManager.Instance.IsHpChanged = true;
                this.RequestRefresh();
                ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnSkillProcess", typeof(int), this.m_Manualskilldata.SkillID);
            }
            // The target is stored before the state change, so the code that runs in state 10 can
            // read it.
            this.m_Manualselplayer = a;
            this.SetFightState(10);
            this.m_ManualSkillHero.ManualSkillCooldown = 1;
        }
        /// <summary>
        /// Says whether the role fighter in a slot can use its manual skill: it must exist, be
        /// alive, have skill data, have XP enabled, not be stunned and have team power of at least
        /// the skill's MaxLevel.
        /// </summary>
        public bool CheckSP(int index)
        {
            Fighter a = this.RoleFighter[index];
            if (a == null || a.IsDead())
            {
                return false;
            }
            DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(a.ManualSkillId);
            if (dataBySkillID == null)
            {
                return false;
            }
            if (a.m_bDisableXP)
            {
                return false;
            }
            if (a.m_bStun)
            {
                return false;
            }
            if (dataBySkillID.MaxLevel > FightManager.Instance.CurrTeam.GetPower(a.Id))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shows or hides the range and target markers for the manual skill of an attacking
        /// fighter. Whenever the request changes, the old markers and highlights are cleared first,
        /// and then the new ones are drawn.
        /// </summary>
        public void ShowManualSkillRange(bool _bShow, int _nIndex)
        {
            // A call that repeats the current visibility and index does nothing, so it can be made
            // every frame without rebuilding effects.
            if (_bShow == this.m_bShowManualSkillRange && this.m_nShowManualSkillIndex == _nIndex)
            {
                return;
            }
            this.m_bShowManualSkillRange = _bShow;
            this.m_nShowManualSkillIndex = _nIndex;
            // When no selected target resolves, the selection is reset to id 0.
            if (this.GetSelectedTarget() == null)
            {
                this.SetSelectedTarget(0u);
            }
            // Every old range and selection effect is destroyed and every fighter on both sides
            // has its highlight removed before new ones are built, so markers never pile up.
            for (int i = 0; i < this.lManualSkillRangeEffect.Count; i++)
            {
                EffectManager.Instance.DestroyEffect(this.lManualSkillRangeEffect[i]);
            }
            this.lManualSkillRangeEffect.Clear();
            for (int j = 0; j < this.lManualSkillSelectEffect.Count; j++)
            {
                EffectManager.Instance.DestroyEffect(this.lManualSkillSelectEffect[j]);
            }
            this.lManualSkillSelectEffect.Clear();
            for (int k = 0; k < this.AttackFighter.Count; k++)
            {
                if (this.AttackFighter[k] != null)
                {
                    this.AttackFighter[k].BrightnessModel(false, new Color(1f, 1f, 1f));
                }
            }
            for (int l = 0; l < this.DefendFighter.Count; l++)
            {
                if (this.DefendFighter[l] != null)
                {
                    this.DefendFighter[l].BrightnessModel(false, new Color(1f, 1f, 1f));
                }
            }
            this.RefreshCharacterHeadInfo();
            // After clearing, the method stops here when hiding or when the slot is empty. The
            // index must lie within AttackFighter.
            Fighter a = this.AttackFighter[_nIndex];
            if (a == null || !_bShow)
            {
                return;
            }
            DataSkill dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID(a.ManualSkillId);
            if (dataBySkillID == null)
            {
                return;
            }
            // When the caster's awake data for this skill has TriggerEffect 13, the skill whose id
            // is TriggerParam1 is previewed instead.
            DataSkillAwake dataBySkillID2 = DataSkillAwakeManager.GetInstance().GetDataBySkillID(dataBySkillID.SkillID, (sbyte)a.GetSkillAwakeLevel((uint)dataBySkillID.SkillID));
            if (dataBySkillID2 != null && dataBySkillID2.TriggerEffect == 13)
            {
                dataBySkillID = DataSkillManager.GetInstance().GetDataBySkillID((int)dataBySkillID2.TriggerParam1);
            }
            // A skill with CastTarget 1 and AttackType 0 shows no range and no markers.
            if (dataBySkillID.CastTarget == 1 && dataBySkillID.AttackType == 0)
            {
                return;
            }
            List<Fighter> list = new List<Fighter>();
            List<int> list2 = new List<int>();
            // Area skills get their slot indices from GetSkillRange; a single-target skill uses
            // only the selected target's slot, and none if nothing is selected.
            if (dataBySkillID.AttackType != 0)
            {
                list2 = Instance.GetSkillRange(a, this.GetSelectedTarget(), dataBySkillID);
            }
            else
            {
                Fighter a2 = this.GetSelectedTarget();
                if (a2 != null)
                {
                    list2.Add((int)a2.Index);
                }
            }
            List<Fighter> targetList;
            // In test states the sides depend on whether the caster is a monster. Otherwise
            // CastTarget 0 aims at the defending side and any other value at the attacking side.
            if (this.GetState() == FightState.Test_Fight || this.GetState() == FightState.Test_Ready)
            {
                if (a.IsMonster())
                {
                    if (dataBySkillID.CastTarget == 0)
                    {
                        targetList = this.RoleFighter;
                    }
                    else
                    {
                        targetList = this.EnemyFighter;
                    }
                }
                else
                {
                    if (dataBySkillID.CastTarget == 0)
                    {
                        targetList = this.EnemyFighter;
                    }
                    else
                    {
                        targetList = this.RoleFighter;
                    }
                }
            }
            else
            {
                if (dataBySkillID.CastTarget == 0)
                {
                    targetList = this.DefendFighter;
                }
                else
                {
                    targetList = this.AttackFighter;
                }
            }
            if (dataBySkillID.AttackType != 0)
            {
                list = Instance.GetSkillFighter(this.GetSelectedTarget(), dataBySkillID, targetList);
            }
            else
            {
                list.Add(this.GetSelectedTarget());
            }
            Vector3 effectPos = default(Vector3);
            // Each affected fighter is tinted with the colour set in the config. Those not on the
            // role side also show their head info and, unless they are the current effect caster,
            // get effect 100 on themselves.
            for (int m = 0; m < list.Count; m++)
            {
                if (list[m] != null)
                {
                    list[m].BrightnessModel(true, new Color(GameConfig.Instance.GetFloat("ManualSkillSeletColorR"), GameConfig.Instance.GetFloat("ManualSkillSeletColorG"), GameConfig.Instance.GetFloat("ManualSkillSeletColorB")));
                    if (!list[m].IsRoleSide())
                    {
                        list[m].HeadInfoActive = true;
                        Game.UI.DlgBase<Game.UI.HeadInfoDialog, CharacterInfo>.singleton.Refresh(list[m]);
                        if (list[m].Id != this.EffectCasterId)
                        {
                            this.lManualSkillSelectEffect.Add(EffectManager.Instance.PlayEffectBetween(100, list[m].Id, list[m].Id));
                        }
                    }
                }
            }
            // Slot entries of -1 are skipped. Each remaining slot gets an arena marker at its
            // position.
            for (int num2 = 0; num2 < list2.Count; num2++)
            {
                if (list2[num2] != -1)
                {
                    if (a.IsRoleSide())
                    {
                        if (dataBySkillID.CastTarget == 1)
                        {
                            effectPos = this.RolePositions[list2[num2]];
                        }
                        else
                        {
                            // In PVP and auto-PVP the opposing side stands in RolePositions slots
                            // 4 to 7, so the index is moved up by 4; otherwise EnemyPositions is
                            // used.
                            if (this.IsPVP() || this.IsAutoPVP())
                            {
                                effectPos = this.RolePositions[4 + list2[num2]];
                            }
                            else
                            {
                                effectPos = this.EnemyPositions[list2[num2]];
                            }
                        }
                    }
                    else
                    {
                        if (dataBySkillID.CastTarget == 0)
                        {
                            effectPos = this.RolePositions[list2[num2]];
                        }
                        else
                        {
                            if (this.IsPVP() || this.IsAutoPVP())
                            {
                                effectPos = this.RolePositions[4 + list2[num2]];
                            }
                            else
                            {
                                effectPos = this.EnemyPositions[list2[num2]];
                            }
                        }
                    }
                    // The marker effect id comes from config, with the slot position as both its
                    // start and its end. Its handle is kept so that the next call can destroy it.
                    this.lManualSkillRangeEffect.Add(EffectManager.Instance.PlayEffectInArena(GameConfig.Instance.GetInt("ManualSkillSelectEffect"), effectPos, effectPos));
                }
            }
        }
    }
}
