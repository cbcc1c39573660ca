/*
 * Declares a single SetBlur call that takes a float blur amount.
 */
namespace Game.ImageEffect
{
	public interface IBlurable
	{
		void SetBlur(float fBlur);
	}
}
