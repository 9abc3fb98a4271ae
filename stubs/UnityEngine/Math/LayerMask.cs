// Stand-in engine (not the real engine): math types the game's scripts use.
using System;

namespace UnityEngine
{
    // A bit set of layers. The built-in layers, then from 8 the layers the game names, as its project settings would.
    [Serializable]
    public struct LayerMask
    {
        int mMask;

        public int value { get { return mMask; } set { mMask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mMask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.mMask = intVal; return m; }

        static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Enemy", "Wall", "Floor", "Breakable", "Invisible Wall", "Enemy Wall", "Enemy Breakable",
            "Hazard", "Attack", "Weapon", "EnemySquad", "Dragon Game", "Snow", "Dirt" };

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < sNames.Length ? sNames[layer] : "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(sNames, layerName);
        }
    }
}
