// Stand-in for UnityEngine's Camera: projection maths on a 1280x720 screen; Render fills the target with the background.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;

        /// <summary>The first enabled camera (of an active object) tagged MainCamera, else the first camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = UnityEngine.Object.FindObjectsOfType<Camera>();
                foreach (Camera c in all)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return all.Length > 0 ? all[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var l = new System.Collections.Generic.List<Camera>();
                foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy) l.Add(c);
                return l.ToArray();
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // half sizes of the view at distance 1 (perspective) or in world units (orthographic)
        void HalfView(out float hw, out float hh)
        {
            if (orthographic) hh = orthographicSize;
            else hh = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            hw = hh * aspect;
        }

        /// <summary>Viewport (0..1 from the bottom left) x, y and the distance along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float hw, hh;
            HalfView(out hw, out hh);
            float nx, ny;
            if (orthographic) { nx = l.x / hw; ny = l.y / hh; }
            else
            {
                float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
                nx = l.x / (z * hw); ny = l.y / (z * hh);
            }
            return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hw, hh;
            HalfView(out hw, out hh);
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            Vector3 l = orthographic ? new Vector3(nx * hw, ny * hh, v.z) : new Vector3(nx * hw * v.z, ny * hh * v.z, v.z);
            return transform.position + transform.rotation * l;
        }

        /// <summary>Screen pixels (from the bottom left) x, y and the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(s));
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);

        /// <summary>Nothing is drawn: the target texture (if any) is filled with the background colour.</summary>
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}
