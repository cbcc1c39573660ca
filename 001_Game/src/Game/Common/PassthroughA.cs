/*
 * Returns the given text unchanged, including null.
 */
namespace Game.Common
{
    public class PassthroughA
    {
        static public string Passthrough(string text)
        {
			return text;
        }
    }
}
