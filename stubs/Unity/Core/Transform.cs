// Stand-in for the Unity engine: Transform (local pose, parent chain, children, world pose from parents) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        /// <summary>
        /// This property is read-only in this stub, unlike Unity, where localEulerAngles can also
        /// be set.
        /// </summary>
        public Vector3 localEulerAngles => localRotationValue.eulerAngles;

        public Vector3 position
        {
            get => parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        /// <summary>
        /// This property is read-only here, while Unity's Transform.eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentValue == null ? Vector3.one : parentValue.lossyScale;
                return Mul(s, localScaleValue);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        private static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Mul(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
        // ---- hierarchy ----

        public Transform parent => parentValue;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null) t = t.parentValue;
                return t;
            }
        }


        /// <summary>Children in order; a copy, so the loop may destroy or move them.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// This stub has only the two-argument form, while Unity also has SetParent(Transform),
        /// which behaves like passing true to keep the world pose.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            for (Transform t = p; t != null; t = t.parentValue)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Detach();
            parentValue = p;
            if (p != null) p.children.Add(this);
            else PlayerLoop.AddRoot(gameObject);
            if (p != null && p.gameObject.isAsset) Cloner.MarkAsset(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScaleValue = Div(scale, parentValue == null ? Vector3.one : parentValue.lossyScale);
            }
            PlayerLoop.Refresh(gameObject);
        }

        /// <summary>Leaves the parent (or the scene's root list) without any lifecycle call.</summary>
        internal void Detach()
        {
            if (parentValue != null) parentValue.children.Remove(this);
            else PlayerLoop.RemoveRoot(gameObject);
            parentValue = null;
        }

        private List<Transform> Siblings => parentValue != null ? parentValue.children : PlayerLoop.RootTransforms;


        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            if (!list.Remove(this)) return;
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Puts a RectTransform in this Transform's place (AddComponent&lt;RectTransform&gt;).</summary>
        internal RectTransform ReplaceWithRect()
        {
            var rt = new RectTransform { gameObjectValue = gameObjectValue };
            rt.CopyPose(this);
            rt.parentValue = parentValue;
            List<Transform> list = Siblings;
            int i = list.IndexOf(this);
            if (i >= 0) list[i] = rt;
            rt.children.AddRange(children);
            foreach (Transform c in children) c.parentValue = rt;
            children.Clear();
            gameObjectValue.components[0] = rt;
            return rt;
        }

        internal virtual void CopyPose(Transform from)
        {
            localPositionValue = from.localPositionValue;
            localRotationValue = from.localRotationValue;
            localScaleValue = from.localScaleValue;
        }
    }

    /// <summary>UI transform: the rectangle's size (state only, no layout).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        internal override void CopyPose(Transform from)
        {
            base.CopyPose(from);
            if (from is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
