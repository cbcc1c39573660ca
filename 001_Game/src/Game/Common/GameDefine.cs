/*
 * Registered for the scripts (as "a149"); the scripts that use it are not in this tree, so it
 * has no members here.
 */
namespace Game.Common
{
    public class GameDefine
    {
    }
}
