/// <summary>
/// Pairs an item id with a count, both starting at zero.
/// </summary>
public class ItemCountStruct
{
    public uint Id = 0;
    public uint Count = 0;
}
