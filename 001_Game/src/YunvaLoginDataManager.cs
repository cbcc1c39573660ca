/*
 * Registered for the scripts (as "YunvaLoginDataManager"); the scripts that use it are not in
 * this tree, so it has no members here.
 */
public class YunvaLoginDataManager
{
}
