// Stand-in for UnityEngine's Ray (Unity cannot be had here): the members the game calls, with correct results.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
        public override string ToString() => "Origin: " + origin + ", Dir: " + direction;
    }
}
