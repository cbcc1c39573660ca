/// <summary>
/// Holds a uint list, replaced wholesale by the buffer's result on load.
/// </summary>
public class ListIntStruct
{
	public System.Collections.Generic.List<uint> Data = new System.Collections.Generic.List<uint>();

	public void LoadFrom(Game.ByteBuffer buffer)
	{
		Data = buffer.ReadUInt32List();
	}
}
