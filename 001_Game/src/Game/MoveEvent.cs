/*
 * Applies a move request to its owner's Move action by copying target, type, speed and actor into
 * it. An unfinished FastMove can only be replaced by another FastMove. When the action exists, a
 * FastMove request always restarts it, while other types start it only if the previous move has
 * finished and otherwise just retarget the running move.
 */
namespace Game
{
    public class MoveEvent : Event
    {
        private CharacterBase actor;
        private float speed;
        private UnityEngine.Vector3 target;
        private MoveType type;

        public CharacterBase Actor { get { return actor; } set { actor = value; } }

        public float Speed { get { return speed; } set { speed = value; } }

        public UnityEngine.Vector3 Target { get { return target; } set { target = value; } }

        public MoveType Type { get { return type; } set { type = value; } }

        public override void Execute()
        {
            if (EventOwner == null) return;

            var GoTo = EventOwner.Actions[ActionState.Move] as MoveAction;

            if (GoTo != null)
            {
                if (GoTo.Type == MoveType.FastMove && !GoTo.Finished && Type != MoveType.FastMove)
                    return;

                GoTo.Target = Target;
                GoTo.Type = Type;
                GoTo.Speed = Speed;
                GoTo.Actor = Actor;

                if (GoTo.Finished || Type == MoveType.FastMove)
                    GoTo.Start();
            }
        }
    }
}
