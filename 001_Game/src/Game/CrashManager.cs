/*
 * Runs the client side of a lane battle. One shared instance holds the tick clock, the towers and
 * fighters, the queued attacks and card uses, and the scene objects used for placement feedback. A
 * fight goes Start, then OnSceneLoaded once the scene has a CrashCamera, then StartFight; only
 * after all three does Update advance the tick and let each fighter and tower Think. Unit events
 * arrive by id through OnUnitMove, OnUnitAttack and OnUnitHPChange and are applied to entities
 * looked up in EntityManager. Card placement goes the other way: a mouse ray is snapped to a floor
 * cell, checked against the loaded navigation mesh and passed out to script functions. A tick
 * lasts 0.033 seconds, and delays are turned into ticks with that same figure.
 */
namespace Game
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class CrashManager
    {
        /// <summary>
        /// Start puts this back to the same starting value for each new fight.
        /// </summary>
        public uint m_uAllocID = 0xf4240;
        public bool bSecondDead = false;
        public List<SClashCardData> lClashCard = new List<SClashCardData>();
        public bool bInitCard = false;
        /// <summary>
        /// Eagerly built singleton returned by Instance; AddUnit reaches the lists through
        /// Instance, which is this same object.
        /// </summary>
        private static readonly CrashManager instance = new CrashManager();
        /// <summary>
        /// State of the linear congruential generator used by random; Start reseeds it, so one seed
        /// always gives the same sequence.
        /// </summary>
        private ulong randSeed = 1L;
        public bool bEnableFileLog = false;
        private NavMesh.navMeshInfo navMeshInfo;
        private bool bFighting = false;
        private bool bSceneLoaded = false;
        private bool bStartFight = false;
        /// <summary>
        /// Fight clock in ticks of 0.033 seconds; Start, OnSceneLoaded and StartFight zero it, and
        /// only Update advances it.
        /// </summary>
        private uint uTimeTick = 0;
        private float fStartFightTime = 0f;
        private uint uMeTowerLevel = 1;
        private uint uEnemyTowerLevel = 1;
        public uint ActionType = 0;
        public uint LastUseCard = 0;
        public bool m_bRoleFirst = false;
        public float fPowerTime = 0f;
        public float powerValue = 0f;
        public float fPowerMax = 10f;
        public float fPowerAddSpeed = 1f;
        private Camera crashCamera = null;
        /// <summary>
        /// Filled by AddUnit: table ids 1 and 2 go to lTower, every other unit to lFighter; Update
        /// lets each non-null entry Think on every tick.
        /// </summary>
        public List<ClashFighter> lTower = new List<ClashFighter>();
        public List<ClashFighter> lFighter = new List<ClashFighter>();
        private List<SClashUse> lClashUse = new List<SClashUse>();
        /// <summary>
        /// Set by AddUnit for table id 1: the unmirrored unit becomes mainTower, the mirrored one
        /// enemyTower.
        /// </summary>
        public ClashFighter mainTower = null;
        public ClashFighter enemyTower = null;
        /// <summary>
        /// Four red placement masks, indexed by whether each of the two mirrored towers is still
        /// standing; OnUnitHPChange picks among them.
        /// </summary>
        private GameObject[,] redMasks = new GameObject[2, 2];
        private GameObject currMask = null;
        private GameObject mousemask = null;
        private GameObject aoeArea = null;
        /// <summary>
        /// Game time in seconds before which OnClashUse refuses another card, so card uses are at
        /// least 0.5 seconds apart.
        /// </summary>
        private float fLastUseTime = 0f;
        /// <summary>
        /// Attacks queued by AddDelayAttack and AddMoveAttack, each stamped with the tick on which
        /// it falls due.
        /// </summary>
        private List<SClashAttack> lAttack = new List<SClashAttack>();

        /// <summary>
        /// Classic linear congruential step: seed 1 becomes 1103527590, and dividing by 65536 gives
        /// 16838, which is the result. The result always lies in 0 to 32767. The 64-bit state may
        /// wrap on overflow, but the bits kept depend only on the lower state bits, so wrapping
        /// leaves them unchanged.
        /// </summary>
        public uint random()
        {
            this.randSeed = (this.randSeed * 1103515245UL) + 12345UL;
            return ((uint) (this.randSeed / 65536UL)) % 32768;
        }

        private void srand(uint seed)
        {
            this.randSeed = seed;
        }

        /// <summary>
        /// Queues an area attack at a fixed ground point, with the plane's y stored as z. The due
        /// tick is the current tick plus delay divided by 0.033, truncated: a 0.1 second delay
        /// gives 3 ticks, and any delay under 0.033 lands on the current tick. The caller's
        /// hitFighter list object itself is kept as the hit list.
        /// </summary>
        public void AddDelayAttack(uint clashId, bool bDone, float x, float y, float attackInterval, float TowerAtk, float AoeRange, uint AoeNum, bool bAoeByHP, int effect, int hitEffect, float delay, uint AtkNum, float AtkStepTime, float AtkStunTime, List<uint> hitFighter, float fBuffTime, float fBuffAtk, float fBuffAtkPer, float fBuffAtkSpeed, float fBuffSpeedPer, uint uBuffEffect)
        {
            SClashAttack item = new SClashAttack();
            item.ClashId = clashId;
            item.uTimeTick = this.uTimeTick + ((uint) (delay / 0.033f));
            item.AttackInterval = attackInterval;
            item.TowerAtk = TowerAtk;
            item.AoeRange = AoeRange;
            item.AoeNum = AoeNum;
            item.bAoeByHP = bAoeByHP;
            item.nEffect = effect;
            item.nHitEffect = hitEffect;
            item.Fighter = null;
            item.vPos.x = x;
            item.vPos.y = 0f;
            item.vPos.z = y;
            item.IsDone = bDone;
            item.AttackNum = AtkNum;
            item.StepTime = AtkStepTime;
            item.AtkStun = AtkStunTime;
            item.fBuffTime = fBuffTime;
            item.fBuffAtk = fBuffAtk;
            item.fBuffAtkPer = fBuffAtkPer;
            item.fBuffAtkSpeed = fBuffAtkSpeed;
            item.fBuffSpeedPer = fBuffSpeedPer;
            item.uBuffEffect = uBuffEffect;
            item.HitFighter = hitFighter;
            this.lAttack.Add(item);
        }

        /// <summary>
        /// Same as the point form, but aimed at a fighter instead of a position, so vPos stays at
        /// its default; this overload always starts with a fresh, empty hit list.
        /// </summary>
        public void AddDelayAttack(uint clashId, bool bDone, ClashFighter fighter, float attackInterval, float TowerAtk, float AoeRange, uint AoeNum, bool bAoeByHP, int effect, int hitEffect, float delay, uint AtkNum, float AtkStepTime, float AtkStunTime, float fBuffTime, float fBuffAtk, float fBuffAtkPer, float fBuffAtkSpeed, float fBuffSpeedPer, uint uBuffEffect)
        {
            SClashAttack item = new SClashAttack();
            item.ClashId = clashId;
            item.uTimeTick = this.uTimeTick + ((uint) (delay / 0.033f));
            item.AttackInterval = attackInterval;
            item.TowerAtk = TowerAtk;
            item.AoeRange = AoeRange;
            item.AoeNum = AoeNum;
            item.bAoeByHP = bAoeByHP;
            item.nEffect = effect;
            item.nHitEffect = hitEffect;
            item.Fighter = fighter;
            item.IsDone = bDone;
            item.AttackNum = AtkNum;
            item.StepTime = AtkStepTime;
            item.AtkStun = AtkStunTime;
            item.fBuffTime = fBuffTime;
            item.fBuffAtk = fBuffAtk;
            item.fBuffAtkPer = fBuffAtkPer;
            item.fBuffAtkSpeed = fBuffAtkSpeed;
            item.fBuffSpeedPer = fBuffSpeedPer;
            item.uBuffEffect = uBuffEffect;
            item.HitFighter = new List<uint>();
            this.lAttack.Add(item);
        }

        /// <summary>
        /// Queues a moving box-shaped attack due on the current tick, with no delay. Radius, target
        /// count and launch effect are zeroed and AttackNum is fixed at 1; the box width and
        /// height, speed and travel distance are carried instead.
        /// </summary>
        public void AddMoveAttack(uint clashId, bool bDone, float x, float y, float attackInterval, float TowerAtk, float AoeWidth, float AoeHeight, float moveSpeed, float MoveDistance, int hitEffect, List<uint> hitFighter, float fBuffTime, float fBuffAtk, float fBuffAtkPer, float fBuffAtkSpeed, float fBuffSpeedPer, uint uBuffEffect)
        {
            SClashAttack item = new SClashAttack();
            item.ClashId = clashId;
            item.uTimeTick = this.uTimeTick;
            item.AttackInterval = attackInterval;
            item.TowerAtk = TowerAtk;
            item.AoeRange = 0f;
            item.AoeNum = 0;
            item.nEffect = 0;
            item.nHitEffect = hitEffect;
            item.Fighter = null;
            item.vPos.x = x;
            item.vPos.y = 0f;
            item.vPos.z = y;
            item.AoeWidth = AoeWidth;
            item.AoeHeight = AoeHeight;
            item.MoveSpeed = moveSpeed;
            item.MoveDistance = MoveDistance;
            item.HitFighter = hitFighter;
            item.IsDone = bDone;
            item.AttackNum = 1;
            item.fBuffTime = fBuffTime;
            item.fBuffAtk = fBuffAtk;
            item.fBuffAtkPer = fBuffAtkPer;
            item.fBuffAtkSpeed = fBuffAtkSpeed;
            item.fBuffSpeedPer = fBuffSpeedPer;
            item.uBuffEffect = uBuffEffect;
            item.HitFighter = hitFighter;
            this.lAttack.Add(item);
        }

        /// <summary>
        /// Spawns a pooled fighter, sets its HP and shield, and files it as a tower or a fighter.
        /// uActiveTimeTick and uStartTimeTick are the current tick plus the start offset, so with
        /// the clock at 100 and an offset of 30 both are 130, while uLastTimeTick keeps the raw 30.
        /// </summary>
        public void AddUnit(uint unitId, uint uCsvID, uint hp, int nDamageShield, uint ownerSide, float x, float y, bool bMirrored, uint uTimeTick, uint uStartTimeTick)
        {
            ClashFighter single1 = EntityManager.Instance.CreatePooledEntity(unitId, FighterType.eClash) as ClashFighter;
            single1.InitParam(uCsvID, new Vector3(x, 0f, y), bMirrored, ownerSide);
            single1.Hp = hp;
            single1.SpawnHp = hp;
            single1.uActiveTimeTick = Instance.GetTimeTick() + uStartTimeTick;
            single1.uStartTimeTick = Instance.GetTimeTick() + uStartTimeTick;
            single1.uLastTimeTick = uStartTimeTick;
            single1.bNeedShowTime = true;
            single1.bModelLoaded = false;
            single1.fDamageShield = nDamageShield;
            single1.fDamageShieldMax = single1.fDamageShield;
            if ((uCsvID == 1) || (uCsvID == 2))
            {
                Instance.lTower.Add(single1);
            }
            else
            {
                Instance.lFighter.Add(single1);
            }
            if (uCsvID == 1)
            {
                if (!bMirrored)
                {
                    Instance.mainTower = single1;
                }
                else
                {
                    Instance.enemyTower = single1;
                }
            }
        }

        /// <summary>
        /// Orders attacks by due tick, earliest first; equal ticks compare as 0.
        /// </summary>
        private static int SortClashAttack(SClashAttack first, SClashAttack obj2)
        {
            int num = 0;
            if (first.uTimeTick > obj2.uTimeTick)
            {
                num = 1;
            }
            else if (first.uTimeTick < obj2.uTimeTick)
            {
                num = -1;
            }
            return num;
        }

        /// <summary>
        /// Orders fighters by ascending HP, with null entries placed before any fighter.
        /// </summary>
        private static int SortFighterByHP(ClashFighter first, ClashFighter obj2)
        {
            if ((first == null) && (obj2 == null))
            {
                return 0;
            }
            if ((first != null) && (obj2 == null))
            {
                return 1;
            }
            if ((first == null) && (obj2 != null))
            {
                return -1;
            }
            if (first.Hp > obj2.Hp)
            {
                return 1;
            }
            if (first.Hp < obj2.Hp)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Asks the RoyalLogic script to end the fight; when no script state exists, nothing
        /// happens.
        /// </summary>
        public void EndClashFight()
        {
            if (ScriptInstanceState.Instance != null)
            {
                ScriptInstanceState.Instance.CallFunction("RoyalLogic", "EndClashFight");
            }
        }

        /// <summary>
        /// True when the point lies inside some navigation polygon that has at least one linked
        /// neighbour. A point inside a polygon with no links is rejected just like a point off the
        /// mesh.
        /// </summary>
        public bool CheckPoly(NavMesh.navVec3 vCheck)
        {
            for (int i = 0; i < this.navMeshInfo.nodes.Length; i++)
            {
                if (this.navMeshInfo.inPoly(vCheck, this.navMeshInfo.nodes[i].poly) && (this.navMeshInfo.nodes[i].getLinked(this.navMeshInfo).Length > 0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Circle-versus-rectangle test on the x/z plane, ignoring y. On each axis the distance
        /// beyond the half size is clamped at 0, so a centre inside the box gives 0. Example: a box
        /// at the origin sized 2 by 2 and a circle at x 3 with radius 2 give an x excess of 3 minus
        /// 1 = 2 and a z excess of 0. The distance is 2, which is within the radius, so the result
        /// is true.
        /// </summary>
        public bool CheckSphereBox(Vector3 boxcenter, Vector3 boxsize, Vector3 spherecenter, float radius)
        {
            Vector3 vector = new Vector3();
            vector.x = Math.Abs((float) (spherecenter.x - boxcenter.x));
            vector.z = Math.Abs((float) (spherecenter.z - boxcenter.z));
            Vector3 vector2 = new Vector3();
            vector2.x = boxsize.x / 2f;
            vector2.z = boxsize.z / 2f;
            Vector3 vector3 = new Vector3();
            vector3.x = Math.Max((float) (vector.x - vector2.x), (float) 0f);
            vector3.z = Math.Max((float) (vector.z - vector2.z), (float) 0f);
            double num = (vector3.x * vector3.x) + (vector3.z * vector3.z);
            return (Math.Sqrt(num) <= radius);
        }

        /// <summary>
        /// Tick count in seconds: tick 30 reads as 0.99.
        /// </summary>
        public float Time
        {
            get
            {
                return (this.uTimeTick * 0.033f);
            }
        }

        public ClashFighter FindEnemyFighter(ClashFighter fighter)
        {
            return null;
        }

        public ClashFighter FindEnemyTower(ClashFighter fighter)
        {
            return null;
        }

        public uint GetTimeTick()
        {
            return this.uTimeTick;
        }

        public bool IsFighting()
        {
            return this.bFighting;
        }

        /// <summary>
        /// Reads the whole file as text and replaces the current navigation mesh with the parsed
        /// one.
        /// </summary>
        public void LoadMesh(string strPath)
        {
            using (StreamReader reader = File.OpenText(strPath))
            {
                this.navMeshInfo = LoadMeshInfo(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Builds a navigation mesh from JSON: the "v" entry lists vertices as [x, y, z] triples,
        /// and the "p" entry lists polygons as lists of vertex indices. Vertices are set on info
        /// before any node is built, so each genCenter call receives them. Each node's id is its
        /// position in "p", and bounds and the mesh border are computed only after all nodes exist.
        /// </summary>
        private static NavMesh.navMeshInfo LoadMeshInfo(string s)
        {
            MyJson.IJsonNode node = MyJson.Parse(s);
            NavMesh.navMeshInfo info = new NavMesh.navMeshInfo();
            List<NavMesh.navVec3> list = new List<NavMesh.navVec3>();
            foreach (MyJson.IJsonNode node2 in node.asDict()["v"].AsList())
            {
                NavMesh.navVec3 item = new NavMesh.navVec3 {
                    x = node2.AsList()[0].AsDouble(),
                    y = node2.AsList()[1].AsDouble(),
                    z = node2.AsList()[2].AsDouble()
                };
                list.Add(item);
            }
            info.vecs = list.ToArray();
            List<NavMesh.navNode> list2 = new List<NavMesh.navNode>();
            IList<MyJson.IJsonNode> list3 = node.asDict()["p"].AsList();
            int num = 0;
            while (num < list3.Count)
            {
                IList<MyJson.IJsonNode> list4 = list3[num].AsList();
                NavMesh.navNode node3 = new NavMesh.navNode {
                    nodeID = num
                };
                List<int> list5 = new List<int>();
                foreach (MyJson.IJsonNode node5 in list4)
                {
                    list5.Add(node5.AsInt());
                }
                node3.poly = list5.ToArray();
                node3.genBorder();
                node3.genCenter(info);
                list2.Add(node3);
                num++;
            }
            info.nodes = list2.ToArray();
            info.calcBound();
            info.genBorder();
            return info;
        }

        /// <summary>
        /// Moves the AOE preview to the floor cell under the mouse and scales it to a circle of
        /// diameter 2r on x and z. Positions snap to cell centres: a hit at x 3.7 gives 3.5. If the
        /// ray misses the Floor layer, nothing changes, not even visibility when bShow is false.
        /// </summary>
        public void ShowAoeArea(bool bShow, float fRadius)
        {
            if (this.aoeArea != null)
            {
                Ray ray = this.crashCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                int layer = LayerMask.NameToLayer("Floor");
                if (Physics.Raycast(ray, out hit, 1000f, ((int) 1) << layer))
                {
                    this.aoeArea.SetActive(bShow);
                    this.aoeArea.transform.position = new Vector3(Mathf.Floor(hit.point.x) + 0.5f, 0f, Mathf.Floor(hit.point.z) + 0.5f);
                    this.aoeArea.transform.localScale = new Vector3(fRadius * 2f, 0.01f, fRadius * 2f);
                }
            }
        }

        public void SetMaskActive(bool bShow)
        {
            if (this.currMask != null)
            {
                this.currMask.SetActive(bShow);
            }
        }

        /// <summary>
        /// Finds the polygons holding the start and end points, stopping the scan as soon as both
        /// are known. It then runs A* over polygons and turns the polygon chain into way points. An
        /// empty list comes back when either point is off the mesh or no polygon path exists.
        /// </summary>
        public List<Vector3> FindPath(NavMesh.navVec3 vStart, NavMesh.navVec3 vEnd)
        {
            int[] numArray = null;
            List<Vector3> list = new List<Vector3>();
            int index = -1;
            int num2 = -1;
            for (int i = 0; i < this.navMeshInfo.nodes.Length; i++)
            {
                if (this.navMeshInfo.inPoly(vStart, this.navMeshInfo.nodes[i].poly))
                {
                    index = i;
                }
                if (this.navMeshInfo.inPoly(vEnd, this.navMeshInfo.nodes[i].poly))
                {
                    num2 = i;
                }
                if ((index != -1) && (num2 != -1))
                {
                    break;
                }
            }
            if ((index >= 0) && (num2 >= 0))
            {
                numArray = NavMesh.pathFinding.calcAStarPolyPath(this.navMeshInfo, index, num2, vStart, vEnd, 0.1f);
                if (numArray != null)
                {
                    list = NavMesh.pathFinding.calcWayPoints(this.navMeshInfo, vStart, vEnd, numArray, 0.1f);
                }
            }
            return list;
        }

        /// <summary>
        /// Places a card where the mouse points. It refuses while game time is before fLastUseTime,
        /// when the ray misses an object named "Floor" on the Floor layer, or, with bCheckPoly set,
        /// when the snapped cell fails CheckPoly. On success the script receives the snapped x and
        /// z, the card id and the current tick; the next use is then blocked for 0.5 seconds and
        /// the AOE preview is hidden.
        /// </summary>
        public bool OnClashUse(uint id, bool bCheckPoly)
        {
            if (this.Time >= this.fLastUseTime)
            {
                Ray ray = this.crashCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                int layer = LayerMask.NameToLayer("Floor");
                if (Physics.Raycast(ray, out hit, 1000f, ((int) 1) << layer) && (hit.transform.gameObject.name == "Floor"))
                {
                    if (!bCheckPoly || this.CheckPoly(new NavMesh.navVec3(Mathf.Floor(hit.point.x) + 0.5f, 0f, Mathf.Floor(hit.point.z) + 0.5f)))
                    {
                        ScriptInstanceState.Instance.CallFunction4("ScriptMain", "OnClashUse", (object) (Mathf.Floor(hit.point.x) + 0.5f), (object) (Mathf.Floor(hit.point.z) + 0.5f), (object) id, (object) this.uTimeTick);
                        this.fLastUseTime = this.Time + 0.5f;
                        this.ShowAoeArea(false, 1f);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same floor and polygon test as OnClashUse, but for a given screen position instead of
        /// the mouse, with no throttle and no script call.
        /// </summary>
        public bool OnCheckPoly(Vector3 pos)
        {
            Ray ray = this.crashCamera.ScreenPointToRay(pos);
            RaycastHit hit = new RaycastHit();
            int layer = LayerMask.NameToLayer("Floor");
            if (Physics.Raycast(ray, out hit, 1000f, ((int) 1) << layer) && (hit.transform.gameObject.name == "Floor"))
            {
                if (this.CheckPoly(new NavMesh.navVec3(Mathf.Floor(hit.point.x) + 0.5f, 0f, Mathf.Floor(hit.point.z) + 0.5f)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the caller's list object itself as lClashCard, so the Clear calls in Start and End
        /// empty that very list.
        /// </summary>
        public void OnNotifyClashCard(List<SClashCardData> lCard)
        {
            this.lClashCard = lCard;
        }

        /// <summary>
        /// Binds the scene objects for a fight. Without a CrashCamera it returns at once and
        /// bSceneLoaded stays false, so Update never ticks. Otherwise it tells the script the scene
        /// is loaded and hides all four red masks, making [1,1] current (both mirrored towers
        /// standing). It also hides the mouse mask and AOE preview and resets the last card and the
        /// tick.
        /// </summary>
        public void OnSceneLoaded()
        {
            GameObject obj2 = GameObject.Find("CrashCamera");
            if (obj2 != null)
            {
                this.crashCamera = obj2.GetComponent<Camera>();
            }
            else
            {
                return;
            }
            ScriptInstanceState.Instance.CallFunction("ScriptMain", "OnClashLoaded");
            this.bSceneLoaded = true;
            this.redMasks[0, 0] = GameObject.Find("red_00");
            this.redMasks[0, 1] = GameObject.Find("red_01");
            this.redMasks[1, 0] = GameObject.Find("red_10");
            this.redMasks[1, 1] = GameObject.Find("red_11");
            this.currMask = this.redMasks[1, 1];
            this.redMasks[0, 0].SetActive(false);
            this.redMasks[0, 1].SetActive(false);
            this.redMasks[1, 0].SetActive(false);
            this.redMasks[1, 1].SetActive(false);
            this.mousemask = GameObject.Find("mousemask");
            this.mousemask.SetActive(false);
            this.aoeArea = GameObject.Find("AoeArea");
            this.aoeArea.SetActive(false);
            this.LastUseCard = 0;
            this.uTimeTick = 0;
        }

        /// <summary>
        /// Sets a unit's speed and its move target on x and z. A stunned unit first gets animation
        /// speed 1, and its renderers are switched from the stun shader back to the outline or
        /// plain shader chosen in settings. bStun itself is left for OnUnitHPChange to change.
        /// </summary>
        public void OnUnitMove(uint unitId, float fX, float fY, float speed)
        {
            ClashFighter fighter = EntityManager.Instance.FindEntity(unitId) as ClashFighter;
            if (fighter != null)
            {
                if (fighter.bStun)
                {
                    fighter.SetAnimSpeed(1f);
                    foreach (SkinnedMeshRenderer renderer in fighter.Object.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        if (renderer.material.shader.name == "Self-Illumin/Specular")
                        {
                            if (UserSettings.Instance.CharacterOutline)
                                renderer.material.shader = Shader.Find("TSM2/BaseOutline1");
                            else
                                renderer.material.shader = Shader.Find("TSM2/Base1");
                        }
                    }
                }
                fighter.speed = speed;
                fighter.vMoveTarget.x = fX;
                fighter.vMoveTarget.z = fY;
            }
        }

        /// <summary>
        /// Stops the attacker's movement, plays its attack animation and launches the attack
        /// effect; nothing happens unless both ids resolve to fighters. With a positive TraceSpeed
        /// the effect travels for distance divided by speed (6 over 12 gives 0.5). It passes
        /// through a point midway on x and 2 beyond the farther z. Otherwise a direct effect plays
        /// from attacker to target.
        /// </summary>
        public void OnUnitAttack(uint unitId, uint targetId)
        {
            ClashFighter fighter = EntityManager.Instance.FindEntity(unitId) as ClashFighter;
            ClashFighter fighter2 = EntityManager.Instance.FindEntity(targetId) as ClashFighter;
            if ((fighter != null) && (fighter2 != null))
            {
                if (fighter.bStun)
                {
                    fighter.SetAnimSpeed(1f);
                    foreach (SkinnedMeshRenderer renderer in fighter.Object.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        if (renderer.material.shader.name == "Self-Illumin/Specular")
                        {
                            if (UserSettings.Instance.CharacterOutline)
                                renderer.material.shader = Shader.Find("TSM2/BaseOutline1");
                            else
                                renderer.material.shader = Shader.Find("TSM2/Base1");
                        }
                    }
                }
                fighter.vMoveTarget = Vector3.zero;
                if (fighter.ModelAnimator != null)
                {
                    fighter.Play(fighter.AttackAnim, 0f, true);
                    fighter.ModelAnimator.SetBool("move", false);
                }
                float magnitude = fighter.TransformDistance(fighter2.transformPos);
                if (fighter.TraceSpeed > 0f)
                {
                    float num2 = magnitude / fighter.TraceSpeed;
                    EffectManager.Instance.PlayTraceEffect(fighter.SpawnGroup, fighter.Id, fighter2.Id, new Vector3((fighter.transformPos.x + fighter2.transformPos.x) / 2f, 0f, Mathf.Max(fighter.transformPos.z, fighter2.transformPos.z) + 2f), num2);
                }
                else
                {
                    EffectManager.Instance.PlayEffectInArena(fighter.SpawnGroup, fighter.transformPos, fighter2.transformPos);
                }
            }
        }

        /// <summary>
        /// Applies HP, shield and stun from a unit update. Stun freezes the animation and swaps the
        /// outline or base shader for a self-lit one with black specular, which OnUnitMove and
        /// OnUnitAttack undo. At 0 HP the fighter is marked dead, and if its SessionId is 1 or 2
        /// the script learns which side's tower fell.
        /// </summary>
        public void OnUnitHPChange(uint unitId, uint hp, int nShield, bool bStun, int nHitEffect)
        {
            ClashFighter fighter = EntityManager.Instance.FindEntity(unitId) as ClashFighter;
            if (fighter != null)
            {
                if (nHitEffect > 0)
                {
                    EffectManager.Instance.PlayEffectBetween(nHitEffect, unitId, unitId);
                }
                fighter.Hp = hp;
                fighter.fDamageShield = nShield;
                fighter.bStun = bStun;
                if (bStun)
                {
                    fighter.SetAnimSpeed(0f);
                    foreach (SkinnedMeshRenderer renderer in fighter.Object.GetComponentsInChildren<SkinnedMeshRenderer>())
                    {
                        if ((renderer.material.shader.name == "TSM2/BaseOutline1") || (renderer.material.shader.name == "TSM2/Base1"))
                        {
                            renderer.material.shader = Shader.Find("Self-Illumin/Specular");
                            renderer.material.SetColor("_SpecColor", new Color(0f, 0f, 0f, 1f));
                            renderer.material.SetFloat("_Shininess", 0.8f);
                        }
                    }
                }
                if (fighter.Hp == 0)
                {
                    fighter.bDead = true;
                    if (fighter.DeadEffect > 0)
                    {
                        EffectManager.Instance.PlayEffectBetween(fighter.DeadEffect, fighter.Id, fighter.Id);
                    }
                    if ((fighter.SessionId == 1) || (fighter.SessionId == 2))
                    {
                        ScriptInstanceState.Instance.CallFunction("RoyalLogic", "OnTowerDead", typeof(bool), (object) fighter.IsMirrored);
                        if (fighter.IsMirrored)
                        {
                            // After a mirrored tower dies, the red mask is chosen from the
                            // mirrored towers' state. The first index belongs to the tower with z
                            // above 9, the second to the one below 9, and each is 1 while that
                            // tower stands and 0 once it is dead. With the upper tower dead and
                            // the lower alive, redMasks[0,1] is shown. A tower at exactly z 9 sets
                            // neither index.
                            int index = 0;
                            int num3 = 0;
                            for (int i = 0; i < this.lTower.Count; i++)
                            {
                                ClashFighter item = this.lTower[i];
                                if ((item != null) && item.IsMirrored)
                                {
                                    if (item.pos.z > 9f)
                                    {
                                        index = item.bDead ? 0 : 1;
                                    }
                                    else if (item.pos.z < 9f)
                                    {
                                        num3 = item.bDead ? 0 : 1;
                                    }
                                }
                            }
                            // The new mask inherits the old mask's visibility, so a hidden mask
                            // stays hidden.
                            bool activeSelf = false;
                            if (this.currMask != null)
                            {
                                activeSelf = this.currMask.activeSelf;
                                this.currMask.SetActive(false);
                            }
                            this.currMask = this.redMasks[index, num3];
                            this.currMask.SetActive(activeSelf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records a card use in lClashUse with its side, position, ticks and ready flag, and keeps
        /// the card as the last one used.
        /// </summary>
        public void OnUseCard(uint cardId, uint ownerSide, float x, float y, bool bReady, uint uTimeTick, uint uStartTimeTick)
        {
            SClashUse item = new SClashUse {
                UseTick = cardId,
                CooldownTick = ownerSide,
                uTimeTick = uTimeTick,
                uStartTimeTick = uStartTimeTick,
                x = x,
                y = y,
                IsReady = bReady
            };
            this.lClashUse.Add(item);
            this.LastUseCard = cardId;
        }

        /// <summary>
        /// One fight step. It returns false without advancing unless a fight is running, the scene
        /// is bound and the fight has started. The tick grows before anyone thinks, so the first
        /// step runs at tick 1, and all fighters think before any tower.
        /// </summary>
        public bool Update()
        {
            if (!this.bFighting)
            {
                return false;
            }
            if (!this.bSceneLoaded || !this.bStartFight)
            {
                return false;
            }
            this.uTimeTick++;
            for (int i = 0; i < this.lFighter.Count; i++)
            {
                ClashFighter item = this.lFighter[i];
                if (item != null)
                {
                    item.Think();
                }
            }
            for (int j = 0; j < this.lTower.Count; j++)
            {
                ClashFighter fighter2 = this.lTower[j];
                if (fighter2 != null)
                {
                    fighter2.Think();
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the mouse mask on the floor cell under the mouse only when that cell passes
        /// CheckPoly; when the test fails, the mask keeps its previous state. Passing false always
        /// hides it.
        /// </summary>
        public void ShowMouseMask(bool bShow)
        {
            if (bShow)
            {
                Ray ray = this.crashCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                int layer = LayerMask.NameToLayer("Floor");
                if (Physics.Raycast(ray, out hit, 1000f, ((int) 1) << layer) && ((hit.transform.gameObject.name == "Floor") && this.CheckPoly(new Game.NavMesh.navVec3(Mathf.Floor(hit.point.x) + 0.5f, 0f, Mathf.Floor(hit.point.z) + 0.5f))))
                {
                    this.mousemask.transform.position = new Vector3(Mathf.Floor(hit.point.x) + 0.5f, 0f, Mathf.Floor(hit.point.z) + 0.5f);
                    this.mousemask.SetActive(true);
                }
            }
            else
            {
                this.mousemask.SetActive(false);
            }
        }

        /// <summary>
        /// Prepares a new fight and must come before OnSceneLoaded and StartFight. It clears the
        /// units and cards, stores the tower levels, action type and who acts first, zeroes the
        /// clock and seeds the random generator. bSceneLoaded and the camera are reset, so the
        /// scene has to be bound again.
        /// </summary>
        public void Start(uint uMeLevel, uint uEnemyLevel, uint uSeed, int actiontype, bool bRoleFirst)
        {
            this.fStartFightTime = 0f;
            this.bFighting = true;
            this.bSceneLoaded = false;
            this.bStartFight = false;
            this.crashCamera = null;
            this.lTower.Clear();
            this.lFighter.Clear();
            this.lClashCard.Clear();
            this.bInitCard = false;
            this.uMeTowerLevel = uMeLevel;
            this.uEnemyTowerLevel = uEnemyLevel;
            this.bSecondDead = false;
            this.ActionType = (uint) actiontype;
            this.m_uAllocID = 0xf4240;
            this.m_bRoleFirst = bRoleFirst;
            this.uTimeTick = 0;
            this.srand(uSeed);
        }

        /// <summary>
        /// Stops Update from ticking, clears the cards and hides the losing side's towers. A result
        /// of 0 hides the mirrored towers, 1 hides the others, and any other value hides none. The
        /// unit lists stay as they are until the next Start.
        /// </summary>
        public void End(int nResult)
        {
            this.bFighting = false;
            this.lClashCard.Clear();
            this.bInitCard = false;
            foreach (ClashFighter tower in this.lTower)
            {
                if (tower.IsMirrored && (nResult == 0))
                {
                    tower.Object.SetActive(false);
                }
                else if (!tower.IsMirrored && (nResult == 1))
                {
                    tower.Object.SetActive(false);
                }
            }
            if (ScriptInstanceState.Instance != null)
            {
                ScriptInstanceState.Instance.CallFunction("FightSceneMgr_Script", "OnCrashEnd");
            }
        }

        /// <summary>
        /// Restarts the clock at tick 0 and records the real start time. fLastUseTime goes to 0 so
        /// a card can be used at once, and then RoyalLogic is told the fight has begun.
        /// </summary>
        public void StartFight()
        {
            this.bStartFight = true;
            this.uTimeTick = 0;
            this.fStartFightTime = UnityEngine.Time.realtimeSinceStartup;
            this.fLastUseTime = 0f;
            if (ScriptInstanceState.Instance != null)
            {
                ScriptInstanceState.Instance.CallFunction("RoyalLogic", "OnCrashStart");
            }
        }

        public static CrashManager Instance
        {
            get
            {
                return instance;
            }
        }

        public Camera GetCamera()
        {
            return this.crashCamera;
        }

        /// <summary>
        /// Appends one line ending in CR LF to clash.log under the write path, opening and closing
        /// the file on each call.
        /// </summary>
        public void LogToFile(string strLog)
        {
            string writePath = AssetBundleManager.GetWritePath("clash.log");
            StreamWriter writer = File.AppendText(writePath);
            writer.Write(strLog + "\r\n");
            writer.Close();
        }
    }
}
