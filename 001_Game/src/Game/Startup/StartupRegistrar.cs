/*
 * Offers a static ScriptEngine registration hook with an empty body, so calling it registers
 * nothing.
 */
using ScriptTypes;

namespace Game.Startup
{
    public class StartupRegistrar
    {
		public static void RegisterTypes(ScriptEngine app)
		{
		}
    }
}
