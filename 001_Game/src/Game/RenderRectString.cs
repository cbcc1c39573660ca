/*
 * Plain data holder pairing a Unity object reference with a four-component vector.
 */
using System;
namespace Game
{
public 
	class
	RenderRectString
{
	public UnityEngine.Object TargetObject=null;
	public UnityEngine.Vector4 XPRect=new UnityEngine.Vector4();
}
}
