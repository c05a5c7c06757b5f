// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and behaviours,
// with Unity's life cycle (Awake, OnEnable/OnDisable, Start, Update, Destroy at the end of the frame),
// Instantiate and SendMessage. Written for running the app's scripts outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage (AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public static class Debug
	{
		/// <summary>
		/// Writes to standard error with an "Error: " prefix; Unity's Debug.LogError sends the
		/// message to the Unity console and the player log.
		/// </summary>
		public static void LogError (object message) { Console.Error.WriteLine ("Error: " + message); }
	}

	public class Object
	{
		private static int _nextId;
		internal readonly int instanceId = ++_nextId;
		internal bool destroyed;
		[SerializeField] private string _name = string.Empty;

		public virtual string name { get { return _name; } set { _name = value; } }

		private static bool IsNull (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b)
		{
			if (IsNull (a) || IsNull (b)) {
				return IsNull (a) && IsNull (b);
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull (o); }
		public override bool Equals (object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }
		public override int GetHashCode () { return instanceId; }
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		/// <summary>Takes effect at the end of the frame, as in Unity.</summary>
		public static void Destroy (Object obj)
		{
			if (!IsNull (obj)) {
				EngineHost.ScheduleDestroy (obj);
			}
		}

		public static T Instantiate<T> (T original) where T : Object { return (T)Cloner.Clone (original, null, null); }
		public static Object Instantiate (Object original) { return Cloner.Clone (original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone (original, position, rotation); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone (original, position, rotation); }

		public static T FindObjectOfType<T> () where T : Object { return FindObjectsOfType<T> ().FirstOrDefault (); }

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			List<T> found = new List<T> ();
			foreach (GameObject go in Scene.AllObjects ().Where (g => g.activeInHierarchy)) {
				if (go is T) {
					found.Add ((T)(Object)go);
				}
				found.AddRange (go.components.OfType<T> ());
			}
			return found.ToArray ();
		}
	}

	/// <summary>The scene: the root game objects, in creation order.</summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> roots = new List<GameObject> ();

		internal static IEnumerable<GameObject> AllObjects ()
		{
			foreach (GameObject root in roots.ToArray ()) {
				foreach (GameObject go in root.SelfAndDescendants ()) {
					yield return go;
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		[SerializeField] private bool _activeSelf = true;
		[SerializeField] private string _tag = "Untagged";
		internal bool activeInHierarchyCached = true;
		private Transform _transform;

		public GameObject () : this ("New Game Object") { }

		public GameObject (string name) : this (name, false) { }

		internal GameObject (string name, bool rect)
		{
			this.name = name;
			_transform = rect ? new RectTransform () : new Transform ();
			AttachComponent (_transform);
			Scene.roots.Add (this);
		}

		public GameObject (string name, params Type[] components) : this (name, components.Contains (typeof (RectTransform)))
		{
			foreach (Type t in components) {
				if (t != typeof (RectTransform) && t != typeof (Transform)) {
					AddComponent (t);
				}
			}
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return activeInHierarchyCached && !destroyed; } }
		/// <summary>
		/// Any string is stored here. Unity throws when the tag is not defined in the tag manager,
		/// and also reports an error when CompareTag is given an undefined tag.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }

		public bool CompareTag (string t) { return _tag == t; }

		internal IEnumerable<GameObject> SelfAndDescendants ()
		{
			yield return this;
			foreach (Transform child in _transform.children.ToArray ()) {
				foreach (GameObject go in child.gameObject.SelfAndDescendants ()) {
					yield return go;
				}
			}
		}

		public void SetActive (bool value)
		{
			if (_activeSelf == value) {
				return;
			}
			_activeSelf = value;
			EngineHost.RefreshActive (this);
		}

		internal void AttachComponent (Component c)
		{
			c.gameObjectRef = this;
			components.Add (c);
		}

		internal void ReplaceTransform (Transform t)
		{
			components[components.IndexOf (_transform)] = t;
			t.gameObjectRef = this;
			_transform = t;
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			if (type == typeof (RectTransform)) {
				if (!(_transform is RectTransform)) {
					_transform.ReplaceWith (new RectTransform ());
				}
				return _transform;
			}
			Component c = (Component)Activator.CreateInstance (type, true);
			AttachComponent (c);
			EngineHost.ComponentAdded (c);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
		public Component GetComponent (Type type) { return components.FirstOrDefault (c => type.IsInstanceOfType (c)); }
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }

		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			return SelfAndDescendants ().Where (g => includeInactive || g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToArray ();
		}

		/// <summary>Active objects only; a name, or a path from a root ("A/B").</summary>
		public static GameObject Find (string name)
		{
			if (name.Contains ("/")) {
				string[] parts = name.TrimStart ('/').Split ('/');
				foreach (GameObject root in Scene.roots.Where (r => r.name == parts[0] && r.activeInHierarchy)) {
					Transform t = root.transform.Find (string.Join ("/", parts.Skip (1)));
					if (t != null && t.gameObject.activeInHierarchy) {
						return t.gameObject;
					}
				}
				return null;
			}
			return Scene.AllObjects ().FirstOrDefault (g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { SendMessage (methodName, value, SendMessageOptions.RequireReceiver); }

		/// <summary>Calls the method, public or not, on every behaviour of this object.</summary>
		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour> ().ToArray ()) {
				MethodInfo m = LifeCycle.FindMethod (mb.GetType (), methodName, value);
				if (m != null) {
					received = true;
					ParameterInfo[] ps = m.GetParameters ();
					object[] args = ps.Length == 0 ? null : new object[] { ConvertArgument (value, ps[0].ParameterType) };
					LifeCycle.Invoke (mb, m, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
			}
		}

		private static object ConvertArgument (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value)) {
				return value;
			}
			return Convert.ChangeType (value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef == null ? null : gameObjectRef.transform; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
		public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

		public T GetComponent<T> () { return gameObjectRef.GetComponent<T> (); }
		public Component GetComponent (Type type) { return gameObjectRef.GetComponent (type); }
		public T[] GetComponents<T> () { return gameObjectRef.GetComponents<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return gameObjectRef.GetComponentsInChildren<T> (includeInactive); }
		public bool CompareTag (string t) { return gameObjectRef.CompareTag (t); }
		public void SendMessage (string methodName) { gameObjectRef.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { gameObjectRef.SendMessage (methodName, value); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage (methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				EngineHost.EnabledChanged (this);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		public Coroutine StartCoroutine (IEnumerator routine) { return EngineHost.StartCoroutine (this, routine); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object waitingFor;
		internal float resumeAt;
		internal bool done;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push (routine);
		}
	}

	/// <summary>Finds and calls the message methods (Awake, Start, Update...) by name, public or not.</summary>
	internal static class LifeCycle
	{
		private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo> ();

		internal static MethodInfo Find (Type type, string name)
		{
			MethodInfo m;
			if (!_cache.TryGetValue ((type, name), out m)) {
				for (Type t = type; t != null && t != typeof (MonoBehaviour) && m == null; t = t.BaseType) {
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault (x => x.Name == name && x.GetParameters ().Length == 0);
				}
				_cache[(type, name)] = m;
			}
			return m;
		}

		internal static MethodInfo FindMethod (Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
				MethodInfo[] ms = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where (x => x.Name == name && x.GetParameters ().Length <= 1).ToArray ();
				MethodInfo m = ms.FirstOrDefault (x => x.GetParameters ().Length == (value == null ? 0 : 1)) ?? ms.FirstOrDefault ();
				if (m != null) {
					return m;
				}
			}
			return null;
		}

		internal static object Invoke (MonoBehaviour target, MethodInfo m, object[] args)
		{
			try {
				return m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				return null;
			}
		}

		internal static void Call (MonoBehaviour target, string name)
		{
			MethodInfo m = Find (target.GetType (), name);
			if (m != null) {
				object r = Invoke (target, m, null);
				if (r is IEnumerator) {
					target.StartCoroutine ((IEnumerator)r);
				}
			}
		}
	}
}
