// Stand-in for UnityEngine.AI's NavMesh, NavMeshHit and NavMeshPath (Unity cannot be had here): there is no baked navigation
// mesh, so every point counts as on it and every path is the straight line between its ends.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        Vector3[] points = new Vector3[0];
        public Vector3[] corners => (Vector3[])points.Clone();
        internal void Set(Vector3[] p) => points = p;
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition });
            return true;
        }
    }
}
