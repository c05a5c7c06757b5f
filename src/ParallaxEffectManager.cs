/*
 * A scroll view broadcasts its content position to listening parallax cells. OnScroll works out
 * the viewport height once from the "Canvas" height and this object's own rect, finds the
 * ScrollRect content, and raises OnScrolled with both. It is called once 0.2 s after Start, and in
 * edit mode on every Update. Update also records whether the content moved since the last
 * broadcast. Starting a drag closes the attached menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[ExecuteInEditMode]

public class ParallaxEffectManager : MonoBehaviour, IBeginDragHandler  {

	private RectTransform _scrollContent;
	private float _scrollableViewportHeight;


	/// <summary>
	/// Content y at the last broadcast, compared in Update to decide IsScrolling.
	/// </summary>
	private float _lastScrollValue = 0;
	private float _lastScrollCheckTime = 0f;
	private bool _isScrolling = false;

	// event delegates
	public delegate void ScrollAction(GameObject scroller, float viewportHeight, float scrollContentY) ;
	public event ScrollAction OnScrolled;

	public AppMenu menu;

	void Start () {	
		StartCoroutine(OnScrollWithDelay());
		_lastScrollCheckTime = Time.time;
	}

	public IEnumerator OnScrollWithDelay() {
		yield return new WaitForSeconds(0.2f);
		OnScroll ();
	}

	void Update () {
		if(!Application.isPlaying) {
			OnScroll ();
		}

		// Checked only once more than 0.2 s have passed since Start; a zero difference counts as
		// not scrolling.
		if (_scrollContent != null && Time.time - _lastScrollCheckTime > 0.2f) {
			float diffY = Mathf.Abs(_scrollContent.anchoredPosition.y - _lastScrollValue);
			_isScrolling = diffY == 0 ? false : true;
		}
	}

	public void OnBeginDrag(PointerEventData data) {
		if(menu != null) {
			menu.CloseIfIsOpen();
		}
	}

	public void OnScroll() {
		// Nothing is measured or sent while no cell listens.
		if (OnScrolled != null) {

			// Measured only while still zero: first the full Canvas height.
			if(_scrollableViewportHeight == 0) {
				GameObject canvas = GameObject.Find ("Canvas");
				if(canvas != null) {
					RectTransform rectTrans = canvas.GetComponent<RectTransform>();
					
					if(rectTrans != null) {
						_scrollableViewportHeight = rectTrans.sizeDelta.y;
					}
				}
			}

			//Get Scroll Content
			if(_scrollContent == null) {
				ScrollRect scrollRect = this.gameObject.GetComponent<ScrollRect>();
				
				if(scrollRect != null) {
					_scrollContent = scrollRect.content;
					RectTransform scrollTransform = this.gameObject.GetComponent<RectTransform>();

					if(scrollTransform != null) {
						// This subtraction runs once, when the content is first found, taking this
						// object's GetTop minus GetBottom off the Canvas height.
						_scrollableViewportHeight -= scrollTransform.GetTop() - scrollTransform.GetBottom();
					}
				}
			}
				
			if(_scrollContent != null) {
				OnScrolled(this.gameObject, _scrollableViewportHeight, _scrollContent.anchoredPosition.y);
				_lastScrollValue = _scrollContent.anchoredPosition.y;
			}

		}
	}

	public bool IsScrolling() {
		return _isScrolling;
	}


}
