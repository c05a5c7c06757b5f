/*
 * A description panel resizes itself as the ScrollRect content scrolls. Its height shrinks from
 * maxHeight down to minHeight, its layout top padding follows the photo, and the pagination fades
 * out as the panel shrinks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParallaxPhotoDescription : MonoBehaviour {

	public float minHeight;
	public float maxHeight = 780;

	public ScrollRect scrollRect;
	public RectTransform photo;
	public CanvasGroup pagination;

	RectTransform _scrollContent;
	RectTransform _rectTransf;
	RectOffset _padding;
	
	void Start () {	
		_rectTransf = this.gameObject.GetComponent<RectTransform>();
		VerticalLayoutGroup layout = this.gameObject.GetComponent<VerticalLayoutGroup>();
		
		if(layout != null) {
			_padding = layout.padding;
		}
	}


	public void OnScroll() {

		//Get Scroll Content
		if(scrollRect != null) {
			_scrollContent = scrollRect.content;
		}

		if (_scrollContent != null && _rectTransf != null) {
			// Example: maxHeight 780 with content y 100 gives 680, raised to minHeight if that is
			// larger.
			float myH = maxHeight - _scrollContent.anchoredPosition.y;
			
			if(myH < minHeight) {
				myH = minHeight;
			}

			// Content pulled below zero, past its top, keeps the panel at full height.
			if(_scrollContent.anchoredPosition.y < 0) {
				myH = maxHeight;
			}
			
			Vector2 s = _rectTransf.sizeDelta;
			s.y = myH;
			
			_rectTransf.sizeDelta = s;

			if(_padding != null && photo != null) {
				// Negative half of how far the photo bottom (size plus y) extends past the panel
				// height.
				_padding.top = -(int)((photo.sizeDelta.y + photo.anchoredPosition.y - myH)/2);
			}

			if(pagination != null) {

				// With maxHeight 780: height 780 gives 1, 765 gives 0.5, and 750 or less gives 0.
				float alpha = (myH - 750) / (maxHeight - 750);

				if(alpha < 0) {
					alpha = 0;
				}

				pagination.alpha = alpha;
			}
		}
	}

}
