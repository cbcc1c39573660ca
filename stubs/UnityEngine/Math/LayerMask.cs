// Stand-in for UnityEngine.LayerMask (Unity engine layers): only the members the game and the stand-ins call.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        // The project's layer table (Unity's built-in layers 0-5, then the layers the game asks for by name).
        // Layer 20 is left unnamed: the game puts its UI light there by number.
        static readonly string[] names = BuildNames();
        static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            string[] custom = { "Collider", "TargetCollider", "Floor", "Objs", "Physic", "Monster", "Skill", "SceneMask", "HUD", "UI_Effect", "UI Character", "Player" };
            for (int i = 0; i < custom.Length; i++) n[8 + i] = custom[i];
            for (int i = 0; i < 7; i++) n[21 + i] = "Player" + i;
            return n;
        }

        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
    }
}
