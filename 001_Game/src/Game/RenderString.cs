/*
 * Plain data holder pairing a name string with a four-component vector.
 */
namespace Game
{
public 
	class
	RenderString
{
	public string		strName=null;
	public UnityEngine.Vector4 XPRect=new UnityEngine.Vector4();
}
}
