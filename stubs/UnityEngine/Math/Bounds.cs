// Stand-in engine (not the real engine): math types the game's scripts use.
using System;

namespace UnityEngine
{
    // Axis-aligned box given by its center and half-size.
    [Serializable]
    public struct Bounds
    {
        Vector3 mCenter;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }

        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public Vector3 extents { get { return mExtents; } set { mExtents = value; } }

        public override string ToString() { return "Center: " + mCenter + ", Extents: " + mExtents; }
    }
}
