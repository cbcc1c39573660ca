/*
 * Keeps three per-character actions, one for each ActionState value 0 to 2, and decides on every
 * Update whether slot 0 should run. Update first checks whether any other scanned slot reports a
 * non-None state and is unfinished, then starts or ends slot 0 to match, and finally ticks the
 * slots. When SceneManager reports the main city as interactive, only slots 0 and 1 are scanned
 * and ticked, and slot 2 is left alone.
 */
using UnityEngine;
using Game.Battle.BattleAI;
using Game;

namespace Game
{
    public class ActionStates 
    {
        /// <summary>
        /// Indexes by the enum's integer value, so an ActionState value outside 0 to 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public StateAction this[ActionState type]
        {
            get { return actions[(int)type]; }
        }
        private StateAction[] actions = new StateAction[3];

        /// <summary>
        /// Every slot starts finished and not needing a start, so nothing runs until Update starts
        /// slot 0. Each value 0 to 2 must map to a case in CreateAction, because the result is used
        /// here without a null check.
        /// </summary>
        public ActionStates(CharacterBase owner)
        {
            for (int type = 0; type < 3; type++)
            {
                var tendency = CreateAction((ActionState)type);
                tendency.Owner2 = owner;
                tendency.Finished = true;
                tendency.NeedsStart = false;
                actions[type] = tendency;
            }
        }
        /// <summary>
        /// Returns null for any type that has no case.
        /// </summary>
        public StateAction CreateAction(ActionState type)
        {
            switch (type)
            {
                default: break;
                case ActionState.Idle: return new IdleState();

                case ActionState.Move: return new MoveAction();

                case ActionState.Attack: return new AttackAction();
            }
            return null;
        }

        public bool IsWorking(ActionState type)
        {
            return !actions[(int)type].Finished;
        }

        public void Release()
        {
            for (int i = 0; i < 3; i++)
            {
                actions[i].Release();
            }
        }

        /// <summary>
        /// Calls End on all three slots, including slot 2 which Update skips in the main city.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < 3; i++)
            {
                actions[i].End();
            }
        }

        public void SetFinished(ActionState type)
        {
            actions[(int)type].Finished = true;
        }

        public void Update()
        {
            bool bPriority = true;

            //如果攻击或者移动有自己方向则 巡逻需要停下
            if (!SceneManager.Instance.IsMainCityInteractive())
            {
                for (int i = 0; i < 3; i++)
                {
                    // The idle slot reads as None, so only a running move or attack ends idle.
                    if ((AIActionType)actions[i].GetState() != AIActionType.None && !actions[i].Finished)
                    {
                        bPriority = false;
                    }
                }
            }
            else
            {
                // Only slots 0 and 1 are scanned here, so a running slot 2 does not stop slot 0 in
                // the main city.
                for (int i = 0; i < 2; i++)
                {
                    if ((AIActionType)actions[i].GetState() != AIActionType.None && !actions[i].Finished)
                    {
                        bPriority = false;
                    }
                }
            }

            // Example: slot 1 running a move leaves bPriority false, so a running slot 0 is ended
            // below. Once slot 1 finishes, slot 0 is started on the next call. The Finished checks
            // keep Start and End from repeating on every call.
            if (bPriority && actions[0] != null && actions[0].Finished)
            {
                actions[0].Start();
            }
            if (!bPriority && actions[0] != null && !actions[0].Finished)
            {
                actions[0].End();
            }

            if (!SceneManager.Instance.IsMainCityInteractive())
            {
                for (int i = 0; i < 3; i++)
                {
                    actions[i].Update();
                }
            }
            else
            {
                // Slot 2 is not ticked at all while the main city is interactive.
                for (int i = 0; i < 2; i ++ )
                {
                    actions[i].Update();
                }
            }
        }
    }
}
