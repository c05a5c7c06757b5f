// Stand-in for HorizontalScrollSnap of the Unity UI Extensions package: a horizontal ScrollRect whose
// pages are the active children of its content. Reset counts the pages and goes back to the first.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public int PageCount { get; private set; }
		public int CurrentPage { get; private set; }

		/// <summary>Counts the pages again and shows the first one (content x = 0).</summary>
		public void Reset ()
		{
			ScrollRect scrollRect = GetComponent<ScrollRect> ();
			RectTransform content = scrollRect == null ? null : scrollRect.content;
			PageCount = 0;
			CurrentPage = 0;
			if (content == null) {
				return;
			}
			for (int i = 0; i < content.childCount; i++) {
				GameObject page = content.GetChild (i).gameObject;
				if (page != null && page.activeSelf) {
					PageCount++;
				}
			}
			content.anchoredPosition = new Vector2 (0, content.anchoredPosition.y);
		}
	}
}
