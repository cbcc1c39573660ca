/*
 * Declares the iOS platform class, which adds no members to the base Interface.
 */
using Game.Common.Monitor;
using Game.UI.Game.Common;
using Io;
using UnityEngine;

namespace Game.Platform.iOS
{
	public class CustomInterface : Interface
	{
	}
}
