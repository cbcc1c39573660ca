/// <summary>
/// Holds a fixed static revision string for other code to read.
/// </summary>
public class CBuild
{
    public static string strVersion = "Revision:5002";
}
