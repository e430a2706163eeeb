// Stand-in for UnityEngine's Renderer family (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer,
// TrailRenderer) and UnityEngine.Rendering.LightProbeUsage (Unity cannot be had here): nothing is drawn, so a renderer keeps
// what is set on it; it counts as visible while it is enabled, its GameObject is active and an enabled camera has its position
// in view, and after each frame its object gets OnBecameVisible / OnBecameInvisible when that changes, as after Unity's render.
using System;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool[] owned;
        [NonSerialized] bool wasVisible;

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.AnySees(transform.position);

        static Renderer() { Host.OnLateStep(SendVisibility); }
        static void SendVisibility()
        {
            foreach (var go in Host.LiveObjects())
                for (int i = 0; i < go.components.Count; i++)
                {
                    if (!(go.components[i] is Renderer r)) continue;
                    bool v = r.isVisible;
                    if (v == r.wasVisible) continue;
                    r.wasVisible = v;
                    if (go.activeInHierarchy) Messages.Send(go, v ? "OnBecameVisible" : "OnBecameInvisible", null);
                }
        }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { Slot0(); shared[0] = value; owned[0] = false; }
        }

        public Material[] sharedMaterials => (Material[])shared.Clone();

        // As in Unity, reading material(s) first gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { Own(); return shared.Length > 0 ? shared[0] : null; }
            set { Slot0(); shared[0] = value; owned[0] = true; }
        }
        public Material[] materials
        {
            get { Own(); return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); owned = new bool[shared.Length]; for (int i = 0; i < owned.Length; i++) owned[i] = true; }
        }

        void Slot0()
        {
            if (shared.Length == 0) shared = new Material[1];
            if (owned == null || owned.Length != shared.Length) { var o = new bool[shared.Length]; if (owned != null) Array.Copy(owned, o, Math.Min(o.Length, owned.Length)); owned = o; }
        }
        void Own()
        {
            if (shared.Length > 0) Slot0();
            for (int i = 0; i < shared.Length; i++)
            {
                if (owned[i]) continue;
                owned[i] = true;
                if (shared[i] != null) { shared[i] = new Material(shared[i]); shared[i].name += " (Instance)"; }
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public bool useWorldSpace { get; set; } = true;
        public Rendering.LightProbeUsage lightProbeUsage { get; set; } = Rendering.LightProbeUsage.BlendProbes;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => positions.Length;
            set { var p = new Vector3[Math.Max(0, value)]; Array.Copy(positions, p, Math.Min(p.Length, positions.Length)); positions = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return positions[index];
        }
        // As in Unity, this sets the first positionCount points; it does not change positionCount.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            Array.Copy(positions, this.positions, Math.Min(positions.Length, this.positions.Length));
        }
    }

    public class TrailRenderer : Renderer
    {
        Gradient gradient = new Gradient();
        public Gradient colorGradient { get => gradient.Copy(); set => gradient = value == null ? new Gradient() : value.Copy(); }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }
}
