/*
 * Registered for the scripts (as "a1600", also as Singleton<a1600>); the scripts that use it are
 * not in this tree, so it has no members here.
 */
namespace Game
{
    public class NoticeManager
    {
    }
}
