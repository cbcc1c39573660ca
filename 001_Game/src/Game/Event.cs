/*
 * Abstract base for a deferred action: subclasses implement Execute, and each event carries an
 * owning CharacterBase and an IsActive flag.
 */
namespace Game
{
	public abstract class Event
	{
		private CharacterBase m_Scene;
		private bool m_bEnd;
		public CharacterBase EventOwner
		{
			get
			{
				return this.m_Scene;
			}
			set
			{
				this.m_Scene = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return this.m_bEnd;
			}
			set
			{
				this.m_bEnd = value;
			}
		}
		protected static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(Event));
		public abstract void Execute();
	}
}
