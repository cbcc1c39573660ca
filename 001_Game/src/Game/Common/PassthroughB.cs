/*
 * Returns its argument as it is, just as PassthroughA does.
 */
namespace Game.Common
{
    public class PassthroughB
    {
        static public string Passthrough(string text)
        {
			return text;
        }
    }
}
