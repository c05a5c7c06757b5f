// Stand-in for the Unity engine (UnityEngine): a perspective Camera, rays and raycasts against the
// BoxColliders of active objects, renderers, the Animator (an on/off switch: there is no animation
// player), CanvasGroup and RectOffset.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint (float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		[SerializeField] private bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		public static bool Raycast (Ray ray, out RaycastHit hit) { return Raycast (ray, out hit, float.PositiveInfinity); }

		/// <summary>The nearest enabled BoxCollider of an active object along the ray.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit ();
			float best = maxDistance;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider> ().Where (b => b.enabled)) {
				float d;
				if (HitBox (box, ray, out d) && d <= best) {
					best = d;
					hit.collider = box;
					hit.distance = d;
					hit.point = ray.GetPoint (d);
				}
			}
			return hit.collider != null;
		}

		private static bool HitBox (BoxCollider box, Ray ray, out float distance)
		{
			Vector3 o = box.transform.InverseTransformPoint (ray.origin) - box.center;
			Vector3 d = box.transform.InverseTransformPoint (ray.origin + ray.direction) - box.center - o;
			// With tMin starting at 0, a ray whose origin lies inside a box hits it at distance 0.
			// Unity's Physics.Raycast does not report colliders that contain the ray's origin.
			float tMin = 0f, tMax = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
			distance = 0f;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (ds[i]) < 1e-9f) {
					if (os[i] < -half[i] || os[i] > half[i]) {
						return false;
					}
					continue;
				}
				float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
				tMin = Math.Max (tMin, Math.Min (t1, t2));
				tMax = Math.Min (tMax, Math.Max (t1, t2));
				if (tMin > tMax) {
					return false;
				}
			}
			distance = tMin;
			return true;
		}
	}

	/// <summary>A perspective camera looking along its forward axis, covering the whole screen.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get {
				Camera[] cameras = Object.FindObjectsOfType<Camera> ().Where (c => c.enabled).ToArray ();
				// When no enabled camera is tagged MainCamera, this falls back to the first
				// enabled camera. Unity's Camera.main returns null in that case.
				return cameras.FirstOrDefault (c => c.CompareTag ("MainCamera")) ?? cameras.FirstOrDefault ();
			}
		}

		private float TanHalf { get { return (float)Math.Tan (fieldOfView * Math.PI / 360.0); } }
		private float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay (Vector3 p)
		{
			float nx = (p.x / Screen.width) * 2f - 1f;
			float ny = (p.y / Screen.height) * 2f - 1f;
			Vector3 local = new Vector3 (nx * TanHalf * Aspect, ny * TanHalf, 1f);
			return new Ray (transform.position, transform.rotation * local);
		}

		/// <summary>Screen pixels (x, y) and the depth in front of the camera (z).</summary>
		public Vector3 WorldToScreenPoint (Vector3 world)
		{
			Vector3 local = Quaternion.Inverse (transform.rotation) * (world - transform.position);
			float nx = local.x / (local.z * TanHalf * Aspect);
			float ny = local.y / (local.z * TanHalf);
			return new Vector3 ((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, local.z);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] private bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class MeshRenderer : Renderer { }

	/// <summary>An on/off switch; the host plays the clips and sends their events.</summary>
	public class Animator : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset () { }

		public RectOffset (int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
