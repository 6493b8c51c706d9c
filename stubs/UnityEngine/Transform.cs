// Stand-in for Unity: Transform and RectTransform, local values with world values through the
// parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent => parentT;
        public Transform root => parentT is null ? this : parentT.root;

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        internal Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT is null ? q : parentT.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentT is null ? p : parentT.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.Affine(v => localRotation * Vector3.Scale(localScale, v), localPosition);
                return parentT is null ? local : parentT.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                var inverse = Quaternion.Inverse(localRotation);
                var local = Matrix4x4.Affine(v => Vector3.Divide(inverse * v, localScale), Vector3.Divide(inverse * -localPosition, localScale));
                return parentT is null ? local : local * parentT.worldToLocalMatrix;
            }
        }

        // Keeps the world position, rotation and scale, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            Link(p);
            position = pos;
            rotation = rot;
            localScale = p is null ? scale : Vector3.Divide(scale, p.lossyScale);
            if (was != go.activeInHierarchy)
                Player.Activated(go, !was);
        }

        internal void Link(Transform p)
        {
            if (parentT is null) Player.roots.Remove(go);
            else parentT.children.Remove(this);
            parentT = p;
            if (p is null) Player.roots.Add(go);
            else p.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Taken as the full size, whereas in Unity sizeDelta equals the size only when the anchors
        /// meet at one point.
        /// </summary>
        public Vector2 sizeDelta;

        /// <summary>
        /// Reads and writes localPosition's x and y directly, whereas Unity measures the anchored
        /// position from the anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // Centred on the pivot.
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
