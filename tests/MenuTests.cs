/*
 * xUnit tests for the app's side menu and back key, driven through TestApp steps and EngineHost
 * input and frames. They cover the intro lock, opening and closing by hamburger, swipe and pan,
 * the menu links, and how the texts, icons and captions of menu items, buttons and photo boxes are
 * laid out. The menu is closed at anchored x -325 and open at 5, so MenuX above 0 is read as open,
 * and a pan's progress is derived from x over that 330-point range. Each test stores its scene in
 * _scene for the helpers, and Act fails the test on any non-empty reply from Do.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

public class MenuTests
{
	private AppScene _scene;

	private static void Act (string line) { Assert.Equal ("", Do (line)); }

	private float MenuX () { return ((RectTransform)_scene.Menu.transform).anchoredPosition.x; }

	private float Overlay () { return _scene.AppMenu.sectionOverlayOnMenuOpen.alpha; }

	private float ContentAlpha () { return _scene.Menu.transform.Find ("Content").GetComponent<CanvasGroup> ().alpha; }

	/// <summary>
	/// Checks the position to one decimal place and both alphas to two; the section overlay must be
	/// shown exactly when the menu is open.
	/// </summary>
	private void AssertMenu (bool open)
	{
		Assert.Equal (open ? 5f : -325f, MenuX (), 1);
		Assert.Equal (open ? 1f : 0f, Overlay (), 2);
		Assert.Equal (open ? 1f : 0f, ContentAlpha (), 2);
		Assert.Equal (open, Shown ("Section Overlay"));
	}

	/// <summary>
	/// Taps only when the state differs: a closed menu at -325 asked to open is tapped once, and an
	/// open one is left alone.
	/// </summary>
	private void SetMenu (bool open)
	{
		if (MenuX () > 0 != open) {
			Act ("tap Hamburger Button");
		}
		AssertMenu (open);
	}

	/// <summary>
	/// Angles are in degrees from the positive x axis, dragging from 540, 960. For angle 25 and
	/// length 200: 200 × cos 25° ≈ 181.3 and 200 × sin 25° ≈ 84.5, so the step is drag 540 960
	/// 721.3 1044.5. Invariant culture keeps the decimal point whatever the locale.
	/// </summary>
	private static void Swipe (double angle, float length = 200)
	{
		double r = angle * Math.PI / 180;
		Act (FormattableString.Invariant ($"drag 540 960 {540 + length * Math.Cos (r):0.#} {960 + length * Math.Sin (r):0.#}"));
	}

	/// <summary>
	/// Presses at x1 and moves to x2 in 120 equal steps, one frame each, without releasing, so the
	/// pan is still in progress when the caller checks it; for 100 to 300, step 60 is at x 200.
	/// </summary>
	private static void Hold (float x1, float x2)
	{
		EngineHost.MouseDown (x1, 960);
		EngineHost.Frame ();
		for (int i = 1; i <= 120; i++) {
			EngineHost.MouseMove (x1 + (x2 - x1) * i / 120, 960);
			EngineHost.Frame ();
		}
	}

	/// <summary>
	/// Run (2) lets the menu finish snapping before the caller checks it.
	/// </summary>
	private static void Release (float x)
	{
		EngineHost.MouseUp (x, 960);
		EngineHost.Run (2);
	}

	private static float Y (string name) { return ((RectTransform)Find (name).transform).anchoredPosition.y; }

	/// <summary>Before the intro ends taps and swipes do nothing; after it the animator is off and the intro gone.</summary>
	[Fact]
	public void IntroBlocksEverythingUntilItEnds ()
	{
		// Passing playIntro false keeps the intro running, so all of these inputs must be ignored.
		_scene = Start (playIntro: false);
		Act ("tap Hamburger Button");
		Swipe (0);
		Act ("tap Box Itinerari");
		Act ("tap Menu Copyright");
		Assert.Equal (-325f, MenuX (), 1);
		Assert.False (Shown ("List") || Shown ("Credits"));
		Assert.True (Shown ("Intro") && _scene.Canvas.GetComponent<Animator> ().enabled);
		// Once the intro has played, its object is hidden, the canvas animator is turned off and
		// the hamburger works.
		_scene.PlayIntro ();
		Assert.False (Shown ("Intro") || _scene.Canvas.GetComponent<Animator> ().enabled);
		Act ("tap Hamburger Button");
		AssertMenu (true);
	}

	/// <summary>Hamburger, list drag and swipes open and close the menu; it stays shut while a section is open.</summary>
	[Fact]
	public void SideMenuOpensClosesAndStaysAwayWhileASectionIsOpen ()
	{
		_scene = Start ();
		Act ("tap Hamburger Button");
		AssertMenu (true);
		// When open, the menu pushes the main view right, to a left offset of 720.
		Assert.Equal (720f, _scene.MainView.GetComponent<RectTransform> ().offsetMin.x, 1);
		// Scrolling the menu list and then closing the menu resets the list to y 0.
		Act ("scroll Menu ScrollRect = 400");
		Act ("tap Hamburger Button");
		AssertMenu (false);
		Assert.Equal (0f, Y ("Menu Items"), 1);
		SetMenu (true);
		// With the dynamic section's parent active, scrolling its list closes the open menu.
		_scene.Navigation.dynamicSection.parent.gameObject.SetActive (true);
		Act ("scroll List ScrollRect = 200");
		AssertMenu (false);
		_scene.Navigation.dynamicSection.parent.gameObject.SetActive (false);
		// With a section open, the direct toggle call, a swipe and a pan all leave the menu shut;
		// after Back, swipes work again.
		Act ("tap Box Social");
		_scene.AppMenu.ToggleOpenCloseMenu ();
		Swipe (0, 400);
		Hold (100, 600);
		Release (600);
		AssertMenu (false);
		Act ("tap Back Button");
		Swipe (0, 400);
		AssertMenu (true);
		Swipe (180, 400);
		AssertMenu (false);
		// Home content still scrolls afterwards.
		Act ("scroll Home ScrollRect = 300");
		Assert.Equal (300f, Y ("Home ScrollRect/Content"), 1);
	}

	/// <summary>Swipes open within 30 degrees of right, close within 30 of left, and other angles do nothing.</summary>
	[Fact]
	public void SwipeOpensOnlyNearRightAndClosesOnlyNearLeft ()
	{
		_scene = Start ();
		// Each tuple is angle, state before, state after. 25 and 335 open but 35 and 325 don't;
		// 155, 180 and 205 close but 145 and 215 don't; a swipe towards the state already held
		// changes nothing.
		foreach (var (angle, from, to) in new[] { (0, false, true), (25, false, true), (335, false, true), (35, false, false), (325, false, false), (90, false, false),
			(155, true, false), (180, true, false), (205, true, false), (145, true, true), (215, true, true), (270, true, true), (180, false, false), (0, true, true) }) {
			SetMenu (from);
			Swipe (angle);
			Assert.True (MenuX () > 0 == to, "angle " + angle);
			AssertMenu (to);
		}
	}

	/// <summary>A slow pan drags menu, overlay and content fade, then snaps open past 50% and closed under it.</summary>
	[Fact]
	public void PanDragsTheMenuAndSnapsAtHalf ()
	{
		_scene = Start ();
		ScrollRect home = _scene.Navigation.homeSection.GetComponent<ScrollRect> ();
		// Each tuple is start x, end x and the state after release. The menu starts closed and the
		// cases run in order, so the last two start from open. A 200-point pan snaps back and a
		// 220-point one carries over, in both directions.
		foreach (var (x1, x2, open) in new[] { (100, 300, false), (100, 230, false), (100, 320, true), (600, 400, true), (600, 380, false) }) {
			Hold (x1, x2);
			// Progress in percent from x: at x -160, (-160 + 325) / 3.3 = 50, so the overlay is
			// 0.5 and the content alpha (50 - 40) / 60 ≈ 0.17; the content stays at 0 below 40%.
			float percent = (MenuX () + 325) / 3.3f;
			Assert.InRange (percent, 1, 99);
			Assert.Equal (percent / 100, Overlay (), 2);
			Assert.Equal (Math.Max (0, (percent - 40) / 60), ContentAlpha (), 2);
			// Home's scroll view is disabled during the pan and enabled again after it.
			Assert.False (home.enabled);
			Release (x2);
			AssertMenu (open);
			Assert.True (home.enabled);
		}
		// Separate short drags, each under the start threshold, never add up to a pan.
		for (int i = 0; i < 2; i++) {
			Hold (100, 130);
			Assert.True (home.enabled);
			Assert.Equal (-325f, MenuX (), 1);
			Release (130);
		}
	}

	/// <summary>Shopping, Facebook and Instagram open their URLs; Copyright and Informazioni open their sections.</summary>
	[Fact]
	public void MenuLinksOpenTheirPagesAndSections ()
	{
		_scene = Start ();
		foreach (var (item, url) in new[] { ("Shopping", "http://www.mall-centre.example"), ("Facebook", "https://www.facebook.com/examplemallportal?fref=ts"), ("Instagram", "https://www.instagram.com/examplemallcentres/") }) {
			SetMenu (true);
			Act ("tap Menu " + item);
			Assert.Equal (url, EngineHost.LastOpenedUrl);
		}
		Act ("tap Menu Copyright");
		Assert.True (Shown ("Credits") && !Shown ("Home"));
		Assert.Equal ("Credits", TextOf ("Section Title"));
		AssertMenu (false);
		Act ("tap Back Button");
		SetMenu (true);
		Act ("tap Menu Informazioni");
		Assert.True (Shown ("Informazioni"));
		Assert.Equal ("Information", TextOf ("Section Title"));
		// Only the three links opened URLs; the two sections opened none.
		Assert.Equal (3, EngineHost.OpenedUrls.Count);
	}

	/// <summary>The back key closes the menu, leaves a section, and steps back through the AR view.</summary>
	[Fact]
	public void BackKeyClosesMenuThenSectionThenStepsBackInAR ()
	{
		_scene = Start ();
		SetMenu (true);
		// Each Escape undoes one step: the menu, then the section, then AR Step 2, then AR itself,
		// then the contest section.
		Act ("key Escape");
		AssertMenu (false);
		Act ("tap Box Social");
		Act ("key Escape");
		Assert.True (Shown ("Home") && !Shown ("Social"));
		Act ("tap Box Gioca");
		Act ("tap Apri AR Button");
		Act ("track ImageTarget 1");
		Act ("click 540 960");
		Assert.True (Shown ("Step 2"));
		Act ("key Escape");
		Assert.True (Shown ("Step 1") && !Shown ("Step 2"));
		Act ("key Escape");
		Assert.False (Shown ("UI AR"));
		Assert.True (Shown ("Page 1"));
		Act ("key Escape");
		Assert.True (Shown ("Home") && !Shown ("Gioca"));
	}

	/// <summary>Back closes the menu before the alert and the alert before the section; ignored mid-animation, loading, off Android.</summary>
	[Fact]
	public void BackKeyPriorityAndWhenItIsIgnored ()
	{
		_scene = Start ();
		SetMenu (true);
		// The alert is shown directly; Escape closes the open menu first and leaves the alert.
		_scene.Alert.SetActive (true);
		Act ("key Escape");
		AssertMenu (false);
		Assert.True (Shown ("Alert"));
		_scene.Navigation.OpenSocialSection ();
		// The key pressed in the first frame after opening a section is ignored; after the host
		// has run, it closes the alert, and the next one leaves Social.
		EngineHost.PressKey (KeyCode.Escape);
		EngineHost.Frame ();
		Assert.True (Shown ("Alert"));
		EngineHost.Run (2);
		Act ("key Escape");
		Assert.True (Shown ("Social") && !Shown ("Alert"));
		Act ("key Escape");
		Assert.True (Shown ("Home") && !Shown ("Social"));
		_scene.Alert.SetActive (true);
		// Escape during a pan, while Loading is shown, or on iPhone leaves the alert; back on
		// Android it closes it.
		Hold (100, 200);
		Act ("key Escape");
		Release (200);
		Assert.True (Shown ("Alert"));
		_scene.Loading.SetActive (true);
		Act ("key Escape");
		Assert.True (Shown ("Alert"));
		_scene.Loading.SetActive (false);
		EngineHost.SetPlatform (RuntimePlatform.IPhonePlayer);
		Act ("key Escape");
		Assert.True (Shown ("Alert"));
		EngineHost.SetPlatform (RuntimePlatform.Android);
		Act ("key Escape");
		Assert.False (Shown ("Alert"));
	}

	/// <summary>Menu items, buttons and list boxes show their Italian texts, literals as given, separators and label slots.</summary>
	[Fact]
	public void LabelsShowTheirKeysTextOrLiteralInItalian ()
	{
		_scene = Start (language: "it");
		Assert.Equal ("Itinerari", TextOf ("Menu Itinerari/Label"));
		Assert.Equal ("Facebook", TextOf ("Menu Facebook/Label"));
		// Itinerari has a separator and Informazioni none; with no icon, the icon is hidden and
		// the label starts where the icon would.
		Assert.True (Shown ("Menu Itinerari/Separator") && !Shown ("Menu Informazioni/Separator") && !Shown ("Menu Itinerari/Icon"));
		Assert.Equal (((RectTransform)_scene.Menu.transform.Find ("Content/Menu ScrollRect/Menu Items/Menu Itinerari/Icon")).offsetMin.x, Find ("Menu Itinerari/Label").GetComponent<RectTransform> ().offsetMin.x, 1);
		Assert.Equal ("Itinerari", TextOf ("Box Itinerari/Text"));
		Act ("tap Box Itinerari");
		Assert.Equal ("Castelli e torri", TextOf ("Photo Box(Clone)/Title"));
		Assert.Equal ("Un viaggio tra fortezze e torri di avvistamento", TextOf ("Photo Box(Clone)/Caption"));
		// With a caption, the title sits at y 95.
		Assert.Equal (95f, Y ("Photo Box(Clone)/Title"), 1);
	}

	/// <summary>An icon shows and moves the label to 330; a literal button label stays; the title drops to 63 without caption.</summary>
	[Fact]
	public void IconMovesTheLabelLiteralButtonStaysAndTitleDropsWithoutCaption ()
	{
		_scene = Start (playIntro: false);
		// The icon and the literal label are set before the intro plays, and one frame runs before
		// the checks.
		Find ("Menu Gioca").GetComponent<AppMenuItem> ().icon = Resources.Load<Sprite> ("itinerari/decori/decoro1");
		Find ("Box Social").GetComponent<LocalizedButton> ().label = "Follow us";
		_scene.PlayIntro ();
		EngineHost.Frame ();
		Assert.Equal ("decoro1", Find ("Menu Gioca/Icon").GetComponent<Image> ().sprite.name);
		Assert.Equal (330f, Find ("Menu Gioca/Label").GetComponent<RectTransform> ().offsetMin.x, 1);
		Assert.Equal ("Play", TextOf ("Menu Gioca/Label"));
		Assert.Equal ("Follow us", TextOf ("Box Social/Text"));
		Act ("tap Box Itinerari");
		PhotoBox box = Find ("Photo Box(Clone)").GetComponent<PhotoBox> ();
		// A caption of only a space counts as none, so the title drops to 63 as for an empty one,
		// while the caption text is still set as given.
		foreach (var (caption, y) in new[] { (" ", 63f), ("A caption", 95f), ("", 63f) }) {
			box.caption = caption;
			box.Init ();
			Assert.Equal (y, Y ("Photo Box(Clone)/Title"), 1);
			Assert.Equal (caption, TextOf ("Photo Box(Clone)/Caption"));
		}
	}
}
