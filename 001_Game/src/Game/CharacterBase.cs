global using ActorUnit = Game.CharacterBase;
namespace Game
{
    public class CharacterBase
    {
        public delegate void ArrivalCallback();
        public virtual void Init() { }
        public virtual void OnSetup() { }
        protected virtual void OnModelReady() { }
        public virtual void Release() { }
        public virtual void Reset() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual void OnEnter() { }
        public virtual void Deactivate() { }
        public virtual string SubTitle { get { return ""; } }
        public virtual string TitleBack { get { return ""; } }
    }
}
