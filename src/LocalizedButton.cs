/*
 * Sets a button's Text child from label: a key with a non-blank localized value goes to its
 * SmartLocalizedText, and otherwise label is shown as literal text. It runs in edit mode, and
 * Update calls Start again while not playing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LocalizedButton : MonoBehaviour
{
	public string label = "Button";

	// Use this for initialization
	void Start ()
	{
		GameObject labelGameObject = transform.Find ("Text").gameObject;

		if (labelGameObject != null) {
			Text labelText = labelGameObject.GetComponent<Text> ();

			if (labelText != null) {
				SmartLocalizedText localizedText = labelGameObject.GetComponent<SmartLocalizedText> ();
				string localizedTextValue = SmartLocalization.LanguageManager.Instance.GetTextValue (label);
				if (localizedTextValue != null && localizedTextValue.Trim () != string.Empty) {
					if (localizedText != null) {
						localizedText.key = label;
					}
				} else {
					labelText.text = label;
					if (localizedText != null) {
						localizedText.key = string.Empty;
					}
				}
			}
		}
	}

	void Update ()
	{
		if (!Application.isPlaying) {
			Start ();
		}
	}
}
