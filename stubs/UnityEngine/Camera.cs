// Stand-in for Unity's Camera and Screen: a perspective projection over a fixed 1920 x 1080 screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    // The screen stays 1920 x 1080: SetResolution only records the request (Unity's render
    // scale), so screen points, the UI and the projection keep one coordinate space.
    public static class Screen
    {
        internal static Resolution requested = new Resolution { width = 1920, height = 1080 };
        internal static bool requestedFullScreen = true;

        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static float dpi = 160f;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            requested = new Resolution { width = width, height = height };
            requestedFullScreen = fullscreen;
        }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        internal override void AttachTo(GameObject go)
        {
            base.AttachTo(go);
            cameras.Add(this);
        }

        // The first active and enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (Camera c in cameras)
                {
                    if (c.gameObject.tag == "MainCamera" && c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        float TanHalfFov
        {
            get { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        static float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // Screen pixels (origin bottom left) to a ray from the near plane; +Z is forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = TanHalfFov;
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * t * Aspect, ny * t, 1f);
            Quaternion rot = transform.rotation;
            Vector3 origin = transform.position + rot * (local * nearClipPlane);
            return new Ray(origin, rot * local);
        }

        // World point to screen pixels; z is the depth along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float depth = Mathf.Abs(z) < 1e-6f ? 1e-6f : z;
            float t = TanHalfFov;
            float nx = local.x / (depth * t * Aspect);
            float ny = local.y / (depth * t);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, z);
        }
    }
}
