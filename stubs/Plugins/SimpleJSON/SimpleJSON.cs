// Stand-in for the SimpleJSON package: JSON.Parse builds a tree of JSONNode (objects, arrays,
// strings, numbers, booleans, null) that is read and changed through indexers and conversions, and
// ToString writes it back as compact JSON. A missing key or index, and a JSON null, give a node that
// equals null and converts to a null string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>The tree of the text; null for null, blank or malformed text.</summary>
		public static JSONNode Parse (string text)
		{
			if (text == null || text.Trim () == string.Empty) {
				return null;
			}
			// Malformed text gives null in this stub, unlike SimpleJSON, which throws an Exception
			// for some malformed input such as unbalanced quotation marks.
			try {
				return new JSONParser (text).ParseDocument ();
			} catch (FormatException) {
				return null;
			}
		}
	}

	public abstract class JSONNode : IEnumerable<JSONNode>
	{
		/// <summary>
		/// The text of a string, number or boolean; the JSON text of an object or array; null for a
		/// JSON null or a missing node.
		/// </summary>
		public virtual string Value { get { return IsNull ? null : ToString (); } }
		public virtual int Count { get { return 0; } }
		internal virtual bool IsNull { get { return false; } }

		public virtual JSONNode this[string key]
		{
			get { return JSONNull.Missing; }
			// Setting a key here, or an index below, on a node that is neither an object nor an
			// array throws in this stub, unlike SimpleJSON, whose base JSONNode indexer setters do
			// nothing.
			set { throw new InvalidOperationException ("A " + GetType ().Name + " has no keys."); }
		}

		public virtual JSONNode this[int index]
		{
			get { return JSONNull.Missing; }
			set { throw new InvalidOperationException ("A " + GetType ().Name + " has no elements."); }
		}

		public int AsInt { get { return (int)AsDouble (); } }
		public float AsFloat { get { return (float)AsDouble (); } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		private double AsDouble ()
		{
			double d;
			return Value != null && double.TryParse (Value.Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		public virtual IEnumerator<JSONNode> GetEnumerator () { yield break; }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator (); }

		internal abstract void Write (StringBuilder sb);

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder ();
			Write (sb);
			return sb.ToString ();
		}

		internal static JSONNode OrNull (JSONNode node) { return node == null ? new JSONNull () : node; }

		public static implicit operator string (JSONNode node) { return ReferenceEquals (node, null) ? null : node.Value; }
		public static implicit operator JSONNode (string s) { return s == null ? (JSONNode)new JSONNull () : new JSONString (s); }

		private static bool IsNullLike (object o) { return o == null || (o is JSONNode && ((JSONNode)o).IsNull); }

		public static bool operator == (JSONNode a, object b)
		{
			if (IsNullLike (a) || IsNullLike (b)) {
				return IsNullLike (a) && IsNullLike (b);
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (JSONNode a, object b) { return !(a == b); }
		public override bool Equals (object o) { return this == o; }
		public override int GetHashCode () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this); }
	}

	/// <summary>A JSON null, or (shared, read-only) what a missing key or index gives.</summary>
	public class JSONNull : JSONNode
	{
		internal static readonly JSONNull Missing = new JSONNull ();

		internal override bool IsNull { get { return true; } }
		internal override void Write (StringBuilder sb) { sb.Append ("null"); }
	}

	public class JSONString : JSONNode
	{
		private readonly string _value;

		public JSONString (string value) { _value = value; }

		public override string Value { get { return _value; } }

		internal override void Write (StringBuilder sb)
		{
			sb.Append ('"');
			foreach (char c in _value) {
				switch (c) {
				case '"': sb.Append ("\\\""); break;
				case '\\': sb.Append ("\\\\"); break;
				case '\n': sb.Append ("\\n"); break;
				case '\r': sb.Append ("\\r"); break;
				case '\t': sb.Append ("\\t"); break;
				case '\b': sb.Append ("\\b"); break;
				case '\f': sb.Append ("\\f"); break;
				default:
					if (c < 0x20) {
						sb.Append ("\\u").Append (((int)c).ToString ("x4"));
					} else {
						sb.Append (c);
					}
					break;
				}
			}
			sb.Append ('"');
		}
	}

	/// <summary>A number or a boolean, kept as its JSON text ("12", "-1.5e3", "true").</summary>
	public class JSONLiteral : JSONNode
	{
		private readonly string _text;

		internal JSONLiteral (string text) { _text = text; }

		public override string Value { get { return _text; } }
		internal override void Write (StringBuilder sb) { sb.Append (_text); }
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> _items = new List<JSONNode> ();

		public override int Count { get { return _items.Count; } }

		public void Add (JSONNode node) { _items.Add (OrNull (node)); }

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < _items.Count ? _items[index] : JSONNull.Missing; }
			set {
				if (index >= 0 && index < _items.Count) {
					_items[index] = OrNull (value);
				} else {
					Add (value);
				}
			}
		}

		public override IEnumerator<JSONNode> GetEnumerator () { return _items.GetEnumerator (); }

		internal override void Write (StringBuilder sb)
		{
			sb.Append ('[');
			for (int i = 0; i < _items.Count; i++) {
				if (i > 0) {
					sb.Append (',');
				}
				_items[i].Write (sb);
			}
			sb.Append (']');
		}
	}

	/// <summary>Keys in the order they were added; setting a key replaces its value in place.</summary>
	public class JSONObject : JSONNode
	{
		private readonly List<string> _keys = new List<string> ();
		private readonly Dictionary<string, JSONNode> _values = new Dictionary<string, JSONNode> ();

		public override int Count { get { return _keys.Count; } }

		public override JSONNode this[string key]
		{
			get {
				JSONNode node;
				return key != null && _values.TryGetValue (key, out node) ? node : JSONNull.Missing;
			}
			set {
				if (!_values.ContainsKey (key)) {
					_keys.Add (key);
				}
				_values[key] = OrNull (value);
			}
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < _keys.Count ? _values[_keys[index]] : JSONNull.Missing; }
			set { this[_keys[index]] = value; }
		}

		public override IEnumerator<JSONNode> GetEnumerator ()
		{
			foreach (string key in _keys.ToArray ()) {
				yield return _values[key];
			}
		}

		internal override void Write (StringBuilder sb)
		{
			sb.Append ('{');
			for (int i = 0; i < _keys.Count; i++) {
				if (i > 0) {
					sb.Append (',');
				}
				new JSONString (_keys[i]).Write (sb);
				sb.Append (':');
				_values[_keys[i]].Write (sb);
			}
			sb.Append ('}');
		}
	}

	/// <summary>A strict recursive-descent reader of one JSON value; errors are FormatExceptions.</summary>
	internal class JSONParser
	{
		private readonly string _text;
		private int _pos;

		internal JSONParser (string text) { _text = text; }

		internal JSONNode ParseDocument ()
		{
			JSONNode node = ParseValue ();
			SkipSpace ();
			if (_pos != _text.Length) {
				throw Error ("unexpected text after the value");
			}
			return node;
		}

		private FormatException Error (string what) { return new FormatException ("JSON: " + what + " at " + _pos); }

		private void SkipSpace ()
		{
			while (_pos < _text.Length && char.IsWhiteSpace (_text[_pos])) {
				_pos++;
			}
		}

		private char Peek ()
		{
			SkipSpace ();
			if (_pos >= _text.Length) {
				throw Error ("unexpected end");
			}
			return _text[_pos];
		}

		private void Expect (char c)
		{
			if (Peek () != c) {
				throw Error ("expected '" + c + "'");
			}
			_pos++;
		}

		private JSONNode ParseValue ()
		{
			char c = Peek ();
			if (c == '{') {
				return ParseObject ();
			}
			if (c == '[') {
				return ParseArray ();
			}
			if (c == '"') {
				return new JSONString (ParseString ());
			}
			foreach (string word in new[] { "true", "false", "null" }) {
				if (string.CompareOrdinal (_text, _pos, word, 0, word.Length) == 0) {
					_pos += word.Length;
					return word == "null" ? (JSONNode)new JSONNull () : new JSONLiteral (word);
				}
			}
			return ParseNumber ();
		}

		private JSONObject ParseObject ()
		{
			JSONObject obj = new JSONObject ();
			Expect ('{');
			if (Peek () == '}') {
				_pos++;
				return obj;
			}
			while (true) {
				if (Peek () != '"') {
					throw Error ("expected a key");
				}
				string key = ParseString ();
				Expect (':');
				obj[key] = ParseValue ();
				if (Peek () == ',') {
					_pos++;
					continue;
				}
				Expect ('}');
				return obj;
			}
		}

		private JSONArray ParseArray ()
		{
			JSONArray array = new JSONArray ();
			Expect ('[');
			if (Peek () == ']') {
				_pos++;
				return array;
			}
			while (true) {
				array.Add (ParseValue ());
				if (Peek () == ',') {
					_pos++;
					continue;
				}
				Expect (']');
				return array;
			}
		}

		private string ParseString ()
		{
			StringBuilder sb = new StringBuilder ();
			_pos++;
			while (_pos < _text.Length) {
				char c = _text[_pos++];
				if (c == '"') {
					return sb.ToString ();
				}
				if (c != '\\') {
					sb.Append (c);
					continue;
				}
				if (_pos >= _text.Length) {
					break;
				}
				char e = _text[_pos++];
				switch (e) {
				case '"': case '\\': case '/': sb.Append (e); break;
				case 'n': sb.Append ('\n'); break;
				case 'r': sb.Append ('\r'); break;
				case 't': sb.Append ('\t'); break;
				case 'b': sb.Append ('\b'); break;
				case 'f': sb.Append ('\f'); break;
				case 'u':
					if (_pos + 4 > _text.Length || !_text.Substring (_pos, 4).All (Uri.IsHexDigit)) {
						throw Error ("bad \\u escape");
					}
					sb.Append ((char)int.Parse (_text.Substring (_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					_pos += 4;
					break;
				default:
					throw Error ("bad escape \\" + e);
				}
			}
			throw Error ("unterminated string");
		}

		private JSONLiteral ParseNumber ()
		{
			int start = _pos;
			if (_pos < _text.Length && _text[_pos] == '-') {
				_pos++;
			}
			int digits = SkipDigits ();
			if (_pos < _text.Length && _text[_pos] == '.') {
				_pos++;
				digits = Math.Min (digits, SkipDigits ());
			}
			if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E')) {
				_pos++;
				if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-')) {
					_pos++;
				}
				digits = Math.Min (digits, SkipDigits ());
			}
			if (digits == 0) {
				throw Error ("unexpected character");
			}
			return new JSONLiteral (_text.Substring (start, _pos - start));
		}

		private int SkipDigits ()
		{
			int start = _pos;
			while (_pos < _text.Length && _text[_pos] >= '0' && _text[_pos] <= '9') {
				_pos++;
			}
			return _pos - start;
		}
	}
}
