// Stand-in for the Smart Localization package: LanguageManager.Instance holds the texts of one
// language, read from Resources/Localization/<code>.json (a flat {"KEY": "text"} object). It starts
// with the device's language (CurrentUICulture) when that file exists, else English; the host can
// change the language as a device setting would. It is not a scene object, so it outlives resets.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public readonly string languageCode;

		public SmartCultureInfo (string languageCode) { this.languageCode = languageCode; }
	}

	public class LanguageManager
	{
		private const string DefaultLanguage = "en";

		private static LanguageManager _instance;

		private Dictionary<string, string> _texts = new Dictionary<string, string> ();

		private LanguageManager ()
		{
			ChangeLanguage (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
		}

		public static LanguageManager Instance
		{
			get {
				if (_instance == null) {
					_instance = new LanguageManager ();
				}
				return _instance;
			}
		}

		public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

		/// <summary>The text for key in the loaded language; null for an unknown key.</summary>
		public string GetTextValue (string key)
		{
			string text;
			return key != null && _texts.TryGetValue (key, out text) ? text : null;
		}

		/// <summary>
		/// Loads the texts of the language (a two-letter code such as "it"); a language without a
		/// file falls back to English. False when the fallback was used.
		/// </summary>
		public bool ChangeLanguage (string languageCode)
		{
			string code = (languageCode ?? string.Empty).Trim ().ToLowerInvariant ();
			TextAsset asset = code == string.Empty ? null : Resources.Load ("Localization/" + code, typeof (TextAsset)) as TextAsset;
			bool found = asset != null;
			if (!found) {
				code = DefaultLanguage;
				asset = Resources.Load ("Localization/" + code, typeof (TextAsset)) as TextAsset;
			}
			Dictionary<string, string> texts = new Dictionary<string, string> ();
			if (asset != null) {
				using (JsonDocument doc = JsonDocument.Parse (asset.text)) {
					foreach (JsonProperty p in doc.RootElement.EnumerateObject ()) {
						texts[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString () : p.Value.GetRawText ();
					}
				}
			}
			_texts = texts;
			CurrentlyLoadedCulture = new SmartCultureInfo (code);
			return found;
		}
	}
}
