// Stand-in for UnityEngine's Camera (Unity cannot be had here): nothing is drawn, but a camera projects between world, screen
// (Screen.width x Screen.height pixels) and viewport with its transform and its field of view (or orthographic size), as Unity's does.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in Host.LiveObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    var c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Whether an enabled camera has the point in its view (what a renderer's visibility stands on here); the cameras are
        // looked up once a frame.
        static readonly System.Collections.Generic.List<Camera> seeing = new System.Collections.Generic.List<Camera>();
        static int seeingFrame = -1;
        static Camera() { Host.OnReset(() => seeingFrame = -1); }
        internal static bool AnySees(Vector3 point)
        {
            if (seeingFrame != Time.frameCount)
            {
                seeingFrame = Time.frameCount;
                seeing.Clear();
                foreach (var go in Host.LiveObjects())
                {
                    var c = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled) seeing.Add(c);
                }
            }
            foreach (var c in seeing)
            {
                if (!c) continue;
                var v = c.WorldToViewportPoint(point);
                if (v.z >= c.nearClipPlane && v.z <= c.farClipPlane && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) return true;
            }
            return false;
        }

        // Half the view's height and width at one unit of depth (perspective) or in world units (orthographic).
        float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Camera space: x right, y up, z the depth along the view.
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = ToCamera(position);
            float h = HalfHeight, d = orthographic ? 1f : p.z;
            return new Vector3(0.5f + p.x / (d * h * aspect) * 0.5f, 0.5f + p.y / (d * h) * 0.5f, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight, d = orthographic ? 1f : position.z;
            return FromCamera(new Vector3((position.x * 2f - 1f) * h * aspect * d, (position.y * 2f - 1f) * h * d, position.z));
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        // As in Unity, the ray starts on the near clip plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic) return new Ray(origin, transform.forward);
            return new Ray(origin, origin - transform.position);
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class LODGroup : Component
    {
        public bool enabled { get; set; } = true;
    }

    public static class RenderSettings
    {
        static readonly Color defaultFogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color fogColor { get; set; } = defaultFogColor;
        public static float fogDensity { get; set; } = 0.01f;
        static RenderSettings() => Host.OnReset(() => { fogColor = defaultFogColor; fogDensity = 0.01f; });
    }
}
