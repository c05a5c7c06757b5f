// Stand-in for the Unity engine (UnityEngine): Resources (files in a Resources folder beside the
// running assembly), TextAsset, Texture2D (PNG through the BigGustave package), Sprite, PlayerPrefs
// (kept in a file of the data folder), and WWW / WWWForm doing real HTTP requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using BigGustave;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public class Texture2D : Object
	{
		private readonly Color32[] _pixels;

		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color32[width * height];
		}

		public int width { get; private set; }
		public int height { get; private set; }

		/// <summary>Pixels row by row from the bottom, as Unity stores them.</summary>
		public void SetPixel (int x, int y, Color c) { _pixels[y * width + x] = c; }
		/// <summary>
		/// Does nothing in this stub, because SetPixel already writes into the array that
		/// EncodeToPNG reads. In Unity, Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply () { }

		public byte[] EncodeToPNG ()
		{
			PngBuilder builder = PngBuilder.Create (width, height, true);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color32 c = _pixels[(height - 1 - y) * width + x];
					builder.SetPixel (new Pixel (c.r, c.g, c.b, c.a, false), x, y);
				}
			}
			return builder.Save ();
		}

		internal static Texture2D FromPng (byte[] data)
		{
			Png png = Png.Open (data);
			Texture2D t = new Texture2D (png.Width, png.Height);
			for (int y = 0; y < png.Height; y++) {
				for (int x = 0; x < png.Width; x++) {
					Pixel p = png.GetPixel (x, y);
					t._pixels[(png.Height - 1 - y) * png.Width + x] = new Color32 (p.R, p.G, p.B, p.A);
				}
			}
			return t;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object> ();

		private static string Root { get { return Path.Combine (AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T> (string path) where T : Object { return Load (path, typeof (T)) as T; }
		public static Object Load (string path) { return Load (path, typeof (Object)); }

		/// <summary>The file at path (any extension) under Resources, as the type asked; null when absent.</summary>
		public static Object Load (string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object asset;
			if (_loaded.TryGetValue (key, out asset)) {
				return asset;
			}
			string dir = Path.GetDirectoryName (Path.Combine (Root, path));
			if (!Directory.Exists (dir)) {
				return null;
			}
			string file = Directory.GetFiles (dir, Path.GetFileName (path) + ".*").OrderBy (f => f).FirstOrDefault ();
			if (file == null) {
				return null;
			}
			bool image = file.EndsWith (".png", StringComparison.OrdinalIgnoreCase);
			// A png asked for as Object comes back here as a Sprite. Unity's untyped Load gives
			// the Texture2D, which is the main asset of an image.
			if (type == typeof (Sprite) || type == typeof (Texture2D) || (type == typeof (Object) && image)) {
				if (!image) {
					return null;
				}
				Texture2D texture = Texture2D.FromPng (File.ReadAllBytes (file));
				texture.name = Path.GetFileName (path);
				asset = type == typeof (Texture2D) ? (Object)texture : Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			} else if (type == typeof (TextAsset) || type == typeof (Object)) {
				byte[] bytes = File.ReadAllBytes (file);
				asset = new TextAsset { text = Encoding.UTF8.GetString (bytes), bytes = bytes, name = Path.GetFileName (path) };
			} else {
				return null;
			}
			_loaded[key] = asset;
			return asset;
		}
	}

	/// <summary>Kept in a JSON file of the data folder, written at every change.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;

		private static string FilePath { get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); } }

		private static Dictionary<string, string> Values
		{
			get {
				if (_values == null) {
					_values = File.Exists (FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (FilePath)) : new Dictionary<string, string> ();
				}
				return _values;
			}
		}

		internal static void Reload () { _values = null; }

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static string GetString (string key) { return GetString (key, string.Empty); }
		public static string GetString (string key, string defaultValue) { string v; return Values.TryGetValue (key, out v) ? v : defaultValue; }
		/// <summary>
		/// The int is parsed from the stored string, so a value set with SetString to 5 reads back
		/// here as 5. Unity keeps ints and strings apart and returns the default.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0) { int v; return int.TryParse (GetString (key, null), out v) ? v : defaultValue; }
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }

		public static void SetString (string key, string value)
		{
			Values[key] = value;
			Save ();
		}

		public static void DeleteKey (string key)
		{
			Values.Remove (key);
			Save ();
		}

		public static void DeleteAll ()
		{
			Values.Clear ();
			Save ();
		}

		public static void Save ()
		{
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllText (FilePath, JsonSerializer.Serialize (Values));
		}
	}

	/// <summary>A multipart/form-data body, as a browser would send it.</summary>
	public class WWWForm
	{
		/// <summary>
		/// Every form in this stub is multipart/form-data. Unity's WWWForm sends
		/// application/x-www-form-urlencoded until binary data is added.
		/// </summary>
		private readonly string _boundary = "----UnityFormBoundary" + Guid.NewGuid ().ToString ("N");
		private readonly MemoryStream _body = new MemoryStream ();

		public void AddField (string fieldName, string value)
		{
			Write ("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n");
			Write (value ?? string.Empty);
			Write ("\r\n");
		}

		public void AddField (string fieldName, int value) { AddField (fieldName, value.ToString (System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData (string fieldName, byte[] contents, string fileName, string mimeType)
		{
			Write ("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + mimeType + "\r\n\r\n");
			_body.Write (contents, 0, contents.Length);
			Write ("\r\n");
		}

		public Hashtable headers
		{
			get {
				Hashtable h = new Hashtable ();
				h["Content-Type"] = "multipart/form-data; boundary=\"" + _boundary + "\"";
				return h;
			}
		}

		public byte[] data
		{
			get {
				byte[] end = Encoding.UTF8.GetBytes ("--" + _boundary + "--\r\n");
				return _body.ToArray ().Concat (end).ToArray ();
			}
		}

		private void Write (string s)
		{
			byte[] b = Encoding.UTF8.GetBytes (s);
			_body.Write (b, 0, b.Length);
		}
	}

	/// <summary>A real HTTP request (POST when there is a body); a coroutine yielding it waits for the answer.</summary>
	public class WWW : YieldInstruction, IDisposable
	{
		private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };
		private readonly System.Threading.Tasks.Task _task;

		public WWW (string url) : this (url, null, null) { }

		public WWW (string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent (postData);
			}
			if (headers != null) {
				foreach (KeyValuePair<string, string> h in headers) {
					if (request.Content != null && h.Key.StartsWith ("Content-", StringComparison.OrdinalIgnoreCase)) {
						request.Content.Headers.TryAddWithoutValidation (h.Key, h.Value);
					} else {
						request.Headers.TryAddWithoutValidation (h.Key, h.Value);
					}
				}
			}
			_task = Send (request);
		}

		private async System.Threading.Tasks.Task Send (HttpRequestMessage request)
		{
			try {
				using (HttpResponseMessage response = await _client.SendAsync (request).ConfigureAwait (false)) {
					bytes = await response.Content.ReadAsByteArrayAsync ().ConfigureAwait (false);
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
				bytes = new byte[0];
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return _task.IsCompleted; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString (bytes); } }

		internal void WaitForAnswer () { _task.Wait (); }

		public void Dispose () { }
	}
}
