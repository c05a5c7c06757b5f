/*
 * When StartHide is called, fades this object's CanvasGroup from 1 to 0 over 0.6 seconds after
 * delay seconds, with iTween calling FadeObjectAnimation by name on each step. Reset sets the
 * alpha back to 1.
 */
using UnityEngine;

public class FadeCanvasGroupWithDelay : MonoBehaviour
{
	public float delay;

	private CanvasGroup _canvasGroup = null;

	// Use this for initialization
	void Start ()
	{
		_canvasGroup = gameObject.GetComponent<CanvasGroup> ();
	}

	public void StartHide() {
		// The lookup is repeated here because StartHide can run before Start.
		if (_canvasGroup == null) {
			_canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		}

		if (_canvasGroup != null) {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 1, "to", 0, "time", 0.6f, "delay", delay, "easetype", "easeoutquad", "onupdate", "FadeObjectAnimation"
			));
		} 
	}

	public void Reset() {
		if (_canvasGroup == null) {
			_canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		}

		if (_canvasGroup != null) {
			_canvasGroup.alpha = 1;
		} 
	}

	private void FadeObjectAnimation(float value) {
		if (_canvasGroup != null) {
			_canvasGroup.alpha = value;
		}
	}
}
