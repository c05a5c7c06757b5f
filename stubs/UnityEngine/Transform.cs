// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, with local and world
// position, rotation and scale composed through the parents, and the RectTransform anchors,
// anchoredPosition, sizeDelta and offsets kept consistent as Unity does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal readonly List<Transform> children = new List<Transform> ();
		[SerializeField] private Vector3 _localPosition = Vector3.zero;
		[SerializeField] private Quaternion _localRotation = Quaternion.identity;
		[SerializeField] private Vector3 _localScale = Vector3.one;

		public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return parentRef == null ? localPosition : parentRef.TransformPoint (localPosition); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint (value); }
		}

		public Quaternion rotation
		{
			get { return parentRef == null ? _localRotation : parentRef.rotation * _localRotation; }
			set { _localRotation = parentRef == null ? value : Quaternion.Inverse (parentRef.rotation) * value; }
		}

		public Vector3 lossyScale { get { return parentRef == null ? _localScale : Vector3.Scale (parentRef.lossyScale, _localScale); } }

		public Vector3 TransformPoint (Vector3 p)
		{
			Vector3 r = _localRotation * Vector3.Scale (_localScale, p) + localPosition;
			return parentRef == null ? r : parentRef.TransformPoint (r);
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 r = (parentRef == null ? p : parentRef.InverseTransformPoint (p)) - localPosition;
			r = Quaternion.Inverse (_localRotation) * r;
			return new Vector3 (r.x / _localScale.x, r.y / _localScale.y, r.z / _localScale.z);
		}

		/// <summary>Setting the parent keeps the world position, as Unity does.</summary>
		public Transform parent { get { return parentRef; } set { SetParent (value, true); } }
		public int childCount { get { return children.Count; } }

		public void SetParent (Transform p) { SetParent (p, true); }

		public void SetParent (Transform p, bool worldPositionStays)
		{
			if (p == parentRef) {
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if (parentRef != null) {
				parentRef.children.Remove (this);
			} else {
				Scene.roots.Remove (gameObject);
			}
			parentRef = p;
			if (p != null) {
				p.children.Add (this);
			} else {
				Scene.roots.Add (gameObject);
			}
			// Only world position and rotation are restored here, and localScale is left
			// unchanged. Unity's SetParent with worldPositionStays also adjusts localScale so that
			// the world scale stays the same.
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
			}
			EngineHost.RefreshActive (gameObject);
		}

		/// <summary>
		/// An index out of range throws the List indexer's ArgumentOutOfRangeException here,
		/// whereas Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild (int index) { return children[index]; }
		/// <summary>Direct children by name, inactive ones too; a path ("A/B") walks down.</summary>
		public Transform Find (string name)
		{
			Transform current = this;
			foreach (string part in name.Split ('/')) {
				current = current.children.FirstOrDefault (c => !c.destroyed && c.gameObject.name == part);
				if (current == null) {
					return null;
				}
			}
			return current;
		}

		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }

		internal virtual void CopyFrom (Transform source)
		{
			_localPosition = source._localPosition;
			_localRotation = source._localRotation;
			_localScale = source._localScale;
		}

		/// <summary>Puts another Transform (a RectTransform) in this one's place, keeping the hierarchy.</summary>
		internal void ReplaceWith (Transform other)
		{
			other.CopyFrom (this);
			other.parentRef = parentRef;
			if (parentRef != null) {
				parentRef.children[parentRef.children.IndexOf (this)] = other;
			}
			foreach (Transform c in children) {
				c.parentRef = other;
				other.children.Add (c);
			}
			children.Clear ();
			gameObject.ReplaceTransform (other);
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 _anchorMin = new Vector2 (0.5f, 0.5f);
		[SerializeField] private Vector2 _anchorMax = new Vector2 (0.5f, 0.5f);
		[SerializeField] private Vector2 _pivot = new Vector2 (0.5f, 0.5f);
		[SerializeField] private Vector2 _anchoredPosition = Vector2.zero;
		[SerializeField] private Vector2 _sizeDelta = new Vector2 (100, 100);
		[SerializeField] private float _z;

		public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
		public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }
		public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

		/// <summary>Lower-left corner relative to the lower-left anchor.</summary>
		public Vector2 offsetMin
		{
			get { return _anchoredPosition - Vector2.Scale (_sizeDelta, _pivot); }
			set {
				Vector2 max = offsetMax;
				_sizeDelta = max - value;
				_anchoredPosition = value + Vector2.Scale (_sizeDelta, _pivot);
			}
		}

		/// <summary>Upper-right corner relative to the upper-right anchor.</summary>
		public Vector2 offsetMax
		{
			get { return _anchoredPosition + Vector2.Scale (_sizeDelta, Vector2.one - _pivot); }
			set {
				Vector2 min = offsetMin;
				_sizeDelta = value - min;
				_anchoredPosition = min + Vector2.Scale (_sizeDelta, _pivot);
			}
		}

		/// <summary>The rectangle in local space, relative to the pivot.</summary>
		public Rect rect
		{
			get {
				Vector2 size = _sizeDelta;
				RectTransform p = parentRef as RectTransform;
				if (p != null) {
					size += Vector2.Scale (p.rect.size, _anchorMax - _anchorMin);
				}
				return new Rect (-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		private Vector2 AnchorReference ()
		{
			RectTransform p = parentRef as RectTransform;
			if (p == null) {
				return Vector2.zero;
			}
			Rect pr = p.rect;
			Vector2 anchor = _anchorMin + Vector2.Scale (_anchorMax - _anchorMin, _pivot);
			return pr.min + Vector2.Scale (pr.size, anchor);
		}

		public override Vector3 localPosition
		{
			get {
				if (!(parentRef is RectTransform)) {
					return base.localPosition;
				}
				Vector2 p = AnchorReference () + _anchoredPosition;
				return new Vector3 (p.x, p.y, _z);
			}
			set {
				if (!(parentRef is RectTransform)) {
					base.localPosition = value;
					return;
				}
				_anchoredPosition = new Vector2 (value.x, value.y) - AnchorReference ();
				_z = value.z;
			}
		}

		internal override void CopyFrom (Transform source)
		{
			base.CopyFrom (source);
			RectTransform r = source as RectTransform;
			if (r != null) {
				_anchorMin = r._anchorMin;
				_anchorMax = r._anchorMax;
				_pivot = r._pivot;
				_anchoredPosition = r._anchoredPosition;
				_sizeDelta = r._sizeDelta;
				_z = r._z;
			}
		}
	}
}
