/*
 * Serializable rectangle, given by an offset and a size, tied to one edge id.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class PathCollisionAreaData
    {
        public Vector2 Offset;

        public Vector2 Size;
        public int TargetEdgeId;
    }
}
