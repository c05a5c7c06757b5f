using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers on stretched RectTransforms: left = offsetMin.x, right = -offsetMax.x, top = -offsetMax.y.
/// GetTop and GetBottom both measure downward, so GetTop() - GetBottom() is the sum of the top and
/// bottom insets.
/// </summary>
public static class Utility
{
	public static void SetLeft (RectTransform rt, float left)
	{
		rt.offsetMin = new Vector2 (left, rt.offsetMin.y);
	}

	public static void SetRight (RectTransform rt, float right)
	{
		rt.offsetMax = new Vector2 (-right, rt.offsetMax.y);
	}

	public static void SetTop (RectTransform rt, float top)
	{
		rt.offsetMax = new Vector2 (rt.offsetMax.x, -top);
	}

	public static float GetLeft (RectTransform rt)
	{
		return rt.offsetMin.x;
	}

	public static float GetTop (this RectTransform rt)
	{
		return -rt.offsetMax.y;
	}

	public static float GetBottom (this RectTransform rt)
	{
		return -rt.offsetMin.y;
	}

	/// <summary>
	/// "d5dc21" (no '#'), or eight digits with alpha last.
	/// </summary>
	public static Color HexToColor (string hex)
	{
		byte r = byte.Parse (hex.Substring (0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse (hex.Substring (2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse (hex.Substring (4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse (hex.Substring (6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color32 (r, g, b, a);
	}

	public static void RemoveAllChildren (Transform parent)
	{
		foreach (Transform child in parent) {
			GameObject.Destroy (child.gameObject);
		}
	}

	public static Dictionary<string, string> HashtableToDictionary (Hashtable table)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		foreach (DictionaryEntry entry in table) {
			dictionary[entry.Key.ToString ()] = entry.Value == null ? null : entry.Value.ToString ();
		}
		return dictionary;
	}
}
