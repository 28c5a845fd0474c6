// Stand-in for the game engine (UnityEngine): the transform hierarchy (parents, children in
// sibling order, local and world placement) and the UI's RectTransform with anchors, pivot and size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Placement is stored only as local position, rotation and scale, and every world value is
    /// recomputed on each read by walking up _parent, with lossyScale a plain componentwise product
    /// of the scales. The links are kept in pairs, _parent here and _children on the parent;
    /// SetParentSilently updates both before SetParent lets Engine.ParentChanged run the callbacks.
    /// A RectTransform derives its rect from the parent's rect size times its anchor spread, plus
    /// sizeDelta, placed around the pivot, and anchoredPosition is localPosition measured from the
    /// point between the anchors that the pivot picks in the parent's rect.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        /// <summary>A direct child by name, or a path of names below this transform.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t._parent : t._children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>Moves this transform under p as its last child; OnTransformParentChanged runs on
        /// this object and its children, and OnEnable/OnDisable where the activity changes.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (Transform t = p; t != null; t = t._parent) if (t == this) return;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentSilently(p, worldPositionStays);
            Engine.ParentChanged(this, wasActive);
        }

        internal void SetParentSilently(Transform p, bool worldPositionStays)
        {
            Vector3 worldPos = position; Quaternion worldRot = rotation; Vector3 worldScale = lossyScale;
            SceneManagement.Scene oldScene = gameObject.scene;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this); else gameObject._scene = oldScene;
            if (worldPositionStays)
            {
                position = worldPos; rotation = worldRot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x != 0 ? worldScale.x / ps.x : 0, ps.y != 0 ? worldScale.y / ps.y : 0, ps.z != 0 ? worldScale.z / ps.z : 0);
            }
        }

        public int GetSiblingIndex() { return _parent == null ? Engine.RootIndex(this) : _parent._children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while the engine reorders it among its
            // scene's root objects.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { Keep(() => _anchorMin = value); } }
        public Vector2 anchorMax { get { return _anchorMax; } set { Keep(() => _anchorMax = value); } }
        public Vector2 pivot { get { return _pivot; } set { Keep(() => _pivot = value); } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        // changing anchors or pivot keeps the anchored position, as the engine does
        private void Keep(Action change) { Vector2 a = anchoredPosition; change(); anchoredPosition = a; }

        private Vector2 ParentSize { get { var p = _parent as RectTransform; return p != null ? p.rect.size : Vector2.zero; } }

        private Vector2 AnchorReference
        {
            get
            {
                var p = _parent as RectTransform;
                if (p == null) return Vector2.zero;
                Rect pr = p.rect;
                Vector2 anchor = new Vector2(Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
                return pr.position + Vector2.Scale(pr.size, anchor);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentSize;
            Vector2 sd = _sizeDelta;
            float span = i == 0 ? parentSize.x * (_anchorMax.x - _anchorMin.x) : parentSize.y * (_anchorMax.y - _anchorMin.y);
            if (i == 0) sd.x = size - span; else sd.y = size - span;
            sizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
