/*
 * Runs the life cycle of a character action tied to an owner. Start resets the flags and calls
 * OnStart. Update runs a pending restart, then OnUpdate, then OnFinish once OnUpdate has set
 * Finished. End marks the action done and, if it was still running, calls OnFinish while an owner
 * exists; without an owner both Start and Update just end the action.
 */
using log4net;

namespace Game
{
    public abstract class StateAction    {        
        private CharacterBase owner;
        /// <summary>
        /// 完成
        /// </summary>
        private bool finished;
        /// <summary>
        /// 重启标记
        /// </summary>
        private bool needsStart;

        protected static readonly ILog Log = LogManager.GetLogger(typeof(StateAction));

        /// <summary>
        /// 获取动作类型
        /// </summary>
        /// <returns></returns>
        public abstract ActionState CreateResult();
        
        public CharacterBase Owner2
        {
            get => owner;
            set => owner = value;
        }

        /// <summary>
        /// 完成
        /// </summary>
        public bool Finished
        {
            get => finished;
            set => finished = value;
        }

        /// <summary>
        /// 重启标记
        /// </summary>
        public bool NeedsStart
        {
            get => needsStart;
            set => needsStart = value;
        }

        /// <summary>
        /// The slot kind of this action; the same answer as CreateResult unless overridden.
        /// </summary>
        public virtual ActionState GetState()
        {
            return CreateResult();
        }

        /// <summary>
        /// Hook for leaving the action; the base does nothing.
        /// </summary>
        protected virtual void OnExit()
        {
        }

        /// <summary>
        /// 内部校验
        /// </summary>
        /// <returns></returns>
        protected virtual bool HasOwner()
        {
            return this.Owner2 != null;
        }

        protected abstract void OnFinish();

        public void End()
        {            
            bool wasFinished = this.Finished;
            this.Finished = true;
            this.NeedsStart = false;

            if (!wasFinished && this.HasOwner())
            {
                this.OnFinish();
            }
        }

        /// <summary>
        /// End runs before the owner is cleared so that OnFinish still sees the owner.
        /// </summary>
        public virtual void Release()
        {
            this.End();
            this.Owner2 = null;
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            if (!this.HasOwner())
            {
                this.End();
            }
            else
            {
                this.Finished = false;
                this.NeedsStart = false;
                this.OnStart();
            }
        }

        protected abstract void OnStart();

        /// <summary>
        /// 外部通过这个接口来刷新
        /// </summary>
        public virtual void Update()
        {
            if (!this.HasOwner())
            {
                this.End();
            }
            else
            {
                if (this.Finished)
                {
                    // A finished action does nothing more until Start is called again.
                    return;
                }
                if (this.NeedsStart)
                {
                    this.NeedsStart = false;
                    this.OnStart();
                }
                this.OnUpdate();
                // OnUpdate signals completion by setting Finished, which triggers OnFinish in the
                // same tick.
                if (this.Finished)
                {
                    this.OnFinish();
                }
            }
        }

        protected abstract void OnUpdate();
    }
}
