/*
 * Internal network event kinds, with Invalid as 0 and so the default value.
 */
namespace Game.Network
{
	internal enum NetworkEvent
	{
		Invalid = 0,
		Connect = 1,
		Receive = 2,
	}
}
