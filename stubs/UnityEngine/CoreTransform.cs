// Stand-in for the Unity engine (Transform: hierarchy and translation; rotation stored only) — not the engine; see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// World position here is only the sum of the ancestors' local positions, so rotation and scale
    /// never affect position, TransformPoint or Translate, unlike Unity's Transform.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 TransformPoint(Vector3 point) { return position + point; }

        public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }

        public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform parent)
        {
            Vector3 worldPosition = position;
            Link(parent);
            position = worldPosition;
            Host.Refresh(gameObject);
        }

        internal void Link(Transform parent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
        }
    }
}
