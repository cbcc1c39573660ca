/*
 * Declares the iOS platform class, which adds no members to the base Interface.
 */
using UnityEngine;

namespace Game.Platform.iOS
{
	public class CustomInterface : Interface
	{
	}
}
