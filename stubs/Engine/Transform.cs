// Stand-in for Unity's engine (UnityEngine): Transform and RectTransform, the hierarchy in sibling
// order. Positions are kept as plain values (parent offset and scale, no rotation maths); nothing
// is drawn. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        internal override void ResetForClone(GameObject go)
        {
            base.ResetForClone(go);
            parentT = null;
            children = new List<Transform>();
        }
        internal virtual void CopyFrom(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localRotation = src.localRotation;
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }
        public Transform root
        {
            get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            // On an object marked grows, an index past the end adds placeholder children until
            // that index exists, unlike Unity, which throws for any out-of-range index.
            if (gameObject.grows)
                while (children.Count <= index) StandIns.Host.Placeholder(typeof(GameObject), gameObject.fillDepth).transform.SetParent(this, false);
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 world = position;
            bool wasLive = gameObject.Live;
            if (parentT != null) parentT.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else GameObject.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            bool live = gameObject.Live;
            if (!wasLive && live) gameObject.ActivateTree();
            else if (wasLive && !live) gameObject.DeactivateTree();
        }
        public int GetSiblingIndex() { return parentT == null ? GameObject.roots.IndexOf(gameObject) : parentT.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub, unlike Unity, which reorders root
            // objects within the scene.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 lossyScale
        {
            get { Vector3 s = localScale; for (Transform t = parentT; t != null; t = t.parentT) s = Vector3.Scale(s, t.localScale); return s; }
        }
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set
            {
                if (parentT == null) { localPosition = value; return; }
                Vector3 s = parentT.lossyScale, d = value - parentT.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            // This assigns the local rotation even under a parent, unlike Unity, where this setter
            // sets the world rotation.
            set { localRotation = value; }
        }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    }

    /// <summary>Every GameObject here carries a RectTransform, so UI code and plain code both find
    /// the transform they expect.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
                offsetMin = r.offsetMin; offsetMax = r.offsetMax;
            }
        }
    }
}
