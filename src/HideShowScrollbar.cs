/*
 * Fades a scrollbar image in when scrolling begins and out once 0.3 seconds pass without a scroll
 * change, and does nothing until the intro ends. OnScrollbarChange records the time of each change
 * and starts a fade-in only if the image is fully transparent; Update starts the fade-out.
 * _animationStarted allows only one 0.6-second fade at a time and is cleared when that fade
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideShowScrollbar : MonoBehaviour
{
	public Image image;

	private bool _animationStarted = false;
	private float _timeScroll;
	
	public void OnScrollbarChange() {
		if (!DataModel.INTRO_ENDED) {
			return;
		}

		_timeScroll = Time.time;

		if (image != null) {
			// A change during a fade-out does not reverse it, because the alpha is not yet zero.
			if (image.color.a == 0) {
				ShowHideAnimation(true);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (!DataModel.INTRO_ENDED) {
			return;
		}

		if (image != null) {
			if (image.color.a > 0 && !_animationStarted && (Time.time - _timeScroll > 0.3f)) {
				ShowHideAnimation (false);
			}
		}
	}

	private void ShowHideAnimation (bool show) {
		if (image == null || _animationStarted) {
			return;
		}

		float startAlpha = image.color.a;
		float endAlpha = (show) ? 1 : 0;

		_animationStarted = true;

		iTween.ValueTo (gameObject, iTween.Hash (
			"from", startAlpha, "to", endAlpha, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "FadeAnimation", "oncomplete", "FadeAnimationComplete"
		));
	}

	public void FadeAnimation(float value) {
		if (image != null) {
			Color color = image.color;
			color.a = value;

			image.color = color;
		}
	}

	public void FadeAnimationComplete() {
		_animationStarted = false;
	}

	public void ForceHide() {
		iTween.Stop (gameObject);
		// The stopped fade never completes, so its flag is cleared here.
		_animationStarted = false;
		FadeAnimation (0);
	}
}
