/*
 * Drives the main camera during fights as a singleton whose Update is polled once per frame.
 * Update reads fight state and flags from GamePortal and detects the first frame of each state by
 * comparing currentState with lastState. From these it picks targetPosition: either basePosition,
 * which is captured when a round starts, or a point pulled toward a monster, PvP enemy,
 * manual-skill fighter or selected character. MoveCamera then eases the camera toward that target,
 * with a decaying sway when the target is the base. Update reports the target back to the portal
 * through TransCamera.
 */
using Game;
using UnityEngine;

public sealed class FightCamera
{
    /// <summary>
    /// Number of monster slots scanned by index in Update; a slot returning Vector3.zero is
    /// skipped.
    /// </summary>
    private const uint MaxMonsterCount = 9u;
    /// <summary>
    /// Number of PvP enemy slots scanned; the first slot with a nonzero position is the one
    /// focused.
    /// </summary>
    private const uint MaxPvpEnemyCount = 4u;

    private static readonly FightCamera instance = new FightCamera();

    /// <summary>
    /// Applied to the main camera each fight frame unless the portal fixes the FOV; Start derives
    /// it from the screen aspect.
    /// </summary>
    public float fov;
    private GamePortal portal;
    private Transform cameraTransform;
    /// <summary>
    /// Stored at the end of Update and before the manual-skill early return; EnteredState compares
    /// currentState against it.
    /// </summary>
    private FightState lastState;
    private FightState currentState;
    /// <summary>
    /// True once basePosition and center are captured for the current fight; cleared on entering
    /// Fight_Ready or Fight_Go so the next round start captures them again.
    /// </summary>
    private bool fightStarted;
    /// <summary>
    /// MoveCamera does nothing until this is set, either by FocusOn choosing a new target or by a
    /// jump wait expiring.
    /// </summary>
    private bool cameraMoving;
    /// <summary>
    /// Time a jump wait started; after jumpDelay seconds the camera is sent back to base and
    /// allowed to move.
    /// </summary>
    private float jumpStartTime;
    public float jumpDelay;
    /// <summary>
    /// Camera position and time at which ResetToBase last began a return to base; the settle sway
    /// in MoveCamera starts from these.
    /// </summary>
    private Vector3 settleStartPos;
    private float settleStartTime;
    /// <summary>
    /// Time constant, in seconds, of the exponential decay of the settle sway.
    /// </summary>
    public float settleDampTime;
    /// <summary>
    /// Period in seconds of the settle oscillation. swayPhase is about 2π/3, whose cosine (-0.5)
    /// MoveCamera divides by, so it must not be an odd multiple of π/2.
    /// </summary>
    public float swayPeriod;
    public float swayPhase;
    /// <summary>
    /// Per-axis scale applied to the clamped offset in FocusOn.
    /// </summary>
    public float offsetWeightX;
    public float offsetWeightY;
    public float offsetWeightZ;
    /// <summary>
    /// Base distance FocusOn moves the camera along its forward axis toward a target.
    /// </summary>
    public float attackDistance;
    /// <summary>
    /// Forward distance removed per unit of sideways offset, so targets far to the side push the
    /// camera back.
    /// </summary>
    public float cameraForwardFactor;
    /// <summary>
    /// Follow speed is the remaining distance times this factor, but never below minFollowSpeed.
    /// </summary>
    public float followSpeedFactor;
    public float minFollowSpeed;

    /// <summary>
    /// Point where the camera's forward ray meets the plane of three battle objects, set at round
    /// start; FocusOn measures target offsets from it.
    /// </summary>
    private Vector3 center = Vector3.zero;
    /// <summary>
    /// Camera position captured at round start; every return to base heads here.
    /// </summary>
    private Vector3 basePosition = Vector3.zero;
    /// <summary>
    /// Where the camera is heading; also sent to the portal at the end of each frame.
    /// </summary>
    private Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// True while waiting jumpDelay after a jump trigger; focusing is skipped meanwhile.
    /// </summary>
    private bool jumping = false;
    /// <summary>
    /// Previous frame's IsAllIdle and IsJumpTime, kept to detect rising edges.
    /// </summary>
    private bool allIdle = false;
    private bool bJumpTime = false;
    /// <summary>
    /// Set on entering Fight_Ready so the next round start first zeroes the camera's local
    /// position.
    /// </summary>
    private bool bFightReady = false;

    public static FightCamera Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Sets tuning defaults and an aspect-scaled fov. Example: at 1920x1080 the ratio is 0.5625 and
    /// fov is 5.6; at 1024x768 it is 0.75, giving 5.6 / 0.5625 × 0.75 ≈ 7.47, so a squarer screen
    /// gets a wider view.
    /// </summary>
    public void Start()
    {
        jumpDelay = 0.2f;
        settleDampTime = 0.4f;
        swayPeriod = 3f;
        swayPhase = 2.094396f;
        offsetWeightX = 0.5f;
        offsetWeightY = 0.6f;
        offsetWeightZ = 0.6f;
        attackDistance = 20f;
        cameraForwardFactor = 8f;
        followSpeedFactor = 1.6666666f;
        minFollowSpeed = 3f;

        float referenceAspect = 0.5625f;
        float screenAspect = (float)Screen.height / (float)Screen.width;
        float referenceFov = 5.6f;
        fov = referenceFov / referenceAspect * screenAspect;

        portal = GamePortal.Instance;
        fightStarted = false;
        cameraMoving = false;
    }

    /// <summary>
    /// Order matters: FOV handling, state-entry handling and jump detection must finish before the
    /// focus choice, and MoveCamera and the TransCamera report come last.
    /// </summary>
    public void Update()
    {
        // Nothing else calls Start: it runs once before the first Update, as the engine does for
        // a component, so portal and the tuning values are set before they are read.
        if (portal == null)
        {
            Start();
        }

        // Outside a fight, or while a camera animation plays, only the target is reset; the camera
        // is not moved and lastState keeps its value.
        if (!portal.IsFighting() || portal.IsCameraPlaying())
        {
            ResetToBase();
            return;
        }

        // When the portal fixes the FOV, an alpha-in snaps to the portal value and clears its
        // timer, while an alpha-out blends back to fov.
        if (!portal.IsCameraFovFixed())
        {
            Camera.main.fieldOfView = fov;
        }
        else if (portal.IsCameraFovAlphaIn())
        {
            Camera.main.fieldOfView = portal.m_fCameraFov;
            portal.m_fCameraFovStartTime = 0f;
            portal.m_fCameraFovTime = 0f;
        }
        else if (portal.IsCameraFovAlphaOut())
        {
            // Fraction of the blend elapsed. Example: start 10 s, length 0.5 s, now 10.25 s gives
            // 0.5, halfway between the portal FOV and fov; at 1 or more the timer is cleared and
            // the blend ends at fov.
            float progress = (Time.time - portal.m_fCameraFovStartTime) / portal.m_fCameraFovTime;
            if (progress >= 1f)
            {
                portal.m_fCameraFovStartTime = 0f;
                portal.m_fCameraFovTime = 0f;
                progress = 1f;
            }
            Camera.main.fieldOfView = portal.m_fCameraFov + (fov - portal.m_fCameraFov) * progress;
        }

        cameraTransform = Camera.main.transform;
        currentState = portal.GetState();

        // EnteredState is true only on the first frame of a state, so these blocks run once per
        // entry.
        if (EnteredState(FightState.Fight_Ready))
        {
            bFightReady = true;
        }
        if (EnteredState(FightState.Fight_Ready) || EnteredState(FightState.Fight_Go))
        {
            fightStarted = false;
            cameraMoving = false;
        }
        if (EnteredState(FightState.Fight_Go))
        {
            // Fight_Go puts the camera back at the base captured in the earlier round.
            cameraTransform.position = basePosition;
        }
        // The first entry into a fighting state after Fight_Ready or Fight_Go captures the base
        // and center; later entries keep them until fightStarted is cleared.
        if (!fightStarted && (EnteredState(FightState.Round_Fight) || EnteredState(FightState.Fight_Break) || EnteredState(FightState.Test_Fight)))
        {
            if (bFightReady)
            {
                bFightReady = false;
                cameraTransform.localPosition = Vector3.zero;
            }
            fightStarted = true;
            // Read after the local position is zeroed, and before ComputeCenter, which casts from
            // the camera's current position.
            basePosition = cameraTransform.position;
            center = ComputeCenter();
        }
        // IsMonsterJump is a flag rather than an entry, so it resets on every frame it holds;
        // ResetToBase ignores repeats once the target is already the base.
        if (EnteredState(FightState.Round_End) || portal.IsMonsterJump() || EnteredState(FightState.Fight_Over))
        {
            ResetToBase();
        }
        // Three triggers start the jump wait: entering Fight_Jump (only when not already waiting),
        // and rising edges of IsJumpTime and IsAllIdle, which restart the timer even mid-wait.
        if (EnteredState(FightState.Fight_Jump) && !jumping)
        {
            jumpStartTime = Time.time;
            jumping = true;
        }
        if (bJumpTime != portal.IsJumpTime() && portal.IsJumpTime())
        {
            jumpStartTime = Time.time;
            jumping = true;
        }
        else if (allIdle != portal.IsAllIdle() && portal.IsAllIdle())
        {
            jumpStartTime = Time.time;
            jumping = true;
        }
        // Stored after the edge checks so the next frame compares against this frame's values.
        allIdle = portal.IsAllIdle();
        bJumpTime = portal.IsJumpTime();

        // Focus choices are skipped during the wait; when it expires the camera heads to base with
        // movement enabled.
        if (jumping)
        {
            if (Time.time - jumpStartTime > jumpDelay)
            {
                ResetToBase();
                jumping = false;
                cameraMoving = true;
            }
        }
        else
        {
            // During an enemy turn the camera follows the enemy side; Vector3.zero marks an empty
            // slot.
            if (currentState == FightState.Round_Fight && !portal.IsYouRound())
            {
                if (portal.IsPVP())
                {
                    for (uint i = 0u; i < MaxPvpEnemyCount; i++)
                    {
                        Vector3 enemyPos = portal.GetPVPEnemyTargetPos(i);
                        if (enemyPos != Vector3.zero)
                        {
                            FocusOn(enemyPos, attackDistance);
                            break;
                        }
                    }
                }
                else
                {
                    bool found = false;
                    // No break here: FocusOn runs for every occupied slot, so the last occupied
                    // slot wins unless its point lies within 0.1 of the target already set.
                    for (uint i = 0u; i < MaxMonsterCount; i++)
                    {
                        Vector3 monsterPos = portal.GetMonsterTargetPos(i);
                        if (monsterPos != Vector3.zero)
                        {
                            found = true;
                            FocusOn(monsterPos, attackDistance);
                        }
                    }
                    // With no monster positions the camera returns to base.
                    if (!found)
                    {
                        ResetToBase();
                    }
                }
            }

            if (portal.IsAttackState() || currentState == FightState.Round_ManualSkill)
            {
                // While a manual skill is still being cast, the caster is followed.
                if (currentState == FightState.Round_ManualSkill && !portal.IsManualSkillCastOver())
                {
                    bool bResult;
                    Vector3 fighterPos = portal.GetManualFighterPos(out bResult);
                    // On a false result the camera is snapped, not eased, to base plus the
                    // fighter's offset from center plus one unit up. Update ends here, storing
                    // lastState first so state entries stay correct.
                    if (!bResult)
                    {
                        Vector3 offset = fighterPos - center;
                        targetPosition = basePosition + offset + new Vector3(0f, 1f, 0f);
                        // A null relativeTo makes Translate move in world space, so the camera
                        // lands exactly on targetPosition.
                        cameraTransform.Translate(targetPosition - cameraTransform.position, null);
                        lastState = currentState;
                        portal.TransCamera(targetPosition);
                        return;
                    }
                    if (fighterPos != Vector3.zero)
                    {
                        FocusOn(fighterPos, attackDistance);
                    }
                }
                else
                {
                    Vector3 selectPos = portal.GetSelectCharacterPos();
                    if (selectPos != Vector3.zero)
                    {
                        FocusOn(selectPos, attackDistance);
                    }
                }
            }
            else
            {
                // Outside attacks, lateral is the camera's distance from the line through
                // basePosition along forward, found by Pythagoras as |v|² minus the squared
                // projection. Example: v = (0,0,-5) with forward (0,0,1) gives 0, so a camera that
                // only slid along its view axis is sent back to base.
                Vector3 position = cameraTransform.position;
                Vector3 forward = cameraTransform.forward.normalized;
                Vector3 toBase = position - basePosition;
                float lateral = Mathf.Sqrt(Mathf.Pow(toBase.magnitude, 2f) - Mathf.Pow(Vector3.Dot(toBase, forward), 2f));
                if (lateral < 1e-05f)
                {
                    ResetToBase();
                }
            }
        }

        // Reached on every path except the two early returns.
        MoveCamera(targetPosition, followSpeedFactor);
        lastState = currentState;
        portal.TransCamera(targetPosition);
    }

    /// <summary>
    /// True only on the frame currentState changes to s.
    /// </summary>
    private bool EnteredState(FightState s)
    {
        return currentState == s && lastState != s;
    }

    /// <summary>
    /// Moves the camera one frame toward vPosCameraDest, and only once cameraMoving is set.
    /// </summary>
    private void MoveCamera(Vector3 vPosCameraDest, float speedFactor)
    {
        if (!cameraMoving)
            return;

        // Heading for base, the camera follows p(t) = base − (base − start)·e^(−t/τ)·cos(ωt+φ)/cos
        // φ, with τ = settleDampTime, ω = 2π/swayPeriod and φ = swayPhase. velocity is its time
        // derivative, applied by an Euler step. p(0) equals settleStartPos, and p tends to base
        // with a decaying overshoot.
        if ((vPosCameraDest - basePosition).magnitude < 1e-05f)
        {
            Vector3 amplitude = basePosition - settleStartPos;
            float elapsed = Time.time - settleStartTime;
            float angle = Mathf.PI * 2f / swayPeriod * elapsed + swayPhase;
            float decay = Mathf.Exp(-elapsed / settleDampTime);
            Vector3 velocity = amplitude / Mathf.Cos(swayPhase) * (decay / settleDampTime * Mathf.Cos(angle) + decay * Mathf.Sin(angle) * 2f * Mathf.PI / swayPeriod);
            cameraTransform.position = cameraTransform.position + velocity * Time.deltaTime;
        }
        else
        {
            // Speed is proportional to the remaining distance with a floor of minFollowSpeed, and
            // the step is clamped so it never passes the target. Example: 6 units away gives speed
            // 10 and about 0.16 units at 0.016 s; 1 unit away gives 1.67, raised to 3.
            Vector3 current = cameraTransform.position;
            Vector3 toTarget = vPosCameraDest - current;
            // Within 0.001 the camera counts as arrived and stays put.
            if (toTarget.magnitude < 0.001f)
            {
                return;
            }
            float speed = toTarget.magnitude * speedFactor;
            speed = speed < minFollowSpeed ? minFollowSpeed : speed;
            Vector3 step = toTarget.normalized * (speed * Time.smoothDeltaTime);
            if (step.magnitude > toTarget.magnitude)
            {
                step = vPosCameraDest - current;
            }
            cameraTransform.Translate(step, null);
        }
    }

    /// <summary>
    /// Makes basePosition the target and records where and when the return starts, for the settle
    /// sway. Repeat calls while the target is already the base return early, so the sway clock is
    /// not restarted every frame.
    /// </summary>
    private void ResetToBase()
    {
        if ((targetPosition - basePosition).magnitude < 1e-05f)
            return;
        targetPosition = basePosition;
        settleStartTime = Time.time;
        settleStartPos = cameraTransform.position;
    }

    /// <summary>
    /// The offset from center is clamped to ±9, ±3, ±9 and scaled by the weights; the camera then
    /// moves along forward by distance minus |x|·cameraForwardFactor. Example: (12,1,-4) clamps to
    /// (9,1,-4) and scales to (4.5,0.6,-2.4); 20 − 4.5·8 = −16 backs the camera off 16 units.
    /// Changes of 0.1 or less are ignored.
    /// </summary>
    private bool FocusOn(Vector3 targetPos, float distance)
    {
        if (targetPos == Vector3.zero)
        {
            ResetToBase();
            return true;
        }

        Vector3 offset = targetPos - center;
        float limitX = 9f;
        float limitY = 3f;
        float limitZ = 9f;
        if (Mathf.Abs(offset.x) > limitX) offset.x = offset.x / Mathf.Abs(offset.x) * limitX;
        if (Mathf.Abs(offset.y) > limitY) offset.y = offset.y / Mathf.Abs(offset.y) * limitY;
        if (Mathf.Abs(offset.z) > limitZ) offset.z = offset.z / Mathf.Abs(offset.z) * limitZ;
        offset.Scale(new Vector3(offsetWeightX, offsetWeightY, offsetWeightZ));

        float forwardDistance = distance - Mathf.Abs(offset.x) * cameraForwardFactor;
        Vector3 newTarget = basePosition + offset + cameraTransform.forward * forwardDistance;
        if ((newTarget - targetPosition).magnitude > 0.1f)
        {
            targetPosition = newTarget;
            cameraMoving = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Intersects the camera's forward ray with the plane through three named scene objects, which
    /// must exist at round start because the lookups are dereferenced directly. The point is origin
    /// + t·forward, with t = ((p0 − origin)·n)/(forward·n). When forward is parallel to the plane,
    /// the centroid of the three points is used.
    /// </summary>
    private Vector3 ComputeCenter()
    {
        Vector3 p0 = GameObject.Find("monster0").transform.position;
        Vector3 p1 = GameObject.Find("hero2").transform.position;
        Vector3 p2 = GameObject.Find("monster8").transform.position;
        Vector3 normal = Vector3.Cross(p1 - p0, p2 - p0);
        Vector3 origin = cameraTransform.position;
        Vector3 forward = cameraTransform.forward;
        if (Mathf.Abs(Vector3.Dot(forward, normal)) < 1e-05f)
        {
            return (p0 + p1 + p2) / 3f;
        }
        return Vector3.Dot(p0 - origin, normal) / Vector3.Dot(forward, normal) * forward + origin;
    }
}
