// Stand-in for UnityEngine.Camera (headless; not Unity's code): its settings and a real projection between world and
// screen (the camera looks along its transform's forward; the screen is Screen.width x Screen.height pixels). It renders
// nothing; its active texture is the target texture it was given.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// The enabled camera tagged "MainCamera", else the first enabled camera; null when there is none.
        public static Camera main
        {
            get
            {
                var cams = EngineHost.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToList();
                return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        /// What the camera renders into while it is active: its target texture (null for the screen).
        public RenderTexture activeTexture => isActiveAndEnabled ? targetTexture : null;

        /// Half the view's height and width at the given depth in front of the camera.
        Vector2 HalfView(float depth)
        {
            float h = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        /// The world point at screen pixels (x, y), z world units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var half = HalfView(position.z);
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * half.x, (position.y / pixelHeight * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// The ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
