/*
 * Tests the navigation of the app's sections: the itineraries list and detail, a centre's detail
 * with its optional rows and links, the static sections opened over home, and the lists reopened
 * one after another. The helpers read state by object path, using "#n" suffixes to pick the nth
 * clone. Those states are photo titles and positions, the scrollbar handle's alpha, the itinerary
 * header height and the rows' bottom padding. AssertHome checks the state that every back-to-home
 * path must restore. Each test starts a new run through TestApp.Start, in English unless Italian
 * is requested.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static TestApp;

public class SectionTests
{
	/// <summary>
	/// Collects titles from #1 upward and stops at the first number that is not shown, so a gap
	/// ends the list early. It returns an empty list when no box is shown.
	/// </summary>
	private static List<string> ListTitles ()
	{
		List<string> titles = new List<string> ();
		for (int i = 1; Shown ("Content/Photo Box(Clone)/Title#" + i); i++) {
			titles.Add (TextOf ("Content/Photo Box(Clone)/Title#" + i));
		}
		return titles;
	}

	/// <summary>
	/// Reads the anchored y of the nth photo, which the parallax moves while the list scrolls.
	/// </summary>
	private static float PhotoY (int n) { return ((RectTransform)Find ("Photo Box(Clone)/Photo#" + n).transform).anchoredPosition.y; }

	/// <summary>
	/// The handle's alpha shows whether the scrollbar is faded out (0) or shown.
	/// </summary>
	private static float HandleAlpha () { return Find ("List ScrollRect/Scrollbar/Handle").GetComponent<Image> ().color.a; }

	private static float HeaderHeight () { return ((RectTransform)Find ("Itinerario/Header").transform).sizeDelta.y; }

	/// <summary>
	/// Returns the bottom padding of a centre row's horizontal layout group.
	/// </summary>
	private static int Bottom (string row) { return Find (row).GetComponent<HorizontalLayoutGroup> ().padding.bottom; }

	private static void AssertHome ()
	{
		// Home is restored only if the home items are back, the section title, back button and
		// list are gone, and the logo is fully opaque.
		Assert.True (Shown ("Home") && Shown ("Logo Apulia") && Shown ("Hamburger Button"));
		Assert.False (Shown ("Section Title") || Shown ("Back Button") || Shown ("List"));
		Assert.Equal (1f, Find ("Logo Apulia").GetComponent<Image> ().color.a);
	}

	/// <summary>The itineraries list shows its photo boxes, parallaxes the photos and fades the scrollbar.</summary>
	[Fact]
	public void ItinerariesListShowsPhotoBoxesWithParallaxAndFadingScrollbar ()
	{
		Start ();
		Do ("tap Box Itinerari");
		Assert.Equal ("Itineraries", TextOf ("Section Title"));
		Assert.False (Shown ("Home"));
		// An offsetMin.x of 0 means the list has fully slid into place.
		Assert.Equal (0f, ((RectTransform)Find ("List").transform).offsetMin.x);
		Assert.Equal (new[] { "Castles and towers", "Romanesque cathedrals", "Villages, olive groves and sea" }, ListTitles ());
		Assert.Equal ("A journey among fortresses and watchtowers", TextOf ("Photo Box(Clone)/Caption"));
		Assert.Equal ("itinerario2", Find ("Photo Box(Clone)/Photo#2").GetComponent<Image> ().sprite.name);
		Assert.Equal (new Color32 (0x8c, 0x5a, 0x3a, 0xff), (Color32)Find ("Photo Box(Clone)/Shadow#2").GetComponent<Image> ().color);
		Assert.Equal ("decoro1", Find ("Photo Box(Clone)/Overlayer").GetComponent<Image> ().sprite.name);
		// Only one overlay is shown, so a second match is not found.
		Assert.False (Shown ("Photo Box(Clone)/Overlayer#2"));
		// Dragging the content 300 moves the second photo only from 87 to 56, which is the
		// parallax.
		Assert.Equal (87f, PhotoY (2));
		Assert.Equal (0f, HandleAlpha ());
		Find ("List ScrollRect").GetComponent<ScrollRect> ().Drag (new Vector2 (0, 300));
		EngineHost.Run (0.3f);
		Assert.Equal (56f, PhotoY (2));
		Assert.True (HandleAlpha () > 0.5f);
		// ForceHide fades the handle out at once, without waiting.
		Find ("List ScrollRect/Scrollbar").GetComponent<HideShowScrollbar> ().ForceHide ();
		Assert.Equal (0f, HandleAlpha ());
		// A new drag shows the scrollbar again; after 1.5 s idle it has faded back to 0.
		Find ("List ScrollRect").GetComponent<ScrollRect> ().Drag (new Vector2 (0, -100));
		EngineHost.Run (0.3f);
		Assert.True (HandleAlpha () > 0.5f);
		EngineHost.Run (1.5f);
		Assert.Equal (0f, HandleAlpha ());
	}

	/// <summary>An itinerary's detail: numbered gallery pages and bullets, Italian text, shrinking header, back twice.</summary>
	[Fact]
	public void ItineraryDetailShowsGalleryAndDescriptionAndShrinksHeader ()
	{
		Start (language: "it");
		Do ("tap Box Itinerari");
		Do ("tap Photo Box(Clone)#1");
		// The first itinerary has at least three gallery pages; this is checked before the third
		// one is opened, to show its pages are not reused.
		Assert.Equal ("3", TextOf ("Gallery Photo(Clone)/Image/Text#3"));
		Do ("tap Back Button");
		Assert.Equal ("Itinerari", TextOf ("Section Title"));
		Do ("tap Photo Box(Clone)#3");
		Assert.Equal ("Borghi, ulivi e mare", TextOf ("Section Title"));
		// The third itinerary has only two pages and two bullets.
		Assert.False (Shown ("List") || Shown ("Gallery Photo(Clone)#3") || Shown ("Bullet(Clone)#3"));
		Assert.Equal ("1", TextOf ("Gallery Photo(Clone)/Image/Text#1"));
		Assert.Equal ("2", TextOf ("Gallery Photo(Clone)/Image/Text#2"));
		Assert.True (Shown ("Gallery Pagination/Bullet(Clone)#2"));
		HorizontalScrollSnap snap = Find ("Scroll Photo Gallery").GetComponent<HorizontalScrollSnap> ();
		Assert.Equal (2, snap.PageCount);
		Assert.Equal (0, snap.CurrentPage);
		Assert.StartsWith ("Si parte dalla campagna", TextOf ("Background Description/Description"));
		// The header starts at 780 and shrinks with the scroll: a scroll of 15 leaves 765. A large
		// scroll stops it at 300, and scrolling back past the top restores 780. The pagination
		// alpha falls from 1 to 0 along the way.
		Assert.Equal (780f, HeaderHeight ());
		Do ("scroll Itinerario/Scroll Description = 15");
		Assert.Equal (765f, HeaderHeight ());
		Assert.Equal (0.5f, Alpha ("Gallery Pagination"), 3);
		Do ("scroll Itinerario/Scroll Description = 985");
		Assert.Equal (300f, HeaderHeight ());
		Assert.Equal (0f, Alpha ("Gallery Pagination"));
		Do ("scroll Itinerario/Scroll Description = -1100");
		Assert.Equal (780f, HeaderHeight ());
		Assert.Equal (1f, Alpha ("Gallery Pagination"));
		// The first back leaves the detail for the list, and the second returns home.
		Do ("tap Back Button");
		Assert.Equal ("Itinerari", TextOf ("Section Title"));
		Assert.Equal (3, ListTitles ().Count);
		Assert.False (Shown ("Itinerario"));
		Do ("tap Back Button");
		AssertHome ();
	}

	/// <summary>A centre's detail shows its localized rows and filled social buttons, each link opening its URL; back returns to the list.</summary>
	[Fact]
	public void CentreDetailShowsFilledRowsAndOpensLinks ()
	{
		Start (language: "it");
		Do ("tap Box Centri");
		Assert.Equal ("Centri commerciali", TextOf ("Section Title"));
		Do ("tap Photo Box(Clone)#1");
		Assert.True (Shown ("Logo Valneto"));
		Assert.Equal ("Foggia", TextOf ("Photo Box/Title"));
		Assert.Equal ("Centro commerciale di Foggia", TextOf ("Photo Box/Caption"));
		Assert.Equal ("centro1", Find ("Photo Box/Photo").GetComponent<Image> ().sprite.name);
		Assert.Equal ("Via Esempio 1, 00000 Foggia", TextOf ("Address Element/Text"));
		Assert.Equal ("+39 000 000 0001", TextOf ("Phone Element/Text"));
		Assert.Equal ("+39 000 000 0101", TextOf ("Fax Element/Text"));
		Assert.Equal ("Scrivi al centro", TextOf ("Email Element/Text"));
		Assert.StartsWith ("In auto:", TextOf ("Description Container/Description"));
		// The YouTube button is hidden because this centre has no such link.
		Assert.False (Shown ("Social Bar/YouTube"));
		string[,] links = {
			{ "Social Bar/Facebook", "https://social-a.example/centro-foggia" },
			{ "Social Bar/Twitter", "https://social-b.example/centro-foggia" },
			{ "Social Bar/Instagram", "https://social-c.example/centro-foggia" },
			{ "Email Element", "mailto:info.foggia@centro.example" },
			{ "Map Element", "https://maps.example/?q=Foggia" },
			{ "Web Element", "https://foggia.centro.example/" },
		};
		// Each tap is checked through the URL the engine host recorded as last opened.
		for (int i = 0; i < links.GetLength (0); i++) {
			Do ("tap " + links[i, 0]);
			Assert.Equal (links[i, 1], EngineHost.LastOpenedUrl);
		}
		Do ("tap Back Button");
		Assert.Equal ("Centri commerciali", TextOf ("Section Title"));
		// Going back restores the full list of eight centres and removes the detail.
		Assert.Equal (8, ListTitles ().Count);
		Assert.False (Shown ("Centro") || Shown ("Logo Valneto"));
	}

	/// <summary>Social, Credits and Informazioni open over home with their title and text, and back returns home.</summary>
	[Fact]
	public void StaticSectionsOpenOverHomeAndBackReturnsHome ()
	{
		Start ();
		string[,] cases = {
			{ "Box Social", "Social", "Social", "Follow us on social" },
			{ "Menu Copyright", "Credits", "Credits", "App made for" },
			{ "Menu Informazioni", "Informazioni", "Information", "Visit the miniature" },
		};
		for (int i = 0; i < cases.GetLength (0); i++) {
			// Menu entries are reached only after opening the hamburger menu, while Box entries
			// are on home directly.
			if (cases[i, 0].StartsWith ("Menu")) {
				Do ("tap Hamburger Button");
			}
			Do ("tap " + cases[i, 0]);
			Assert.Equal (cases[i, 2], TextOf ("Section Title"));
			// The section's own object name builds the path to its text, and its offsetMin.x of 0
			// shows it slid fully in.
			Assert.StartsWith (cases[i, 3], TextOf (cases[i, 1] + "/ScrollRect/Content/Text"));
			Assert.Equal (0f, ((RectTransform)Find (cases[i, 1]).transform).offsetMin.x);
			Assert.False (Shown ("Home") || Shown ("Logo Apulia") || Shown ("Hamburger Button"));
			Do ("tap Back Button");
			Assert.False (Shown (cases[i, 1]));
			AssertHome ();
		}
	}

	/// <summary>Each optional centre row hides when its field is blank or absent, and only the last row of each group gets bottom padding 80.</summary>
	[Fact]
	public void CentreOptionalRowsHideAndLastVisibleRowGetsBottomPadding ()
	{
		Start ();
		Do ("tap Box Centri");
		string[] rows = { "Social Bar", "Fax Element", "Email Element", "Map Element", "Web Element" };
		// Each case gives the centre's 1-based box number, the one row expected hidden (null for
		// none), and the two rows expected to carry bottom padding 80.
		object[][] cases = {
			new object[] { 4, "Email Element", "Fax Element", "Web Element" },
			new object[] { 1, null, "Email Element", "Web Element" },
			new object[] { 2, "Fax Element", "Email Element", "Web Element" },
			new object[] { 3, "Social Bar", "Email Element", "Web Element" },
			new object[] { 5, "Web Element", "Email Element", "Map Element" },
			new object[] { 6, "Map Element", "Email Element", "Web Element" },
		};
		foreach (object[] c in cases) {
			Do ("tap Photo Box(Clone)#" + c[0]);
			foreach (string row in rows) {
				// A row is shown exactly when it is not the case's hidden row, so each centre
				// hides at most one of these five rows.
				Assert.True (Shown ("Centro/Scroll Description/Content/" + row) == (row != (string)c[1]), "centre " + c[0] + " " + row);
			}
			// Phone is checked too. The hidden row is skipped because Find would fail on an
			// inactive object.
			foreach (string row in new[] { "Phone Element", "Fax Element", "Email Element", "Map Element", "Web Element" }) {
				if (row != (string)c[1]) {
					Assert.True (Bottom (row) == (row == (string)c[2] || row == (string)c[3] ? 80 : 0), "centre " + c[0] + " " + row);
				}
			}
			// Each case returns to the list before the next centre is opened by its number.
			Do ("tap Back Button");
		}
	}

	/// <summary>Reopening the lists shows only the items of the list opened, never those of the previous one.</summary>
	[Fact]
	public void ReopenedListsDoNotMixOldAndNewItems ()
	{
		// Itineraries are opened before and after centres, so leftover clones from either list
		// would show up in the counts and titles.
		Start ();
		Do ("tap Box Itinerari");
		Do ("tap Back Button");
		Do ("tap Box Centri");
		List<string> centres = ListTitles ();
		Assert.Equal (8, centres.Count);
		Assert.Equal ("Foggia", centres[0]);
		Assert.Equal ("Lecce", centres[7]);
		Do ("tap Back Button");
		Do ("tap Box Itinerari");
		Assert.Equal (new[] { "Castles and towers", "Romanesque cathedrals", "Villages, olive groves and sea" }, ListTitles ());
	}
}
