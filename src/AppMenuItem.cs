/*
 * Builds a menu row from inspector fields. It shows the icon sprite, or hides the Icon child when
 * none is set, fills in the label, and shows or hides the separator. Because it runs in edit mode
 * and Update calls Start again while not playing, edits appear in the editor at once.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AppMenuItem : MonoBehaviour
{

	public Sprite icon;
	public string label = "Menu item";
	public bool showSeparator = true;

	/// <summary>
	/// The label's left offset while the icon is visible; without an icon, the label takes the
	/// icon's left position instead.
	/// </summary>
	private float labelXPositionWithIcon = 330f;

	// Use this for initialization
	void Start ()
	{
		GameObject iconGameObject = transform.Find ("Icon").gameObject;
		if (iconGameObject != null) {
			iconGameObject.SetActive (true);

			if (icon != null) {
				Image image = iconGameObject.GetComponent<Image> ();
				if (image != null) {
					image.sprite = icon;
				}
			} else {
				iconGameObject.SetActive (false);
			}
		}

		GameObject labelGameObject = transform.Find ("Label").gameObject;
		if (labelGameObject != null) {
			Text labelText = labelGameObject.GetComponent<Text> ();
			if (labelText != null) {
				SmartLocalizedText localizedText = labelGameObject.GetComponent<SmartLocalizedText> ();
				// If label is a key with a non-blank localized value, the SmartLocalizedText gets
				// that key. Otherwise label is shown as literal text and the key is cleared.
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

			if (iconGameObject != null) {
				RectTransform labelRectTransform = labelGameObject.GetComponent<RectTransform> ();
				RectTransform iconRectTransform = iconGameObject.GetComponent<RectTransform> ();

				if (labelRectTransform != null && iconRectTransform != null) {
					if (!iconGameObject.activeSelf) {
						Utility.SetLeft (labelRectTransform, Utility.GetLeft (iconRectTransform));
					} else {
						Utility.SetLeft (labelRectTransform, labelXPositionWithIcon);
					}
				}
			}
		}

		GameObject separator = transform.Find ("Separator").gameObject;
		if (separator != null) {
			separator.SetActive (showSeparator);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!Application.isPlaying) {
			Start ();
		}
	}
}
