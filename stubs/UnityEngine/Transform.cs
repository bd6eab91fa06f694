// Stand-in for Unity's Transform and RectTransform: local pose, parent chain and world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parent_transform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return parent_transform == null ? localPosition : parent_transform.TransformPoint(localPosition); }
            set { localPosition = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
            set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Transform root { get { return parent_transform == null ? this : parent_transform.root; } }
        public Transform parent { get { return parent_transform; } set { SetParent(value); } }

        public void SetParent(Transform new_parent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parent_transform != null) parent_transform.children.Remove(this);
            parent_transform = new_parent;
            if (new_parent != null) new_parent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            // Moving under an inactive parent deactivates the object, and back under an active one
            // activates it.
            if (!gameObject.in_scene || Engine.loading || destroyed || was == gameObject.activeInHierarchy) return;
            if (was) Engine.Deactivate(gameObject);
            else Engine.Activate(gameObject);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent_transform == null ? local : parent_transform.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parent_transform == null ? p : parent_transform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position, Vector3.up); }
    }

    /// <summary>
    /// Adds nothing to Transform in this stub, where Unity's RectTransform carries anchors, pivot
    /// and size.
    /// </summary>
    public class RectTransform : Transform { }
}
