/*
 * Walks the owner to Target, one fight tick (33 ms) per Update. The speed is Speed when set,
 * otherwise the fight's AttackMoveSpeed for a Go move and FightMoveSpeed for any other; with no
 * speed at all the owner is put on Target at once. While TargetFighter is set, Target follows
 * that fighter's shift since the move began (TargetInitPos). The animator's "move" flag is on
 * while walking and MoveAnim (or run) plays.
 */
using UnityEngine;
using Game.Common;

namespace Game
{
    public class MoveAction : StateAction
    {
        const float TickTime = 0.033f;

        public Vector3 Target;
        public MoveType Type = MoveType.Normal;
        public float Speed = 0f;
        public CharacterBase Actor = null;
        public string MoveAnim = null;
        public float fInitDistance = 0f;
        public Fighter TargetFighter = null;
        public Vector3 TargetInitPos;

        public override ActionState CreateResult()
        {
            return ActionState.Move;
        }

        public Vector3 GetDestination()
        {
            Vector3 dest = Target;
            if (TargetFighter != null && TargetInitPos != Vector3.zero)
            {
                dest.x += TargetFighter.Pos.x - TargetInitPos.x;
                dest.z += TargetFighter.Pos.z - TargetInitPos.z;
            }
            return dest;
        }

        float GetSpeed()
        {
            if (Speed > 0f)
                return Speed;
            if (Type == MoveType.Go)
                return FightManager.Instance.AttackMoveSpeed;
            return FightManager.Instance.FightMoveSpeed;
        }

        protected override void OnStart()
        {
            CharacterBase owner = this.Owner2;
            owner.LookAt = GetDestination();
            if (owner.ModelAnimator != null)
            {
                owner.ModelAnimator.SetBool("move", true);
            }
            owner.Play(string.IsNullOrEmpty(MoveAnim) ? CAnimName.run : MoveAnim, 0f, false);
        }

        protected override void OnUpdate()
        {
            CharacterBase owner = this.Owner2;
            Vector3 dest = GetDestination();
            Vector3 pos = owner.Pos;
            Vector3 delta = new Vector3(dest.x - pos.x, 0f, dest.z - pos.z);
            float step = GetSpeed() * TickTime;
            float dist = delta.magnitude;
            // The height is kept: a walk never lifts or drops the owner.
            if (step <= 0f || dist <= step)
            {
                pos.x = dest.x;
                pos.z = dest.z;
                Finished = true;
            }
            else
            {
                pos += delta * (step / dist);
            }
            owner.Pos = pos;
            owner.LookAt = dest;
        }

        protected override void OnFinish()
        {
            CharacterBase owner = this.Owner2;
            if (owner.ModelAnimator != null)
            {
                owner.ModelAnimator.SetBool("move", false);
            }
            if (owner.strCurrAnim == (string.IsNullOrEmpty(MoveAnim) ? CAnimName.run : MoveAnim))
            {
                owner.Play(CAnimName.idle, 0f, false);
            }
            TargetFighter = null;
            MoveAnim = null;
            Speed = 0f;
        }
    }
}
