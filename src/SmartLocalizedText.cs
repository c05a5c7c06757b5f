using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Shows on its Text the localized text of key. A key set later (AppMenuItem and LocalizedButton set
/// or clear it at their Start) is shown on the next frame; an empty key leaves the text as it is.
/// </summary>
public class SmartLocalizedText : MonoBehaviour
{
	public string key = string.Empty;

	private string _shownKey;

	void Start ()
	{
		ShowText ();
	}

	void Update ()
	{
		if (key != _shownKey) {
			ShowText ();
		}
	}

	private void ShowText ()
	{
		_shownKey = key;
		Text text = GetComponent<Text> ();
		if (text != null && key != null && key.Trim () != string.Empty) {
			string value = LanguageManager.Instance.GetTextValue (key);
			if (value != null) {
				text.text = value;
			}
		}
	}
}
