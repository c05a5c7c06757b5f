// The scene of the app, built in code: in Unity the scene file creates these objects and
// components, sets the fields that the inspector shows and wires the buttons to their handlers.
// Only what the scripts look up, read or are wired to is here; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AppScene
{
	/// <summary>
	/// The screen and canvas size in pixels, which BuildScene passes to EngineHost.SetScreenSize.
	/// </summary>
	public const float Width = 1080f, Height = 1920f;

	/// <summary>
	/// Handles to the built objects, public so that code outside the build can reach them. Prefabs
	/// holds the inactive templates.
	/// </summary>
	public GameObject Canvas, MainView, Content, Menu, Alert, Loading, Intro, UIAR, TreDAR, Prefabs;
	public NavigationSystem Navigation;
	public PugliaMiniaturaSystem Contest;
	public AppMenu AppMenu;
	public AnimationsFunctions Animations;
	public DetectCurrentARImageTarget Tracker;

	public static AppScene Build ()
	{
		AppScene scene = new AppScene ();
		scene.BuildScene ();
		return scene;
	}

	/// <summary>The intro's clip lasts one second; its last animation event is OnIntroEnded.</summary>
	public void PlayIntro ()
	{
		// Runs the engine for the clip's length, then calls the event handler directly, followed
		// by one more frame.
		EngineHost.Run (1f);
		Animations.OnIntroEnded ();
		EngineHost.Frame ();
	}

	// --- building blocks -------------------------------------------------------------------

	/// <summary>A UI object; stretched over its parent when no size is given.</summary>
	private static GameObject Node (Transform parent, string name, float width = 0, float height = 0, float x = 0, float y = 0, bool active = true)
	{
		// The object is created with a RectTransform so the cast below holds. SetParent with false
		// keeps the local values set here instead of preserving a world position.
		GameObject go = new GameObject (name, typeof (RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		if (parent != null) {
			rt.SetParent (parent, false);
		}
		// Width and height both zero mean stretch: anchors at the parent's corners and no size
		// delta give the parent's size. Giving only one of them, as ScrollView does for its
		// Content, takes the fixed-size branch.
		if (width == 0 && height == 0) {
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
		} else {
			rt.sizeDelta = new Vector2 (width, height);
		}
		rt.anchoredPosition = new Vector2 (x, y);
		// The active state is set last, so an inactive node is still fully set up.
		go.SetActive (active);
		return go;
	}

	private static T Add<T> (GameObject go, Action<T> init = null) where T : Component
	{
		T c = go.AddComponent<T> ();
		if (init != null) {
			// init runs on the new component before it is returned, which lets callers set
			// inspector fields in one expression.
			init (c);
		}
		return c;
	}

	private static Text Label (Transform parent, string name, string key = null, string text = "")
	{
		GameObject go = Node (parent, name, 1000, 100);
		Text t = Add<Text> (go, x => x.text = text);
		// A null key gives a plain text showing the literal text. Any other key, the empty one
		// included, also adds a SmartLocalizedText.
		if (key != null) {
			Add<SmartLocalizedText> (go, x => x.key = key);
		}
		return t;
	}

	private static Button ButtonNode (Transform parent, string name, string labelKey, UnityAction onClick, float width = 600, float height = 140, float y = 0)
	{
		GameObject go = Node (parent, name, width, height, 0, y);
		Add<Image> (go);
		Button b = Add<Button> (go);
		if (onClick != null) {
			b.onClick.AddListener (onClick);
		}
		// A labelled button gets a "Text" child and a LocalizedButton holding the same key. A null
		// key leaves an unlabelled button, which IconButton relies on.
		if (labelKey != null) {
			Label (go.transform, "Text", labelKey);
			Add<LocalizedButton> (go, x => x.label = labelKey);
		}
		return b;
	}

	private static Button IconButton (Transform parent, string name, UnityAction onClick, bool active = true)
	{
		Button b = ButtonNode (parent, name, null, onClick, 120, 120);
		Add<Image> (Node (b.transform, "Icon", 80, 80));
		// Deactivating only after the Icon child is added keeps hidden icon buttons complete.
		b.gameObject.SetActive (active);
		return b;
	}

	/// <summary>A section that slides: CanvasGroup, stretched, inactive until opened.</summary>
	private static GameObject Section (Transform parent, string name)
	{
		GameObject go = Node (parent, name, active: false);
		Add<CanvasGroup> (go);
		return go;
	}

	/// <summary>A vertical scroll view with its Content (top-anchored, laid out) and a fading scrollbar.</summary>
	private static ScrollRect ScrollView (Transform parent, string name, float contentHeight = 3000, bool layout = true, bool scrollbar = false)
	{
		GameObject go = Node (parent, name);
		ScrollRect sr = Add<ScrollRect> (go, x => x.horizontal = false);
		GameObject content = Node (go.transform, "Content", 0, contentHeight);
		RectTransform rc = (RectTransform)content.transform;
		// Content is anchored across the full width at the top with a top pivot, so its height
		// extends downward from the view's top edge.
		rc.anchorMin = new Vector2 (0, 1);
		rc.anchorMax = new Vector2 (1, 1);
		rc.pivot = new Vector2 (0.5f, 1);
		rc.sizeDelta = new Vector2 (0, contentHeight);
		sr.content = rc;
		// Passing layout false leaves Content free for another layout, as the horizontal gallery
		// adds its own.
		if (layout) {
			Add<VerticalLayoutGroup> (content, x => x.spacing = 20);
		}
		if (scrollbar) {
			GameObject bar = Node (go.transform, "Scrollbar", 12, 1600, 520, 0);
			sr.verticalScrollbar = Add<Scrollbar> (bar);
			HideShowScrollbar hide = Add<HideShowScrollbar> (bar);
			// The handle starts fully transparent, and every scrollbar value change calls
			// HideShowScrollbar.OnScrollbarChange.
			hide.image = Add<Image> (Node (bar.transform, "Handle", 12, 200), x => x.color = new Color (1, 1, 1, 0));
			sr.verticalScrollbar.onValueChanged.AddListener (v => hide.OnScrollbarChange ());
		}
		return sr;
	}

	private static GameObject Row (Transform parent, string name, UnityAction onClick = null)
	{
		// A 1080 by 120 line of icon and text. Only rows given a handler get a Button, so only
		// those can be tapped.
		GameObject go = Node (parent, name, 1080, 120);
		Add<HorizontalLayoutGroup> (go, x => x.padding = new RectOffset (40, 40, 20, 0));
		if (onClick != null) {
			Add<Button> (go).onClick.AddListener (onClick);
		}
		Add<Image> (Node (go.transform, "Icon", 80, 80));
		Label (go.transform, "Text");
		return go;
	}

	// --- the scene -----------------------------------------------------------------------

	private void BuildScene ()
	{
		// Order matters here. The prefabs are built before the centre detail, which copies the
		// photo box template. The home and list scroll views exist before BuildMenu reads them.
		EngineHost.SetScreenSize ((int)Width, (int)Height);
		Canvas = Node (null, "Canvas", Width, Height);
		// The canvas is centred on the screen at (540, 960), and nodes placed relative to it carry
		// that offset in their world positions.
		Canvas.transform.localPosition = new Vector3 (Width / 2, Height / 2, 0);
		Add<Animator> (Canvas);
		Animations = Add<AnimationsFunctions> (Canvas);

		Navigation = Add<NavigationSystem> (new GameObject ("Navigation System"));
		GameObject contestObject = new GameObject ("Puglia Miniatura System");
		Contest = Add<PugliaMiniaturaSystem> (contestObject);
		// The AR click handler shares the contest object, and BuildAR gives it the AR camera.
		Cliccable3DARObjects clicks = Add<Cliccable3DARObjects> (contestObject);

		Prefabs = new GameObject ("Prefabs");
		// The Prefabs root is inactive, so its templates are not active in the hierarchy and Find
		// does not return them. Usable copies are made with Instantiate.
		Prefabs.SetActive (false);
		BuildPrefabs ();

		MainView = Node (Canvas.transform, "Main View");
		Content = Node (MainView.transform, "Content");
		BuildHome ();
		BuildList ();
		BuildItineraryDetail ();
		BuildCentreDetail ();
		BuildStaticSection ("Social", "SOCIAL_TESTO", out Navigation.detailSocialSection);
		BuildStaticSection ("Credits", "CREDITS_TESTO", out Navigation.detailCreditsSection);
		BuildStaticSection ("Informazioni", "INFORMAZIONI_TESTO", out Navigation.detailInformazioniSection);
		BuildContest ();
		BuildPrizes ();
		BuildCoupon ();
		// This second logo starts hidden, unlike the one BuildHome adds.
		Navigation.logoValneto = (RectTransform)Node (Content.transform, "Logo Valneto", 400, 120, 0, 880, false).transform;
		Add<Image> (Navigation.logoValneto.gameObject);
		BuildHeader ();
		BuildMenu ();
		BuildPanels ();
		BuildAR (clicks);

		// The shared panels and menu are handed to both systems only here, once BuildMenu and
		// BuildPanels have created them, so both systems reference the same objects.
		Navigation.menu = Contest.menu = AppMenu;
		Navigation.loading = Contest.loading = Loading;
		Navigation.alert = Contest.alert = Alert;
		Navigation.mainView = Contest.mainView = MainView;
		Navigation.UIARContainer = Contest.UIARContainer = UIAR;
		Navigation.pugliaMiniaturaSystem = Contest;
		Contest.TreDARContainer = TreDAR;

		// The intro is added after everything else, so it is the Canvas's last child, and it is
		// the object Animations receives.
		Intro = Node (Canvas.transform, "Intro");
		Add<Image> (Intro);
		Animations.intro = Intro;
	}

	private void BuildPrefabs ()
	{
		// The photo box template: a tappable image with parallax, a photo taller than the box (740
		// against 540), a shadow, a hidden overlayer, and title and caption labels.
		GameObject box = Node (Prefabs.transform, "Photo Box", 1080, 540);
		Add<Image> (box);
		Add<Button> (box);
		Add<PhotoBox> (box);
		Add<ParallaxEffect> (box);
		Add<Image> (Node (box.transform, "Photo", 1080, 740));
		Add<Image> (Node (box.transform, "Shadow"));
		Add<Image> (Node (box.transform, "Overlayer", 200, 200, active: false));
		Label (box.transform, "Title").rectTransform.anchoredPosition = new Vector2 (0, 63);
		Label (box.transform, "Caption").rectTransform.anchoredPosition = new Vector2 (0, 30);
		Navigation.photoBoxPrefab = box;

		GameObject photo = Node (Prefabs.transform, "Gallery Photo", 1080, 780);
		Add<Image> (photo);
		Label (Node (photo.transform, "Image", 120, 60, 440, -340).transform, "Text");
		Navigation.photoImagePrefab = photo;

		GameObject bullet = Node (Prefabs.transform, "Bullet", 20, 20);
		Add<Image> (bullet);
		Navigation.photoGalleryPaginationPrefab = bullet;

		GameObject prize = Node (Prefabs.transform, "Prize Item", 500, 500);
		Add<Image> (prize);
		Add<Button> (prize);
		Add<PremioVO> (prize);
		Label (prize.transform, "Text");
		Navigation.prizeItemPrefab = prize;
	}

	private void BuildHome ()
	{
		// Home is not a Section: it has a CanvasGroup but starts active, unlike the other
		// sections.
		GameObject home = Node (Content.transform, "Home");
		Add<CanvasGroup> (home);
		ScrollRect sr = ScrollView (home.transform, "Home ScrollRect", 2400);
		// Navigation's homeSection is the scroll view itself, not the Home node, and BuildMenu
		// relies on this to get its ScrollRect.
		Navigation.homeSection = (RectTransform)sr.transform;
		Transform c = sr.content;
		ButtonNode (c, "Box Itinerari", "HOME_BOX_1_TITOLO", Navigation.OpenItinerariSection, 1080, 560);
		ButtonNode (c, "Box Gioca", "HOME_BOX_2_TITOLO", Navigation.OnGiocaMenuItemClick, 1080, 560);
		ButtonNode (c, "Box Centri", "HOME_BOX_3_TITOLO", Navigation.OpenCentriCommercialiSection, 1080, 560);
		ButtonNode (c, "Box Social", "HOME_BOX_4_TITOLO", Navigation.OpenSocialSection, 1080, 560);
		// The home scrollbar gets no HideShowScrollbar, unlike those that ScrollView makes.
		GameObject bar = Node (home.transform, "Scrollbar Home Section", 12, 1600, 520, 0);
		sr.verticalScrollbar = Add<Scrollbar> (bar);
		Navigation.logoApp = (RectTransform)Node (Content.transform, "Logo Apulia", 400, 120, 0, 880).transform;
		Add<Image> (Navigation.logoApp.gameObject);
	}

	private void BuildList ()
	{
		GameObject list = Section (Content.transform, "List");
		ScrollRect sr = ScrollView (list.transform, "List ScrollRect", 3000, true, true);
		// The parallax manager sits on the ScrollRect object itself, where BuildMenu later finds
		// it through dynamicSection. It is called on every scroll change.
		ParallaxEffectManager parallax = Add<ParallaxEffectManager> (sr.gameObject);
		sr.onValueChanged.AddListener (v => parallax.OnScroll ());
		Navigation.dynamicSection = (RectTransform)sr.transform;
	}

	private void BuildItineraryDetail ()
	{
		GameObject detail = Section (Content.transform, "Itinerario");
		Navigation.detailItinerarioSection = (RectTransform)detail.transform;
		ScrollRect description = ScrollView (detail.transform, "Scroll Description", 2400);
		Add<TextWithEvents> (Node (Node (description.content, "Background Description", 1080, 1200).transform, "Description", 1000, 1160));

		GameObject header = Node (detail.transform, "Header", 1080, 780, 0, 570);
		// ParallaxPhotoDescription, with minHeight 300 against the header's 780, receives the
		// description scroll view, the photo frame and the pagination CanvasGroup. Its OnScroll
		// runs on every change of that scroll view.
		ParallaxPhotoDescription shrink = Add<ParallaxPhotoDescription> (header, x => x.minHeight = 300);
		Add<VerticalLayoutGroup> (header);
		shrink.scrollRect = description;
		shrink.photo = (RectTransform)Node (header.transform, "Photo Frame", 1080, 780).transform;
		description.onValueChanged.AddListener (v => shrink.OnScroll ());

		// The gallery is built without the vertical layout and then made horizontal only, so its
		// content can take a HorizontalLayoutGroup, with a HorizontalScrollSnap added to the view.
		ScrollRect gallery = ScrollView (detail.transform, "Scroll Photo Gallery", 780, false);
		gallery.horizontal = true;
		gallery.vertical = false;
		Add<HorizontalLayoutGroup> (gallery.content.gameObject);
		Add<UnityEngine.UI.Extensions.HorizontalScrollSnap> (gallery.gameObject);
		GameObject bullets = Node (detail.transform, "Gallery Pagination", 600, 40, 0, 200);
		Add<HorizontalLayoutGroup> (bullets);
		shrink.pagination = Add<CanvasGroup> (bullets);
	}

	private void BuildCentreDetail ()
	{
		GameObject detail = Section (Content.transform, "Centro");
		Navigation.detailCentroSection = (RectTransform)detail.transform;
		ScrollRect sr = ScrollView (detail.transform, "Scroll Description", 3200);
		Transform c = sr.content;
		// The photo box is a copy of the template. Renaming drops the "(Clone)" suffix Unity
		// appends, so it can be addressed as "Photo Box Container/Photo Box".
		GameObject box = UnityEngine.Object.Instantiate (Navigation.photoBoxPrefab);
		box.name = "Photo Box";
		// SetParent with false keeps the template's 1080 by 540 local layout inside a container of
		// the same size.
		box.transform.SetParent (Node (c, "Photo Box Container", 1080, 540).transform, false);
		GameObject social = Node (c, "Social Bar", 1080, 140);
		Add<HorizontalLayoutGroup> (social);
		foreach (string name in new[] { "Facebook", "Twitter", "Instagram", "YouTube" }) {
			// The social icons get no handler, so tapping one clicks a Button with no listener.
			IconButton (social.transform, name, null);
		}
		Row (c, "Address Element");
		Row (c, "Phone Element");
		Row (c, "Fax Element");
		// The empty handlers give the email, map and web rows a Button that can be tapped but does
		// nothing. The address, phone and fax rows have no Button.
		Row (c, "Email Element", () => { });
		GameObject description = Node (c, "Description Container", 1080, 600);
		Add<TextWithEvents> (Node (description.transform, "Description", 1000, 560));
		Row (c, "Map Element", () => { });
		Row (c, "Web Element", () => { });
	}

	/// <summary>
	/// The out parameter writes the new section straight into the given Navigation field. The
	/// section's content is one localized label in a scroll view.
	/// </summary>
	private void BuildStaticSection (string name, string textKey, out RectTransform section)
	{
		GameObject go = Section (Content.transform, name);
		section = (RectTransform)go.transform;
		Label (ScrollView (go.transform, "ScrollRect", 2400).content, "Text", textKey);
	}

	private void BuildContest ()
	{
		// The contest is one section holding four page sections, each inactive until shown.
		GameObject gioca = Section (Content.transform, "Gioca");
		Navigation.detailGiocaSection = (RectTransform)gioca.transform;

		GameObject page1 = Section (gioca.transform, "Page 1");
		ScrollRect sr1 = ScrollView (page1.transform, "Page 1 ScrollRect", 2400, true, true);
		Label (sr1.content, "Regole", "REGOLE_TESTO");
		ButtonNode (sr1.content, "Regolamento Button", "BTN_REGOLAMENTO", Contest.OnOpenRegolamento);
		ButtonNode (sr1.content, "Apri AR Button", "BTN_APRI_AR", Contest.OnOpenAR);
		Label (sr1.content, "Apple not sponsor", null, "Apple is not a sponsor of this contest.");

		GameObject page2 = Section (gioca.transform, "Page 2 (Photo)");
		Add<Image> (Node (page2.transform, "Photo"));
		// The Gioca button is built at y -300 and then hidden, so Scatta Ancora and the back icon
		// are the active controls on page two.
		ButtonNode (page2.transform, "Gioca Button", "BTN_GIOCA", Contest.OnSendPhotoToCompetition, y: -300).gameObject.SetActive (false);
		ButtonNode (page2.transform, "Scatta Ancora Button", "BTN_SCATTA_ANCORA", Contest.TakeScreenShotAgain);
		IconButton (page2.transform, "Back To Contest Button", Contest.BackToConcorso);
		GameObject caption = Node (page2.transform, "Didascalia", 1000, 200, 0, 700);
		Add<CanvasGroup> (caption);
		// The caption has its own CanvasGroup for FadeCanvasGroupWithDelay, which is set up with a
		// 2 second delay.
		Add<FadeCanvasGroupWithDelay> (caption, x => x.delay = 2f);
		Label (caption.transform, "Text", "DIDASCALIA_FOTO");

		GameObject page3 = Section (gioca.transform, "Page 3 (Form 1)");
		Transform form = ScrollView (page3.transform, "Page 3 ScrollRect", 2400).content;
		foreach (string name in new[] { "Input Nome", "Input Cognome", "Input CAP_Nazione" }) {
			Add<InputField> (Node (form, name, 1000, 120));
		}
		GameObject sex = Node (form, "Sesso", 1000, 120);
		Add<Toggle> (Node (sex.transform, "Toggle Maschio", 400, 100));
		Add<Toggle> (Node (sex.transform, "Toggle Femmina", 400, 100));
		Add<InputField> (Node (form, "Input Email", 1000, 120));
		Add<InputField> (Node (form, "Input Cellulare", 1000, 120));
		ButtonNode (form, "Accetta Button", "BTN_ACCETTA", Contest.OnAgreeRegistration);

		GameObject page4 = Section (gioca.transform, "Page 4 (Form 2)");
		Transform choice = ScrollView (page4.transform, "Page 4 ScrollRect", 2400).content;
		GameObject centres = Node (choice, "Centri", 1000, 1200);
		Add<VerticalLayoutGroup> (centres);
		// One toggle per entry of DataModel.CENTRI, named "Toggle " plus the entry and labelled
		// with the entry as literal text rather than a localization key.
		foreach (string name in DataModel.CENTRI) {
			GameObject toggle = Node (centres.transform, "Toggle " + name, 1000, 120);
			Add<Toggle> (toggle);
			Label (toggle.transform, "Label", null, name);
		}
		ButtonNode (choice, "Invia Button", "BTN_INVIA", Contest.OnSendPhoto);

		Contest.concorsoPage1 = page1;
		Contest.concorsoPage2 = page2;
		Contest.concorsoPage3 = page3;
		Contest.concorsoPage4 = page4;
	}

	private void BuildPrizes ()
	{
		GameObject prizes = Section (Content.transform, "Premi");
		Navigation.detailPremiSection = (RectTransform)prizes.transform;
		ScrollRect sr = ScrollView (prizes.transform, "ScrollRect", 2400, false, true);
		GameObject panel = Node (sr.content, "Panel");
		GameObject items = Node (panel.transform, "Items", 1020, 1020, 0, -510);
		// Two 500 cells with 20 spacing make 1020, the Items width. Two rows make its 1020 height,
		// and y -510 is half of that.
		Add<GridLayoutGroup> (items, x => { x.cellSize = new Vector2 (500, 500); x.spacing = new Vector2 (20, 20); x.constraintCount = 2; });
		Add<Image> (Node (panel.transform, "Image", 1020, 300));
		Label (panel.transform, "Legenda", "PREMI").rectTransform.sizeDelta = new Vector2 (1020, 150);
	}

	private void BuildCoupon ()
	{
		GameObject coupon = Section (Content.transform, "Coupon");
		Navigation.detailCouponSection = (RectTransform)coupon.transform;
		ScrollRect sr = ScrollView (coupon.transform, "ScrollRect", 2400, false);
		GameObject panel = Node (sr.content, "Panel");
		// Only the first coupon text is moved, 50 down. Parts two and three take localization
		// keys, and the remaining labels have none.
		Label (panel.transform, "Text Parte 1").rectTransform.anchoredPosition = new Vector2 (0, -50);
		Label (panel.transform, "Text Parte 2", "COUPON");
		Label (panel.transform, "Text Parte 3", "PREMI");
		Label (panel.transform, "Valido Fino Al");
		GameObject staff = Node (panel.transform, "Per Personale", 1000, 600);
		Label (staff.transform, "Text Winner");
		Label (staff.transform, "Text Code");
		Label (staff.transform, "Text State");
		ButtonNode (staff.transform, "Convalida Button", "BTN_CONVALIDA", Navigation.OnConvalidaPremio);
		ButtonNode (staff.transform, "Conferma Button", "BTN_CONFERMA", Navigation.OnConfermaPremio);
		ButtonNode (staff.transform, "Indietro Button", "BTN_INDIETRO", Navigation.OnIndietroConvalidaPremio);
		// The marker label's colour is red with zero alpha.
		Label (sr.content, "Marker").color = new Color (1, 0, 0, 0);
	}

	private void BuildHeader ()
	{
		// The hamburger handler is a lambda because AppMenu is still null here. BuildMenu creates
		// it later, and the lambda reads the field only when clicked.
		Navigation.hamburger = (RectTransform)IconButton (MainView.transform, "Hamburger Button", () => AppMenu.ToggleOpenCloseMenu ()).transform;
		// The back button starts hidden and is one object shared by Navigation and Contest, as is
		// the section title below.
		Navigation.backButton = (RectTransform)IconButton (MainView.transform, "Back Button", Navigation.OnBackFromSection, false).transform;
		Contest.backButton = Navigation.backButton.gameObject;
		Text title = Label (MainView.transform, "Section Title");
		title.gameObject.SetActive (false);
		Navigation.sectionTitle = title.rectTransform;
		Contest.sectionTitle = title.gameObject;
	}

	private void BuildMenu ()
	{
		Menu = Node (Canvas.transform, "Menu", 1080, Height, -325, 0);
		GameObject overlay = Node (MainView.transform, "Section Overlay", active: false);
		// This handler is a lambda too, because AppMenu is assigned only by the next statement.
		Add<Button> (overlay).onClick.AddListener (() => AppMenu.CloseIfIsOpen ());
		AppMenu = Add<AppMenu> (Menu, x => {
			x.navigationSystem = Navigation;
			x.mainView = (RectTransform)MainView.transform;
			// The overlay's CanvasGroup is created at alpha 0 inside AppMenu's init, so AppMenu
			// already holds it when it is returned.
			x.sectionOverlayOnMenuOpen = Add<CanvasGroup> (overlay, g => g.alpha = 0);
		});
		GameObject content = Node (Menu.transform, "Content");
		Add<CanvasGroup> (content, x => x.alpha = 0);
		ScrollRect sr = ScrollView (content.transform, "Menu ScrollRect", 2000);
		sr.content.name = "Menu Items";
		MenuItem (sr.content, "Menu Itinerari", "MENU_ITINERARI", Navigation.OpenItinerariSection);
		MenuItem (sr.content, "Menu Centri", "MENU_CENTRI", Navigation.OpenCentriCommercialiSection);
		MenuItem (sr.content, "Menu Gioca", "MENU_GIOCA", Navigation.OnGiocaMenuItemClick);
		// The Premi item is also kept by Contest and starts hidden.
		Contest.premiVintiMenuItem = MenuItem (sr.content, "Menu Premi", "MENU_PREMI", Navigation.OnPremiVintiMenuItemClick);
		Contest.premiVintiMenuItem.SetActive (false);
		MenuItem (sr.content, "Menu Social", "MENU_SOCIAL", Navigation.OpenSocialSection);
		MenuItem (sr.content, "Menu Shopping", "MENU_SHOPPING", AppMenu.OnShoppingMenuItemClick);
		MenuItem (sr.content, "Menu Facebook", "Facebook", AppMenu.OnFacebookClick);
		MenuItem (sr.content, "Menu Instagram", "Instagram", AppMenu.OnInstagramClick);
		MenuItem (sr.content, "Menu Copyright", "MENU_COPYRIGHT", AppMenu.OnCopyrightMenuItemClick);
		// The last item, Informazioni, is the only one with showSeparator turned off.
		MenuItem (sr.content, "Menu Informazioni", "MENU_INFORMAZIONI", AppMenu.OnInformazioniMenuItemClick).GetComponent<AppMenuItem> ().showSeparator = false;

		// These lookups work because homeSection and dynamicSection are the ScrollRect objects
		// themselves, where BuildList also put the ParallaxEffectManager.
		AppMenu.scrollableSections = new[] { Navigation.homeSection.GetComponent<ScrollRect> (), Navigation.dynamicSection.GetComponent<ScrollRect> () };
		Navigation.dynamicSection.GetComponent<ParallaxEffectManager> ().menu = AppMenu;
	}

	/// <summary>A menu item with its label (a localization key or a literal text) and handler.</summary>
	private static GameObject MenuItem (Transform parent, string name, string label, UnityAction onClick)
	{
		GameObject go = Node (parent, name, 1000, 140);
		Add<Button> (go).onClick.AddListener (onClick);
		Add<Image> (Node (go.transform, "Icon", 80, 80));
		// The label node gets an empty key. The item's visible label goes to AppMenuItem instead,
		// either as a key or as literal text.
		Label (go.transform, "Label", "");
		Add<Image> (Node (go.transform, "Separator", 1000, 2));
		Add<AppMenuItem> (go, x => x.label = label);
		return go;
	}

	private void BuildPanels ()
	{
		// Alert and Loading are canvas children outside Main View and start hidden. The two result
		// panels below sit inside Main View.
		Alert = Node (Canvas.transform, "Alert", active: false);
		GameObject panel = Node (Alert.transform, "Panel", 900, 600);
		Label (panel.transform, "Title");
		Label (panel.transform, "Message");
		ButtonNode (panel.transform, "OK Button", "BTN_OK", Contest.HideAlert);

		Loading = Node (Canvas.transform, "Loading", active: false);
		Add<Image> (Loading);

		GameObject won = Node (MainView.transform, "Hai Vinto Panel", active: false);
		Label (ScrollView (won.transform, "ScrollRect", 2400).content, "Text", "HAI_VINTO");
		// Both result panels return home through the same Contest.OnBackToHome.
		ButtonNode (won.transform, "Torna Home Button", "BTN_TORNA_HOME", Contest.OnBackToHome, y: -800);
		Contest.haiVintoPanel = won;
		GameObject lost = Node (MainView.transform, "Non Hai Vinto Panel", active: false);
		Label (lost.transform, "Text", "NON_HAI_VINTO");
		ButtonNode (lost.transform, "Torna Home Button", "BTN_TORNA_HOME", Contest.OnBackToHome, y: -800);
		Contest.nonHaiVintoPanel = lost;
	}

	/// <summary>
	/// The monument names, in one order used for both the AR hotspots and the monument objects,
	/// which are joined by the name "Hotspot " plus the monument.
	/// </summary>
	private static readonly string[] _monuments = { "Castello", "Cattedrale", "Trullo" };

	private void BuildAR (Cliccable3DARObjects clicks)
	{
		UIAR = Node (Canvas.transform, "UI AR", active: false);
		// Step 1 is the active AR layer, with the exit button and one hotspot with a
		// UIFollowTarget per monument. Step 2, with the shoot button, starts hidden.
		GameObject step1 = Node (UIAR.transform, "Step 1");
		Label (step1.transform, "Text", "BTN_APRI_AR");
		IconButton (step1.transform, "Exit Button", Contest.OnExitGiocaMenuItemClick);
		foreach (string name in _monuments) {
			GameObject hotspot = Node (step1.transform, "Hotspot " + name, 80, 80);
			Add<Image> (hotspot);
			Add<UIFollowTarget> (hotspot);
		}
		GameObject step2 = Node (UIAR.transform, "Step 2", active: false);
		ButtonNode (step2.transform, "Scatta Button", "BTN_SCATTA", Contest.TakeScreenShot, y: -800);
		IconButton (step2.transform, "Back To List Button", Contest.OnBackListaMonumenti);

		// The 3D AR container starts inactive, and ARCameraStop on it turns every cube off
		// whenever it is disabled.
		TreDAR = new GameObject ("3D AR");
		TreDAR.SetActive (false);
		GameObject camera = new GameObject ("AR Camera");
		// The MainCamera tag makes this the camera that Camera.main returns while the container is
		// active.
		camera.tag = "MainCamera";
		camera.transform.SetParent (TreDAR.transform);
		clicks.cameraAR = Add<Camera> (camera);
		GameObject light = new GameObject ("Luce Monumenti Piccoli");
		light.transform.SetParent (TreDAR.transform);
		Contest.lightMonumentiPiccoli = light;

		GameObject[] targets = new GameObject[3];
		// The cubes array is sized in init, which runs after targets is allocated, so it has one
		// slot per image target.
		ARCameraStop stop = Add<ARCameraStop> (TreDAR, x => x.cubes = new MeshRenderer[targets.Length]);
		for (int i = 0; i < targets.Length; i++) {
			targets[i] = new GameObject ("ImageTarget " + (i + 1));
			targets[i].transform.SetParent (TreDAR.transform);
			// Targets stand 3 apart in x and 4 in z: (0, 0, 12), (3, 0, 16) and (6, 0, 20). The
			// reference object below sits where the first one does.
			targets[i].transform.position = new Vector3 (3 * i, 0, 12 + 4 * i);
			GameObject cube = new GameObject ("Cube");
			cube.transform.SetParent (targets[i].transform, false);
			// Each target's Cube renderer starts disabled and is kept by ARCameraStop. It is also
			// the renderer that the track and lose actions switch.
			stop.cubes[i] = Add<MeshRenderer> (cube);
			stop.cubes[i].enabled = false;
		}
		GameObject reference = new GameObject ("Real Image Target");
		reference.transform.SetParent (TreDAR.transform);
		reference.transform.position = new Vector3 (0, 0, 12);

		GameObject monuments = new GameObject ("Monumenti");
		monuments.transform.SetParent (Prefabs.transform);
		GameObject small = new GameObject ("Monumenti piccoli");
		// The small monuments sit under an intermediate "Scelta Monumenti" object, which the next
		// line parents into Monumenti.
		small.transform.SetParent (new GameObject ("Scelta Monumenti").transform);
		small.transform.parent.SetParent (monuments.transform);
		GameObject large = new GameObject ("Monumenti grandi");
		large.transform.SetParent (monuments.transform);
		new GameObject ("Luci").transform.SetParent (large.transform);
		for (int i = 0; i < _monuments.Length; i++) {
			GameObject m = new GameObject (_monuments[i]);
			m.transform.SetParent (small.transform);
			// x is 2 × (i - 1), giving -2, 0 and 2 for the three monuments, centred on their
			// parent.
			m.transform.localPosition = new Vector3 (2 * (i - 1), 0, 0);
			Add<BoxCollider> (m, x => x.size = new Vector3 (1.5f, 1.5f, 1.5f));
			// Each small monument gets a 1.5 box collider and the name of its UI hotspot. The
			// large copy added next has no components.
			Add<HotspotVO> (m, x => x.hotspotName = "Hotspot " + _monuments[i]);
			new GameObject (_monuments[i]).transform.SetParent (large.transform);
		}

		Tracker = Add<DetectCurrentARImageTarget> (TreDAR, x => {
			x.imageTargets = targets;
			x.realImageTarget = reference;
			x.ARCamera = clicks.cameraAR;
			x.prefabMonumenti = monuments;
			x.lightMonumentiPiccoli = light;
		});
	}
}

/// <summary>The device's tracker when the AR camera stops (its container goes inactive): every image target is lost.</summary>
public class ARCameraStop : MonoBehaviour
{
	/// <summary>
	/// One renderer per image target, filled by AppScene.BuildAR.
	/// </summary>
	public MeshRenderer[] cubes;

	/// <summary>
	/// Runs each time the component is disabled, as when the 3D AR container goes inactive. BuildAR
	/// creates the cubes already disabled.
	/// </summary>
	void OnDisable ()
	{
		foreach (MeshRenderer cube in cubes) {
			cube.enabled = false;
		}
	}
}
