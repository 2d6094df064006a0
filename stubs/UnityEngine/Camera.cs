// Stand-in for the Unity engine (Camera: orthographic, looking along +z, no rotation) — not the engine; see README.md.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Stored only: the view is always orthographic.</summary>
        public bool orthographic { get; set; } = true;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera on an active scene object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.All)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        /// <summary>The view is 2 * orthographicSize high, Screen.width / Screen.height as wide, centred on the camera.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3 center = transform.position;
            Vector3 origin = new Vector3(
                center.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                center.y + (position.y / Screen.height * 2f - 1f) * halfHeight,
                center.z);
            return new Ray(origin);
        }
    }
}
