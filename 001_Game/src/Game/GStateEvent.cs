/*
 * Registered for the scripts (as "a2414") beside MoveEvent; the scripts that use it are not in
 * this tree, so it has no members here.
 */
namespace Game
{
    public class GStateEvent
    {
    }
}
