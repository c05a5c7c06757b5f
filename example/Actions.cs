// The user's actions on the app, one a line (tap, type, drag, scroll, click, track, lose, key,
// wait, show), performed on the scene through the engine stand-in's host API. Used by Program on
// standard input and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Actions
{
	/// <summary>
	/// Numbers are parsed and printed with the invariant culture, so "0.5" reads and prints the
	/// same whatever the machine's regional settings.
	/// </summary>
	private static readonly CultureInfo _inv = CultureInfo.InvariantCulture;

	/// <summary>An action that can't be performed: printed as a one-line error.</summary>
	private class ActionException : Exception
	{
		public ActionException (string message) : base (message) { }
	}

	/// <summary>
	/// The first active object, in scene order, whose name is NAME or whose path ends with NAME
	/// ("Coupon/ScrollRect"; "/Canvas/X" from a root); "NAME#N" is the N-th match. Null when none.
	/// </summary>
	public static GameObject Find (string name)
	{
		// A trailing "#N" picks the N-th match: "Coupon/ScrollRect#2" searches for
		// "Coupon/ScrollRect" and returns the second match found. "#0" never counts down to zero,
		// so it returns null.
		int index = 1;
		Match m = Regex.Match (name, @"^(.*)#(\d+)$");
		if (m.Success) {
			name = m.Groups[1].Value;
			index = int.Parse (m.Groups[2].Value, _inv);
		}
		// The leading slash is checked before trimming and is then stripped, so "/Canvas/X"
		// becomes the path Canvas, X, with the added rule that Canvas must have no parent.
		bool rooted = name.StartsWith ("/", StringComparison.Ordinal);
		string[] path = name.Trim ().TrimStart ('/').Split ('/');
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform> ()) {
			if (Matches (t, path, rooted) && --index == 0) {
				return t.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Walks from t up through its parents, comparing each name with the path from its last segment
	/// to its first. Running out of parents before the path ends means no match, so path Coupon,
	/// ScrollRect matches any ScrollRect whose parent is Coupon, at any depth.
	/// </summary>
	private static bool Matches (Transform t, string[] path, bool rooted)
	{
		for (int i = path.Length - 1; i >= 0; i--, t = t.parent) {
			if (t == null || t.name != path[i]) {
				return false;
			}
		}
		// For a rooted path the walk must also have ended above a root, so the first segment names
		// a scene root.
		return !rooted || t == null;
	}

	/// <summary>Performs one action and returns what it prints (empty for most; lines joined by \n).</summary>
	public static string Run (string line)
	{
		// Blank lines and lines starting with # are comments: they return nothing and run no
		// frames.
		line = line.Trim ();
		if (line.Length == 0 || line.StartsWith ("#", StringComparison.Ordinal)) {
			return string.Empty;
		}
		// The verb is everything before the first space and the rest, trimmed, is the argument, so
		// "type Input Nome = Ada" gives verb "type" and argument "Input Nome = Ada".
		int space = line.IndexOf (' ');
		string verb = space < 0 ? line : line.Substring (0, space);
		string arg = space < 0 ? string.Empty : line.Substring (space + 1).Trim ();
		string output;
		try {
			output = Perform (verb, arg);
		} catch (ActionException e) {
			return "error: " + e.Message;
		}
		// Every action except wait and show is followed by EngineHost.Run (2). wait already runs
		// the engine for its own amount, and show only reads the scene.
		if (verb != "wait" && verb != "show") {
			EngineHost.Run (2);
		}
		return output;
	}

	private static string Perform (string verb, string arg)
	{
		switch (verb) {
		case "tap":
			Tap (Need (arg));
			return string.Empty;
		case "type":
			// The receiver Need<InputField> (Left (arg)) is evaluated before Right (arg), so a
			// missing "=" is reported by Left first. The text is assigned directly, not typed key
			// by key.
			Need<InputField> (Left (arg)).text = Right (arg);
			return string.Empty;
		case "scroll":
			Need<ScrollRect> (Left (arg)).Drag (new Vector2 (0, Number (Right (arg))));
			return string.Empty;
		case "drag":
			// Takes four or five numbers. Without a fifth, the drag lasts 0.25 seconds.
			float[] d = Numbers (arg, 4, 5, "drag X1 Y1 X2 Y2 [S]");
			Drag (d[0], d[1], d[2], d[3], d.Length > 4 ? d[4] : 0.25f);
			return string.Empty;
		case "click":
			float[] c = Numbers (arg, 2, 2, "click X Y");
			EngineHost.MouseDown (c[0], c[1]);
			EngineHost.Frame ();
			EngineHost.MouseUp (c[0], c[1]);
			EngineHost.Frame ();
			return string.Empty;
		case "track":
		case "lose":
			Cube (Need (arg)).enabled = verb == "track";
			return string.Empty;
		case "key":
			KeyCode key;
			// Enum.TryParse ignores case and also accepts numeric strings, so IsDefined is needed
			// to reject a number that names no KeyCode.
			if (!Enum.TryParse (arg, true, out key) || !Enum.IsDefined (typeof (KeyCode), key)) {
				throw new ActionException ("unknown key " + arg);
			}
			EngineHost.PressKey (key);
			EngineHost.Frame ();
			return string.Empty;
		case "wait":
			EngineHost.Run (Number (arg));
			return string.Empty;
		case "show":
			List<string> lines = new List<string> ();
			Show (Need (arg).transform, 0, lines);
			return string.Join ("\n", lines);
		default:
			throw new ActionException ("unknown action " + verb);
		}
	}

	private static void Tap (GameObject go)
	{
		// An enabled Button takes the tap before any Toggle. The click event is built with no
		// event system and goes straight to the component's OnPointerClick.
		Button button = go.GetComponents<Button> ().FirstOrDefault (b => b.enabled);
		if (button != null) {
			button.OnPointerClick (new PointerEventData (null));
			return;
		}
		Toggle toggle = go.GetComponents<Toggle> ().FirstOrDefault (t => t.enabled);
		if (toggle == null) {
			throw new ActionException ("no enabled Button or Toggle on " + go.name);
		}
		toggle.OnPointerClick (new PointerEventData (null));
	}

	/// <summary>Down, one move a frame along the line for S seconds, up: quick is a swipe, slow a pan.</summary>
	private static void Drag (float x1, float y1, float x2, float y2, float seconds)
	{
		EngineHost.MouseDown (x1, y1);
		EngineHost.Frame ();
		// At least one move is made: seconds divided by the frame time, rounded. With a 1/60 s
		// frame time the default 0.25 s gives 15 moves, and 0 s gives 1.
		int frames = Math.Max (1, (int)Math.Round (seconds / EngineHost.FrameTime));
		for (int i = 1; i <= frames; i++) {
			// t runs from 1/frames up to exactly 1, so the last move lands on (x2, y2) before the
			// button is released there.
			float t = (float)i / frames;
			EngineHost.MouseMove (x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
			EngineHost.Frame ();
		}
		EngineHost.MouseUp (x2, y2);
		EngineHost.Frame ();
	}

	/// <summary>The renderer of the image target's "Cube" child, which the AR tracker shows or hides.</summary>
	private static MeshRenderer Cube (GameObject target)
	{
		Transform cube = target.transform.Find ("Cube");
		// A direct child named Cube is used whenever there is one, and if it has no MeshRenderer
		// the error is thrown. Only when there is no such child are all descendants, inactive ones
		// too, searched.
		MeshRenderer renderer = cube != null ? cube.GetComponent<MeshRenderer> ()
			: target.GetComponentsInChildren<MeshRenderer> (true).FirstOrDefault (r => r.name == "Cube");
		if (renderer == null) {
			throw new ActionException ("no Cube with a MeshRenderer under " + target.name);
		}
		return renderer;
	}

	private static void Show (Transform t, int depth, List<string> lines)
	{
		// The named object prints at depth 0, and each active descendant is indented two spaces
		// per level.
		lines.Add (new string (' ', depth * 2) + Describe (t.gameObject));
		foreach (Transform child in t) {
			if (child.gameObject != null && child.gameObject.activeInHierarchy) {
				Show (child, depth + 1, lines);
			}
		}
	}

	private static string Describe (GameObject go)
	{
		StringBuilder s = new StringBuilder (go.name);
		Text text = go.GetComponent<Text> ();
		if (text != null) {
			s.Append (" \"").Append (Escape (text.text)).Append ('"');
		}
		InputField input = go.GetComponent<InputField> ();
		if (input != null) {
			s.Append (" input=\"").Append (Escape (input.text)).Append ('"');
		}
		Toggle toggle = go.GetComponent<Toggle> ();
		if (toggle != null) {
			s.Append (toggle.isOn ? " on" : " off");
		}
		Image image = go.GetComponent<Image> ();
		if (image != null) {
			Color32 c = image.color;
			s.Append (" sprite=").Append (image.sprite != null ? image.sprite.name : "none");
			// Color32 holds bytes, so the colour prints as eight hex digits for r, g, b and a:
			// opaque white is #ffffffff.
			s.AppendFormat (" color=#{0:x2}{1:x2}{2:x2}{3:x2}", c.r, c.g, c.b, c.a);
		}
		CanvasGroup group = go.GetComponent<CanvasGroup> ();
		if (group != null) {
			s.Append (" alpha=").Append (group.alpha.ToString ("0.00", _inv));
		}
		// UI objects print their anchored position plus world x and y. Other objects print world
		// x, y and z.
		RectTransform rect = go.transform as RectTransform;
		Vector3 world = go.transform.position;
		if (rect != null) {
			s.Append (" anchored=(").Append (F (rect.anchoredPosition.x)).Append (", ").Append (F (rect.anchoredPosition.y)).Append (')');
			s.Append (" world=(").Append (F (world.x)).Append (", ").Append (F (world.y)).Append (')');
		} else {
			s.Append (" world=(").Append (F (world.x)).Append (", ").Append (F (world.y)).Append (", ").Append (F (world.z)).Append (')');
		}
		return s.ToString ();
	}

	/// <summary>
	/// Rounds to two places and drops trailing zeros, so 1.50 prints "1.5". Adding 0.0 turns a
	/// negative zero, such as -0.001 after rounding, into 0, so "-0" is never printed.
	/// </summary>
	private static string F (float v) { return (Math.Round (v, 2) + 0.0).ToString ("0.##", _inv); }

	/// <summary>
	/// Backslashes are escaped first so that the backslashes added for quotes and newlines are not
	/// doubled. A null text prints as empty.
	/// </summary>
	private static string Escape (string s) { return (s ?? string.Empty).Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\n", "\\n"); }

	private static GameObject Need (string name)
	{
		GameObject go = name.Length == 0 ? null : Find (name);
		if (go == null) {
			throw new ActionException ("no active object " + name);
		}
		return go;
	}

	private static T Need<T> (string name) where T : Component
	{
		T c = Need (name).GetComponent<T> ();
		if (c == null) {
			throw new ActionException ("no " + typeof (T).Name + " on " + name);
		}
		return c;
	}

	/// <summary>"NAME = VALUE": the name, and the value without the space after "=".</summary>
	private static string Left (string arg)
	{
		int eq = arg.IndexOf ('=');
		if (eq < 0) {
			throw new ActionException ("expected NAME = VALUE");
		}
		return arg.Substring (0, eq).Trim ();
	}

	private static string Right (string arg)
	{
		// Only one space after "=" is dropped, so "Input Nome =  Ada" sets " Ada" and "Input Nome
		// =" sets an empty text.
		string value = arg.Substring (arg.IndexOf ('=') + 1);
		return value.StartsWith (" ", StringComparison.Ordinal) ? value.Substring (1) : value;
	}

	private static float Number (string s)
	{
		float v;
		if (!float.TryParse (s.Trim (), NumberStyles.Float, _inv, out v)) {
			throw new ActionException ("not a number: " + s);
		}
		return v;
	}

	private static float[] Numbers (string arg, int min, int max, string usage)
	{
		// Repeated spaces are ignored. The count is checked before any part is parsed, so a wrong
		// count gives the usage line rather than a number error.
		string[] parts = arg.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < min || parts.Length > max) {
			throw new ActionException ("usage: " + usage);
		}
		return parts.Select (Number).ToArray ();
	}
}
