/*
 * Slides a side menu in from the left and moves the main view along with it, driven by horizontal
 * swipes, pans and a toggle call. Every path ends in OpenMenuAnimation, which takes an open
 * percentage from 0 to 100 and places the menu, main view, overlay and menu content from it.
 * Swipes, released pans and toggles go through SetOpenCloseMenu, which tweens that percentage over
 * 0.3 seconds and then calls OpenMenuAnimationComplete to record the new state. The shared
 * DataModel.IS_OPEN_ANIMATION_IN_PROGRESS flag blocks new gestures and tweens until that
 * completion runs, and no gesture acts before the intro has ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppMenu : MonoBehaviour
{

	public NavigationSystem navigationSystem;
	public RectTransform mainView;
	public ScrollRect[] scrollableSections;
	public CanvasGroup sectionOverlayOnMenuOpen;

	/// <summary>
	/// Menu x when fully closed. Fully open is this plus MAX_MENU_OPEN_X_OFFSET, which gives 5, the
	/// same upper bound the pan clamps to.
	/// </summary>
	private const float MENU_CLOSED_X = -325f;
	private const float MAX_MENU_OPEN_X_OFFSET = 330f;

	/// <summary>
	/// Half-width in degrees of the swipe band around 0/360 that opens the menu; the closing band,
	/// 150 to 210, has the same width around 180.
	/// </summary>
	private const float ANGLE_HORIZONTAL_OFFSET = 30f;
	/// <summary>
	/// Pixels of accumulated horizontal pan before a drag takes over.
	/// </summary>
	private const float PAN_START_OFFSET = 50f;

	/// <summary>
	/// Changes only in OpenMenuAnimationComplete, so during a pan or a tween it still holds the
	/// state from before the move.
	/// </summary>
	private bool _isOpened = false;
	/// <summary>
	/// The method of the tween in flight, which OpenMenuAnimationComplete reads to set the new
	/// state before resetting it to AUTO.
	/// </summary>
	private OpenCloseMethod _openCloseMethod = OpenCloseMethod.AUTO;

	/// <summary>
	/// Becomes true once the summed pan passes PAN_START_OFFSET; _panMovement below holds that
	/// signed sum of x deltas.
	/// </summary>
	private bool _isPanStarted = false;
	private float _panMovement;

	/// <summary>
	/// Read once in Start, and stays 0 if no object named Canvas exists, in which case the main
	/// view does not move.
	/// </summary>
	private float _viewportWidth;
	private RectTransform _menu;
	private CanvasGroup _menuContent;

	/// <summary>
	/// When false, gestures and toggles are ignored and IsAnimating reports false; it is set
	/// through SetMenuPresent.
	/// </summary>
	private bool _isMenuPresent = true;

	// Use this for initialization
	void Start ()
	{
		GameObject canvas = GameObject.Find ("Canvas");
		if (canvas != null) {
			RectTransform rectTransform = canvas.GetComponent<RectTransform> ();
			if (rectTransform != null) {
				_viewportWidth = rectTransform.sizeDelta.x;
			}
		}

		_menu = gameObject.GetComponent<RectTransform> ();
		// OpenMenuAnimation writes this alpha without a null check, so a Content child with a
		// CanvasGroup is required.
		_menuContent = transform.Find ("Content").GetComponent<CanvasGroup> ();

		// call this in Start
		TKAngleSwipeRecognizer angleSwipeRecognizer = new TKAngleSwipeRecognizer ();
		angleSwipeRecognizer.gestureRecognizedEvent += ( TKAngleSwipeRecognizer r ) => {
			// Swipes are ignored while a tween runs, before the intro ends, while the menu is
			// absent, or while a scroll section is still scrolling.
			if ( DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || !DataModel.INTRO_ENDED || !_isMenuPresent || IsScrollableSectionsScrolling()) {
				return;
			}

			// x >= 0 && x <= 30 || x >= 330 && x <= 360
			if ( r.swipeAngle >= 0f && r.swipeAngle <= ANGLE_HORIZONTAL_OFFSET || r.swipeAngle >= 360f - ANGLE_HORIZONTAL_OFFSET && r.swipeAngle <= 360f) {
				if (!_isOpened) {
					// Cancels any pan in progress, so its completion handler returns early instead
					// of snapping the menu a second time.
					InterruptPanGesture ();
					SetOpenCloseMenu (OpenCloseMethod.FORCE_OPEN);
				}
			} else if ( r.swipeAngle >= 150f && r.swipeAngle <= 210f) {
				if (_isOpened) {
					InterruptPanGesture ();
					SetOpenCloseMenu (OpenCloseMethod.FORCE_CLOSE);
				}
			}
		};
		TouchKit.addGestureRecognizer(angleSwipeRecognizer);

		// call this in Start
		TKPanRecognizer panRecognizer = new TKPanRecognizer (0.5f);
		panRecognizer.gestureRecognizedEvent += ( TKPanRecognizer r ) => {
			if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || !DataModel.INTRO_ENDED || !_isMenuPresent || IsScrollableSectionsScrolling()) {
				return;
			}

			// Deltas sum even before the pan starts, but once it starts only the current frame's
			// delta moves the menu. For example, deltas of 20, 20 and 15 start the pan on the
			// third frame at a total of 55, and the menu moves by 15 only.
			_panMovement += panRecognizer.deltaTranslation.x;

			if (!_isPanStarted) {
				if (Mathf.Abs(_panMovement) < PAN_START_OFFSET) {
					return;
				}
				_isPanStarted = true;
				// Scroll views are stopped and disabled for the rest of the pan, so the same drag
				// does not also scroll them.
				SetEnableScrollableSections (false);
			}

			if (_menu != null) {
				Vector2 anchoredPosition = _menu.anchoredPosition;

				float newX = anchoredPosition.x + panRecognizer.deltaTranslation.x;
				// Clamps x to between -325 and 5, the closed and fully open positions.
				if (newX < MENU_CLOSED_X) {
					newX = MENU_CLOSED_X;
				} else if (newX > 5f) {
					newX = 5f;
				}

				// Maps x to a range of 0 to 100. For example, newX = -160 gives 165 * 100 / 330 =
				// 50. Because of the clamp the value is never negative, so Abs leaves it
				// unchanged.
				float openPercentage = (newX - MENU_CLOSED_X) * 100 / MAX_MENU_OPEN_X_OFFSET;
				OpenMenuAnimation (Mathf.Abs (openPercentage));
			}
		};
		panRecognizer.gestureCompleteEvent += ( TKPanRecognizer r ) => {
			// A drag that never passed the threshold is forgotten, so separate short drags do not
			// add up to a pan.
			if (!_isPanStarted) {
				_panMovement = 0f;
			}
			if (!_isPanStarted || DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || !DataModel.INTRO_ENDED || !_isMenuPresent || IsScrollableSectionsScrolling()) {
				return;
			}

			InterruptPanGesture();

			SetEnableScrollableSections (true);

			if (_menu != null) {
				float currentOpenPercentage = GetCurrentMenuOpenPercentage();

				// A release past halfway opens the menu and anything else closes it. For example,
				// x = -150 gives 175 * 100 / 330 ≈ 53, so the menu opens.
				if (currentOpenPercentage > 50f) {
					SetOpenCloseMenu (OpenCloseMethod.FORCE_OPEN);
				} else {
					SetOpenCloseMenu (OpenCloseMethod.FORCE_CLOSE);
				}
			}
		};

		TouchKit.addGestureRecognizer( panRecognizer );
	}

	private void InterruptPanGesture() {
		// A pan that had started froze the scroll views; a swipe ends it, so they are released.
		if (_isPanStarted) {
			SetEnableScrollableSections (true);
		}
		_isPanStarted = false;
		_panMovement = 0f;
	}

	/// <summary>
	/// Derives the percentage from the menu's current x, so a snap tween after a pan continues from
	/// where the finger left the menu. Returns 0 if there is no menu.
	/// </summary>
	private float GetCurrentMenuOpenPercentage() {
		float retval = 0f;

		if (_menu != null) {
			retval = (_menu.anchoredPosition.x - MENU_CLOSED_X) * 100 / MAX_MENU_OPEN_X_OFFSET;
		}

		return retval;
	}

	/// <summary>
	/// When disabling, StopMovement is called first so that momentum from a flick does not carry on
	/// later.
	/// </summary>
	private void SetEnableScrollableSections(bool value) {
		if (scrollableSections != null) {
			for (int i = 0; i < scrollableSections.Length; i++) {
				if (scrollableSections[i] != null) {
					if (!value) {
						scrollableSections [i].StopMovement ();
					}
					scrollableSections [i].enabled = value;
				}
			}
		}
	}

	/// <summary>
	/// True if any enabled section's ParallaxEffectManager reports scrolling; sections without that
	/// component never count.
	/// </summary>
	private bool IsScrollableSectionsScrolling() {
		bool retval = false;

		if (scrollableSections != null) {
			for (int i = 0; i < scrollableSections.Length; i++) {
				if (scrollableSections[i] != null && scrollableSections[i].enabled) {
					ParallaxEffectManager parallaxEffectManager = scrollableSections[i].gameObject.GetComponent<ParallaxEffectManager> ();
					if (parallaxEffectManager != null && parallaxEffectManager.IsScrolling ()) {
						retval = true;
						break;
					}
				}
			}
		}

		return retval;
	}

	/// <summary>
	/// The overlay is set inactive at exactly zero alpha and active for any other value.
	/// </summary>
	private void SetAlphaSectionOverlayOnMenuOpen(float alphaValue) {
		if (sectionOverlayOnMenuOpen != null) {
			sectionOverlayOnMenuOpen.alpha = alphaValue;
			if (alphaValue == 0f) {
				sectionOverlayOnMenuOpen.gameObject.SetActive (false);
			} else {
				sectionOverlayOnMenuOpen.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// iTween calls this on each step. The main view shifts by up to two thirds of the canvas
	/// width, the menu by up to 330, and the content fades in only between 40 and 100. For example,
	/// at 70 with a 1080-wide canvas, the view shifts 504, the menu x is -94 and the content alpha
	/// is 0.5.
	/// </summary>
	public void OpenMenuAnimation(float value) {
		if (mainView != null) {

			float smallScreenX = (_viewportWidth / 3 * 2) * value / 100;

			Utility.SetLeft (mainView, smallScreenX);
			Utility.SetRight (mainView, -smallScreenX);

			if (sectionOverlayOnMenuOpen != null) {
				float opacityPercentage = value / 100;
				SetAlphaSectionOverlayOnMenuOpen(opacityPercentage);
			}
		}

		if (_menu != null) {
			
			float menuNewX = MENU_CLOSED_X + MAX_MENU_OPEN_X_OFFSET * value / 100;

			Vector2 anchoredPosition = _menu.anchoredPosition;
			anchoredPosition.x = menuNewX;

			_menu.anchoredPosition = anchoredPosition;

			float menuContentAlpha = 0f;
			if (value > 40f) {
				menuContentAlpha = (value - 40f) / 60;
			}
			_menuContent.alpha = menuContentAlpha;
		}
	}

	/// <summary>
	/// In AUTO mode, flipping the stored state matches the tween's end only because
	/// SetOpenCloseMenu chose the AUTO target from that same state.
	/// </summary>
	public void OpenMenuAnimationComplete() {
		if (_openCloseMethod == OpenCloseMethod.AUTO) {
			_isOpened = !_isOpened;
		} else if (_openCloseMethod == OpenCloseMethod.FORCE_CLOSE) {
			_isOpened = false;
		} else if (_openCloseMethod == OpenCloseMethod.FORCE_OPEN) {
			_isOpened = true;
		}

		// When the menu closes, the item list's y is reset to 0.
		if (!_isOpened) {
			GameObject menuItemsInstance = transform.Find("Content").Find("Menu ScrollRect").Find("Menu Items").gameObject;
			if (menuItemsInstance != null) {
				RectTransform rectTransform = menuItemsInstance.GetComponent<RectTransform> ();
				Vector2 anchoredPosition = rectTransform.anchoredPosition;
				anchoredPosition.y = 0f;
				rectTransform.anchoredPosition = anchoredPosition;
			}
		}

		_openCloseMethod = OpenCloseMethod.AUTO;
		// Clearing the shared flag lets the next gesture or toggle start a tween.
		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	public void ToggleOpenCloseMenu() {
		// Unlike the gesture handlers, the toggle does not check for scrolling sections, but it
		// refuses to act while a pan is dragging.
		if (mainView != null && !DataModel.IS_OPEN_ANIMATION_IN_PROGRESS && !_isPanStarted && DataModel.INTRO_ENDED && _isMenuPresent) {
			SetOpenCloseMenu (OpenCloseMethod.AUTO);
		}
	}

	private void SetOpenCloseMenu(OpenCloseMethod openClose = OpenCloseMethod.AUTO) {
		// A request made while a tween runs is dropped, not queued.
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS) {
			return;
		}

		float currentOpenPercentage = GetCurrentMenuOpenPercentage();

		float endOpenPercentage = 0f;
		// AUTO aims opposite to the recorded state, so closed goes to 100 and open goes to 0.
		if (openClose == OpenCloseMethod.AUTO) {
			if (!_isOpened) {
				endOpenPercentage = 100f;
			}
		} else if (openClose == OpenCloseMethod.FORCE_CLOSE) {
			endOpenPercentage = 0f;
		} else if (openClose == OpenCloseMethod.FORCE_OPEN) {
			endOpenPercentage = 100f;
		}

		_openCloseMethod = openClose;
		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
		// iTween calls OpenMenuAnimation by name on each step with the current percentage, and
		// OpenMenuAnimationComplete at the end.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", currentOpenPercentage, "to", endOpenPercentage, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "OpenMenuAnimation", "oncomplete", "OpenMenuAnimationComplete"
		));
	}

	public void CloseIfIsOpen() {
		if (!_isOpened) {
			return;
		}

		SetOpenCloseMenu (OpenCloseMethod.FORCE_CLOSE);
	}

	public bool IsOpen() {
		return _isOpened;
	}

	public bool IsAnimating() {
		// Reports false whenever the menu is absent, even if a tween is still running.
		return _isMenuPresent && (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || _isPanStarted);
	}

	public void SetMenuPresent(bool value) {
		// An open menu starts its closing tween when it becomes absent, since SetOpenCloseMenu
		// does not check presence.
		if (_isMenuPresent && _isOpened && !value) {
			CloseIfIsOpen ();
		}

		_isMenuPresent = value;
	}

	public void OnShoppingMenuItemClick() {
		Application.OpenURL ("http://www.mall-centre.example");
	}

	public void OnCopyrightMenuItemClick() {
		if (navigationSystem != null) {
			navigationSystem.OpenCreditsSection ();
		}
	}

	public void OnInformazioniMenuItemClick() {
		if (navigationSystem != null) {
			navigationSystem.OpenInformazioniSection ();
		}
	}

	public void OnFacebookClick() {
		Application.OpenURL ("https://www.facebook.com/examplemallportal?fref=ts");
	}

	public void OnInstagramClick() {
		Application.OpenURL ("https://www.instagram.com/examplemallcentres/");
	}

	/// <summary>
	/// FORCE_OPEN and FORCE_CLOSE set the target regardless of the recorded state; AUTO toggles it.
	/// </summary>
	private enum OpenCloseMethod {
		AUTO,
		FORCE_OPEN,
		FORCE_CLOSE
	}
}
