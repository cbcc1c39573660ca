/*
 * Holds the two string tables that the data classes' index fields point into: LanguageString for
 * the name, title and description getters, and BaseString for paths and other raw strings. Both
 * stay null until OnEnter reads them from the buffer, language table first.
 */
using Game.Data;

namespace Game.Data
{
	public class StringDataStore : ISceneListener
	{
		static StringDataStore instance;
		public string[] LanguageString;
		public string[] BaseString;
		
		#region GetInstance
		public static StringDataStore GetInstance()
		{
			if (instance == null) instance = new StringDataStore();
			return instance;
		}
		#endregion

		#region GetLanguageString
		public string GetLanguageString(int index)
		{
			return LanguageString[index];
		}
		#endregion
		#region GetBaseString
		public string GetBaseString(int index)
		{
			return BaseString[index];
		}
		#endregion

		#region OnEnter
		public void OnEnter(ByteBuffer buffer)
		{
			LanguageString = buffer.PackReadStrings();
			BaseString = buffer.PackReadStrings();
		}
		#endregion

		#region OnExit
		/// <summary>
		/// Does nothing, so both tables stay loaded after exit.
		/// </summary>
		public void OnExit(ByteBuffer buffer)
		{
		}
		#endregion
	}
}
