/*
 * A photo cell gets a vertical parallax effect inside a scrolling list. Init measures how much
 * taller the "Photo" child is than the cell and walks up the hierarchy to the nearest
 * ParallaxEffectManager. OnEnable and OnDisable subscribe and unsubscribe OnScrolled on that
 * manager. Each scroll notification moves the photo by its share of that extra height, according
 * to where the cell sits in the viewport. The first time a cell enters across the bottom edge, an
 * iTween tween slides the photo in, and scroll updates pause until it finishes.
 */
using UnityEngine;

public class ParallaxEffect : MonoBehaviour {

	private RectTransform _photoRectTrans;
	private RectTransform _rectTrans;
	/// <summary>
	/// Photo height minus cell height, the most the photo can travel; e.g. 600 - 400 = 200.
	/// </summary>
	private float _offsetHeight;
	
	private ParallaxEffectManager _parallaxEffectManager = null;
	private bool _firstTimeShowed = true;
	/// <summary>
	/// Cleared while the enter tween runs, so OnScrolled does not fight the tween for the photo
	/// position.
	/// </summary>
	private bool _photoEnterAnimationComplete = true;
	/// <summary>
	/// Cleared at the end of every OnScrolled call, so the enter animation never plays on the very
	/// first notification.
	/// </summary>
	private bool _firstOnScrollCalled = true;

	void Start () {	
		// OnEnable ran before Init found the manager, so listening starts again once it is known
		// (removed first, so a cell that already listens does not listen twice).
		OnDisable ();
		Init ();
		OnEnable ();
	}

	public void Init() {
		//Find the photo child
		GameObject photo = this.transform.Find ("Photo").gameObject;
		if (photo != null) {
			_photoRectTrans = photo.GetComponent<RectTransform>();
		}

		//Get Rect of this Object
		_rectTrans = this.gameObject.GetComponent<RectTransform>();

		if (_rectTrans != null && _photoRectTrans != null) {
			float myHeight = _rectTrans.sizeDelta.y;
			_offsetHeight = _photoRectTrans.sizeDelta.y - myHeight;
		}

		//Loop up the tree until I find a ParallaxEffectManager
		Transform currentParent = this.transform.parent;
		bool found = false;
		_parallaxEffectManager = null;

		// Stops at the first ancestor holding a manager, or at the root with the manager left
		// null, in which case OnEnable and OnDisable do nothing.
		while(!found) {

			if(currentParent == null) {
				found = true;
			} else {

				_parallaxEffectManager = currentParent.gameObject.GetComponent<ParallaxEffectManager>();

				if(_parallaxEffectManager != null) {
					found = true;
				} else {
					currentParent = currentParent.parent;
				}
			}
		}
	}
		 
	//Start Listening
	void OnEnable() {
		if (_parallaxEffectManager != null) {
			_parallaxEffectManager.OnScrolled += OnScrolled;
		}
	}
	//Stop Listening
	void OnDisable() {
		if (_parallaxEffectManager != null) {
			_parallaxEffectManager.OnScrolled -= OnScrolled;
		}
	}
	
	void OnScrolled(GameObject scroller, float viewportHeight, float scrollContentY) {
		if( _rectTrans != null && _photoEnterAnimationComplete ) {

			// Treated as the distance from the viewport top down to the cell top;
			// IsVisibleOnScreen and the percentage below rely on this orientation.
			float objY = -scrollContentY - _rectTrans.anchoredPosition.y;
			float objH = _rectTrans.sizeDelta.y;

			if(IsVisibleOnScreen(objY, objH, viewportHeight, scrollContentY)) {
				if(_photoRectTrans != null) {
					//Calculate in % where on screen the cell is
					float suby = (objY * 100) / viewportHeight;
					if(suby < 0) suby = 0;
					// Flipped so the percentage is 0 at the viewport bottom and 100 at the top; a
					// cell partly above the top is held at 100.
					suby = 100 - suby;
					
					// Example: viewport 1000, objY 250 gives 25%, flipped to 75, and subH = 200 *
					// 75 / 100 = 150. With a 600 photo and a 400 cell, y = 600 - 150 - 400 = 50; y
					// ranges from 200 at the bottom edge to 0 at the top.
					int subH = (int)(_offsetHeight * suby / 100);
					Vector2 photoPosPerc = _photoRectTrans.anchoredPosition;

					photoPosPerc.y = _photoRectTrans.sizeDelta.y - subH - objH;
					// Only when the cell straddles the bottom edge: its top is inside the viewport
					// and its bottom below it.
					if(!_firstOnScrollCalled && _firstTimeShowed && objY < viewportHeight && (objY + objH) > viewportHeight) {

						//Photo enter animation
						Vector2 initialPosPerc = _photoRectTrans.anchoredPosition;
						initialPosPerc.y = -150;

						_photoRectTrans.anchoredPosition = initialPosPerc;
						_photoEnterAnimationComplete = false;

						// PhotoEnterAnimation receives each tweened y over 0.3 s, and
						// PhotoEnterAnimationComplete re-enables scroll updates.
						iTween.ValueTo(this.gameObject, iTween.Hash("from", initialPosPerc.y, "to", photoPosPerc.y, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "PhotoEnterAnimation", "oncomplete", "PhotoEnterAnimationComplete"));

					} else {
						_photoRectTrans.anchoredPosition = photoPosPerc;
					}

					// Set after any visible update, so a cell that first shows fully inside the
					// viewport never animates.
					_firstTimeShowed = false;
				}

			}
		}

		_firstOnScrollCalled = false;
	}

	public void PhotoEnterAnimation(float position) {

		if(_photoRectTrans != null) {
			Vector2 v = _photoRectTrans.anchoredPosition;
			v.y = position;
			_photoRectTrans.anchoredPosition = v;
		}
	}
	
	public void PhotoEnterAnimationComplete() {
		
		_photoEnterAnimationComplete = true;
	}

	private bool IsVisibleOnScreen(float objY, float objH, float viewportHeight, float scrollContentY) {

		// True when any part of the cell overlaps the range from 0 to viewportHeight.
		if(objY + objH >= 0 && objY < viewportHeight) {
			return true;
		}
		return false;
	}

}
