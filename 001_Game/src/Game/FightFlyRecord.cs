/*
 * Plain record holding an id, a 2D position, and fly and back values.
 */
using Game.UI;
using UnityEngine;

namespace Game
{
	public class FightFlyRecord
	{
        public int id;
        public float posx;
        public float posy;
        public float fly;
        public float back;
	}
}
