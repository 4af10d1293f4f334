// Stand-in for Unity's Camera and Screen (UnityEngine): Camera.main and an orthographic screen/world mapping over Screen.width x height.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The screen size stays 720 x 1280 unless the host sets it, unlike Unity, which reports
        /// the real window size.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        public Camera() { s_All.Add(this); }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        bool Usable => !m_Destroyed && m_Enabled && !m_GameObject.m_Prefab && m_GameObject.activeInHierarchy;

        // The first usable camera tagged MainCamera, else the first usable camera.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                Camera first = null;
                foreach (Camera c in s_All)
                {
                    if (c.m_GameObject == null || !c.Usable) continue;
                    if (c.m_GameObject.CompareTag("MainCamera")) return c;
                    first ??= c;
                }
                // With no usable camera tagged MainCamera the stub still returns the first usable
                // camera, where Unity's Camera.main gives null.
                return first;
            }
        }

        Vector3 HalfExtents => new Vector3(orthographicSize * aspect, orthographicSize, 1f);

        /// <summary>
        /// Every camera maps as orthographic in this stub, whereas Unity uses a perspective
        /// projection unless the camera is set to orthographic.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 h = HalfExtents;
            Vector3 local = new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            Vector3 h = HalfExtents;
            return new Vector3((local.x / h.x + 1f) * 0.5f, (local.y / h.y + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s) =>
            new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);

        internal static void Reset() => s_All.Clear();
    }
}
