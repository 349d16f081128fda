// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not in the project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum Space { World, Self }

	/// Position, rotation and scale in a hierarchy of parents and children.
	public class Transform : Component, IEnumerable {
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		protected Transform() { }

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) {
			if (index < 0 || index >= mChildren.Count) throw new UnityException("Transform child out of bounds");
			return mChildren[index];
		}
		/// <summary>
		/// Enumerates a copy of the children taken at the call, so reparenting children inside a
		/// foreach skips none, unlike Unity, where the loop walks the live list.
		/// </summary>
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		public bool hasChanged { get; set; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == mParent) return;
			if (p != null && (p == this || p.IsChildOf(this))) { Debug.LogError("Can't set the parent of '" + name + "' to itself or a child of it."); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			mParent?.mChildren.Remove(this);
			mParent = null;
			if (p != null) SetParentRaw(p);
			else { GameObject.sAll.Remove(gameObject); GameObject.sAll.Add(gameObject); } // a new root comes last among its scene's roots
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = mParent != null ? mParent.lossyScale : Vector3.one;
				mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			gameObject.RefreshActive(false);
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		/// Hangs this under p (last child) with no other change.
		internal void SetParentRaw(Transform p) {
			mParent = p;
			p.mChildren.Add(this);
			gameObject.SetSceneTree(p.gameObject.mScene);
		}
		internal virtual void CopyLocal(Transform src) {
			mLocalPosition = src.mLocalPosition;
			mLocalRotation = src.mLocalRotation;
			mLocalScale = src.mLocalScale;
		}

		public bool IsChildOf(Transform p) {
			for (var t = this; t != null; t = t.mParent) if (t == p) return true;
			return false;
		}
		/// A child by name, or by a path of names ("a/b").
		public Transform Find(string n) {
			Transform t = this;
			foreach (var part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.mChildren.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string n) { return Find(n); }
		public void DetachChildren() { foreach (var c in mChildren.ToArray()) c.SetParent(null, true); }

		public int GetSiblingIndex() { return mParent != null ? mParent.mChildren.IndexOf(this) : Roots().IndexOf(this); }
		public void SetSiblingIndex(int index) {
			if (mParent != null) {
				var list = mParent.mChildren;
				list.Remove(this);
				list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
			} else {
				var roots = Roots();
				roots.Remove(this);
				GameObject.sAll.Remove(gameObject);
				if (index < roots.Count) GameObject.sAll.Insert(GameObject.sAll.IndexOf(roots[Math.Max(0, index)].gameObject), gameObject);
				else GameObject.sAll.Add(gameObject);
			}
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		List<Transform> Roots() { return GameObject.sAll.Where(g => g.transform.mParent == null && g.mScene == gameObject.mScene).Select(g => g.transform).ToList(); }

		internal virtual Vector3 GetLocalPosition() { return mLocalPosition; }
		internal virtual void SetLocalPosition(Vector3 v) { mLocalPosition = v; }
		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); hasChanged = true; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		/// From this transform's local space to world space.
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 v = mParent == null ? p : mParent.InverseTransformPoint(p);
			v = Quaternion.Inverse(mLocalRotation) * (v - localPosition);
			return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
		public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 euler, Space relativeTo = Space.Self) {
			var q = Quaternion.Euler(euler);
			if (relativeTo == Space.Self) localRotation = mLocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) localRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	/// A Transform for UI: a rectangle placed by anchors in its parent's rectangle.
	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }
		public enum Edge { Left, Right, Top, Bottom }

		Vector2 mAnchorMin = new Vector2(0.5f, 0.5f), mAnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 mAnchoredPosition, mSizeDelta = new Vector2(100, 100), mPivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
		public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
		public Vector2 anchoredPosition { get { return mAnchoredPosition; } set { mAnchoredPosition = value; } }
		public Vector3 anchoredPosition3D {
			get { return new Vector3(mAnchoredPosition.x, mAnchoredPosition.y, mLocalPosition.z); }
			set { mAnchoredPosition = value; mLocalPosition.z = value.z; }
		}
		public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
		/// Moving the pivot keeps anchoredPosition, so the rectangle moves.
		public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
		public Vector2 offsetMin {
			get { return mAnchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
			set { SetOffsets(value, offsetMax); }
		}
		public Vector2 offsetMax {
			get { return mAnchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
			set { SetOffsets(offsetMin, value); }
		}
		void SetOffsets(Vector2 min, Vector2 max) {
			mSizeDelta = max - min;
			mAnchoredPosition = min + Vector2.Scale(mPivot, mSizeDelta);
		}

		Rect ParentRect() { return mParent is RectTransform p ? p.rect : new Rect(); }
		/// The point of the parent's rectangle that anchoredPosition counts from.
		Vector2 AnchorReference() {
			Rect p = ParentRect();
			Vector2 min = p.min + Vector2.Scale(mAnchorMin, p.size), max = p.min + Vector2.Scale(mAnchorMax, p.size);
			return min + Vector2.Scale(mPivot, max - min);
		}
		/// The rectangle in local space: the anchors' span in the parent plus sizeDelta, around the pivot.
		public Rect rect {
			get {
				Vector2 size = Vector2.Scale(ParentRect().size, mAnchorMax - mAnchorMin) + mSizeDelta;
				return new Rect(-mPivot.x * size.x, -mPivot.y * size.y, size.x, size.y);
			}
		}
		internal override Vector3 GetLocalPosition() { Vector2 p = AnchorReference() + mAnchoredPosition; return new Vector3(p.x, p.y, mLocalPosition.z); }
		internal override void SetLocalPosition(Vector3 v) { mAnchoredPosition = (Vector2)v - AnchorReference(); mLocalPosition.z = v.z; }
		internal override void CopyLocal(Transform src) {
			base.CopyLocal(src);
			if (src is RectTransform r) {
				mAnchorMin = r.mAnchorMin; mAnchorMax = r.mAnchorMax; mAnchoredPosition = r.mAnchoredPosition; mSizeDelta = r.mSizeDelta; mPivot = r.mPivot;
			} else {
				mAnchoredPosition = src.mLocalPosition;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			int i = (int)axis;
			Vector2 span = Vector2.Scale(ParentRect().size, mAnchorMax - mAnchorMin);
			var s = mSizeDelta;
			s[i] = size - span[i];
			mSizeDelta = s;
		}
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) {
			int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1 : 0;
			var amin = mAnchorMin; amin[i] = anchor; mAnchorMin = amin;
			var amax = mAnchorMax; amax[i] = anchor; mAnchorMax = amax;
			var s = mSizeDelta; s[i] = size; mSizeDelta = s;
			var p = mAnchoredPosition; p[i] = end ? -inset - size * (1 - mPivot[i]) : inset + size * mPivot[i]; mAnchoredPosition = p;
		}
		public void GetLocalCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void GetWorldCorners(Vector3[] corners) {
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
		/// <summary>
		/// Does nothing here, since rect and the local position are worked out from the anchors on
		/// each read; Unity uses it to recompute its cached rectangle data.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}

	public class UnityException : Exception {
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
