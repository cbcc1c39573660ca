/*
 * Holds the state of one unit in a lane-battle mode and drives its per-tick movement, dying fade
 * and death effects. InitParam resets a pooled unit and asks a script to refresh its properties;
 * OnModelReady then places, scales and orients the loaded model. Think runs each tick: it waits
 * out a start tick, fades a dead unit, or steps it toward vMoveTarget through Move. Die switches
 * the unit to dead materials and may spawn summons, play a card or queue an area attack through
 * CrashManager. Logical positions live in pos and are mirrored about x = 16 for display when
 * IsMirrored is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class ClashFighter : CharacterBase
    {
        /// <summary>
        /// Waypoints toward the current target. SetDestination fills it, and Die copies it to pick
        /// where summons appear.
        /// </summary>
        public List<Vector3> lNavPath = new List<Vector3>();
        /// <summary>
        /// Status entries keyed by source ID. AddStatus replaces an existing entry for the same
        /// source rather than stacking a second one, and OnModelReady empties the whole table.
        /// </summary>
        public Dictionary<uint, SClashStatus> lStatus = new Dictionary<uint, SClashStatus>();

        public eClashFighterType FightType;

        public eClashAttackType AttackType;
        public float speed;
        private float csvspeed;
        public float atkrange;
        public float viewrange;
        public float aoerange;
        /// <summary>
        /// Logical position. It is not mirrored, so the rendered position differs from it when
        /// IsMirrored is true.
        /// </summary>
        public Vector3 pos;

        public float fLastMoveTime = 0;
        public float fLastAttackTime = 0;

        public bool IsMirrored = false;

        public uint Hp;
        public uint SpawnHp;
        private float CsvAtk;
        private float CsvTowerAtk;
        public float fStatusAtk = 0;
        public float fStatusAtkPer = 0;
        public float fStatusAtkSpeed = 0;
        public float fStatusSpeedPer = 0;

        public float Scale;
        public string AttackAnim;

        public eClashDamageType DamageType;

        /// <summary>
        /// Vector3.zero means "no move target": Think only calls Move while this is non-zero, and
        /// Move resets it to zero on arrival.
        /// </summary>
        public Vector3 vMoveTarget = Vector3.zero;

        public ClashFighter currTarget = null;
        public ClashFighter currTower = null;
        public bool bDead = false;
        public bool bDeadOver = false;
        public bool bMainTower = false;

        public int SpawnGroup;
        public int SpawnSlot;

        public float SummonTime = 0;
        public uint SummonID = 0;
        public uint SummonNum = 0;
        public uint SummonLevel = 0;
        public float DeadAoeRange = 0;
        public uint DeadAoeAtk = 0;

        public float DeadTime = 0;
        public uint DeadHPDec = 0;

        public uint DeadUseCard = 0;
        public uint DeadUseCardLevel = 0;

        public int DeadEffect;

        private float BaseAtkSpeed = 0;
        public float AttackPoint = 0;
		
        public float TraceSpeed = 0;
		
        public float AttackStunTime = 0;
        public bool bStun = false;
        public float StopTime = 0;

        public uint OwnerSide = 1;

        /// <summary>
        /// The table speed is scaled by the speed status, with the factor floored at zero. For
        /// example, with csvspeed 2 and fStatusSpeedPer -1.5, the factor max(0, -0.5) is 0, so the
        /// result is 0 rather than negative.
        /// </summary>
        private float basespeed
        {
            set { csvspeed = value; }
            get { return csvspeed * Mathf.Max(0f, 1f + fStatusSpeedPer); }
        }

        public bool bRush = false;
        public float fRushSpeed = 0;
        public float fRushAtk = 0;
        public float fRushTime = 0;
        public float fStartRushTime = 0;

        public float fAddPowerTime = 0;
        public float fLastPowerTime = 0;

        public float fDamageShield = 0;
        public float fDamageShieldMax = 0;
        public float fDamageStack = 0;

        /// <summary>
        /// Attack is built as (BaseAtk + fStackAtk), times (1 + fRushAtk) only while rushing. With
        /// CsvAtk 100, fStatusAtkPer 0.2, fStatusAtk 10, fStackAtk 5 and fRushAtk 0.5 the steps are
        /// (120 + 10 + 5) * 1.5 = 202.5. The setter writes the raw table value, so reading the
        /// property back returns the modified value, not what was assigned.
        /// </summary>
        public float CurrentAtk
        {
            get
            {
                if (bRush)
                    return (BaseAtk + fStackAtk) * (1f + fRushAtk);
                else
                    return (BaseAtk + fStackAtk);
            }
            set { BaseAtk = value; }
        }
        public float fStackAtk = 0;

        /// <summary>
        /// The percentage bonus applies before the flat bonus, and the factor is floored at zero so
        /// a large negative percentage cannot make attack go below fStatusAtk.
        /// </summary>
        private float BaseAtk
        {
            set { CsvAtk = value; }
            get { return CsvAtk * Mathf.Max(0f, 1f + fStatusAtkPer) + fStatusAtk; }
        }

        /// <summary>
        /// Uses the same stack and rush rules as CurrentAtk, but starts from the tower-specific
        /// table value.
        /// </summary>
        public float TowerAtk
        {
            set { BaseTowerAtk = value; }
            get
            {
                if (bRush)
                    return (BaseTowerAtk + fStackAtk) * (1f + fRushAtk);
                else
                    return (BaseTowerAtk + fStackAtk);
            }
        }

        private float BaseTowerAtk
        {
            set { CsvTowerAtk = value; }
            get { return CsvTowerAtk * Mathf.Max(0f, 1f + fStatusAtkPer) + fStatusAtk; }
        }

        /// <summary>
        /// The attack-speed status subtracts from the base value, and the result never drops below
        /// 0.1. For example, a base of 1.0 with fStatusAtkSpeed 0.3 gives 0.7, while
        /// fStatusAtkSpeed 0.95 would give 0.05 and is clamped up to 0.1.
        /// </summary>
        public float AttackSpeed
        {
            set { BaseAtkSpeed = value; }
            get { return Mathf.Max(BaseAtkSpeed * (1f - fStatusAtkSpeed), 0.1f); }
        }

        /// <summary>
        /// Prefers the loaded model's real position. Without a model it mirrors pos about x = 16
        /// when IsMirrored, so x = 10 becomes 22 and x = 20 becomes 12; y and z are left unchanged.
        /// </summary>
        public Vector3 transformPos
        {
            get
            {
                if (modelObject != null)
                    return modelObject.transform.position;

                Vector3 vNewPos = pos;
                if (IsMirrored)
                {
                    if (pos.x >= 16f)
                        vNewPos.x = 16f - (pos.x - 16f);
                    else
                        vNewPos.x = 16f + (16f - pos.x);
                }
                return vNewPos;
            }
        }

        /// <summary>
        /// Returns Vector3.zero until a model exists, so callers cannot tell "no model" apart from
        /// a genuinely zero scale.
        /// </summary>
        public Vector3 transformScale
        {
            get
            {
                if (modelObject != null)
                    return modelObject.transform.localScale;
                return Vector3.zero;
            }
        }

        public float fBuffTime = 0;
        public float fBuffAtk = 0;
        public float fBuffAtkPer = 0;
        public float fBuffAtkSpeed = 0;
        public float fBuffSpeedPer = 0;
        public uint uBuffEffect = 0;

        public uint uActiveTimeTick = 0; //出生时间
        public uint uStartTimeTick = 0;  //单位启动时间 在启动时间之前 逻辑停滞
        public uint uLastTimeTick = 0;   //上次叠加启动时间

        public bool bNeedShowTime = false;

        public bool bModelLoaded = false;

        public Material[] DeadMaterials = new Material[1];

        /// <summary>
        /// Resets a unit, possibly a reused pooled one, for a new spawn. It clears the death flags,
        /// stores the table ID in SessionId, and destroys any previous model so a fresh one must
        /// load and trigger OnModelReady. The last argument ends up in OwnerSide.
        /// </summary>
        public void InitParam(uint uCsvID, Vector3 vPos, bool reflex, uint lv)
        {
            bDead = false;
            bDeadOver = false;

            this.SessionId = uCsvID;
            this.pos = vPos;
            fLastMoveTime = CrashManager.Instance.Time;
            this.IsMirrored = reflex;

            OwnerSide = lv;

            if (modelObject != null)
                UnityEngine.Object.Destroy(modelObject);
            modelObject = null;

            // The property refresh runs before the tower model-path split below, so the split acts
            // on whatever ModelPath holds after this script call.
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "Clash_RefreshProperty", typeof(uint), Id);

            if (FightType == eClashFighterType.eFighter_Tower)
            {
                // For towers a ';'-separated path keeps only its first entry, and only when there
                // are at least two parts; a single path is left untouched.
                string[] sModels = ModelPath.Split(new char[] { ';' });
                if (sModels.Length >= 2)
                {
                    ModelPath = sModels[0];
                }
            }

            bMainTower = false;

            if (CrashManager.Instance.bEnableFileLog)
            {
                CrashManager.Instance.LogToFile(CrashManager.Instance.GetTimeTick() + " " + Id + " Init " + SessionId);
            }
        }

        /// <summary>
        /// Runs once the model exists. It positions the model using the same mirror rule as
        /// transformPos, applies scale and rotation per unit type, and prepares the material Die
        /// will swap in.
        /// </summary>
        protected override void OnModelReady()
        {
            base.OnModelReady();

            if (modelObject == null)
                return;

            // Loaded here so the array is ready before Die assigns it to every renderer.
            DeadMaterials[0] = Resources.Load("DeadMaterial", typeof(Material)) as Material;

            Vector3 vNewPos;
            if (IsMirrored)
            {
                vNewPos = pos;
                if (pos.x >= 16f)
                    vNewPos.x = 16f - (pos.x - 16f);
                else
                    vNewPos.x = 16f + (16f - pos.x);
                modelObject.transform.position = vNewPos;
            }
            else
                modelObject.transform.position = pos;
            Vector3 vScale;
            if (FightType != eClashFighterType.eFighter_Tower)
            {
                vScale = modelObject.transform.localScale;
                vScale.x = Scale;
                vScale.y = Scale;
                vScale.z = Scale;
                // Mirrored non-tower units get a negative z scale to face the other way; Move
                // recomputes this sign every step from the direction of travel.
                if (IsMirrored)
                    vScale.z = (0f - Scale);
                modelObject.transform.localScale = vScale;
                modelObject.transform.localEulerAngles = new Vector3(0, 270f, 270f);
            }
            else
            {
                modelObject.transform.localEulerAngles = new Vector3(270f, 180f, 0);
                if (IsMirrored)
                    modelObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                else
                    modelObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            if (planeObject != null)
                planeObject.transform.localEulerAngles = new Vector3(0f, 0f, 210f);

            lStatus.Clear();
            // The entity found for this model object has its bModelLoaded flag set; the lookup
            // does not assume that entity is this instance.
            CharacterBase reference = EntityManager.Instance.FindEntityByObject(modelObject);
            if (reference != null && reference.IsClash())
            {
                ClashFighter clashFighter = reference as ClashFighter;
                if (clashFighter != null)
                {
                    clashFighter.bModelLoaded = true;
                }
            }

            // A pending start tick means the unit starts frozen. The animation is stopped and the
            // two TSM2 shaders are swapped for Self-Illumin/Specular, and Think swaps them back
            // once the start tick passes.
            if (uStartTimeTick != 0)
            {
                SetAnimSpeed(0f);
                SkinnedMeshRenderer[] meshes = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    SkinnedMeshRenderer smesh = meshes[i];
                    if (smesh.material.shader.name == "TSM2/BaseOutline1" || smesh.material.shader.name == "TSM2/Base1")
                    {
                        smesh.material.shader = Shader.Find("Self-Illumin/Specular");
                        smesh.material.SetColor("_SpecColor", new Color(0.3f, 0.3f, 0.3f, 1f));
                        smesh.material.SetFloat("_Shininess", 0.8f);
                    }
                }
            }

            if (CrashManager.Instance.bEnableFileLog)
            {
                CrashManager.Instance.LogToFile(CrashManager.Instance.GetTimeTick() + " " + Id + " StartTimeTick:" +uActiveTimeTick+"/" + uStartTimeTick);
            }
        }

        /// <summary>
        /// Builds a new status from the given values each call, so a repeated source ID replaces
        /// the earlier values instead of accumulating them.
        /// </summary>
        public void AddStatus(uint uSourceID, float fAtk, float fSpeed, float fAtkPer, float fAtkSpeed, float fSpeedPer)
        {
            SClashStatus status = new SClashStatus();
            status.BaseAtk = fAtk;
            status.BaseSpeed = fSpeed;
            status.fAtkPer = fAtkPer;
            status.fSpeedPer = fSpeedPer;
            status.fAtkSpeed = fAtkSpeed;
            if (lStatus.ContainsKey(uSourceID))
                lStatus[uSourceID] = status;
            else
                lStatus.Add(uSourceID, status);
        }

        /// <summary>
        /// The path is cleared first, so a null target leaves the unit with no waypoints. The
        /// target's x is reflected about 16 before pathing, so a target at x = 20 is routed to x =
        /// 12.
        /// </summary>
        public void SetDestination(ClashFighter target)
        {
            if (lNavPath != null)
                lNavPath.Clear();

            if (target == null)
                return;

            Vector3 target_pos = target.pos;

            if (target.pos.x >= 16f)
                target_pos.x = 16f - (target.pos.x - 16f);
            else
                target_pos.x = 16f + (16f - target.pos.x);

            // Footmen and buildings follow the navmesh path from CrashManager.FindPath, airmen get
            // a single straight-line waypoint, and other types keep an empty path.
            if (FightType == eClashFighterType.eFighter_Footman || FightType == eClashFighterType.eFighter_Build)
            {
                lNavPath = CrashManager.Instance.FindPath(new Game.NavMesh.navVec3(pos), new Game.NavMesh.navVec3(target_pos));
            }
            else if (FightType == eClashFighterType.eFighter_Airman)
            {
                lNavPath.Add(target_pos);
            }

            // Logging skips tower targets and cases where no waypoint was produced.
            if (CrashManager.Instance.bEnableFileLog && lNavPath != null && lNavPath.Count > 0 && target.FightType != eClashFighterType.eFighter_Tower)
            {
                CrashManager.Instance.LogToFile(CrashManager.Instance.GetTimeTick() + " " + Id + " SetDest " + target.Id);
            }
        }

        /// <summary>
        /// Measures distance on the ground plane only; height is ignored. For example, from (0,5,0)
        /// to (3,0,4) the result is 5.
        /// </summary>
        public float Distance(Vector3 a)
        {
            float x = pos.x - a.x;
            float z = pos.z - a.z;

            return Mathf.Sqrt(x * x + z * z);
        }

        /// <summary>
        /// Uses the rendered position rather than pos, and returns 10000 when no model exists so
        /// that a unit without a model compares as far away.
        /// </summary>
        public float TransformDistance(Vector3 a)
        {
            if (modelObject == null)
                return 10000f;

            float x = modelObject.transform.position.x - a.x;
            float z = modelObject.transform.position.z - a.z;

            return Mathf.Sqrt(x * x + z * z);
        }

        /// <summary>
        /// Per-tick update. Nothing happens once the fade has finished or without a model, and the
        /// unit stays idle until its start tick is reached.
        /// </summary>
        public void Think()
        {
            if (bDeadOver || modelObject == null)
                return;

            if (uStartTimeTick != 0 && CrashManager.Instance.GetTimeTick() < uStartTimeTick)
            {
                return;
            }
            else if (uStartTimeTick != 0)
            {
                SetAnimSpeed(1f);
                SkinnedMeshRenderer[] meshes = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    SkinnedMeshRenderer smesh = meshes[i];
                    if (smesh.material.shader.name == "Self-Illumin/Specular")
                    {
                        // The user's outline setting decides which of the two original shaders is
                        // restored.
                        if (UserSettings.Instance.CharacterOutline)
                            smesh.material.shader = Shader.Find("TSM2/BaseOutline1");
                        else
                            smesh.material.shader = Shader.Find("TSM2/Base1");
                    }
                }
                uStartTimeTick = 0;
                uLastTimeTick = 0;

                if (fAddPowerTime > 0)
                {
                    ScriptInstanceState.Instance.CallFunction2("RoyalLogic", "SyncPowerUnit", Id, fAddPowerTime);
                }
            }

            // Dead units fade a little each tick and skip all movement. Towers have fVisibility
            // forced to 0, so they finish on their first dead tick.
            if (bDead)
            {
                float fVisibility = 1f;

                if (FightType != eClashFighterType.eFighter_Tower)
                {
                    // Grows y and shrinks z by 0.01 per tick until y passes 1.6 times Scale. With
                    // Scale 1 that is about 60 ticks, because y starts from the value the model
                    // already has.
                    if (Object.transform.localScale.y <= Scale * 1.6f)
                    {
                        float y = Object.transform.localScale.y + 0.01f;
                        float z = Object.transform.localScale.z - 0.01f;
                        Object.transform.localScale = new Vector3(Scale, y, z);
                    }
                    SkinnedMeshRenderer[] meshes = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int i = 0; i < meshes.Length; i++)
                    {
                        SkinnedMeshRenderer smesh = meshes[i];
                        foreach (Material mat in smesh.materials)
                        {
                            if (mat.HasProperty("_TintColor"))
                            {
                                Color col = mat.GetColor("_TintColor");
                                // Alpha drops by 0.005 per tick, so a material starting at alpha 1
                                // reaches 0 after 200 ticks. fVisibility tracks the lowest alpha
                                // seen across all renderers.
                                col.a = col.a - 0.005f;
                                mat.SetColor("_TintColor", col);
                                if (col.a < fVisibility)
                                    fVisibility = col.a;
                            }
                        }
                    }

                    // Renderers on the root object and on its children are faded in separate
                    // passes. GetComponentsInChildren also returns the root's own renderers, so
                    // root MeshRenderers are lowered twice per tick.
                    MeshRenderer[] mrs = Object.GetComponents<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        MeshRenderer mr = mrs[i];
                        foreach (Material mat in mr.materials)
                        {
                            if (mat.HasProperty("_TintColor"))
                            {
                                Color col = mat.GetColor("_TintColor");
                                col.a = col.a - 0.005f;
                                mat.SetColor("_TintColor", col);
                                if (col.a < fVisibility)
                                    fVisibility = col.a;
                            }
                        }
                    }

                    mrs = Object.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        MeshRenderer mr = mrs[i];
                        foreach (Material mat in mr.materials)
                        {
                            if (mat.HasProperty("_TintColor"))
                            {
                                Color col = mat.GetColor("_TintColor");
                                col.a = col.a - 0.005f;
                                mat.SetColor("_TintColor", col);
                                if (col.a < fVisibility)
                                    fVisibility = col.a;
                            }
                        }
                    }
                }
                else
                    fVisibility = 0f;

                // Once the lowest alpha reaches zero, bDeadOver stops any further Think work and
                // the model is hidden rather than destroyed.
                if (fVisibility <= 0f)
                {
                    bDeadOver = true;
                    if (modelObject != null)
                        modelObject.SetActive(false);
                }
                return;
            }

            // Stunned units keep their move target but do not advance until the stun ends.
            if (bStun)
                return;

            if (vMoveTarget != Vector3.zero)
            {
                // Move returns false only for speed zero or less, so the run animation is driven
                // only while the unit actually moves.
                if (Move())
                {
                    if (ModelAnimator != null)
                    {
                        try
                        {
                            if (IsPlay(Game.Common.CAnimName.run))
                                Play(Game.Common.CAnimName.run, 0f, false);
                            // Animator errors are swallowed, so a model whose animator lacks these
                            // states still moves.
                            ModelAnimator.SetBool("move", true);
                        }
                        catch (UnityException)
                        {

                        }
                    }

                }
            }
        }

        public void Attack()
        {
        }

        /// <summary>
        /// Zeroes Hp and sets bDead, which hands the unit to Think's fade. The renderers get the
        /// dead material first, so the _TintColor fade in Think acts on that material.
        /// </summary>
        public void Die()
        {
            // Reports a zero power timer to the script, the opposite of what Think sends when the
            // unit starts.
            if (fAddPowerTime > 0)
            {
                ScriptInstanceState.Instance.CallFunction2("RoyalLogic", "SyncPowerUnit", Id, 0f);
            }

            Hp = 0;
            bDead = true;

            SkinnedMeshRenderer[] meshes = Object.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < meshes.Length; i++)
            {
                SkinnedMeshRenderer smesh = meshes[i];
                smesh.materials = DeadMaterials;
            }

            {
                MeshRenderer[] mrs = Object.GetComponents<MeshRenderer>();
                for (int i = 0; i < mrs.Length; i++)
                {
                    MeshRenderer mr = mrs[i];
                    mr.materials = DeadMaterials;
                }
            }

            EffectManager.Instance.PlayEffectBetween(DeadEffect, Id, Id);

            if (SummonID != 0)
            {
                // Summons are spawned here only when SummonTime is zero.
                if (SummonTime == 0)
                {
                    // Spawns start one move step ahead of the unit, toward the first waypoint,
                    // using 0.033 * speed. If that waypoint is closer than one step, spawns start
                    // at the waypoint itself.
                    float maxdist = 0.033f*speed;
                    Vector3 cur_pos = Vector3.zero;
                    Vector3 spawnpos = pos;
                    List<Vector3> navPath = new List<Vector3>(lNavPath);
                    if (maxdist > 0 && navPath.Count > 0)
                    {
                        cur_pos = navPath[0];
                        navPath.RemoveAt(0);
                        float dist = Distance(cur_pos);
                        if (dist > maxdist)
                        {
                            spawnpos.x += (cur_pos.x - pos.x) * maxdist / dist;
                            spawnpos.z += (cur_pos.z - pos.z) * maxdist / dist;
                        }
                        else
                        {
                            spawnpos = cur_pos;
                        }
                    }
                    Vector3 mypos = spawnpos;
                    // Summons are spread along z in 0.75 steps centred on the spawn point. For
                    // SummonNum 3 the first check is at z - 1.125; if it passes, shift becomes z -
                    // 0.375 and that is where the first summon goes.
                    float shift = spawnpos.z - (float)(SummonNum / 2f) * 0.75f;
                    for (uint i = 0; i < SummonNum; i++)
                    {
                        CrashManager.Instance.m_uAllocID += 1;
                        ClashFighter fighter = EntityManager.Instance.CreatePooledEntity(CrashManager.Instance.m_uAllocID, FighterType.eClash) as ClashFighter;
                        // If the candidate lies on the navmesh, the summon takes the next z slot.
                        // Otherwise it takes the current spawn point, and spawnpos then advances
                        // one more step along a copy of the path for later summons.
                        if (CrashManager.Instance.CheckPoly(new Game.NavMesh.navVec3(spawnpos.x, 0f, shift)))
                        {
                            shift += 0.75f;
                            mypos.z = shift;
                        }
                        else
                        {
                            mypos = spawnpos;
                            maxdist = 0.033f * speed;
                            cur_pos = Vector3.zero;
                            if (maxdist > 0 && navPath.Count > 0)
                            {
                                cur_pos = navPath[0];
                                navPath.RemoveAt(0);
                                float dist = Distance(cur_pos);
                                if (dist > maxdist)
                                {
                                    spawnpos.x += (cur_pos.x - pos.x) * maxdist / dist;
                                    spawnpos.z += (cur_pos.z - pos.z) * maxdist / dist;
                                }
                                else
                                {
                                    spawnpos = cur_pos;
                                }
                            }
                        }
                        fighter.InitParam(SummonID, mypos, this.IsMirrored, SummonLevel);
                        // Each summon is frozen for 10 ticks through its start tick, which
                        // triggers the shader freeze in OnModelReady and the wake-up in Think.
                        fighter.uActiveTimeTick = CrashManager.Instance.GetTimeTick() + 10u;
                        fighter.uStartTimeTick = CrashManager.Instance.GetTimeTick() + 10u;
                        fighter.uLastTimeTick = 10;

                        CrashManager.Instance.lFighter.Add(fighter);
                    }
                }
            }

            // The death card is played at the logical position, with ticks one and 45 ahead of now
            // passed as its two time arguments.
            if (DeadUseCard != 0 && DeadUseCardLevel != 0)
            {
                CrashManager.Instance.OnUseCard(DeadUseCard, DeadUseCardLevel, pos.x, pos.z, this.IsMirrored,
                    CrashManager.Instance.GetTimeTick() + 1u, CrashManager.Instance.GetTimeTick() + 45u);
            }

            // The death area attack is queued at the rendered position, so for a mirrored unit its
            // x differs from pos.x.
            if (DeadAoeAtk > 0 && DeadAoeRange > 0)
            {
                CrashManager.Instance.AddDelayAttack(Id,
                                        this.IsMirrored, transformPos.x, transformPos.z,
                                        DeadAoeAtk, 0f, DeadAoeRange, 0,
                                        false, 0, 0, 0f, 0,
                                        0f, 0f,
                                        new List<uint>(), 0f, 0f,
                                        0f,0f,
                                        0f, 0
                                         );
            }
        }

        /// <summary>
        /// The field's value is not changed anywhere in the code shown here.
        /// </summary>
        public float fLastSummonTime = 0;

        /// <summary>
        /// Advances one fixed step of 0.033 * speed toward vMoveTarget, stopping there (the target
        /// is then cleared). Returns false only when speed is zero or less.
        /// </summary>
        public bool Move()
        {
            // Cleared even when the unit cannot move, so any call to Move resets fLastAttackTime.
            fLastAttackTime = 0;

            if (speed <= 0)
                return false;

            // The first call with fRushTime set schedules the rush start, and a later call at or
            // after that time turns rush on. For example, with fRushTime 2 at time 10, rush begins
            // on the first call at time 12 or later.
            if (fStartRushTime == 0 && fRushTime > 0)
            {
                fStartRushTime = CrashManager.Instance.Time + fRushTime;
            }
            else if (fStartRushTime > 0 && CrashManager.Instance.Time >= fStartRushTime)
            {
                bRush = true;
            }

            float fFrameTime = 0.033f;
            float fTimeSpeed = fFrameTime*speed;
            fLastMoveTime = CrashManager.Instance.Time;
            // Animation playback speed is the move speed divided by the ClashMoveStep setting. A
            // setting of zero leaves the animation speed unchanged instead of dividing by zero.
            if (GameConfig.Instance.GetFloat("ClashMoveStep") != 0)
            {
                float move_speed = speed / GameConfig.Instance.GetFloat("ClashMoveStep");
                if (ModelAnimator != null)
                    SetAnimSpeed(move_speed);
            }
            float dist = 0;
            while (fTimeSpeed > 0)
            {
                dist = Distance(vMoveTarget);
                // A step shorter than the remaining distance moves the unit proportionally along
                // the line. For example, a step of 0.5 toward a target 2 away moves x and z by a
                // quarter of the gap.
                if (dist > fTimeSpeed)
                {
                    pos.x += (vMoveTarget.x - pos.x) * fTimeSpeed / dist;
                    pos.z += (vMoveTarget.z - pos.z) * fTimeSpeed / dist;
                    fTimeSpeed = 0;
                    break;
                }
                else
                {
                    fTimeSpeed -= dist;
                    pos = vMoveTarget;
                    vMoveTarget = Vector3.zero;
                    // Stops at the target: without this the leftover walked on towards (0,0,0),
                    // the "no target" value.
                    break;
                }
            }

            // The logical position is mirrored about x = 16 with the same rule as transformPos
            // before it is written to the model.
            Vector3 vNewPos = pos;
            if (IsMirrored)
            {
                if (pos.x >= 16f)
                    vNewPos.x = 16f - (pos.x - 16f);
                else
                    vNewPos.x = 16f + (16f - pos.x);
            }
            Vector3 vScale = modelObject.transform.localScale;
            vScale.x = Scale;
            vScale.y = Scale;
            vScale.z = Scale;
            // The model faces by the sign of its z scale: if the new rendered x is larger than the
            // current one, z becomes -Scale; otherwise it is +Scale.
            if (modelObject.transform.position.x < vNewPos.x)
                vScale.z = (0f - Scale);
            modelObject.transform.localScale = vScale;
            modelObject.transform.position = vNewPos;
            return true;
        }
    }
}
