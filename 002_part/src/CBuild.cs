/// <summary>
/// Holds the build's revision text in a static field that any code can read or change.
/// </summary>
public class CBuild
{
    public static string strVersion = "Revision:5002";
}
