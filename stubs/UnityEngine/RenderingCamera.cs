// Stand-in for UnityEngine's Camera: projection maths on a 1280x720 screen; Render fills the target with the background.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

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

        /// <summary>Screen pixels (from the bottom left) x, y and the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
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
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float hw, hh;
            HalfView(out hw, out hh);
            float nx = s.x / pixelWidth * 2f - 1f, ny = s.y / pixelHeight * 2f - 1f;
            Vector3 l = orthographic ? new Vector3(nx * hw, ny * hh, s.z) : new Vector3(nx * hw * s.z, ny * hh * s.z, s.z);
            return transform.position + transform.rotation * l;
        }

        /// <summary>Nothing is drawn: the target texture (if any) is filled with the background colour.</summary>
        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}
