// Stand-in for the Unity engine (UnityEngine): the frame loop that Unity runs (life cycle,
// coroutines, destroys, layout), Time, Input, Application, Screen and SystemInfo, and the host API
// with which a console program or a test plays the part of Unity and of the device's user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's attribute, this one takes a single type and cannot be repeated on a class,
	/// because AllowMultiple is left false. A class can therefore require only one component here.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;

		public RequireComponent (Type type) { this.type = type; }
	}

	/// <summary>
	/// What Unity does around the scripts: frames of 1/60 s, input from the host, the data folder and
	/// the platform. Not part of Unity's API.
	/// </summary>
	public static class EngineHost
	{
		public const float FrameTime = 1f / 60f;

		private static readonly List<Coroutine> _coroutines = new List<Coroutine> ();
		private static readonly List<Object> _toDestroy = new List<Object> ();
		private static readonly List<string> _openedUrls = new List<string> ();

		internal static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		internal static string dataPath = Path.Combine (Path.GetTempPath (), "unity-stand-in");

		/// <summary>Raised by Reset, so stand-ins that keep static state can drop it.</summary>
		public static event Action SceneReset;

		public static IList<string> OpenedUrls { get { return _openedUrls.AsReadOnly (); } }
		public static string LastOpenedUrl { get { return _openedUrls.LastOrDefault (); } }

		public static void SetPlatform (RuntimePlatform p) { platform = p; }

		public static void SetDataPath (string path)
		{
			dataPath = path;
			Directory.CreateDirectory (path);
			PlayerPrefs.Reload ();
		}

		public static void SetScreenSize (int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>Destroys the whole scene and starts time, input and opened URLs anew.</summary>
		public static void Reset ()
		{
			foreach (GameObject root in Scene.roots.ToArray ()) {
				if (root.activeSelf) {
					root.SetActive (false);
				}
				DestroyNow (root);
			}
			Scene.roots.Clear ();
			_coroutines.Clear ();
			_toDestroy.Clear ();
			_openedUrls.Clear ();
			Time.time = 0;
			Time.frameCount = 0;
			Input.Clear ();
			UI.Selectable.ClearSelection ();
			PlayerPrefs.Reload ();
			if (SceneReset != null) {
				SceneReset ();
			}
		}

		public static void Run (float seconds)
		{
			int frames = (int)Math.Round (seconds / FrameTime);
			for (int i = 0; i < frames; i++) {
				Frame ();
			}
		}

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, layout, end of frame, destroys.</summary>
		public static void Frame ()
		{
			Time.frameCount++;
			Time.time += FrameTime;
			MonoBehaviour[] behaviours = ActiveBehaviours ();
			foreach (MonoBehaviour mb in behaviours) {
				if (!mb.started && mb.isActiveAndEnabled) {
					mb.started = true;
					LifeCycle.Call (mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) {
					LifeCycle.Call (mb, "Update");
				}
			}
			RunCoroutines (false);
			foreach (MonoBehaviour mb in ActiveBehaviours ()) {
				if (mb.started) {
					LifeCycle.Call (mb, "LateUpdate");
				}
			}
			UI.LayoutGroup.LayoutAll ();
			RunCoroutines (true);
			foreach (Object o in _toDestroy.ToArray ()) {
				DestroyNow (o);
			}
			_toDestroy.Clear ();
			Input.EndFrame ();
		}

		public static void MouseDown (float x, float y) { Input.Press (new Vector3 (x, y, 0)); }
		public static void MouseMove (float x, float y) { Input.mousePosition = new Vector3 (x, y, 0); }
		public static void MouseUp (float x, float y) { Input.Release (new Vector3 (x, y, 0)); }

		/// <summary>The key goes down on the next frame and up on the one after.</summary>
		public static void PressKey (KeyCode key)
		{
			Input.keysDown.Add (key);
			Frame ();
			Input.keysUp.Add (key);
		}

		internal static void AddOpenedUrl (string url) { _openedUrls.Add (url); }

		private static MonoBehaviour[] ActiveBehaviours ()
		{
			return Scene.AllObjects ().Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ())
				.Where (m => m.enabled).OrderBy (m => m.instanceId).ToArray ();
		}

		internal static void ComponentAdded (Component c)
		{
			foreach (RequireComponent req in c.GetType ().GetCustomAttributes (typeof (RequireComponent), true)) {
				if (req.type == typeof (RectTransform)) {
					c.gameObject.AddComponent<RectTransform> ();
				} else if (c.gameObject.GetComponent (req.type) == null) {
					c.gameObject.AddComponent (req.type);
				}
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.gameObject.activeInHierarchy) {
				Awaken (mb);
			}
		}

		private static void Awaken (MonoBehaviour mb)
		{
			if (!mb.awoken) {
				mb.awoken = true;
				LifeCycle.Call (mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed) {
				mb.onEnableCalled = true;
				LifeCycle.Call (mb, "OnEnable");
			}
		}

		private static void Disable (MonoBehaviour mb)
		{
			if (mb.onEnableCalled) {
				mb.onEnableCalled = false;
				LifeCycle.Call (mb, "OnDisable");
			}
		}

		internal static void EnabledChanged (Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy) {
				return;
			}
			if (mb.enabled) {
				Awaken (mb);
			} else {
				Disable (mb);
			}
		}

		/// <summary>Recomputes active-in-hierarchy below go, calling OnEnable/OnDisable where it changed.</summary>
		internal static void RefreshActive (GameObject go)
		{
			Transform p = go.transform.parentRef;
			bool parentActive = p == null || p.gameObject.activeInHierarchyCached;
			Refresh (go, parentActive);
		}

		private static void Refresh (GameObject go, bool parentActive)
		{
			bool now = parentActive && go.activeSelf;
			bool was = go.activeInHierarchyCached;
			go.activeInHierarchyCached = now;
			if (now != was) {
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour> ().ToArray ()) {
					if (now) {
						Awaken (mb);
					} else {
						Disable (mb);
					}
				}
				if (!now) {
					_coroutines.RemoveAll (c => c.owner.gameObject == go);
				}
			}
			foreach (Transform child in go.transform.children.ToArray ()) {
				Refresh (child.gameObject, now);
			}
		}

		internal static void ScheduleDestroy (Object o)
		{
			if (!_toDestroy.Contains (o)) {
				_toDestroy.Add (o);
			}
		}

		internal static void DestroyNow (Object o)
		{
			if (o.destroyed) {
				return;
			}
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = (Component)o;
				if (c is MonoBehaviour) {
					Disable ((MonoBehaviour)c);
					LifeCycle.Call ((MonoBehaviour)c, "OnDestroy");
					_coroutines.RemoveAll (x => x.owner == c);
				}
				c.gameObject.components.Remove (c);
				c.destroyed = true;
				return;
			}
			foreach (GameObject g in go.SelfAndDescendants ().Reverse ().ToArray ()) {
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour> ()) {
					if (g.activeInHierarchy) {
						Disable (mb);
					}
					if (mb.awoken) {
						LifeCycle.Call (mb, "OnDestroy");
					}
					mb.destroyed = true;
				}
				foreach (Component c in g.components) {
					c.destroyed = true;
				}
				g.destroyed = true;
			}
			_coroutines.RemoveAll (c => c.owner.destroyed);
			Transform parent = go.transform.parentRef;
			if (parent != null) {
				parent.children.Remove (go.transform);
			} else {
				Scene.roots.Remove (go);
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine (owner, routine);
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			Step (c);
			if (!c.done) {
				_coroutines.Add (c);
			}
			return c;
		}

		private static void RunCoroutines (bool endOfFrame)
		{
			foreach (Coroutine c in _coroutines.ToArray ()) {
				if (c.done || !_coroutines.Contains (c) || (c.waitingFor is WaitForEndOfFrame) != endOfFrame) {
					continue;
				}
				if (c.waitingFor is WaitForSeconds && Time.time < c.resumeAt) {
					continue;
				}
				if (c.waitingFor is Coroutine && !((Coroutine)c.waitingFor).done) {
					continue;
				}
				// A coroutine that yields a WWW blocks the whole frame until the answer arrives.
				// Unity keeps running frames and resumes the coroutine once the download is done.
				WWW www = c.waitingFor as WWW;
				if (www != null) {
					www.WaitForAnswer ();
				}
				Step (c);
				if (c.done) {
					_coroutines.Remove (c);
				}
			}
		}

		/// <summary>Runs the coroutine up to its next yield; a yielded IEnumerator runs nested.</summary>
		private static void Step (Coroutine c)
		{
			while (c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek ();
				if (!top.MoveNext ()) {
					c.stack.Pop ();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					c.stack.Push ((IEnumerator)y);
					continue;
				}
				c.waitingFor = y;
				if (y is WaitForSeconds) {
					c.resumeAt = Time.time + ((WaitForSeconds)y).seconds - FrameTime / 2;
				}
				return;
			}
			c.done = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Every frame lasts exactly FrameTime, so Time.time stays about frameCount / 60. Unity's
		/// deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return EngineHost.FrameTime; } }
	}

	/// <summary>
	/// Holds only a few keys, numbered from 0 in order. Unity's KeyCode has many more keys and
	/// other values (Backspace is 8, A is 97), so casts to or from int differ.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0, Mouse1
	}

	/// <summary>The mouse (one finger on a device) and keys, as the host gave them for this frame.</summary>
	public static class Input
	{
		private static bool _held, _down, _up;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode> ();

		public static Vector3 mousePosition { get; internal set; }

		/// <summary>
		/// Only button 0 is modelled, so buttons 1 and 2 always give false here. Unity reports them
		/// as well.
		/// </summary>
		public static bool GetMouseButtonDown (int button) { return button == 0 && _down; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && _up; }
		public static bool GetMouseButton (int button) { return button == 0 && (_held || _up); }
		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return keysUp.Contains (key); }

		internal static void Press (Vector3 p)
		{
			mousePosition = p;
			_held = _down = true;
		}

		internal static void Release (Vector3 p)
		{
			mousePosition = p;
			_held = false;
			_up = true;
		}

		internal static void EndFrame ()
		{
			_down = _up = false;
			keysDown.Clear ();
			keysUp.Clear ();
		}

		internal static void Clear ()
		{
			EndFrame ();
			_held = false;
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Has fewer members than Unity's RuntimePlatform and numbers them from 0 in order, so their
	/// int values differ from Unity's.
	/// </summary>
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.platform; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return EngineHost.dataPath; } }

		/// <summary>There is no browser: the URL is printed and kept for the host.</summary>
		public static void OpenURL (string url)
		{
			Console.WriteLine ("OpenURL: " + url);
			EngineHost.AddOpenedUrl (url);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}

	public static class SystemInfo
	{
		/// <summary>One identifier per data folder, made on first use and kept in that folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get {
				Directory.CreateDirectory (EngineHost.dataPath);
				string file = Path.Combine (EngineHost.dataPath, "device-id");
				if (!File.Exists (file)) {
					File.WriteAllText (file, Guid.NewGuid ().ToString ("N"));
				}
				return File.ReadAllText (file).Trim ();
			}
		}
	}
}
