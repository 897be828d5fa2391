// Stand-in of the Unity engine (UnityEngine): Camera, with Unity's projection maths (left-handed, looking down +z of its transform). Renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? fixedAspect;

        public float fieldOfView { get; set; } = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float near { get; set; } = 0.3f;
        public float far { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        // The screen's width / height unless the game sets its own.
        public float aspect
        {
            get { return fixedAspect ?? (Screen.height > 0 ? Screen.width / (float)Screen.height : 1f); }
            set { fixedAspect = value; }
        }

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in allCameras) if (c.tag == "MainCamera") return c;
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // The enabled cameras on active objects, by depth.
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = o as Camera;
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                }
                var sorted = new List<Camera>(list);
                sorted.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : list.IndexOf(a).CompareTo(list.IndexOf(b)));
                return sorted.ToArray();
            }
        }

        // Half extents of the view at distance z along the view direction.
        void HalfExtents(float z, out float hw, out float hh)
        {
            hh = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0) * z;
            hw = hh * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float hw, hh;
            HalfExtents(orthographic ? 1f : local.z, out hw, out hh);
            return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float hw, hh;
            HalfExtents(position.z, out hw, out hh);
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            // Here the viewport always spans the whole screen, so ScreenToViewportPoint assumes
            // the same. Unity maps through the camera's pixelRect, which gives the same results
            // only when the camera's rect is the full screen.
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // From the near plane, away from the eye (perspective) or along the view direction (orthographic).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, near));
            Vector3 dir = orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, dir);
        }
    }
}
