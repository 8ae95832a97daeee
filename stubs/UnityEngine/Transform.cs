// Part of the stand-in for the Unity engine: Transform and RectTransform (hierarchy, local/world space, UI rects).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		internal virtual Vector3 LP { get { return lp; } set { lp = value; } }
		public Vector3 localPosition { get { return LP; } set { LP = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Quaternion rotation
		{
			get { return (object)_parent == null ? lr : _parent.rotation * lr; }
			set { lr = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return (object)_parent == null ? LP : _parent.TransformPoint(LP); }
			set { LP = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		/// <summary>
		/// Here the scale is multiplied axis by axis with the parents' scales and their rotations
		/// are ignored, whereas Unity derives lossyScale from the world matrix, so rotated parents
		/// with uneven scale give other values.
		/// </summary>
		public Vector3 lossyScale { get { return (object)_parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); } }
		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) throw new Exception("Transform child out of bounds");
			return children[index];
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lr * Vector3.Scale(ls, p) + LP;
			return (object)_parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(lr) * (p - LP);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Alive();
			if ((object)parent == (object)_parent) return;
			for (Transform t = parent; (object)t != null; t = t._parent)
				if (t == this) { Debug.LogError("SetParent: cannot parent " + name + " under itself"); return; }
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = _go.activeInHierarchy;
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if ((object)parent != null) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (_go.activeInHierarchy != was) Engine.ActiveChanged(_go, !was);
		}

		public int GetSiblingIndex() { return (object)_parent == null ? Engine.Roots().IndexOf(_go) : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, whereas Unity's SetSiblingIndex also
			// reorders root objects in the scene.
			if ((object)_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Math.Max(0, Math.Min(index, _parent.children.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null, true); }

		internal void CopyLocal(Transform src)
		{
			lp = src.lp; lr = src.lr; ls = src.ls;
			if (this is RectTransform d && src is RectTransform s) { d.aMin = s.aMin; d.aMax = s.aMax; d.sd = s.sd; d.pv = s.pv; }
		}

		// AddComponent<RectTransform> on an object with a plain Transform swaps the Transform.
		internal void ReplaceWith(Transform t)
		{
			t._go = _go; t.lp = lp; t.lr = lr; t.ls = ls; t._parent = _parent;
			if ((object)_parent != null) _parent.children[_parent.children.IndexOf(this)] = t;
			foreach (Transform c in children) { c._parent = t; t.children.Add(c); }
			_go.components[0] = t; _go._transform = t;
			destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), sd = new Vector2(100, 100), pv = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get { return sd; } set { sd = value; } }
		public Vector2 pivot { get { return pv; } set { pv = value; } }

		// anchoredPosition is what is stored (lp.x/lp.y); localPosition adds the anchor reference point in the parent rect.
		public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
		internal override Vector3 LP
		{
			get { Vector2 a = AnchorRef(); return new Vector3(lp.x + a.x, lp.y + a.y, lp.z); }
			set { Vector2 a = AnchorRef(); lp = new Vector3(value.x - a.x, value.y - a.y, value.z); }
		}
		Vector2 ParentSize() { return _parent is RectTransform p ? p.rect.size : Vector2.zero; }
		Vector2 AnchorRef()
		{
			if (!(_parent is RectTransform p)) return Vector2.zero;
			Rect r = p.rect;
			Vector2 a = aMin + Vector2.Scale(aMax - aMin, pv);
			return new Vector2(r.x + a.x * r.width, r.y + a.y * r.height);
		}
		public Rect rect
		{
			get { Vector2 s = sd + Vector2.Scale(aMax - aMin, ParentSize()); return new Rect(-pv.x * s.x, -pv.y * s.y, s.x, s.y); }
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sd, pv); }
			set { Vector2 o = value - offsetMin; sd -= o; anchoredPosition += Vector2.Scale(o, Vector2.one - pv); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sd, Vector2.one - pv); }
			set { Vector2 o = value - offsetMax; sd += o; anchoredPosition += Vector2.Scale(o, pv); }
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 s = sd;
			s[i] = size - ParentSize()[i] * (aMax[i] - aMin[i]);
			sd = s;
		}
	}
}
