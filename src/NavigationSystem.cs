/*
 * Drives screen-to-screen UI navigation: home, a list of photo boxes built from JSON text assets,
 * detail pages, fixed info pages, a multi-page game section, and a prize and coupon flow. Each
 * transition starts iTween value tweens. Their named callbacks on this object slide the panels
 * sideways and fade the header logo, title and back button.
 * DataModel.IS_OPEN_ANIMATION_IN_PROGRESS is raised when a transition starts and cleared by its
 * completion callback. The open and back methods refuse to act while it is set. Coupon collection
 * posts to a web service and updates the stored prize JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using SmartLocalization;
using SimpleJSON;

/// <summary>
/// Every iTween call here passes this gameObject as its target. Each "onupdate" and "oncomplete"
/// string is therefore resolved by name against methods declared in this class. Renaming one of
/// those private methods without changing its string stops that callback from running.
/// </summary>
public class NavigationSystem : MonoBehaviour
{
	#region PUBLIC PROPERTIES
	/// <summary>
	/// Optional: each use checks for null. While IsAnimating is true, transitions are blocked.
	/// SetMenuPresent(false) is sent when a section opens, and SetMenuPresent(true) when the
	/// back-home title tween completes.
	/// </summary>
	public AppMenu menu;
	/// <summary>
	/// Overlay shown while a prize confirmation request is in flight. While it is active, the back
	/// key is ignored.
	/// </summary>
	public GameObject loading;
	/// <summary>
	/// Dialog filled by ShowAlert. The back key closes it before trying any navigation step.
	/// </summary>
	public GameObject alert;

	/// <summary>
	/// Home header elements. They are moved out and faded when a top-level section opens, and faded
	/// back in on the way home.
	/// </summary>
	public RectTransform logoApp;
	public RectTransform hamburger;

	/// <summary>
	/// Header title Text. The title tweens drive its text, alpha and x offset, and its content is
	/// swapped while it is hidden between a fade-out and a fade-in.
	/// </summary>
	public RectTransform sectionTitle;
	public RectTransform backButton;

	/// <summary>
	/// Home's ScrollRect. Its parent is the panel that slides and gets toggled, while scrolling and
	/// scrollbar changes are applied to homeSection itself.
	/// </summary>
	public RectTransform homeSection;
	/// <summary>
	/// Same arrangement as homeSection: boxes live in its "Content" child and the parent is the
	/// sliding panel. The parent's active state is how this class tells whether the list is on
	/// screen.
	/// </summary>
	public RectTransform dynamicSection;
	/// <summary>
	/// Each of these detail panels is itself the sliding RectTransform, moved through
	/// Utility.SetLeft/SetRight. Each also needs a CanvasGroup, which is used without a null check
	/// for its fades.
	/// </summary>
	public RectTransform detailItinerarioSection;
	public RectTransform detailCentroSection;
	public RectTransform detailSocialSection;
	public RectTransform detailCreditsSection;
	public RectTransform detailInformazioniSection;
	public RectTransform detailGiocaSection;
	public RectTransform detailPremiSection;
	public RectTransform detailCouponSection;

	/// <summary>
	/// Shown in the header in place of the title while a centre detail page is open. It is hidden
	/// again by the back-step header tween.
	/// </summary>
	public RectTransform logoValneto;

	/// <summary>
	/// While active, the back key is forwarded to pugliaMiniaturaSystem instead of being handled by
	/// the section logic here.
	/// </summary>
	public GameObject UIARContainer;
	public GameObject mainView;

	public PugliaMiniaturaSystem pugliaMiniaturaSystem;

	/// <summary>
	/// Prefabs instantiated by the list, gallery, pagination and prize builders. Each instance is
	/// reparented and has its local scale reset to 1.
	/// </summary>
	public GameObject photoBoxPrefab;
	public GameObject photoImagePrefab;
	public GameObject photoGalleryPaginationPrefab;

	/// <summary>
	/// Each instance needs an Image and a child named "Text". A Button and a PremioVO are used when
	/// present.
	/// </summary>
	public GameObject prizeItemPrefab;
	#endregion

	/// <summary>
	/// Canvas width read in Start. It is the slide distance for every transition, and the divisor
	/// that turns a tween value into a fade alpha. It stays 0 if no object named "Canvas" exists.
	/// </summary>
	private float _viewportWidth;

	/// <summary>
	/// Components cached on first use by the tween callbacks, so later frames skip the GetComponent
	/// and Find lookups.
	/// </summary>
	private Image _logoAppImage;
	private Image _hamburgerImage;

	private Text _sectionTitleText;
	private Image _backButtonImage;

	private Image _logoValnetoImage;

	/// <summary>
	/// Game section pages, cached on first use by OnBackFromSection and the back-step animation
	/// callbacks.
	/// </summary>
	private RectTransform _concorsoPage1, _concorsoPage2, _concorsoPage3, _concorsoPage4;

	/// <summary>
	/// Header text restored when a back step's title tween completes. ShowCoupon and the detail
	/// openers set it from the title currently showing.
	/// </summary>
	private string _titleToBack = string.Empty;
	/// <summary>
	/// Text written into the hidden title when a detail page's hide-title tween completes, before
	/// the delayed fade-in starts.
	/// </summary>
	private string _titleOnGoing = string.Empty;
	/// <summary>
	/// Decides where OnBackFromSection returns: dynamicSection selects the slide back to the list,
	/// anything else the slide home. Detail openers set it, and back-step completions reset it to
	/// homeSection.
	/// </summary>
	private RectTransform _sectionToBack;

	/// <summary>
	/// Coupon action buttons under "Per Personale", assigned in PositionLastCouponText.
	/// OnConvalidaPremio and OnIndietroConvalidaPremio toggle them without null checks, so those
	/// handlers rely on a coupon having been laid out first.
	/// </summary>
	private GameObject _btnConvalidaPremio;
	private GameObject _btnConfermaPremio;
	private GameObject _btnIndietroConvalidaPremio;

	/// <summary>
	/// Prize node of the coupon on screen. It is set at the end of PositionLastCouponText, about
	/// 0.3 s after ShowCoupon, and set to null when the coupon slides back to the prize grid.
	/// OnConfermaPremio does nothing while it is null.
	/// </summary>
	private JSONNode _currentPremio;

	/// <summary>
	/// Reads the canvas width once. _viewportWidth is assigned nowhere else, so a later canvas
	/// resize does not change the slide distance.
	/// </summary>
	void Start()
	{
		GameObject goCanvas = GameObject.Find("Canvas");
		if(goCanvas != null)
		{
			RectTransform r = goCanvas.GetComponent<RectTransform>();
			if(r != null)
			{
				_viewportWidth = r.sizeDelta.x;
			}
		}
	}

	/// <summary>
	/// Maps a back action to the UI: Escape on Android, or the B key in the macOS editor. Priority
	/// order: ignore the key during a transition, before the intro ends, or while loading shows;
	/// otherwise close the menu; else close the alert; else step back from an open section; else
	/// forward to the AR flow.
	/// </summary>
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor)
		{
			if ((Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)) || (Application.platform == RuntimePlatform.OSXEditor && Input.GetKeyUp(KeyCode.B)))
			{
				// Returning here keeps a second transition from starting on top of one still
				// running, or during the intro and a pending request.
				if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED || (loading != null && loading.activeSelf))
				{
					return;
				}

				if(menu != null && menu.IsOpen())
				{
					menu.CloseIfIsOpen();
				}
				else
				{
					if(alert != null && alert.activeSelf)
					{
						alert.SetActive(false);
					}
					else
					{
						if (mainView != null && mainView.activeSelf)
						{
							// The list is tested through its parent because that parent, not
							// dynamicSection itself, is what gets activated and deactivated.
							if (
									(detailCreditsSection != null && detailCreditsSection.gameObject.activeSelf) 
								|| 	(detailInformazioniSection != null && detailInformazioniSection.gameObject.activeSelf) 
								|| 	(detailSocialSection != null && detailSocialSection.gameObject.activeSelf) 
								|| 	(detailPremiSection != null && detailPremiSection.gameObject.activeSelf) 
								|| 	(detailCouponSection != null && detailCouponSection.gameObject.activeSelf) 
								|| 	(dynamicSection != null && dynamicSection.transform.parent.gameObject.activeSelf) 
								|| 	(detailItinerarioSection != null && detailItinerarioSection.gameObject.activeSelf) 
								|| 	(detailCentroSection != null && detailCentroSection.gameObject.activeSelf)
								|| 	(detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
							)
							{
								// OnBackFromSection repeats the transition guard, then picks the
								// concrete back step from which section or page is active.
								OnBackFromSection();
								return;
							}
						}

						// With the AR container up, an active "Step 1" child exits the game via
						// pugliaMiniaturaSystem. Any other state calls its list-back handler
						// instead.
						if (UIARContainer != null && UIARContainer.activeSelf)
						{
							GameObject goStep1 = UIARContainer.transform.Find("Step 1").gameObject;
							if (goStep1 != null && goStep1.activeSelf)
							{
								if(pugliaMiniaturaSystem != null)
								{
									pugliaMiniaturaSystem.OnExitGiocaMenuItemClick();
								}
							}
							else
							{
								if (pugliaMiniaturaSystem != null)
								{
									pugliaMiniaturaSystem.OnBackListaMonumenti();
								}
							}
						}
					}
				}

				return;
			}
		}
	}

	/// <summary>
	/// Opens the list built from the itineraries text asset under Resources. Tapping a box opens
	/// that item's itinerary detail page.
	/// </summary>
	public void OpenItinerariSection()
	{
		OpenDynamicSection("itinerari/itinerari", "HOME_BOX_1_TITOLO", (currentItem) => {
			OpenDetailItinerarioSection(currentItem);
		});
	}

	/// <summary>
	/// Same list mechanism with the centres asset. A tap opens the centre detail page instead.
	/// </summary>
	public void OpenCentriCommercialiSection()
	{
		OpenDynamicSection("centri/centri", "HOME_BOX_3_TITOLO", (currentItem) => {
			OpenDetailCentroSection(currentItem);
		});
	}

	/// <summary>
	/// Open sequence shared with credits and information: guard; hide the menu; raise the flag; set
	/// the title; park the panel off-screen right; reset its scroll; show it; freeze scrolling;
	/// point back at home; start three tweens.
	/// </summary>
	public void OpenSocialSection()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailSocialSection != null)
		{
			if (menu != null)
			{
				menu.SetMenuPresent(false);
			}
			// Raised before any tween starts. OpenSectionAnimationComplete clears it when the 0.6
			// s slide ends.
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			// The panel is switched off while it is repositioned and switched on again further
			// down, once it sits outside the view.
			detailSocialSection.gameObject.SetActive(false);

			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_sectionTitleText.text = LanguageManager.Instance.GetTextValue("HOME_BOX_4_TITOLO");
				}
			}

			// Left +W and right -W shift the panel by exactly one viewport width to the right.
			// OpenSectionAnimation then brings that offset down to 0; with W = 1080 the panel
			// starts at 1080.
			Utility.SetLeft(detailSocialSection, _viewportWidth);
			Utility.SetRight(detailSocialSection, -_viewportWidth);

			detailSocialSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			// The scroll content is put back at y = 0, so the page opens at its top whatever was
			// scrolled on the previous visit.
			GameObject goContent = detailSocialSection.transform.Find("ScrollRect").Find("Content").gameObject;
			if (goContent != null)
			{
				RectTransform rectContent = goContent.GetComponent<RectTransform>();
				Vector2 posRectContent = rectContent.anchoredPosition;
				posRectContent.y = 0;
				rectContent.anchoredPosition = posRectContent;
			}

			detailSocialSection.gameObject.SetActive(true);

			// Disabling also calls StopMovement, so a flick still coasting on home stops while
			// home slides away. OpenSectionAnimationComplete turns scrolling back on.
			SetEnableScrollableSections(false);

			// Top-level pages clear both titles and point back at home, so OnBackFromSection takes
			// its back-home branch.
			_titleToBack = string.Empty;
			_titleOnGoing = string.Empty;
			_sectionToBack = homeSection;
			ShowScrollbar(homeSection, false);

			// Three tweens run together. The panels slide over 0.6 s as the value goes 0 to -W.
			// The logo and menu icon fade out over the first 0.3 s. The title slides and fades in
			// over 0.4 s after a 0.3 s delay, starting as the logo finishes.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
		}
	}

	/// <summary>
	/// Same sequence as OpenSocialSection with the CREDITS title key and the credits panel.
	/// </summary>
	public void OpenCreditsSection()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailCreditsSection != null)
		{
			if (menu != null)
			{
				menu.SetMenuPresent(false);
			}
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailCreditsSection.gameObject.SetActive(false);

			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_sectionTitleText.text = LanguageManager.Instance.GetTextValue("CREDITS");
				}
			}

			Utility.SetLeft(detailCreditsSection, _viewportWidth);
			Utility.SetRight(detailCreditsSection, -_viewportWidth);

			GameObject goContent = detailCreditsSection.transform.Find("ScrollRect").Find("Content").gameObject;
			if (goContent != null)
			{
				RectTransform rectContent = goContent.GetComponent<RectTransform>();
				Vector2 posRectContent = rectContent.anchoredPosition;
				posRectContent.y = 0;
				rectContent.anchoredPosition = posRectContent;
			}

			detailCreditsSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			detailCreditsSection.gameObject.SetActive(true);

			SetEnableScrollableSections(false);

			_titleToBack = string.Empty;
			_titleOnGoing = string.Empty;
			_sectionToBack = homeSection;
			ShowScrollbar(homeSection, false);

			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
		}
	}

	/// <summary>
	/// Same sequence as OpenSocialSection with the INFORMAZIONI title key and the information
	/// panel.
	/// </summary>
	public void OpenInformazioniSection()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailInformazioniSection != null)
		{
			if (menu != null)
			{
				menu.SetMenuPresent(false);
			}
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailInformazioniSection.gameObject.SetActive(false);

			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_sectionTitleText.text = LanguageManager.Instance.GetTextValue("INFORMAZIONI");
				}
			}

			Utility.SetLeft(detailInformazioniSection, _viewportWidth);
			Utility.SetRight(detailInformazioniSection, -_viewportWidth);

			GameObject goContent = detailInformazioniSection.transform.Find("ScrollRect").Find("Content").gameObject;
			if (goContent != null)
			{
				RectTransform rectContent = goContent.GetComponent<RectTransform>();
				Vector2 posRectContent = rectContent.anchoredPosition;
				posRectContent.y = 0;
				rectContent.anchoredPosition = posRectContent;
			}

			detailInformazioniSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			detailInformazioniSection.gameObject.SetActive(true);

			SetEnableScrollableSections(false);

			_titleToBack = string.Empty;
			_titleOnGoing = string.Empty;
			_sectionToBack = homeSection;
			ShowScrollbar(homeSection, false);

			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
		}
	}

	/// <summary>
	/// Opens the game section on its first page. Page 1 is shown with its scroll at the top, and
	/// pages 2, 3 and 4 are switched off, so a new visit does not resume mid-flow.
	/// </summary>
	public void OnGiocaMenuItemClick()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailGiocaSection != null)
		{
			if (menu != null)
			{
				menu.SetMenuPresent(false);
			}
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailGiocaSection.gameObject.SetActive(false);

			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_sectionTitleText.text = LanguageManager.Instance.GetTextValue("COME_GIOCARE");
				}
			}

			SetEnableScrollableSections(false);

			Utility.SetLeft(detailGiocaSection, _viewportWidth);
			Utility.SetRight(detailGiocaSection, -_viewportWidth);

			detailGiocaSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			// Page 1's content is looked up and reset without null checks, so the child names
			// "Page 1", "Page 1 ScrollRect" and "Content" must exist.
			GameObject goContent1 = detailGiocaSection.transform.Find("Page 1").Find("Page 1 ScrollRect").Find("Content").gameObject;
			RectTransform rectContent1 = goContent1.GetComponent<RectTransform>();
			Vector2 posRectContent1 = rectContent1.anchoredPosition;
			posRectContent1.y = 0;
			rectContent1.anchoredPosition = posRectContent1;

			GameObject goPage1 = detailGiocaSection.transform.Find("Page 1").gameObject;
			if (goPage1 != null)
			{
				goPage1.SetActive(true);
				goPage1.GetComponent<CanvasGroup>().alpha = 1.0f;
				// On Android, one named child of page 1's content is switched off. Other platforms
				// leave it as the prefab has it.
				if (Application.platform == RuntimePlatform.Android)
				{
					GameObject goAppleNotSponsor = goPage1.transform.Find("Page 1 ScrollRect").Find("Content").Find("Apple not sponsor").gameObject;
					if (goAppleNotSponsor != null)
					{
						goAppleNotSponsor.SetActive(false);
					}
				}
			}

			GameObject goPage2 = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
			if (goPage2 != null)
			{
				goPage2.SetActive(false);
			}

			GameObject goPage3 = detailGiocaSection.transform.Find("Page 3 (Form 1)").gameObject;
			if (goPage3 != null)
			{
				goPage3.SetActive(false);
			}

			GameObject goPage4 = detailGiocaSection.transform.Find("Page 4 (Form 2)").gameObject;
			if (goPage4 != null)
			{
				goPage4.SetActive(false);
			}

			detailGiocaSection.gameObject.SetActive(true);

			_titleToBack = string.Empty;
			_titleOnGoing = string.Empty;
			_sectionToBack = homeSection;
			ShowScrollbar(homeSection, false);

			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
		}
	}

	/// <summary>
	/// Rebuilds the prize grid from DataModel.PREMI_VINTI on each open. Old tiles are removed, one
	/// tile is made per stored prize, then filler tiles pad the grid to four.
	/// PositionLastPremiImages places the image and legend below once the grid has its final size.
	/// </summary>
	public void OnPremiVintiMenuItemClick()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailPremiSection != null)
		{
			if (menu != null)
			{
				menu.SetMenuPresent(false);
			}
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailPremiSection.gameObject.SetActive(false);

			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_sectionTitleText.text = LanguageManager.Instance.GetTextValue("PREMI");
				}
			}

			SetEnableScrollableSections(false);

			Utility.SetLeft(detailPremiSection, _viewportWidth);
			Utility.SetRight(detailPremiSection, -_viewportWidth);

			GameObject goItems = detailPremiSection.transform.Find("ScrollRect").Find("Content").Find("Panel").Find("Items").gameObject;
			if (goItems != null)
			{
				Utility.RemoveAllChildren(goItems.transform);
			}

			int numElementi = 0;
			// If PREMI_VINTI does not parse or has no "premi" array, numElementi stays 0. The grid
			// then holds four fillers.
			JSONNode node = JSON.Parse(DataModel.PREMI_VINTI);
			if (node != null)
			{
				JSONArray arr = node["premi"].AsArray;
				if (arr != null)
				{
					// Stored dates are parsed with Italian culture rules whatever the UI language.
					// Only the display pattern follows the loaded language.
					CultureInfo ci = new CultureInfo("it-IT");

					foreach (JSONNode p in arr)
					{
						GameObject goPremio = GameObject.Instantiate(prizeItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
						if (goPremio != null)
						{
							goPremio.transform.SetParent(goItems.transform);
							goPremio.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

							PremioVO vo = goPremio.GetComponent<PremioVO>();
							if (vo != null)
							{
								// The tile keeps its prize node. SendConfermaPremio later finds
								// the tile by this node's id and recolours it in place.
								vo.premio = p;
							}

							string dtVittoria = p["data_vittoria"];
							// DateTime.Parse throws on text it cannot read, so each stored prize
							// needs a data_vittoria value in a form Italian culture accepts.
							DateTime dtV = DateTime.Parse(dtVittoria, ci);

							GameObject goTextDate = goPremio.transform.Find("Text").gameObject;
							if (goTextDate != null)
							{
								Text txtPrize = goTextDate.GetComponent<Text>();
								if (txtPrize != null)
								{
									// An Italian UI shows day/month/year, any other language
									// year-month-day. The "/" in the first pattern is the
									// culture's date separator.
									string txtPrizeDate = dtV.ToString(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "it" ? "dd/MM/yyyy" : "yyyy-MM-dd", ci);
									txtPrize.text = LanguageManager.Instance.GetTextValue("PREMIO_DEL") + " " + txtPrizeDate;
								}
							}

							Image imgPrize = goPremio.GetComponent<Image>();
							// Only the first tile overall keeps the prefab's sprite, whether it is
							// a prize or a filler; later tiles have it cleared. With two prizes,
							// tile 0 keeps it and tiles 1 to 3 show none.
							if (numElementi > 0)
							{
								imgPrize.sprite = null;
							}
							string dtRiscossione = p["data_riscossione"];
							// A data_riscossione value counts only if it is non-blank and not the
							// literal text "null" in any case; such tiles get the first fixed
							// colour. Otherwise a tile more than one day past its data_scadenza
							// gets the second. Any other tile keeps the prefab colour.
							if (dtRiscossione != null && dtRiscossione.Trim() != string.Empty && dtRiscossione.Trim().ToLower() != "null")
							{
								imgPrize.color = Utility.HexToColor("d5dc21");
							}
							else
							{
								string dtScadenzaVittoria = p["data_scadenza"];
								DateTime dtScad = DateTime.Parse(dtScadenzaVittoria, ci);
								// TotalDays runs from the parsed data_scadenza (midnight when it
								// has no time part) to now. 30 hours later gives 1.25, above 1, so
								// the tile is coloured; 20 hours later gives about 0.83, so it is
								// not.
								TimeSpan diff = DateTime.Now - dtScad;
								double days = diff.TotalDays;
								if (days > 1)
								{
									imgPrize.color = Utility.HexToColor("e91c24");
								}
							}

							Button btnPrize = goPremio.GetComponent<Button>();
							if (btnPrize != null)
							{
								// The node is copied into a local before the lambda captures it,
								// so each tile's listener opens its own prize.
								JSONNode currentItem = p;
								btnPrize.onClick.AddListener(() => {
									ShowCoupon(currentItem);
								});
							}

							numElementi++;
						}
					}
				}
			}

			// Pads to four tiles. With one prize, i runs 1 to 3 and adds three fillers; with four
			// or more prizes the loop adds none. Fillers get empty text and a disabled Button, so
			// taps on them do nothing.
			for (int i = numElementi; i < 4; i++)
			{
				GameObject goPremio = GameObject.Instantiate(prizeItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				if (goPremio != null)
				{
					goPremio.transform.SetParent(goItems.transform);
					goPremio.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

					GameObject goTextDate = goPremio.transform.Find("Text").gameObject;
					if (goTextDate != null)
					{
						Text txtPrize = goTextDate.GetComponent<Text>();
						if (txtPrize != null)
						{
							txtPrize.text = string.Empty;
						}
					}

					if (i > 0)
					{
						Image imgPrize = goPremio.GetComponent<Image>();
						imgPrize.sprite = null;
					}

					Button btnPrize = goPremio.GetComponent<Button>();
					if (btnPrize != null)
					{
						btnPrize.enabled = false;
					}
				}
			}

			// Started before the panel is shown. The coroutine waits 0.3 s so that the layout has
			// given Items its new height before that height is read.
			StartCoroutine(PositionLastPremiImages(goItems));

			detailPremiSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			GameObject goContent = detailPremiSection.transform.Find("ScrollRect").Find("Content").gameObject;
			RectTransform rectContent = goContent.GetComponent<RectTransform>();
			Vector2 posRectContent = rectContent.anchoredPosition;
			posRectContent.y = 0;
			rectContent.anchoredPosition = posRectContent;

			detailPremiSection.gameObject.SetActive(true);

			_titleToBack = string.Empty;
			_titleOnGoing = string.Empty;
			_sectionToBack = homeSection;
			ShowScrollbar(homeSection, false);

			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
		}
	}

	/// <summary>
	/// Places the panel's "Image" just below the grid and "Legenda" just below the image, then
	/// grows Content to fit. It reads sizes only after the 0.3 s wait, because they depend on the
	/// new tiles.
	/// </summary>
	private IEnumerator PositionLastPremiImages(GameObject goItems)
	{
		yield return new WaitForSeconds(0.3f);

		if (goItems != null)
		{
			RectTransform rectItems = goItems.GetComponent<RectTransform>();
			GridLayoutGroup grid = goItems.GetComponent<GridLayoutGroup>();

			GameObject goContent = detailPremiSection.transform.Find("ScrollRect").Find("Content").gameObject;
			if (goContent != null)
			{
				GameObject goImage = goContent.transform.Find("Panel").Find("Image").gameObject;
				if (goImage != null)
				{
					RectTransform rectImage = goImage.GetComponent<RectTransform>();
					Vector2 posImage = rectImage.anchoredPosition;
					// The image top sits one grid row spacing below the grid's bottom edge. For
					// example, Items 600 tall with spacing 20 puts the image at y = -620.
					posImage.y = -rectItems.sizeDelta.y - grid.spacing.y;
					rectImage.anchoredPosition = posImage;

					GameObject goLegenda = goContent.transform.Find("Panel").Find("Legenda").gameObject;
					if (goLegenda != null)
					{
						RectTransform rectLegenda = goLegenda.GetComponent<RectTransform>();
						Vector2 posLegenda = rectLegenda.anchoredPosition;
						posLegenda.y = rectImage.anchoredPosition.y - rectImage.sizeDelta.y;
						rectLegenda.anchoredPosition = posLegenda;

						RectTransform rectContent = goContent.GetComponent<RectTransform>();
						Vector2 newSize = rectContent.sizeDelta;
						// An extra 200 units leave room below the legend. Continuing the example:
						// a 300-tall image puts the legend at -920, and a 150-tall legend gives a
						// content height of 920 + 150 + 200 = 1270.
						newSize.y = Mathf.Abs(posLegenda.y) + rectLegenda.sizeDelta.y + 200;
						rectContent.sizeDelta = newSize;
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens one prize's coupon over the prize grid. This method fills the first text, slides the
	/// page in, and saves the current title for the way back. Blocks whose positions depend on text
	/// heights are placed by PositionLastCouponText 0.3 s later.
	/// </summary>
	private void ShowCoupon(JSONNode item)
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED || item == null)
		{
			return;
		}

		if (detailCouponSection != null)
		{
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailCouponSection.gameObject.SetActive(false);

			GameObject goContainer = detailCouponSection.transform.Find("ScrollRect").gameObject;
			if (goContainer != null)
			{
				GameObject goContent = goContainer.transform.Find("Content").gameObject;
				if (goContent != null)
				{
					// Content is put back at the top, so a coupon opens scrolled to its start even
					// if the previous one was scrolled down.
					Utility.SetTop(goContent.GetComponent<RectTransform>(), 0);

					GameObject goText1 = goContent.transform.Find("Panel").Find("Text Parte 1").gameObject;
					if (goText1 != null)
					{
						Text txt1 = goText1.GetComponent<Text>();
						if (txt1 != null)
						{
							string txtContent = LanguageManager.Instance.GetTextValue("COUPON_PARTE_1");
							// id_punto_vendita is one-based, while DataModel.CENTRI is indexed
							// from zero: id 3 reads CENTRI[2]. That entry replaces the §CENTER§
							// marker in the localized text.
							txt1.text = txtContent.Replace("§CENTER§", DataModel.CENTRI[item["id_punto_vendita"].AsInt - 1]);
						}
					}

					StartCoroutine(PositionLastCouponText(goContent, item));
				}
			}

			SetEnableScrollableSections(false);

			Utility.SetLeft(detailCouponSection, _viewportWidth);
			Utility.SetRight(detailCouponSection, -_viewportWidth);

			detailCouponSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			detailCouponSection.gameObject.SetActive(true);

			_titleToBack = string.Empty;
			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					// The header still shows the prize grid title here. It is saved so the back
					// step can fade it back in.
					_titleToBack = _sectionTitleText.text;
				}
			}
			_titleOnGoing = LanguageManager.Instance.GetTextValue("COUPON");

			// OnBackFromSection checks whether the coupon panel is active before it looks at
			// _sectionToBack, so the coupon's back step is chosen by that check.
			_sectionToBack = detailPremiSection;

			// Detail-style tweens. The slide uses OpenDetailSectionAnimation over 0.6 s. The title
			// fades out over 0.3 s and takes _titleOnGoing on completion, then fades back in from
			// 0.4 s.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenDetailSectionAnimation", "oncomplete", "OpenDetailSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideTitleOnOpenDetailSectionAnimation", "oncomplete", "HideTitleOnOpenDetailSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.4f, "easetype", "easeoutquad", "onupdate", "ShowDetailSectionTitleOnOpenDetailSectionAnimation"));
		}
	}

	/// <summary>
	/// Stacks the coupon blocks top to bottom, 100 units apart, starting under "Text Parte 1", then
	/// sizes Content to the stack's height. Along the way it fills the validity date, winner name
	/// and code, and marks collected or expired coupons. It also resets the action buttons and
	/// finally records item as _currentPremio.
	/// </summary>
	private IEnumerator PositionLastCouponText(GameObject goContent, JSONNode item)
	{
		yield return new WaitForSeconds(0.3f);

		float yCurr = 0;

		GameObject goText1 = goContent.transform.Find("Panel").Find("Text Parte 1").gameObject;
		if (goText1 != null)
		{
			Text txt1 = goText1.GetComponent<Text>();
			if (txt1 != null)
			{
				RectTransform r = goText1.GetComponent<RectTransform>();
				// yCurr is the top of the next block. For example, "Text Parte 1" at y = -50 and
				// 200 tall gives -350; a 120-tall "Text Parte 2" placed there moves yCurr to -570.
				yCurr = r.anchoredPosition.y - r.sizeDelta.y - 100;
			}
		}

		GameObject goText2 = goContent.transform.Find("Panel").Find("Text Parte 2").gameObject;
		if (goText2 != null)
		{
			RectTransform r = goText2.GetComponent<RectTransform>();
			Vector2 pos = r.anchoredPosition;
			pos.y = yCurr;
			r.anchoredPosition = pos;
			yCurr += -r.sizeDelta.y - 100;
		}

		GameObject goText3 = goContent.transform.Find("Panel").Find("Text Parte 3").gameObject;
		if (goText3 != null)
		{
			RectTransform r = goText3.GetComponent<RectTransform>();
			Vector2 pos = r.anchoredPosition;
			pos.y = yCurr;
			r.anchoredPosition = pos;
			yCurr += -r.sizeDelta.y - 100;
		}

		GameObject goValidoFinoAl = goContent.transform.Find("Panel").Find("Valido Fino Al").gameObject;
		if (goValidoFinoAl != null)
		{
			Text txt = goValidoFinoAl.GetComponent<Text>();
			if (txt != null)
			{
				CultureInfo ci = new CultureInfo("it-IT");
				string dtScad = item["data_scadenza"];
				DateTime dt = DateTime.Parse(dtScad, ci);
				// Same display rule as the prize grid: day/month/year for an Italian UI,
				// year-month-day otherwise.
				string strDate = dt.ToString(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "it" ? "dd/MM/yyyy" : "yyyy-MM-dd", ci);
				txt.text = LanguageManager.Instance.GetTextValue("VALIDO_FINO_AL") + " " + strDate;
			}
			RectTransform r = goValidoFinoAl.GetComponent<RectTransform>();
			Vector2 pos = r.anchoredPosition;
			pos.y = yCurr;
			r.anchoredPosition = pos;
			yCurr += -r.sizeDelta.y - 100;
		}

		GameObject goPerPersonale = goContent.transform.Find("Panel").Find("Per Personale").gameObject;
		if (goPerPersonale != null)
		{
			RectTransform r = goPerPersonale.GetComponent<RectTransform>();
			Vector2 pos = r.anchoredPosition;
			pos.y = yCurr;
			r.anchoredPosition = pos;
			// No gap is added after "Per Personale". Its bottom edge becomes the end of the stack
			// used for the content height.
			yCurr += -r.sizeDelta.y;

			GameObject goTxtWinner = goPerPersonale.transform.Find("Text Winner").gameObject;
			if (goTxtWinner != null)
			{
				Text txt = goTxtWinner.GetComponent<Text>();
				if (txt != null)
				{
					txt.text = DataModel.USER_NOME + " " + DataModel.USER_COGNOME;
				}
			}

			GameObject goTxtCode = goPerPersonale.transform.Find("Text Code").gameObject;
			if (goTxtCode != null)
			{
				Text txt = goTxtCode.GetComponent<Text>();
				if (txt != null)
				{
					txt.text = item["codice"];
				}
			}

			// The action row starts with only the Convalida button visible. OnConvalidaPremio then
			// swaps in Conferma and Indietro.
			_btnConvalidaPremio = goPerPersonale.transform.Find("Convalida Button").gameObject;
			_btnConvalidaPremio.SetActive(true);

			_btnConfermaPremio = goPerPersonale.transform.Find("Conferma Button").gameObject;
			_btnConfermaPremio.SetActive(false);

			_btnIndietroConvalidaPremio = goPerPersonale.transform.Find("Indietro Button").gameObject;
			_btnIndietroConvalidaPremio.SetActive(false);

			GameObject goState = goPerPersonale.transform.Find("Text State").gameObject;

			// The marker is shown for a coupon that has a data_riscossione value, or that is more
			// than one day past data_scadenza. The same tests colour the grid tiles, and each case
			// also sets its state text.
			bool showMarker = false;
			GameObject goMarker = goContent.transform.Find("Marker").gameObject;
			if (goMarker != null)
			{
				Text txtMarker = goMarker.GetComponent<Text>();
				if(txtMarker != null)
				{
					string strDtRiscossione = item["data_riscossione"];
					if (strDtRiscossione != null && strDtRiscossione.Trim() != string.Empty && strDtRiscossione.Trim().ToLower() != "null")
					{
						showMarker = true;
						txtMarker.text = LanguageManager.Instance.GetTextValue("CONVALIDATO");
						if (goState != null)
						{
							Text txtState = goState.GetComponent<Text>();
							if (txtState != null)
							{
								txtState.text = LanguageManager.Instance.GetTextValue("COUPON_CONVALIDATO");
							}
						}
					}
					else
					{
						string strDtScad = item["data_scadenza"];
						CultureInfo ci = new CultureInfo("it-IT");
						DateTime dtScad = DateTime.Parse(strDtScad, ci);
						TimeSpan diff = DateTime.Now - dtScad;
						double days = diff.TotalDays;
						if (days > 1)
						{
							showMarker = true;
							txtMarker.text = LanguageManager.Instance.GetTextValue("SCADUTO");
							if (goState != null)
							{
								Text txtState = goState.GetComponent<Text>();
								if (txtState != null)
								{
									txtState.text = LanguageManager.Instance.GetTextValue("COUPON_SCADUTO");
								}
							}
						}
					}

					Color c = txtMarker.color;
					// An alpha of 0.7 shows the marker; 0 hides it while it keeps its place in the
					// layout.
					c.a = showMarker ? 0.7f : 0.0f;
					txtMarker.color = c;
				}
			}

			// A collected or expired coupon offers no actions: all three buttons are hidden and
			// the state text is shown instead.
			if (showMarker)
			{
				_btnConvalidaPremio.SetActive(false);
				_btnConfermaPremio.SetActive(false);
				_btnIndietroConvalidaPremio.SetActive(false);
				if (goState != null)
				{
					goState.SetActive(true);
				}
			}
			else
			{
				goState.SetActive(false);
			}
		}

		RectTransform rectContent = goContent.GetComponent<RectTransform>();
		Vector2 newSize = rectContent.sizeDelta;
		// yCurr is negative after the stacking, so its magnitude is the total content height.
		newSize.y = Mathf.Abs(yCurr);
		rectContent.sizeDelta = newSize;

		// Assigned only after the wait, once the buttons and texts OnConfermaPremio's flow depends
		// on are in place.
		_currentPremio = item;
	}

	/// <summary>
	/// Callback type for list taps. It receives the tapped item's JSON node.
	/// </summary>
	delegate void CallbackItemClickEventHandler(JSONNode item);

	/// <summary>
	/// Builds and opens the photo-box list from a TextAsset under Resources. Each entry in "items"
	/// becomes one PhotoBox, with its localized title and caption, optional shadow colour, preview
	/// photo, overlay image, and a tap listener that calls clickItemCallback. The list panel then
	/// slides in from the right like the fixed pages.
	/// </summary>
	private void OpenDynamicSection(string fileJSON, string sectionTitleKey, CallbackItemClickEventHandler clickItemCallback)
	{
		// A null or blank path returns before anything changes. A path that loads no TextAsset
		// also changes nothing, because the menu is hidden and the flag raised only after the
		// asset has loaded.
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED || fileJSON == null || fileJSON.Trim() == string.Empty)
		{
			return;
		}

		if (homeSection != null)
		{
			if (dynamicSection != null)
			{
				TextAsset asset = Resources.Load(fileJSON, typeof(TextAsset)) as TextAsset;
				if (asset != null)
				{
					if (menu != null)
					{
						menu.SetMenuPresent(false);
					}
					DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;

					if (sectionTitle != null)
					{
						if (_sectionTitleText == null)
						{
							_sectionTitleText = sectionTitle.GetComponent<Text>();
						}
						if (_sectionTitleText != null)
						{
							if (sectionTitleKey != null && sectionTitleKey.Trim() != string.Empty)
							{
								_sectionTitleText.text = LanguageManager.Instance.GetTextValue(sectionTitleKey);
							}
							else
							{
								_sectionTitleText.text = string.Empty;
							}
						}
					}

					SetEnableScrollableSections(false);

					RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
					// The previous list's boxes are removed before new ones are added, so
					// reopening does not stack a second copy onto the first.
					RemoveDynamicSectionContent();

					GameObject goContent = dynamicSection.transform.Find("Content").gameObject;

					// The language code selects localized keys: with "en" loaded, titles come from
					// "title_en" and captions from "caption_en".
					string lang = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;

					if (goContent != null)
					{
						RectTransform r = goContent.GetComponent<RectTransform>();
						if (r != null)
						{
							Vector2 v = r.anchoredPosition;
							v.y = 0;
							r.anchoredPosition = v;
						}

						JSONNode node = JSON.Parse(asset.text);
						if(node != null && node["items"] != null)
						{
							// Boxes are created in array order. If "items" is absent, the loop is
							// skipped and the section opens empty.
							foreach(JSONNode item in (node["items"].AsArray))
							{
								GameObject photoBox = GameObject.Instantiate(photoBoxPrefab, Vector3.zero, Quaternion.identity) as GameObject;
								if (photoBox != null)
								{
									photoBox.transform.SetParent(goContent.transform);
									photoBox.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

									PhotoBox photoVO = photoBox.GetComponent<PhotoBox>();
									if(photoVO != null)
									{
										photoVO.title = item["title_" + lang];
										photoVO.caption = item["caption_" + lang];

										if(item["shadow_color"] != null && ((string)item["shadow_color"]).Trim() != string.Empty)
										{
											// Substring(1) drops the first character, so a value
											// written as "#" followed by hex digits reaches
											// HexToColor without the "#".
											photoVO.SetShadowColor(Utility.HexToColor(((string)item["shadow_color"]).Trim().Substring(1)));
										}

										if (item["photo_preview"] != null && ((string)item["photo_preview"]).Trim() != string.Empty)
										{
											photoVO.SetPhoto(item["photo_preview"]);
										}
										else
										{
											photoVO.SetPhoto(null);
										}

										// Optional overlay: when its sprite loads from Resources,
										// the overlay's scale, rotation, anchored position and
										// size are all read from the "decoro" node. If the sprite
										// does not load, the overlay keeps its prefab state.
										if (item["decoro"] != null && item["decoro"]["image"] != null)
										{
											JSONNode decoroNode = item["decoro"];
											GameObject goDecoro = photoVO.transform.Find("Overlayer").gameObject;
											if (goDecoro != null)
											{
												Image imgDecoro = goDecoro.GetComponent<Image>();
												if(imgDecoro != null)
												{
													string strImg = decoroNode["image"];
													Sprite sprt = Resources.Load(strImg, typeof(Sprite)) as Sprite;
													if (sprt != null)
													{
														imgDecoro.sprite = sprt;

														RectTransform rd = goDecoro.GetComponent<RectTransform>();
														rd.localScale = new Vector3(decoroNode["scale"]["x"].AsFloat, decoroNode["scale"]["y"].AsFloat, decoroNode["scale"]["z"].AsFloat);
														rd.localRotation = Quaternion.Euler(new Vector3(decoroNode["rotation"]["x"].AsFloat, decoroNode["rotation"]["y"].AsFloat, decoroNode["rotation"]["z"].AsFloat));
														rd.anchoredPosition = new Vector2(decoroNode["position"]["x"].AsFloat, decoroNode["position"]["y"].AsFloat);
														rd.sizeDelta = new Vector2(decoroNode["size"]["width"].AsFloat, decoroNode["size"]["height"].AsFloat);

														goDecoro.SetActive(true);
													}
												}
											}
										}

										Button btnPhoto = photoVO.GetComponent<Button>();
										if (btnPhoto != null)
										{
											// Copied into a local so each box's listener passes
											// its own item to the callback.
											JSONNode currentItem = item;
											btnPhoto.onClick.AddListener(() => {
												if (clickItemCallback != null)
												{
													clickItemCallback(currentItem);
												}
											});
										}

										photoVO.Init();
									}
								}
							}
						}
					
						// The parallax coroutine is started here, after the new boxes exist under
						// Content.
						ParallaxEffectManager pem = dynamicSection.GetComponent<ParallaxEffectManager>();
						if(pem != null)
						{
							StartCoroutine(pem.OnScrollWithDelay());
						}

						// The list panel is parked one width to the right before the slide, as the
						// fixed sections are.
						Utility.SetLeft(rectDynamicSection, _viewportWidth);
						Utility.SetRight(rectDynamicSection, -_viewportWidth);

						rectDynamicSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

						rectDynamicSection.gameObject.SetActive(true);

						ShowScrollbar(homeSection, false);

						iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenSectionAnimation", "oncomplete", "OpenSectionAnimationComplete"));
						iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideLogoOnOpenSectionAnimation", "oncomplete", "HideLogoOnOpenSectionAnimationComplete"));
						iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.3f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnOpenSectionAnimation"));
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills the itinerary page from item and slides it in over whichever of home or the list is
	/// showing. The page has a paged photo gallery with one bullet per photo, and a localized
	/// description. The gallery is shown only if at least one photo sprite actually loads.
	/// </summary>
	private void OpenDetailItinerarioSection(JSONNode item)
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED || item == null)
		{
			return;
		}

		if (detailItinerarioSection != null)
		{
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailItinerarioSection.gameObject.SetActive(false);

			GameObject goScrollDescription = detailItinerarioSection.transform.Find("Scroll Description").gameObject;
			if (goScrollDescription != null)
			{
				GameObject goContent = goScrollDescription.transform.Find("Content").gameObject;
				if (goContent != null)
				{

					Utility.SetTop(goContent.GetComponent<RectTransform>(), 0);

					GameObject goScrollPhotoGallery = detailItinerarioSection.transform.Find("Scroll Photo Gallery").gameObject;
					if (goScrollPhotoGallery != null)
					{
						GameObject goContentPhotoGallery = goScrollPhotoGallery.transform.Find("Content").gameObject;
						if (goContentPhotoGallery != null)
						{
							Utility.RemoveAllChildren(goContentPhotoGallery.transform);
							Utility.SetLeft(goContentPhotoGallery.GetComponent<RectTransform>(), 0);

							if (item["photo_gallery"] != null && item["photo_gallery"].AsArray.Count > 0)
							{
								bool loadedPhotoGallery = false;
								string photoGalleryPath = string.Empty;
								// The key is read exactly as "photo_galley_path". A path without a
								// trailing slash gets one, so path "gallery/a" with file "1" loads
								// "gallery/a/1".
								if (item["photo_galley_path"] != null)
								{
									photoGalleryPath = item["photo_galley_path"];
								}
								if (photoGalleryPath.Trim() != string.Empty && photoGalleryPath.Trim().Substring(photoGalleryPath.Trim().Length - 1, 1) != "/")
								{
									photoGalleryPath += "/";
								}

								GameObject goBulletsGalleryPhoto = detailItinerarioSection.transform.Find("Gallery Pagination").gameObject;
								if (goBulletsGalleryPhoto != null)
								{
									Utility.RemoveAllChildren(goBulletsGalleryPhoto.transform);
								}

								int countElementi = item["photo_gallery"].AsArray.Count;
								for (int i = 0; i < countElementi; i++)
								{
									if (photoImagePrefab != null)
									{
										GameObject photoImage = GameObject.Instantiate(photoImagePrefab, Vector3.zero, Quaternion.identity) as GameObject;
										if (photoImage != null)
										{
											photoImage.transform.SetParent(goContentPhotoGallery.transform);
											photoImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

											Image imgPhotoImage = photoImage.GetComponent<Image>();
											if (imgPhotoImage != null)
											{
												// A file that does not load leaves that page's Image
												// without a new sprite, but the page and its bullet
												// are still created.
												Sprite sprite = Resources.Load(photoGalleryPath + (string)item["photo_gallery"].AsArray[i], typeof(Sprite)) as Sprite;
												if (sprite != null)
												{
													imgPhotoImage.sprite = sprite;
													loadedPhotoGallery = true;
												}
											}

											Text txtNumPagPhotoImage = photoImage.transform.Find("Image").Find("Text").GetComponent<Text>();
											// Each page shows its one-based position: the third
											// photo reads "3".
											txtNumPagPhotoImage.text = string.Empty + (i + 1);
										}
									}

									if (photoGalleryPaginationPrefab != null && goBulletsGalleryPhoto != null)
									{
										GameObject bullet = GameObject.Instantiate(photoGalleryPaginationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
										if (bullet != null)
										{
											bullet.transform.SetParent(goBulletsGalleryPhoto.transform);
											bullet.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
										}
									}
								}

								if (loadedPhotoGallery)
								{
									if (goBulletsGalleryPhoto != null)
									{
										HorizontalLayoutGroup hlg = goBulletsGalleryPhoto.GetComponent<HorizontalLayoutGroup>();
										if (hlg != null)
										{
											// Bullet spacing grows with the photo count: 5 photos
											// give spacing 50.
											hlg.spacing = countElementi * 10;
										}

										goBulletsGalleryPhoto.SetActive(true);

										HorizontalScrollSnap hss = goScrollPhotoGallery.GetComponent<HorizontalScrollSnap>();
										// The snap control is reset 0.2 s later, once the new
										// pages are in the hierarchy.
										StartCoroutine(ResetPhotoGalleryPaginationState(hss));
									}

									goScrollPhotoGallery.SetActive(true);
								}
								else
								{
									// With no sprite loaded, both the gallery and its bullets are
									// hidden, leaving only the description.
									goBulletsGalleryPhoto.SetActive(false);
									goScrollPhotoGallery.SetActive(false);
								}
							}
							else
							{
								goScrollPhotoGallery.SetActive(false);
							}
						}
						else
						{
							goScrollPhotoGallery.SetActive(false);
						}
					}

					GameObject goDescription = goContent.transform.Find("Background Description").Find("Description").gameObject;

					VerticalLayoutGroup vlg = goContent.GetComponent<VerticalLayoutGroup>();
					if (vlg != null)
					{
						RectOffset vlgPadding = vlg.padding;
						if (goScrollPhotoGallery != null && goScrollPhotoGallery.activeSelf)
						{
							vlgPadding.top = 0;
						}
						else
						{
							vlgPadding.top = 0;
						}
						vlg.padding = vlgPadding;
					}

					if (goDescription != null)
					{
						TextWithEvents twe = goDescription.GetComponent<TextWithEvents>();
						if (twe != null)
						{
							// The description comes from "description_" plus the language code. A
							// missing or blank value empties the text, so the previous itinerary's
							// text does not linger.
							JSONNode descrNode = item["description_" + LanguageManager.Instance.CurrentlyLoadedCulture.languageCode];
							if (descrNode != null && ((string)descrNode).Trim() != string.Empty)
							{
								twe.text = descrNode;
							}
							else
							{
								twe.text = string.Empty;
							}
						}
					}
				}
			}

			SetEnableScrollableSections(false);

			Utility.SetLeft(detailItinerarioSection, _viewportWidth);
			Utility.SetRight(detailItinerarioSection, -_viewportWidth);

			detailItinerarioSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			detailItinerarioSection.gameObject.SetActive(true);

			_titleToBack = string.Empty;
			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_titleToBack = _sectionTitleText.text;
				}
			}
			// The item's localized title. It becomes the header text when the title fade-out
			// completes.
			_titleOnGoing = item["title_" + LanguageManager.Instance.CurrentlyLoadedCulture.languageCode];

			// If home is still active, the page was opened from home and back returns there;
			// otherwise it returns to the list.
			_sectionToBack = homeSection.transform.parent.gameObject.activeSelf ? homeSection : dynamicSection;

			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenDetailSectionAnimation", "oncomplete", "OpenDetailSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideTitleOnOpenDetailSectionAnimation", "oncomplete", "HideTitleOnOpenDetailSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.4f, "easetype", "easeoutquad", "onupdate", "ShowDetailSectionTitleOnOpenDetailSectionAnimation"));
		}
	}

	/// <summary>
	/// Waits 0.2 s before resetting the snap control, and does nothing if the gallery has no
	/// HorizontalScrollSnap.
	/// </summary>
	private IEnumerator ResetPhotoGalleryPaginationState(HorizontalScrollSnap hss)
	{
		yield return new WaitForSeconds(0.2f);

		if(hss != null)
		{
			hss.Reset();
		}
	}

	/// <summary>
	/// Driven from 0 to 100. The logo moves left by twice the value, ending 200 units left, and its
	/// alpha falls from 1 to 0. The menu icon uses a divisor of 150, so it starts near 0.67 and
	/// reaches 0 with the logo: at value 40, the logo is at 0.6 and the icon at 0.4.
	/// </summary>
	private void HideLogoOnOpenSectionAnimation(float value)
	{
		if (logoApp != null)
		{
			Vector2 posLogoApp = logoApp.anchoredPosition;
			posLogoApp.x = -value * 2.0f;
			logoApp.anchoredPosition = posLogoApp;

			if (_logoAppImage == null)
			{
				_logoAppImage = logoApp.GetComponent<Image>();
			}

			Color c = _logoAppImage.color;
			c.a = (100.0f - value) / 100.0f;
			_logoAppImage.color = c;
		}

		if (hamburger != null)
		{
			if (_hamburgerImage == null)
			{
				_hamburgerImage = hamburger.transform.Find("Icon").gameObject.GetComponent<Image>();
			}

			Color c = _hamburgerImage.color;
			c.a = (100.0f - value) / 150.0f;
			_hamburgerImage.color = c;
		}
	}

	/// <summary>
	/// At 0.3 s both are switched off. The back-home logo and menu-icon callbacks switch them on
	/// again.
	/// </summary>
	private void HideLogoOnOpenSectionAnimationComplete()
	{
		if (logoApp != null)
		{
			logoApp.gameObject.SetActive(false);
		}

		if (hamburger != null)
		{
			hamburger.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same motion as the logo hide, applied to the title: driven 0 to 100, it moves 200 units left
	/// and fades out.
	/// </summary>
	private void HideTitleOnOpenDetailSectionAnimation(float value)
	{
		if (sectionTitle != null)
		{
			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = -value * 2.0f;
			sectionTitle.anchoredPosition = posTitle;

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = (100.0f - value) / 100.0f;
			_sectionTitleText.color = c;
		}
	}

	/// <summary>
	/// Runs at 0.3 s while the title is invisible, so the swap to _titleOnGoing happens out of
	/// sight; the fade-in starts at 0.4 s.
	/// </summary>
	private void HideTitleOnOpenDetailSectionAnimationComplete()
	{
		if (sectionTitle != null)
		{
			sectionTitle.gameObject.SetActive(false);

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}
			_sectionTitleText.text = _titleOnGoing;
		}
	}

	/// <summary>
	/// Driven from 0 to 1, used directly as alpha, and the logo is switched on in the first frame.
	/// OnBackFromSection has already put its x back at 0, undoing the 200-unit shift from the hide.
	/// </summary>
	private void ShowLogoOnBackHomeAnimation(float value)
	{
		if (logoApp != null)
		{
			if (_logoAppImage == null)
			{
				_logoAppImage = logoApp.GetComponent<Image>();
			}

			Color c = _logoAppImage.color;
			c.a = value;
			_logoAppImage.color = c;

			if(!logoApp.gameObject.activeSelf)
			{
				logoApp.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Same as the logo callback for the menu icon. Its tween starts 0.3 s after the logo's.
	/// </summary>
	private void ShowHamburgerOnBackHomeAnimation(float value)
	{
		if (hamburger != null)
		{
			if (_hamburgerImage == null)
			{
				_hamburgerImage = hamburger.transform.Find("Icon").gameObject.GetComponent<Image>();
			}

			Color c = _hamburgerImage.color;
			c.a = value;
			_hamburgerImage.color = c;

			if(!hamburger.gameObject.activeSelf)
			{
				hamburger.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Driven from 0 to 1 and used directly as alpha. Position is untouched because the back-step
	/// completion has already reset the title's x to 0.
	/// </summary>
	private void ShowTitleOnBackSectionAnimation(float value)
	{
		if (sectionTitle != null)
		{
			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = value;
			_sectionTitleText.color = c;

			if (!sectionTitle.gameObject.activeSelf)
			{
				sectionTitle.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Driven from 100 down to 0 after a 0.3 s delay. The title slides in from 200 units right, and
	/// the title and back button alpha rise from 0 to 1. Both are switched on in the first frame.
	/// At value 25, x is 50 and alpha 0.75.
	/// </summary>
	private void ShowSectionTitleOnOpenSectionAnimation(float value)
	{
		if (sectionTitle != null)
		{
			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = value * 2.0f;
			sectionTitle.anchoredPosition = posTitle;

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = (100.0f - value) / 100.0f;
			_sectionTitleText.color = c;

			if (!sectionTitle.gameObject.activeSelf)
			{
				sectionTitle.gameObject.SetActive(true);
			}
		}

		if(backButton != null)
		{
			if (_backButtonImage == null)
			{
				_backButtonImage = backButton.transform.Find("Icon").gameObject.GetComponent<Image>();
			}

			Color c = _backButtonImage.color;
			c.a = (100.0f - value) / 100.0f;
			_backButtonImage.color = c;

			if (!backButton.gameObject.activeSelf)
			{
				backButton.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Same title motion as the open-section callback, but it leaves the back button alone; the
	/// detail hide tween does not touch the button either.
	/// </summary>
	private void ShowDetailSectionTitleOnOpenDetailSectionAnimation(float value)
	{
		if (sectionTitle != null)
		{
			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = value * 2.0f;
			sectionTitle.anchoredPosition = posTitle;

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = (100.0f - value) / 100.0f;
			_sectionTitleText.color = c;

			if (!sectionTitle.gameObject.activeSelf)
			{
				sectionTitle.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Driven from 0 to 100. The title slides right toward +200 and fades. The back button alpha is
	/// (100 - value)/100 × 1.1, so it starts at 1.1, reads 0.55 at value 50 and reaches 0 at 100.
	/// </summary>
	private void HideSectionTitleOnBackHomeAnimation(float value)
	{
		if (sectionTitle != null)
		{
			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = value * 2.0f;
			sectionTitle.anchoredPosition = posTitle;

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = (100.0f - value) / 100.0f;
			_sectionTitleText.color = c;
		}

		if (backButton != null)
		{
			if (_backButtonImage == null)
			{
				_backButtonImage = backButton.transform.Find("Icon").gameObject.GetComponent<Image>();
			}

			Color c = _backButtonImage.color;
			c.a = (100.0f - value) / 100.0f * 1.1f;
			_backButtonImage.color = c;
		}
	}

	/// <summary>
	/// Hides the title and back button and gives the menu back, matching the SetMenuPresent(false)
	/// sent when the section opened.
	/// </summary>
	private void HideSectionTitleOnBackHomeAnimationComplete()
	{
		if (sectionTitle != null)
		{
			sectionTitle.gameObject.SetActive(false);
		}

		if (backButton != null)
		{
			backButton.gameObject.SetActive(false);
		}

		if (menu != null)
		{
			menu.SetMenuPresent(true);
		}
	}

	/// <summary>
	/// Header fade for back steps inside a flow. It moves and fades only active elements: the
	/// title, and logoValneto on a centre page. The back button also fades, but only when the game
	/// section's photo page is active, which is the case where the completion callback hides it.
	/// </summary>
	private void HideSectionTitleOnBackSectionAnimation(float value)
	{
		if (sectionTitle != null && sectionTitle.gameObject.activeSelf)
		{
			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = value * 2.0f;
			sectionTitle.anchoredPosition = posTitle;

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}

			Color c = _sectionTitleText.color;
			c.a = (100.0f - value) / 100.0f;
			_sectionTitleText.color = c;
		}

		if (logoValneto != null && logoValneto.gameObject.activeSelf)
		{
			Vector2 posLogoValneto = logoValneto.anchoredPosition;
			posLogoValneto.x = value * 2.0f;
			logoValneto.anchoredPosition = posLogoValneto;

			if (_logoValnetoImage == null)
			{
				_logoValnetoImage = logoValneto.GetComponent<Image>();
			}

			Color c = _logoValnetoImage.color;
			c.a = (100.0f - value) / 100.0f;
			_logoValnetoImage.color = c;
		}

		if (backButton != null && detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
		{
			GameObject goPage2Photo = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
			if (goPage2Photo != null && goPage2Photo.activeSelf)
			{
				if (_backButtonImage == null)
				{
					_backButtonImage = backButton.transform.Find("Icon").gameObject.GetComponent<Image>();
				}

				Color c = _backButtonImage.color;
				c.a = (100.0f - value) / 100.0f * 1.1f;
				_backButtonImage.color = c;
			}
		}
	}

	/// <summary>
	/// Ends a back step's header fade: hides logoValneto and the title, and resets the title's x to
	/// 0. For the game photo page it stops with the back button hidden; otherwise it restores
	/// _titleToBack and fades the title in over 0.4 s. This 0.3 s tween ends before the 0.6 s
	/// slide, so _titleToBack is read before that completion empties it.
	/// </summary>
	private void HideSectionTitleOnBackSectionAnimationComplete()
	{
		if (logoValneto != null && logoValneto.gameObject.activeSelf)
		{
			logoValneto.gameObject.SetActive(false);
		}

		if (sectionTitle != null)
		{
			sectionTitle.gameObject.SetActive(false);

			Vector2 posTitle = sectionTitle.anchoredPosition;
			posTitle.x = 0;
			sectionTitle.anchoredPosition = posTitle;

			if (detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
			{
				GameObject goPage2Photo = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
				if (goPage2Photo != null && goPage2Photo.activeSelf)
				{
					if (backButton != null)
					{
						backButton.gameObject.SetActive(false);
					}
					return;
				}
			}

			if (_sectionTitleText == null)
			{
				_sectionTitleText = sectionTitle.GetComponent<Text>();
			}
			if (_sectionTitleText != null)
			{
				_sectionTitleText.text = _titleToBack;
			}

			sectionTitle.gameObject.SetActive(true);
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.4f, "easetype", "easeoutquad", "onupdate", "ShowTitleOnBackSectionAnimation"));
		}
	}

	/// <summary>
	/// Removes the list's boxes, so the next OpenDynamicSection starts from an empty Content.
	/// </summary>
	private void RemoveDynamicSectionContent()
	{
		if (dynamicSection != null)
		{
			GameObject goContent = dynamicSection.transform.Find("Content").gameObject;
			if (goContent != null)
			{
				Utility.RemoveAllChildren(goContent.transform);
			}
		}
	}

	/// <summary>
	/// Turns scrolling on or off together for home, the list, the game pages, the prize grid and
	/// the coupon page. Transitions call it with false at the start and true when they end.
	/// Disabling first calls StopMovement, so no leftover inertia moves a panel during its slide.
	/// </summary>
	private void SetEnableScrollableSections(bool value)
	{
		if (homeSection != null)
		{
			ScrollRect scrollRect = homeSection.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}
		}

		if (dynamicSection != null)
		{
			ScrollRect scrollRect = dynamicSection.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}
		}

		if (detailGiocaSection != null)
		{
			// The game pages' ScrollRects are found by child name on each call, and a missing
			// child would throw before the null test.
			ScrollRect scrollRect = detailGiocaSection.transform.Find("Page 1").Find("Page 1 ScrollRect").gameObject.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}

			scrollRect = detailGiocaSection.transform.Find("Page 3 (Form 1)").Find("Page 3 ScrollRect").gameObject.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}

			scrollRect = detailGiocaSection.transform.Find("Page 4 (Form 2)").Find("Page 4 ScrollRect").gameObject.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}
		}

		if (detailPremiSection != null)
		{
			ScrollRect scrollRect = detailPremiSection.transform.Find("ScrollRect").gameObject.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}
		}

		if (detailCouponSection != null)
		{
			// The coupon's ScrollRect is looked up on the panel itself, while the prize grid's
			// sits on its "ScrollRect" child.
			ScrollRect scrollRect = detailCouponSection.GetComponent<ScrollRect>();
			if (scrollRect != null)
			{
				if (!value)
				{
					scrollRect.StopMovement();
				}
				scrollRect.enabled = value;
			}
		}
	}

	/// <summary>
	/// Driven from 0 to -W. Home, if active, moves at 80% of the value and fades. Each active
	/// top-level section sits at value + W, moving from W to 0. With W = 1080 at value -540, home's
	/// edge is at -432 with alpha 0.5, and the section is at 540. Nothing moves unless both home
	/// and list references are set.
	/// </summary>
	private void OpenSectionAnimation(float value)
	{
		if(homeSection != null && dynamicSection != null)
		{
			RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
			if(rectHome != null)
			{
				if(rectHome.gameObject.activeSelf)
				{
					float newValue = value * 0.8f;
					Utility.SetLeft(rectHome, newValue);
					Utility.SetRight(rectHome, -newValue);
					rectHome.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f - Mathf.Abs(value / _viewportWidth);
				}
			}

			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				if (rectDynamicSection.gameObject.activeSelf)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(rectDynamicSection, newValue);
					Utility.SetRight(rectDynamicSection, -newValue);
				}
			}

			if (detailSocialSection != null && detailSocialSection.gameObject.activeSelf)
			{
				RectTransform r = detailSocialSection.GetComponent<RectTransform>();
				if(r != null)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(r, newValue);
					Utility.SetRight(r, -newValue);
				}
			}

			if (detailCreditsSection != null && detailCreditsSection.gameObject.activeSelf)
			{
				RectTransform r = detailCreditsSection.GetComponent<RectTransform>();
				if(r != null)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(r, newValue);
					Utility.SetRight(r, -newValue);
				}
			}
		
			if(detailInformazioniSection != null && detailInformazioniSection.gameObject.activeSelf)
			{
				RectTransform r = detailInformazioniSection.GetComponent<RectTransform>();
				if (r != null)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(r, newValue);
					Utility.SetRight(r, -newValue);
				}
			}

			if(detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
			{
				RectTransform r = detailGiocaSection.GetComponent<RectTransform>();
				if (r != null)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(r, newValue);
					Utility.SetRight(r, -newValue);
				}
			}

			if (detailPremiSection != null && detailPremiSection.gameObject.activeSelf)
			{
				RectTransform r = detailPremiSection.GetComponent<RectTransform>();
				if (r != null)
				{
					float newValue = value + _viewportWidth;
					Utility.SetLeft(r, newValue);
					Utility.SetRight(r, -newValue);
				}
			}
		}
	}

	/// <summary>
	/// Parks home a full width to the left and switches it off. It then re-enables scrolling, shows
	/// the scrollbar of whichever list, game page 1 or prize grid is now active, and clears the
	/// transition flag last.
	/// </summary>
	private void OpenSectionAnimationComplete()
	{
		if (homeSection != null)
		{
			RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
			if (rectHome != null)
			{
				Utility.SetLeft(rectHome, -_viewportWidth);
				Utility.SetRight(rectHome, _viewportWidth);
			}
			homeSection.transform.parent.gameObject.SetActive(false);
		}

		SetEnableScrollableSections(true);
		if (dynamicSection != null && dynamicSection.transform.parent.gameObject.activeSelf)
		{
			ShowScrollbar(dynamicSection, true);
		}
		if(detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
		{
			ShowScrollbar(detailGiocaSection.transform.Find("Page 1").Find("Page 1 ScrollRect").gameObject.GetComponent<RectTransform>(), true);
		}
		if (detailPremiSection != null && detailPremiSection.gameObject.activeSelf)
		{
			ShowScrollbar(detailPremiSection.transform.Find("ScrollRect").gameObject.GetComponent<RectTransform>(), true);
		}

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Driven from -W to 0; the reverse of the open slide. Home moves from -W to 0 at full rate.
	/// Each active section moves to (value + W) × 0.8 with alpha |value/W|. At W = 1080 and value
	/// -270, home is at -270 and a section at 648 with alpha 0.25.
	/// </summary>
	private void BackHomeAnimation(float value)
	{
		if (homeSection != null)
		{
			RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
			if (rectHome != null)
			{
				Utility.SetLeft(rectHome, value);
				Utility.SetRight(rectHome, -value);
			}
		}

		if (dynamicSection != null && dynamicSection.transform.parent.gameObject.activeSelf)
		{
			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(rectDynamicSection, newValue);
				Utility.SetRight(rectDynamicSection, -newValue);
				rectDynamicSection.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}

		if (detailSocialSection != null && detailSocialSection.gameObject.activeSelf)
		{
			RectTransform r = detailSocialSection.GetComponent<RectTransform>();
			if (r != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(r, newValue);
				Utility.SetRight(r, -newValue);
				detailSocialSection.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}

		if (detailCreditsSection != null && detailCreditsSection.gameObject.activeSelf)
		{
			RectTransform r = detailCreditsSection.GetComponent<RectTransform>();
			if (r != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(r, newValue);
				Utility.SetRight(r, -newValue);
				detailCreditsSection.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}

		if(detailInformazioniSection != null && detailInformazioniSection.gameObject.activeSelf)
		{
			RectTransform r = detailInformazioniSection.GetComponent<RectTransform>();
			if (r != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(r, newValue);
				Utility.SetRight(r, -newValue);
				detailInformazioniSection.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	
		if (detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
		{
			RectTransform r = detailGiocaSection.GetComponent<RectTransform>();
			if (r != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(r, newValue);
				Utility.SetRight(r, -newValue);
				detailGiocaSection.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}

		if (detailPremiSection != null && detailPremiSection.gameObject.activeSelf)
		{
			RectTransform r = detailPremiSection.GetComponent<RectTransform>();
			if (r != null)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(r, newValue);
				Utility.SetRight(r, -newValue);
				detailPremiSection.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	}

	/// <summary>
	/// Switches off whichever top-level sections were showing. The list also loses its boxes, so
	/// the next open rebuilds them. Then scrolling and the home scrollbar return, and the flag is
	/// cleared.
	/// </summary>
	private void BackHomeAnimationComplete()
	{
		if (dynamicSection != null)
		{
			if (dynamicSection.transform.parent.gameObject.activeSelf)
			{
				dynamicSection.transform.parent.gameObject.SetActive(false);
				RemoveDynamicSectionContent();
			}
		}

		if (detailSocialSection != null)
		{
			if (detailSocialSection.gameObject.activeSelf)
			{
				detailSocialSection.gameObject.SetActive(false);
			}
		}

		if (detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
		{
			detailGiocaSection.gameObject.SetActive(false);
		}

		if (detailPremiSection != null && detailPremiSection.gameObject.activeSelf)
		{
			detailPremiSection.gameObject.SetActive(false);
		}

		if (detailInformazioniSection != null && detailInformazioniSection.gameObject.activeSelf)
		{
			detailInformazioniSection.gameObject.SetActive(false);
		}

		if (detailCreditsSection != null && detailCreditsSection.gameObject.activeSelf)
		{
			detailCreditsSection.gameObject.SetActive(false);
		}

		SetEnableScrollableSections(true);
		if(homeSection != null)
		{
			ShowScrollbar(homeSection, true);
		}

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Driven from -W to 0. The list returns from the left at full rate. The itinerary or centre
	/// page, whichever is active, drifts right to 0.8W while its alpha falls from 1 to 0.
	/// </summary>
	private void BackDynamicSectionAnimation(float value)
	{
		if (dynamicSection != null && detailItinerarioSection != null)
		{
			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				Utility.SetLeft(rectDynamicSection, value);
				Utility.SetRight(rectDynamicSection, -value);
			}

			if (detailItinerarioSection != null && detailItinerarioSection.gameObject.activeSelf)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(detailItinerarioSection, newValue);
				Utility.SetRight(detailItinerarioSection, -newValue);
				detailItinerarioSection.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}

			if (detailCentroSection != null && detailCentroSection.gameObject.activeSelf)
			{
				float newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(detailCentroSection, newValue);
				Utility.SetRight(detailCentroSection, -newValue);
				detailCentroSection.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	}

	/// <summary>
	/// Switches off the detail page that was open and empties its gallery, photo and description,
	/// so the next item opens without the old content. Both titles are cleared and _sectionToBack
	/// is reset to home, so the next back step from the list goes home.
	/// </summary>
	private void BackDynamicSectionAnimationComplete()
	{
		if (detailItinerarioSection != null)
		{
			if (detailItinerarioSection.gameObject.activeSelf)
			{
				detailItinerarioSection.gameObject.SetActive(false);

				GameObject goContentPhotoGallery = detailItinerarioSection.gameObject.transform.Find("Scroll Photo Gallery").Find("Content").gameObject;
				if (goContentPhotoGallery != null)
				{
					Utility.RemoveAllChildren(goContentPhotoGallery.transform);
				}

				GameObject goDescription = detailItinerarioSection.gameObject.transform.Find("Scroll Description").Find("Content").Find("Background Description").Find("Description").gameObject;
				if (goDescription != null)
				{
					TextWithEvents twe = goDescription.GetComponent<TextWithEvents>();
					if (twe != null)
					{
						twe.text = string.Empty;
					}
				}
			}
		}

		if(detailCentroSection != null)
		{
			if(detailCentroSection.gameObject.activeSelf)
			{
				detailCentroSection.gameObject.SetActive(false);

				GameObject goPhotoBox = detailCentroSection.gameObject.transform.Find("Scroll Description").Find("Content").Find("Photo Box Container").Find("Photo Box").gameObject;
				if (goPhotoBox != null)
				{
					PhotoBox pb = goPhotoBox.GetComponent<PhotoBox>();
					if (pb != null)
					{
						pb.SetPhoto(null);
					}
				}

				GameObject goDescription = detailCentroSection.gameObject.transform.Find("Scroll Description").Find("Content").Find("Description Container").Find("Description").gameObject;
				if (goDescription != null)
				{
					TextWithEvents twe = goDescription.GetComponent<TextWithEvents>();
					if (twe != null)
					{
						twe.text = string.Empty;
					}
				}
			}
		}

		SetEnableScrollableSections(true);
		if (dynamicSection != null)
		{
			ShowScrollbar(dynamicSection, true);
		}

		_titleToBack = string.Empty;
		_titleOnGoing = string.Empty;
		_sectionToBack = homeSection;

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Driven from -W to 0. Game page 2 comes in from the left while page 3 drifts right and fades.
	/// Both pages are looked up and cached on the first frame if needed.
	/// </summary>
	private void BackToPhotoFromFormSectionAnimation(float value)
	{
		if (detailGiocaSection != null)
		{
			if (_concorsoPage2 == null)
			{
				GameObject page2 = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
				if (page2 != null)
				{
					_concorsoPage2 = page2.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage3 == null)
			{
				GameObject page3 = detailGiocaSection.transform.Find("Page 3 (Form 1)").gameObject;
				if (page3 != null)
				{
					_concorsoPage3 = page3.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage2 != null && _concorsoPage3 != null) {
				float newValue = value;
				Utility.SetLeft(_concorsoPage2, newValue);
				Utility.SetRight(_concorsoPage2, -newValue);

				newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(_concorsoPage3, newValue);
				Utility.SetRight(_concorsoPage3, -newValue);
				_concorsoPage3.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	}

	/// <summary>
	/// Switches off form page 1 and clears titles and the back target. The header tween has already
	/// decided what the title shows.
	/// </summary>
	private void BackToPhotoFromFormSectionAnimationComplete()
	{
		if (_concorsoPage3 != null)
		{
			_concorsoPage3.gameObject.SetActive(false);
		}

		SetEnableScrollableSections(true);

		_titleToBack = string.Empty;
		_titleOnGoing = string.Empty;
		_sectionToBack = homeSection;

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Like the form-to-photo slide, but the page leaving is form page 2.
	/// </summary>
	private void BackToPhotoFromShoppingCenterSectionAnimation(float value)
	{
		if (detailGiocaSection != null)
		{
			if (_concorsoPage2 == null)
			{
				GameObject page2 = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
				if (page2 != null)
				{
					_concorsoPage2 = page2.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage4 == null)
			{
				GameObject page4 = detailGiocaSection.transform.Find("Page 4 (Form 2)").gameObject;
				if (page4 != null)
				{
					_concorsoPage4 = page4.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage2 != null && _concorsoPage4 != null)
			{
				float newValue = value;
				Utility.SetLeft(_concorsoPage2, newValue);
				Utility.SetRight(_concorsoPage2, -newValue);

				newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(_concorsoPage4, newValue);
				Utility.SetRight(_concorsoPage4, -newValue);
				_concorsoPage4.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	}

	/// <summary>
	/// Shared completion for both back steps out of form page 2. It switches off only page 4,
	/// leaving on whichever page came back.
	/// </summary>
	private void BackToPhotoOrFormFromShoppingCenterSectionAnimationComplete()
	{
		if (_concorsoPage4 != null)
		{
			_concorsoPage4.gameObject.SetActive(false);
		}

		SetEnableScrollableSections(true);

		_titleToBack = string.Empty;
		_titleOnGoing = string.Empty;
		_sectionToBack = homeSection;

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Driven from -W to 0. Form page 1 comes in from the left while page 2 drifts right and fades.
	/// </summary>
	private void BackToFormFromShoppingCenterSectionAnimation(float value)
	{
		if (detailGiocaSection != null)
		{
			if (_concorsoPage3 == null)
			{
				GameObject page3 = detailGiocaSection.transform.Find("Page 3 (Form 1)").gameObject;
				if (page3 != null)
				{
					_concorsoPage3 = page3.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage4 == null)
			{
				GameObject page4 = detailGiocaSection.transform.Find("Page 4 (Form 2)").gameObject;
				if (page4 != null)
				{
					_concorsoPage4 = page4.GetComponent<RectTransform>();
				}
			}

			if (_concorsoPage3 != null && _concorsoPage4 != null)
			{
				float newValue = value;
				Utility.SetLeft(_concorsoPage3, newValue);
				Utility.SetRight(_concorsoPage3, -newValue);

				newValue = (value + _viewportWidth) * 0.8f;
				Utility.SetLeft(_concorsoPage4, newValue);
				Utility.SetRight(_concorsoPage4, -newValue);
				_concorsoPage4.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
			}
		}
	}

	/// <summary>
	/// Driven from -W to 0. The prize grid returns from the left while the coupon drifts right to
	/// 0.8W and fades.
	/// </summary>
	private void BackToPremiSectionAnimation(float value)
	{
		if(detailPremiSection != null && detailCouponSection != null)
		{
			float newValue = value;
			Utility.SetLeft(detailPremiSection, newValue);
			Utility.SetRight(detailPremiSection, -newValue);

			newValue = (value + _viewportWidth) * 0.8f;
			Utility.SetLeft(detailCouponSection, newValue);
			Utility.SetRight(detailCouponSection, -newValue);
			detailCouponSection.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
		}
	}

	/// <summary>
	/// Besides switching off the coupon, it sets _currentPremio to null so a stray OnConfermaPremio
	/// call finds no coupon.
	/// </summary>
	private void BackToPremiSectionAnimationComplete()
	{
		if (detailCouponSection != null)
		{
			detailCouponSection.gameObject.SetActive(false);
		}

		SetEnableScrollableSections(true);

		_titleToBack = string.Empty;
		_titleOnGoing = string.Empty;
		_sectionToBack = homeSection;

		_currentPremio = null;

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Picks one back step in this order. Form page 1 goes back to the photo page. Form page 2 goes
	/// to the photo page, or to form page 1 when DataModel.FIRST_TIME_SHOW_FORM is set. The coupon
	/// goes back to the prize grid, a detail page opened from the list back to the list, and
	/// anything else home. Each places its destination a width left, shows it, freezes scrolling
	/// and starts a 0.6 s slide with a 0.3 s header fade.
	/// </summary>
	public void OnBackFromSection()
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED)
		{
			return;
		}

		if (detailGiocaSection != null && detailGiocaSection.gameObject.activeSelf)
		{
			GameObject goPage3Form1 = detailGiocaSection.transform.Find("Page 3 (Form 1)").gameObject;
			if (goPage3Form1 != null && goPage3Form1.activeSelf)
			{
				SetEnableScrollableSections(false);

				DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;

				GameObject goPage2Photo = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
				if (_concorsoPage2 == null)
				{
					_concorsoPage2 = goPage2Photo.GetComponent<RectTransform>();
				}
				if (_concorsoPage2 != null)
				{
					Utility.SetLeft(_concorsoPage2, -_viewportWidth);
					Utility.SetRight(_concorsoPage2, _viewportWidth);
					goPage2Photo.GetComponent<CanvasGroup>().alpha = 1;
					goPage2Photo.SetActive(true);
				}

				// Both back tweens run the value from -W to 0, so the destination ends at 0.
				iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackToPhotoFromFormSectionAnimation", "oncomplete", "BackToPhotoFromFormSectionAnimationComplete"));
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackSectionAnimation", "oncomplete", "HideSectionTitleOnBackSectionAnimationComplete"));
				return;
			}

			GameObject goPage4Form2 = detailGiocaSection.transform.Find("Page 4 (Form 2)").gameObject;
			if (goPage4Form2 != null && goPage4Form2.activeSelf)
			{
				SetEnableScrollableSections(false);

				DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;

				if (!DataModel.FIRST_TIME_SHOW_FORM)
				{
					GameObject goPage2Photo = detailGiocaSection.transform.Find("Page 2 (Photo)").gameObject;
					if (_concorsoPage2 == null)
					{
						_concorsoPage2 = goPage2Photo.GetComponent<RectTransform>();
					}
					if (_concorsoPage2 != null)
					{
						Utility.SetLeft(_concorsoPage2, -_viewportWidth);
						Utility.SetRight(_concorsoPage2, _viewportWidth);
						goPage2Photo.GetComponent<CanvasGroup>().alpha = 1;
						goPage2Photo.SetActive(true);
					}

					iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackToPhotoFromShoppingCenterSectionAnimation", "oncomplete", "BackToPhotoOrFormFromShoppingCenterSectionAnimationComplete"));
					iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackSectionAnimation", "oncomplete", "HideSectionTitleOnBackSectionAnimationComplete"));
				}
				else
				{
					if (_concorsoPage3 == null)
					{
						_concorsoPage3 = goPage3Form1.GetComponent<RectTransform>();
					}
					if (_concorsoPage3 != null)
					{
						Utility.SetLeft(_concorsoPage3, -_viewportWidth);
						Utility.SetRight(_concorsoPage3, _viewportWidth);
						goPage3Form1.GetComponent<CanvasGroup>().alpha = 1;
						goPage3Form1.SetActive(true);
					}

					iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackToFormFromShoppingCenterSectionAnimation", "oncomplete", "BackToPhotoOrFormFromShoppingCenterSectionAnimationComplete"));
					// Set before the header tween starts, so its completion shows the form title
					// instead of an empty header.
					_titleToBack = LanguageManager.Instance.GetTextValue("TITOLO_FORM");
					iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackSectionAnimation", "oncomplete", "HideSectionTitleOnBackSectionAnimationComplete"));
				}
				return;
			}
		}

		if (detailCouponSection != null && detailCouponSection.gameObject.activeSelf)
		{
			SetEnableScrollableSections(false);

			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;

			// The grid comes back with the tiles it already has, scrolled to the top and parked
			// one width left for the slide.
			Utility.SetLeft(detailPremiSection, -_viewportWidth);
			Utility.SetRight(detailPremiSection, _viewportWidth);

			GameObject goContainer = detailPremiSection.transform.Find("ScrollRect").gameObject;
			Utility.SetTop(goContainer.transform.Find("Content").GetComponent<RectTransform>(), 0);

			detailPremiSection.GetComponent <CanvasGroup>().alpha = 1;
			detailPremiSection.gameObject.SetActive(true);

			iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackToPremiSectionAnimation", "oncomplete", "BackToPremiSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackSectionAnimation", "oncomplete", "HideSectionTitleOnBackSectionAnimationComplete"));
			return;
		}

		// Reached from an itinerary or centre page whose opener set _sectionToBack to the list.
		if (_sectionToBack != null && _sectionToBack == dynamicSection)
		{
			SetEnableScrollableSections(false);

			if (dynamicSection != null)
			{
				DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;

				RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
				if (rectDynamicSection != null)
				{
					Utility.SetLeft(rectDynamicSection, -_viewportWidth);
					Utility.SetRight(rectDynamicSection, _viewportWidth);
					rectDynamicSection.gameObject.GetComponent<CanvasGroup>().alpha = 1;
					rectDynamicSection.gameObject.SetActive(true);
				}

				iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackDynamicSectionAnimation", "oncomplete", "BackDynamicSectionAnimationComplete"));
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackSectionAnimation", "oncomplete", "HideSectionTitleOnBackSectionAnimationComplete"));
			}
		}
		else
		{
			// Scrollbars are hidden before the slide. BackHomeAnimationComplete shows home's
			// scrollbar again.
			ShowScrollbar(dynamicSection, false);
			ShowScrollbar(detailGiocaSection.transform.Find("Page 1").Find("Page 1 ScrollRect").gameObject.GetComponent<RectTransform>(), false);

			SetEnableScrollableSections(false);

			if (homeSection != null)
			{
				RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
				if (rectHome != null)
				{
					Utility.SetLeft(rectHome, -_viewportWidth);
					Utility.SetRight(rectHome, _viewportWidth);
					rectHome.gameObject.GetComponent<CanvasGroup>().alpha = 1;
					rectHome.gameObject.SetActive(true);
				}
			}

			iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackHomeAnimation", "oncomplete", "BackHomeAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideSectionTitleOnBackHomeAnimation", "oncomplete", "HideSectionTitleOnBackHomeAnimationComplete"));

			// The logo's x is reset now, while it is still invisible, so it fades in at its home
			// position.
			if (logoApp != null)
			{
				Vector2 posLogoApp = logoApp.anchoredPosition;
				posLogoApp.x = 0;
				logoApp.anchoredPosition = posLogoApp;
			}

			// The logo fades in from 0.5 s, just before the 0.6 s slide ends, and the menu icon
			// from 0.8 s, each over 0.4 s.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.4f, "delay", 0.5f, "easetype", "easeoutquad", "onupdate", "ShowLogoOnBackHomeAnimation"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.4f, "delay", 0.8f, "easetype", "easeoutquad", "onupdate", "ShowHamburgerOnBackHomeAnimation"));
		}
	}

	/// <summary>
	/// Shows or hides the vertical scrollbar of the section's ScrollRect. Sections without a
	/// ScrollRect or scrollbar are left unchanged.
	/// </summary>
	private void ShowScrollbar(RectTransform section, bool value)
	{
		ScrollRect scrollRect = section.GetComponent<ScrollRect>();
		if (scrollRect != null)
		{
			if (scrollRect.verticalScrollbar != null)
			{
				scrollRect.verticalScrollbar.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Driven from 0 to -W. It needs all five of home, list, prize grid, itinerary and coupon set,
	/// or nothing moves. Whichever of home, list or prize grid is active recedes at 80% and fades.
	/// The active itinerary or coupon page comes in from W to 0.
	/// </summary>
	private void OpenDetailSectionAnimation(float value)
	{
		if(homeSection != null && dynamicSection != null && detailItinerarioSection != null && detailPremiSection != null && detailCouponSection != null)
		{
			RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
			if (rectHome != null)
			{
				if (rectHome.gameObject.activeSelf)
				{
					float newValue = value * 0.8f;
					Utility.SetLeft(rectHome, newValue);
					Utility.SetRight(rectHome, -newValue);
					rectHome.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f - Mathf.Abs(value / _viewportWidth);
				}
			}

			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				if (rectDynamicSection.gameObject.activeSelf)
				{
					float newValue = value * 0.8f;
					Utility.SetLeft(rectDynamicSection, newValue);
					Utility.SetRight(rectDynamicSection, -newValue);
					rectDynamicSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f - Mathf.Abs(value / _viewportWidth);
				}
			}

			if(detailPremiSection.gameObject.activeSelf)
			{
				float newValue = value * 0.8f;
				Utility.SetLeft(detailPremiSection, newValue);
				Utility.SetRight(detailPremiSection, -newValue);
				detailPremiSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f - Mathf.Abs(value / _viewportWidth);
			}

			if (detailItinerarioSection.gameObject.activeSelf)
			{
				float newValue = value + _viewportWidth;
				Utility.SetLeft(detailItinerarioSection, newValue);
				Utility.SetRight(detailItinerarioSection, -newValue);
			}

			if (detailCouponSection.gameObject.activeSelf)
			{
				float newValue = value + _viewportWidth;
				Utility.SetLeft(detailCouponSection, newValue);
				Utility.SetRight(detailCouponSection, -newValue);
			}
		}
	}

	/// <summary>
	/// Parks and switches off whichever of home, list or prize grid was the page left behind, then
	/// clears the flag.
	/// </summary>
	private void OpenDetailSectionAnimationComplete()
	{
		if (homeSection != null)
		{
			if (homeSection.transform.parent.gameObject.activeSelf)
			{
				RectTransform rectHome = homeSection.transform.parent.GetComponent<RectTransform>();
				if (rectHome != null)
				{
					Utility.SetLeft(rectHome, -_viewportWidth);
					Utility.SetRight(rectHome, _viewportWidth);
				}
				homeSection.transform.parent.gameObject.SetActive(false);
			}
		}

		if (dynamicSection != null)
		{
			if (dynamicSection.transform.parent.gameObject.activeSelf)
			{
				RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
				if (rectDynamicSection != null)
				{
					Utility.SetLeft(rectDynamicSection, -_viewportWidth);
					Utility.SetRight(rectDynamicSection, _viewportWidth);
				}
				dynamicSection.transform.parent.gameObject.SetActive(false);
			}
		}

		if (detailPremiSection != null)
		{
			if (detailPremiSection.gameObject.activeSelf)
			{
				Utility.SetLeft(detailPremiSection, -_viewportWidth);
				Utility.SetRight(detailPremiSection, _viewportWidth);
				detailPremiSection.gameObject.SetActive(false);
			}
		}

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Fills the centre page from item and slides it in over the list. It sets the photo box, up to
	/// four social link buttons, address, phone, fax and email rows, the "how_come_" description,
	/// and map and web buttons. Rows with blank values are hidden. Back returns to the list.
	/// </summary>
	private void OpenDetailCentroSection(JSONNode item)
	{
		if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED || item == null)
		{
			return;
		}

		if (detailCentroSection != null)
		{
			DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
			detailCentroSection.gameObject.SetActive(false);

			GameObject goScrollDescription = detailCentroSection.transform.Find("Scroll Description").gameObject;
			if (goScrollDescription != null)
			{
				GameObject goContent = goScrollDescription.transform.Find("Content").gameObject;
				if (goContent != null)
				{
					Utility.SetTop(goContent.GetComponent<RectTransform>(), 0);

					string lang = LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;

					GameObject goPhotoBox = goContent.transform.Find("Photo Box Container").Find("Photo Box").gameObject;
					if(goPhotoBox != null)
					{
						PhotoBox pb = goPhotoBox.GetComponent<PhotoBox>();
						pb.title = item["title_" + lang];
						pb.caption = item["caption_" + lang];

						if (item["shadow_color"] != null && ((string)item["shadow_color"]).Trim() != string.Empty)
						{
							pb.SetShadowColor(Utility.HexToColor(((string)item["shadow_color"]).Trim().Substring(1)));
						}

						if (item["photo_preview"] != null && ((string)item["photo_preview"]).Trim() != string.Empty)
						{
							pb.SetPhoto(item["photo_preview"]);
						}
						else
						{
							pb.SetPhoto(null);
						}

						if (item["decoro"] != null && item["decoro"]["image"] != null)
						{
							JSONNode decoroNode = item["decoro"];
							GameObject goDecoro = pb.transform.Find("Overlayer").gameObject;
							if (goDecoro != null)
							{
								Image imgDecoro = goDecoro.GetComponent<Image>();
								if (imgDecoro != null)
								{
									string strImg = decoroNode["image"];
									Sprite sprt = Resources.Load(strImg, typeof(Sprite)) as Sprite;
									if (sprt != null)
									{
										imgDecoro.sprite = sprt;

										RectTransform rd = goDecoro.GetComponent<RectTransform>();
										rd.localScale = new Vector3(decoroNode["scale"]["x"].AsFloat, decoroNode["scale"]["y"].AsFloat, decoroNode["scale"]["z"].AsFloat);
										rd.localRotation = Quaternion.Euler(new Vector3(decoroNode["rotation"]["x"].AsFloat, decoroNode["rotation"]["y"].AsFloat, decoroNode["rotation"]["z"].AsFloat));
										rd.anchoredPosition = new Vector2(decoroNode["position"]["x"].AsFloat, decoroNode["position"]["y"].AsFloat);
										rd.sizeDelta = new Vector2(decoroNode["size"]["width"].AsFloat, decoroNode["size"]["height"].AsFloat);

										goDecoro.SetActive(true);
									}
								}
							}
						}

						pb.Init();
					}

					// The bar shows only if at least one button got a link. Listeners are removed
					// before adding, because this page object is reused for each centre; without
					// that, one tap would open every link added on earlier visits.
					bool showSocialBar = false;
					GameObject goSocialBar = goContent.transform.Find("Social Bar").gameObject;

					GameObject goBtnFacebook = goSocialBar.transform.Find("Facebook").gameObject;
					if (goBtnFacebook != null)
					{
						if (item["social"] != null && item["social"]["facebook"] != null && ((string)item["social"]["facebook"]).Trim() != string.Empty)
						{
							Button btnFacebook = goBtnFacebook.GetComponent<Button>();
							if (btnFacebook != null)
							{
								btnFacebook.onClick.RemoveAllListeners();

								btnFacebook.onClick.AddListener(() => {
									Application.OpenURL(item["social"]["facebook"]);
								});

								showSocialBar = true;
								goBtnFacebook.SetActive(true);
							}
						}
						else
						{
							goBtnFacebook.SetActive(false);
						}
					}
					GameObject goBtnTwitter = goSocialBar.transform.Find("Twitter").gameObject;
					if (goBtnTwitter != null)
					{
						if (item["social"] != null && item["social"]["twitter"] != null && ((string)item["social"]["twitter"]).Trim() != string.Empty)
						{
							Button btnTwitter = goBtnTwitter.GetComponent<Button>();
							if (btnTwitter != null)
							{
								btnTwitter.onClick.RemoveAllListeners();

								btnTwitter.onClick.AddListener(() => {
									Application.OpenURL(item["social"]["twitter"]);
								});
	
								showSocialBar = true;
								goBtnTwitter.SetActive(true);
							}
						}
						else
						{
							goBtnTwitter.SetActive(false);
						}
					}
					GameObject goBtnInstagram = goSocialBar.transform.Find("Instagram").gameObject;
					if (goBtnInstagram != null)
					{
						if (item["social"] != null && item["social"]["instagram"] != null && ((string)item["social"]["instagram"]).Trim() != string.Empty)
						{
							Button btnInstagram = goBtnInstagram.GetComponent<Button>();
							if (btnInstagram != null)
							{
								btnInstagram.onClick.RemoveAllListeners();

								btnInstagram.onClick.AddListener(() => {
									Application.OpenURL(item["social"]["instagram"]);
								});
	
								showSocialBar = true;
								goBtnInstagram.SetActive(true);
							}
						}
						else
						{
							goBtnInstagram.SetActive(false);
						}
					}
					GameObject goBtnYouTube = goSocialBar.transform.Find("YouTube").gameObject;
					if (goBtnYouTube != null)
					{
						if (item["social"] != null && item["social"]["youtube"] != null && ((string)item["social"]["youtube"]).Trim() != string.Empty)
						{
							Button btnYoutube = goBtnYouTube.GetComponent<Button>();
							if (btnYoutube != null)
							{
								btnYoutube.onClick.RemoveAllListeners();

								btnYoutube.onClick.AddListener(() => {
									Application.OpenURL(item["social"]["youtube"]);
								});

								showSocialBar = true;
								goBtnYouTube.SetActive(true);
							}
						}
						else
						{
							goBtnYouTube.SetActive(false);
						}
					}

					goSocialBar.SetActive(showSocialBar);

					GameObject goAddressElement = goContent.transform.Find("Address Element").gameObject;
					if (goAddressElement != null)
					{
						if (item["address_" + lang] != null && ((string)item["address_" + lang]).Trim() != string.Empty)
						{
							Text txtAddress = goAddressElement.transform.Find("Text").GetComponent<Text>();
							if (txtAddress != null)
							{
								txtAddress.text = item["address_" + lang];
								goAddressElement.SetActive(true);
							}
						}
						else
						{
							goAddressElement.SetActive(false);
						}
					}

					// Phone, fax and email rows each get bottom padding 0 when shown, and the last
					// one shown then gets 80. With phone and email present and fax blank, email
					// ends with 80 and phone with 0.
					GameObject goElementForBottom = null;

					GameObject goPhoneElement = goContent.transform.Find("Phone Element").gameObject;
					if (goPhoneElement != null)
					{
						if (item["phone_" + lang] != null && ((string)item["phone_" + lang]).Trim() != string.Empty)
						{
							Text txtPhone = goPhoneElement.transform.Find("Text").GetComponent<Text>();
							if (txtPhone != null)
							{
								txtPhone.text = item["phone_" + lang];

								HorizontalLayoutGroup phoneElementLayoutGroup = goPhoneElement.GetComponent<HorizontalLayoutGroup>();
								if (phoneElementLayoutGroup != null)
								{
									RectOffset cp = phoneElementLayoutGroup.padding;
									cp.bottom = 0;
									phoneElementLayoutGroup.padding = cp;
								}

								goPhoneElement.SetActive(true);

								goElementForBottom = goPhoneElement;
							}
						}
						else
						{
							goPhoneElement.SetActive(false);
						}
					}

					GameObject goFaxElement = goContent.transform.Find("Fax Element").gameObject;
					if (goFaxElement != null)
					{
						if (item["fax_" + lang] != null && ((string)item["fax_" + lang]).Trim() != string.Empty)
						{
							Text txtFax = goFaxElement.transform.Find("Text").GetComponent<Text>();
							if (txtFax != null)
							{
								txtFax.text = item["fax_" + lang];

								HorizontalLayoutGroup faxElementLayoutGroup = goFaxElement.GetComponent<HorizontalLayoutGroup>();
								if (faxElementLayoutGroup != null)
								{
									RectOffset cp = faxElementLayoutGroup.padding;
									cp.bottom = 0;
									faxElementLayoutGroup.padding = cp;
								}

								goFaxElement.SetActive(true);

								goElementForBottom = goFaxElement;
							}
						}
						else
						{
							goFaxElement.SetActive(false);
						}
					}

					GameObject goEmailElement = goContent.transform.Find("Email Element").gameObject;
					if (goEmailElement != null)
					{
						// The email row needs both an address and a localized label. It displays
						// the label, and a tap opens a mailto: link to the address.
						if (item["email"] != null && ((string)item["email"]).Trim() != string.Empty && item["email_label_" + lang] != null && ((string)item["email_label_" + lang]).Trim() != string.Empty)
						{
							Text txtEmail = goEmailElement.transform.Find("Text").GetComponent<Text>();
							if (txtEmail != null)
							{
								txtEmail.text = item["email_label_" + lang];

								HorizontalLayoutGroup emailElementLayoutGroup = goEmailElement.GetComponent<HorizontalLayoutGroup>();
								if (emailElementLayoutGroup != null)
								{
									RectOffset cp = emailElementLayoutGroup.padding;
									cp.bottom = 0;
									emailElementLayoutGroup.padding = cp;
								}

								Button emailButton = goEmailElement.GetComponent<Button>();
								if (emailButton != null)
								{
									emailButton.onClick.RemoveAllListeners();
									emailButton.onClick.AddListener(() => {
										Application.OpenURL("mailto:" + (string)item["email"]);
									});
								}

								goEmailElement.SetActive(true);

								goElementForBottom = goEmailElement;
							}
						}
						else
						{
							goEmailElement.SetActive(false);
						}
					}

					if(goElementForBottom != null)
					{
						HorizontalLayoutGroup elementForBottomLayoutGroup = goElementForBottom.GetComponent<HorizontalLayoutGroup>();
						if (elementForBottomLayoutGroup != null)
						{
							RectOffset cp = elementForBottomLayoutGroup.padding;
							cp.bottom = 80;
							elementForBottomLayoutGroup.padding = cp;
						}
					}

					GameObject goDescription = goContent.transform.Find("Description Container").Find("Description").gameObject;
					if (goDescription != null)
					{
						TextWithEvents twe = goDescription.GetComponent<TextWithEvents>();
						if (twe != null)
						{
							JSONNode descrNode = item["how_come_" + lang];
							if (descrNode != null && ((string)descrNode).Trim() != string.Empty)
							{
								twe.text = descrNode;
							}
							else
							{
								twe.text = string.Empty;
							}
						}
					}

					// Reused for the second group, map and web, which follows the same rule on its
					// own: the last row shown gets 80.
					goElementForBottom = null;

					GameObject goMapElement = goContent.transform.Find("Map Element").gameObject;
					if (goMapElement != null)
					{
						// The map row needs only the key to be present, while the web row also
						// rejects a blank value.
						if (item["url_map"] != null)
						{
							Button mapButton = goMapElement.GetComponent<Button>();
							if (mapButton != null)
							{
								mapButton.onClick.RemoveAllListeners();
								mapButton.onClick.AddListener(() => {
									Application.OpenURL(item["url_map"]);
								});
							}

							HorizontalLayoutGroup elementForBottomLayoutGroup = goMapElement.GetComponent<HorizontalLayoutGroup>();
							if (elementForBottomLayoutGroup != null)
							{
								RectOffset cp = elementForBottomLayoutGroup.padding;
								cp.bottom = 0;
								elementForBottomLayoutGroup.padding = cp;
							}

							goElementForBottom = goMapElement;

							goMapElement.SetActive(true);
						}
						else
						{
							goMapElement.SetActive(false);
						}
					}

					GameObject goWebElement = goContent.transform.Find("Web Element").gameObject;
					if (goWebElement != null)
					{
						if (item["url"] != null && ((string)item["url"]).Trim() != string.Empty)
						{
							Button webButton = goWebElement.GetComponent<Button>();
							if (webButton != null)
							{
								webButton.onClick.RemoveAllListeners();
								webButton.onClick.AddListener(() => {
									Application.OpenURL(item["url"]);
								});
							}

							HorizontalLayoutGroup elementForBottomLayoutGroup = goWebElement.GetComponent<HorizontalLayoutGroup>();
							if (elementForBottomLayoutGroup != null)
							{
								RectOffset cp = elementForBottomLayoutGroup.padding;
								cp.bottom = 0;
								elementForBottomLayoutGroup.padding = cp;
							}

							goElementForBottom = goWebElement;

							goWebElement.SetActive(true);
						}
						else
						{
							goWebElement.SetActive(false);
						}
					}

					if (goElementForBottom != null)
					{
						HorizontalLayoutGroup elementForBottomLayoutGroup = goElementForBottom.GetComponent<HorizontalLayoutGroup>();
						if (elementForBottomLayoutGroup != null)
						{
							RectOffset cp = elementForBottomLayoutGroup.padding;
							cp.bottom = 80;
							elementForBottomLayoutGroup.padding = cp;
						}
					}
				}
			}

			SetEnableScrollableSections(false);

			Utility.SetLeft(detailCentroSection, _viewportWidth);
			Utility.SetRight(detailCentroSection, -_viewportWidth);

			detailCentroSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

			detailCentroSection.gameObject.SetActive(true);

			_titleToBack = string.Empty;
			if (sectionTitle != null)
			{
				if (_sectionTitleText == null)
				{
					_sectionTitleText = sectionTitle.GetComponent<Text>();
				}
				if (_sectionTitleText != null)
				{
					_titleToBack = _sectionTitleText.text;
				}
			}
			_titleOnGoing = item["title_" + LanguageManager.Instance.CurrentlyLoadedCulture.languageCode];

			// Set to the list unconditionally, since this page opens only from a list tap.
			_sectionToBack = dynamicSection;

			// Uses its own slide pair, which moves only the list and this page, unlike
			// OpenDetailSectionAnimation.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenDetailCentroSectionAnimation", "oncomplete", "OpenDetailCentroSectionAnimationComplete"));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideTitleOnOpenDetailSectionAnimation", "oncomplete", "HideTitleOnOpenDetailSectionAnimationComplete"));
			// Centre details show the logoValneto image in place of the plain title fade.
			iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.4f, "easetype", "easeoutquad", "onupdate", "ShowDetailCentroSectionTitleOnOpenDetailCentroSectionAnimation"));
		}
	}

	/// <summary>
	/// Driven from 0 to -W. The list moves at 80% of the value and fades, and the centre page comes
	/// in from W to 0. Unlike OpenDetailSectionAnimation, it moves the list without checking
	/// whether it is active.
	/// </summary>
	private void OpenDetailCentroSectionAnimation(float value)
	{
		if (dynamicSection != null && detailCentroSection != null)
		{
			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				float newValue = value * 0.8f;
				Utility.SetLeft(rectDynamicSection, newValue);
				Utility.SetRight(rectDynamicSection, -newValue);
				rectDynamicSection.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f - Mathf.Abs(value / _viewportWidth);
			}

			float newValueCentro = value + _viewportWidth;
			Utility.SetLeft(detailCentroSection, newValueCentro);
			Utility.SetRight(detailCentroSection, -newValueCentro);
		}
	}

	/// <summary>
	/// Parks the list a full width left, switches it off and clears the flag.
	/// </summary>
	private void OpenDetailCentroSectionAnimationComplete()
	{
		if (dynamicSection != null)
		{
			RectTransform rectDynamicSection = dynamicSection.transform.parent.GetComponent<RectTransform>();
			if (rectDynamicSection != null)
			{
				Utility.SetLeft(rectDynamicSection, -_viewportWidth);
				Utility.SetRight(rectDynamicSection, _viewportWidth);
			}
			dynamicSection.transform.parent.gameObject.SetActive(false);
		}

		DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
	}

	/// <summary>
	/// Driven from 100 down to 0. The image slides in from 200 units right and fades in, and is
	/// switched on in the first frame.
	/// </summary>
	private void ShowDetailCentroSectionTitleOnOpenDetailCentroSectionAnimation(float value)
	{
		if (logoValneto != null)
		{
			Vector2 posLogoValneto = logoValneto.anchoredPosition;
			posLogoValneto.x = value * 2.0f;
			logoValneto.anchoredPosition = posLogoValneto;

			if (_logoValnetoImage == null)
			{
				_logoValnetoImage = logoValneto.GetComponent<Image>();
			}

			Color c = _logoValnetoImage.color;
			c.a = (100.0f - value) / 100.0f;
			_logoValnetoImage.color = c;

			if (!logoValneto.gameObject.activeSelf)
			{
				logoValneto.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// First step of a two-step confirmation: hides Convalida and shows Conferma and Indietro.
	/// </summary>
	public void OnConvalidaPremio()
	{
		_btnConvalidaPremio.SetActive(false);
		_btnConfermaPremio.SetActive(true);
		_btnIndietroConvalidaPremio.SetActive(true);
	}
	 
	/// <summary>
	/// Finds the coupon's prize in the stored list by id and starts the server request for it. If
	/// the stored list is empty or no coupon is current, it does nothing. If no stored prize has
	/// that id, the loading overlay is hidden and the generic server error is shown.
	/// </summary>
	public void OnConfermaPremio()
	{
		if(DataModel.PREMI_VINTI != null && DataModel.PREMI_VINTI.Trim() != string.Empty && _currentPremio != null)
		{
			JSONNode node = JSON.Parse(DataModel.PREMI_VINTI);
			if (node != null)
			{
				JSONArray arrPremi = node["premi"].AsArray;
				if (arrPremi != null)
				{
					if (loading != null)
					{
						loading.SetActive(true);
					}

					// Ids are compared as strings, so "7" and "07" do not match.
					string id = _currentPremio["id"];

					for (int i = 0; i < arrPremi.Count; i++)
					{
						JSONNode premio = arrPremi[i];
						if (premio != null)
						{
							string idPremio = premio["id"];
							if (idPremio == id)
							{
								StartCoroutine(SendConfermaPremio(premio));

								return;
							}
						}
					}

					if (loading != null)
					{
						loading.SetActive(false);
					}
					ShowAlert(LanguageManager.Instance.GetTextValue("ERRORE"), LanguageManager.Instance.GetTextValue("ERRORE_GENERICO_SERVER"));
				}
			}
		}
	}

	/// <summary>
	/// Posts the prize id, the device identifier and a PNG file to the collection endpoint, then
	/// reads the JSON reply. On "SUCCESS", the prize gets today's collection date in the stored
	/// JSON and in PlayerPrefs, and the coupon and its grid tile are updated in place. Known
	/// "FAILED" codes get a localized warning; anything else falls to the generic server error.
	/// </summary>
	private IEnumerator SendConfermaPremio(JSONNode premio)
	{
		if (premio != null)
		{
			// The uploaded file is the texture of the Sprite named "temp" under Resources, encoded
			// as PNG.
			Sprite sprtCanvas = Resources.Load("temp", typeof(Sprite)) as Sprite;
			byte[] bytes = sprtCanvas.texture.EncodeToPNG();

			string idPremio = premio["id"];

			WWWForm form = new WWWForm();
			// The id is sent as an integer, so the stored id must be numeric text for int.Parse to
			// accept it.
			form.AddField("idPremio", int.Parse(idPremio));
			form.AddField("idu", SystemInfo.deviceUniqueIdentifier);
			form.AddBinaryData("file", bytes, "test.png", "image/png");

			// form.headers carries the multipart content type. Accept is added to it, and the
			// Hashtable is converted because this WWW constructor takes a string dictionary.
			Hashtable headers = form.headers;
			byte[] rawData = form.data;
			headers.Add("Accept", "application/json");
			Dictionary<string, string> h = Utility.HashtableToDictionary(headers);

			WWW www = new WWW(DataModel.SERVICES_URL + "concorso/riscossione", rawData, h);
			yield return www;

			// On a transport error the raw error text is shown, and genericError stays false, so
			// only one alert appears.
			if (www.error != null)
			{
				ShowAlert(LanguageManager.Instance.GetTextValue("ERRORE"), www.error);
				if (loading != null)
				{
					loading.SetActive(false);
				}
			}
			else
			{
				// Any reply that does not fit the expected shape sets genericError. It is reported
				// once, after all the checks.
				bool genericError = false;
				if (www.bytes == null || www.bytes.Length == 0)
				{
					genericError = true;
				}
				else
				{
					string jsonData = Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length);
					if(jsonData == null || jsonData.Trim() == string.Empty)
					{
						genericError = true;
					}
					else
					{
						JSONNode node = JSON.Parse(jsonData);
						if (node == null)
						{
							genericError = true;
						}
						else
						{
							string status = node["status"];
							if(status == null)
							{
								genericError = true;
							}
							else
							{
								// Only the first validation message is read. Three codes count as
								// the generic error, three get their own warning, and any other is
								// also generic.
								if(status.Trim().ToUpper() == "FAILED")
								{
									JSONArray vmList = node["validation_messages"].AsArray;
									if (vmList == null || vmList.Count == 0)
									{
										genericError = true;
									}
									else
									{
										string vm = vmList[0];
										if(vm == null || vm.Trim().ToUpper() == "ERRORE_RISCOSSIONE" || vm.Trim().ToUpper() == "PREMIO_NON_TROVATO" || vm.Trim().ToUpper() == "RISCOSSIONE_NON_CONSENTITA")
										{
											genericError = true;
										}
										else
										{
											if (vm.Trim().ToUpper() == "RISCOSSIONE_SCADUTA" || vm.Trim().ToUpper() == "PREMIO_GIA_RISCOSSO" || vm.Trim().ToUpper() == "PREMIO_NON_ASSEGNATO")
											{
												if(loading != null)
												{
													loading.SetActive(false);
												}
												// The upper-cased code doubles as the localization
												// key, so each of the three needs a matching text
												// entry.
												ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue(vm.Trim().ToUpper()));
											}
											else
											{
												genericError = true;
											}
										}
									}
								}
								else
								{
									if (status.Trim().ToUpper() == "SUCCESS")
									{
										CultureInfo ci = new CultureInfo("it-IT");
										DateTime dt = DateTime.Now;
										// Written as year-month-day. This is the string a later
										// grid build or coupon layout treats as the collection
										// date.
										string strDate = dt.ToString("yyyy-MM-dd", ci);

										// The stored JSON is parsed afresh, the matching prize
										// gets today's date, and the whole document is written
										// back. Both DataModel.PREMI_VINTI and PlayerPrefs under
										// DataModel.LOCAL_PREMI are updated, so the next grid
										// build colours the prize as collected.
										JSONNode premi = JSON.Parse(DataModel.PREMI_VINTI);
										if (premi != null)
										{
											JSONArray arrPremi = premi["premi"].AsArray;
											if (arrPremi != null)
											{

												for (int i = 0; i < arrPremi.Count; i++)
												{
													JSONNode localPremio = arrPremi[i];
													if (localPremio != null)
													{
														string id = localPremio["id"];
														if (id == idPremio)
														{
															localPremio["data_riscossione"] = strDate;
															break;
														}
													}
												}
											}
										}

										DataModel.PREMI_VINTI = premi.ToString();
										PlayerPrefs.SetString(DataModel.LOCAL_PREMI, DataModel.PREMI_VINTI);

										if (loading != null)
										{
											loading.SetActive(false);
										}

										// The coupon on screen switches straight to its collected
										// state: marker text at alpha 0.7, state text shown, and
										// all three action buttons hidden.
										GameObject goContent = detailCouponSection.transform.Find("ScrollRect").Find("Content").gameObject;
										GameObject goPerPersonale = goContent.transform.Find("Panel").Find("Per Personale").gameObject;
										GameObject goState = goPerPersonale.transform.Find("Text State").gameObject;

										GameObject goMarker = goContent.transform.Find("Marker").gameObject;
										if (goMarker != null && goState != null)
										{
											Text txtMarker = goMarker.GetComponent<Text>();
											if (txtMarker != null)
											{
												
												txtMarker.text = LanguageManager.Instance.GetTextValue("CONVALIDATO");
												if (goState != null)
												{
													Text txtState = goState.GetComponent<Text>();
													if (txtState != null)
													{
														txtState.text = LanguageManager.Instance.GetTextValue("COUPON_CONVALIDATO");
													}
												}
												
												Color c = txtMarker.color;
												c.a = 0.7f;
												txtMarker.color = c;
											}

											_btnConvalidaPremio.SetActive(false);
											_btnConfermaPremio.SetActive(false);
											_btnIndietroConvalidaPremio.SetActive(false);

											goState.SetActive(true);
										}

										// The tile in the already-built prize grid is recoloured
										// in place and its prize node gets the collection date, so
										// going back and opening it again shows the new state
										// without rebuilding the grid.
										GameObject goItems = detailPremiSection.transform.Find("ScrollRect").Find("Content").Find("Panel").Find("Items").gameObject;
										if(goItems != null)
										{
											foreach(Transform t in goItems.transform)
											{
												PremioVO item = t.GetComponent<PremioVO>();
												if (item != null && item.premio != null)
												{
													string idP = item.premio["id"];
													if(idP == idPremio)
													{
														item.premio["data_riscossione"] = strDate;
														Image img = t.GetComponent<Image>();
														img.color = Utility.HexToColor("d5dc21");
														break;
													}
												}
											}
										}
									}
									else
									{
										genericError = true;
									}
								}
							}
						}
					}
				}

				if (genericError)
				{
					if(loading != null)
					{
						loading.SetActive(false);
					}
					ShowAlert(LanguageManager.Instance.GetTextValue("ERRORE"), LanguageManager.Instance.GetTextValue("ERRORE_GENERICO_SERVER"));
				}
			}
		}
	}

	/// <summary>
	/// Fills the alert's "Title" and "Message" texts under "Panel", then shows it. Nothing happens
	/// if no alert is assigned.
	/// </summary>
	private void ShowAlert(string title, string message)
	{
		if(alert != null)
		{
			GameObject goTitle = alert.transform.Find("Panel").Find("Title").gameObject;
			if(goTitle != null)
			{
				Text txtTitle = goTitle.GetComponent<Text>();
				if(txtTitle != null)
				{
					txtTitle.text = title;
				}
			}

			GameObject goMessage = alert.transform.Find("Panel").Find("Message").gameObject;
			if (goMessage != null)
			{
				Text txtMessage = goMessage.GetComponent<Text>();
				if (txtMessage != null)
				{
					txtMessage.text = message;
				}
			}

			alert.SetActive(true);
		}
	}

	/// <summary>
	/// Public so a button in the alert can close it. The back key closes it through Update.
	/// </summary>
	public void HideAlert()
	{
		if(alert != null)
		{
			alert.SetActive(false);
		}
	}

	/// <summary>
	/// Cancels the confirmation step, restoring the single Convalida button.
	/// </summary>
	public void OnIndietroConvalidaPremio()
	{
		_btnConvalidaPremio.SetActive(true);
		_btnConfermaPremio.SetActive(false);
		_btnIndietroConvalidaPremio.SetActive(false);
	}
}
