/*
 * xUnit tests that walk the contest section of the app end to end through TestApp's scripted steps
 * (Do, Find, Shown, TextOf) and EngineHost. They cover the rules page, the AR view, photo capture,
 * the registration form, the centre choice, the play result, the alerts and the stored prize. The
 * helpers build on each other: Start gives the scene, PhotoTaken adds a photo, and FormOpen then
 * asks to send it and lets the host run until the form shows. Tests read back what the app writes
 * to PlayerPrefs and to DataModel's static fields. Where a ContestService is used, server.Use is
 * called after Start and before the play is sent, and the service is disposed at the end of the
 * test.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using SimpleJSON;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

public class ContestTests
{
	/// <summary>
	/// One stored prize in the JSON shape the app keeps under the PlayerPrefs key Premi, an object
	/// whose premi array holds the prizes; the last test stores it so the prizes menu lists one
	/// Prize Item to tap.
	/// </summary>
	private const string StoredPrize = "{\"premi\":[{\"id\":\"7\",\"id_punto_vendita\":5,\"codice\":\"ABCD2345\",\"data_vittoria\":\"01/07/2030 10:00:00\",\"data_scadenza\":\"31/07/2030 10:00:00\"}]}";

	/// <summary>
	/// Passing a data path lets the caller look at the folder the screenshot is written to; null
	/// leaves that choice to Start.
	/// </summary>
	private static AppScene PhotoTaken (string dataPath = null)
	{
		AppScene scene = Start (dataPath);
		TakePhoto ();
		return scene;
	}

	/// <summary>
	/// EngineHost.Run (2) lets the page change finish, so callers find Page 3 (Form 1), or Page 4
	/// (Form 2) when the details were saved by an earlier play.
	/// </summary>
	private static AppScene FormOpen (string dataPath = null)
	{
		AppScene scene = PhotoTaken (dataPath);
		scene.Contest.OnSendPhotoToCompetition ();
		EngineHost.Run (2);
		return scene;
	}

	/// <summary>
	/// All four text fields are overwritten on each call, so an empty argument clears that field;
	/// Input CAP_Nazione is never typed into.
	/// </summary>
	private static void FillForm (string name, string surname, string email, string mobile)
	{
		Do ("type Input Nome = " + name);
		Do ("type Input Cognome = " + surname);
		Do ("type Input Email = " + email);
		Do ("type Input Cellulare = " + mobile);
	}

	/// <summary>
	/// Looks the key up in the language the last Start chose, so expected texts follow the language
	/// under test.
	/// </summary>
	private static string L (string key) { return LanguageManager.Instance.GetTextValue (key); }

	private static InputField Field (string name) { return Find (name).GetComponent<InputField> (); }

	/// <summary>
	/// The content of a scroll view sits at y 0 when scrolled to its top and at 300 after the
	/// scroll steps used below.
	/// </summary>
	private static float Y (string name) { return ((RectTransform)Find (name).transform).anchoredPosition.y; }

	/// <summary>
	/// A null message means the exact text can't be known, as for a refused connection, so the
	/// message then only has to be non-empty and differ from the generic server error; the alert
	/// must be hidden once OK is tapped.
	/// </summary>
	private static void AlertThenOk (string title, string message)
	{
		Assert.Equal (title, TextOf ("Alert/Panel/Title"));
		if (message != null) {
			Assert.Equal (message, TextOf ("Alert/Panel/Message"));
		} else {
			Assert.NotEqual (L ("ERRORE_GENERICO_SERVER"), TextOf ("Alert/Panel/Message"));
			Assert.NotEmpty (TextOf ("Alert/Panel/Message"));
		}
		Do ("tap OK Button");
		Assert.False (Shown ("Alert"));
	}

	/// <summary>
	/// Port 0 makes the system pick a free loopback port; the listener is stopped at once, so the
	/// returned URL points at a port where nothing of this test listens and requests to it fail to
	/// connect.
	/// </summary>
	private static string ClosedUrl ()
	{
		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		return "http://127.0.0.1:" + port + "/api/";
	}

	/// <summary>
	/// With WinEvery=1 this first play wins. The empty mobile number is accepted, Bari Pasteur is
	/// the centre sent, and the stored prize carries its point-of-sale id 5; the win also shows the
	/// prizes entry in the menu and keeps the typed name.
	/// </summary>
	[Fact]
	public void PlayThatWinsStoresThePrizeAndShowsTheWinPanel ()
	{
		using (ContestService server = new ContestService ("--WinEvery=1")) {
			AppScene scene = PhotoTaken ();
			server.Use ();
			scene.Contest.OnSendPhotoToCompetition ();
			EngineHost.Run (2);
			FillForm ("Mario", "Rossi", "mario@mail.example", "");
			Do ("tap Accetta Button");
			Do ("tap Toggle Bari Pasteur");
			Do ("tap Invia Button");
			Assert.True (Shown ("Hai Vinto Panel"));
			JSONNode premio = JSON.Parse (PlayerPrefs.GetString ("Premi"))["premi"][0];
			Assert.Equal (5, premio["id_punto_vendita"].AsInt);
			Assert.True (Shown ("Menu Premi"));
			Assert.Equal ("Mario", PlayerPrefs.GetString ("Nome"));
		}
	}

	/// <summary>The contest reopens on its rules page, the notice depends on the platform, the rules on the language.</summary>
	[Fact]
	public void RulesPageReopensOnPageOneAndOpensTheRulesOfTheLanguage ()
	{
		PhotoTaken ();
		// Escape from the photo page goes back to the rules page, which must then show only Page 1
		// under the how-to-play title.
		Do ("key Escape");
		Do ("tap Box Gioca");
		Assert.Equal (L ("COME_GIOCARE"), TextOf ("Section Title"));
		Assert.True (Shown ("Page 1"));
		Assert.False (Shown ("Page 2 (Photo)") || Shown ("Page 3 (Form 1)") || Shown ("Page 4 (Form 2)"));
		// With the default language and platform the Apple notice is hidden and the rules link is
		// the English one.
		Assert.False (Shown ("Apple not sponsor"));
		Do ("tap Regolamento Button");
		Assert.Equal (DataModel.URL_REGOLAMENTO_EN, EngineHost.LastOpenedUrl);
		// Start again in Italian and switch the platform to iPhone before the section is opened
		// again; the notice then shows.
		Start (null, "it");
		EngineHost.SetPlatform (RuntimePlatform.IPhonePlayer);
		Do ("tap Box Gioca");
		Assert.Equal (L ("COME_GIOCARE"), TextOf ("Section Title"));
		Assert.True (Shown ("Apple not sponsor"));
		Do ("tap Regolamento Button");
		Assert.Equal (DataModel.URL_REGOLAMENTO_IT, EngineHost.LastOpenedUrl);
	}

	/// <summary>AR view opens, hotspots follow the monuments, a tapped monument shows alone, back and exit.</summary>
	[Fact]
	public void ArViewShowsTheTappedMonumentAloneThenGoesBackAndExits ()
	{
		Start ();
		Do ("tap Box Gioca");
		Do ("tap Apri AR Button");
		Assert.True (Shown ("Step 1"));
		// While AR is open, the main view and the side menu are hidden.
		Assert.False (Shown ("Main View") || Shown ("/Canvas/Menu"));
		Do ("track ImageTarget 1");
		Assert.True (Shown ("ImageTarget 1/Monumenti(Clone)"));
		foreach (string name in new[] { "Castello", "Trullo" }) {
			// Each hotspot must sit, to two decimal places, on the screen projection of its small
			// monument through the main camera.
			Vector3 screen = Camera.main.WorldToScreenPoint (Find ("Monumenti piccoli/" + name).transform.position);
			Vector3 hotspot = Find ("Hotspot " + name).transform.position;
			Assert.Equal (screen.x, hotspot.x, 2);
			Assert.Equal (screen.y, hotspot.y, 2);
		}
		// Trullo's hotspot lies right of x 700, so the click at 817, 960 picks Trullo; in the
		// other tests 540 picks Cattedrale and 263 Castello.
		Assert.True (Find ("Hotspot Trullo").transform.position.x > 700);
		Do ("click 817 960");
		Assert.True (Shown ("Step 2"));
		Assert.False (Shown ("Step 1") || Shown ("Monumenti piccoli") || Shown ("Luce Monumenti Piccoli"));
		Assert.True (Shown ("Monumenti grandi/Trullo") && Shown ("Monumenti grandi/Luci"));
		Assert.False (Shown ("Monumenti grandi/Cattedrale") || Shown ("Monumenti grandi/Castello"));
		// Back to the list restores the small models and their light; Exit then leaves AR and
		// returns to the contest's first page.
		Do ("tap Back To List Button");
		Assert.True (Shown ("Step 1") && Shown ("Monumenti piccoli/Castello") && Shown ("Luce Monumenti Piccoli"));
		Assert.False (Shown ("Step 2") || Shown ("Monumenti grandi"));
		Do ("tap Exit Button");
		Assert.True (Shown ("Main View") && Shown ("/Canvas/Menu") && Shown ("Page 1"));
		Assert.False (Shown ("UI AR") || Shown ("/3D AR"));
	}

	/// <summary>The nearest tracked target holds the models (keeping the chosen monument) until every target is lost.</summary>
	[Fact]
	public void NearestTrackedTargetHoldsTheModelsUntilEveryTargetIsLost ()
	{
		Start ();
		Do ("tap Box Gioca");
		Do ("tap Apri AR Button");
		Do ("track ImageTarget 3");
		Assert.True (Shown ("ImageTarget 3/Monumenti(Clone)"));
		// Tracking target 2 while 3 is tracked moves the single clone to target 2, which is nearer
		// the AR camera in its start position.
		Do ("track ImageTarget 2");
		Assert.True (Shown ("ImageTarget 2/Monumenti(Clone)"));
		Assert.False (Shown ("ImageTarget 3/Monumenti(Clone)"));
		// The click at 540, 960 chooses Cattedrale, and the chosen monument carries over when the
		// clone moves to target 1.
		Do ("click 540 960");
		Do ("track ImageTarget 1");
		Assert.True (Shown ("ImageTarget 1/Monumenti(Clone)/Monumenti grandi/Cattedrale"));
		Assert.False (Shown ("ImageTarget 1/Monumenti(Clone)/Monumenti grandi/Trullo") || Shown ("Monumenti piccoli"));
		Assert.False (Shown ("Monumenti(Clone)#2"));
		// Losing the holding target hands the clone back to a still-tracked one; losing all of
		// them removes it but leaves the AR view on Step 2.
		Do ("lose ImageTarget 1");
		Assert.True (Shown ("ImageTarget 2/Monumenti(Clone)/Monumenti grandi/Cattedrale"));
		Do ("lose ImageTarget 2");
		Do ("lose ImageTarget 3");
		Assert.False (Shown ("Monumenti(Clone)"));
		Assert.True (Shown ("Step 2"));
		// Moving the camera changes which target is nearest, so now target 3 takes the models
		// although 2 was tracked first.
		Find ("AR Camera").transform.position = new Vector3 (6, 0, 17);
		Do ("track ImageTarget 2");
		Do ("track ImageTarget 3");
		Assert.True (Shown ("ImageTarget 3/Monumenti(Clone)"));
	}

	/// <summary>The photo is saved and shown with a fading caption, play stays hidden; shoot again (targets lost, found again); back to page 1.</summary>
	[Fact]
	public void PhotoIsSavedAndShownWhileTheEndedContestHidesPlay ()
	{
		string path = NewDataPath ();
		PhotoTaken (path);
		// Screenshots go to a ZalmeTec folder in the data path, numbered from 1: the first is
		// MyScreenshot_1.png, and the photo page shows it as a sprite named MyScreenshot.
		string folder = Path.Combine (path, "ZalmeTec");
		Assert.Equal (new[] { Path.Combine (folder, "MyScreenshot_1.png") }, Directory.GetFiles (folder));
		Image photo = Find ("Page 2 (Photo)/Photo").GetComponent<Image> ();
		Assert.Equal ("MyScreenshot", photo.sprite.name);
		Assert.True (Shown ("Main View") && Shown ("Scatta Ancora Button"));
		Assert.False (Shown ("UI AR") || Shown ("Page 1") || Shown ("Section Title") || Shown ("Back Button"));
		Assert.False (Shown ("Gioca Button"));
		Assert.Equal (0, Y ("Scatta Ancora Button"));
		// The caption starts fully opaque and has faded out after one second of waiting.
		Assert.Equal (1, Alpha ("Didascalia"));
		Do ("wait 1");
		Assert.Equal (0, Alpha ("Didascalia"));
		Do ("tap Scatta Ancora Button");
		Assert.True (Shown ("Step 1"));
		Assert.False (Shown ("Main View") || Shown ("Monumenti(Clone)"));
		// The click at 263, 960 chooses Castello.
		Do ("track ImageTarget 1");
		Do ("click 263 960");
		Assert.True (Shown ("Step 2") && Shown ("Monumenti grandi/Castello"));
		Assert.False (Shown ("Monumenti grandi/Cattedrale"));
		// Invoking onClick directly skips the active and interactable checks of a tap; the AR UI
		// hides at once and the second file exists once the host has run.
		Find ("Scatta Button").GetComponent<Button> ().onClick.Invoke ();
		Assert.False (Shown ("UI AR"));
		EngineHost.Run (2);
		Assert.Equal (2, Directory.GetFiles (folder).Length);
		Assert.Equal (1, Alpha ("Didascalia"));
		// Going back to the contest clears the photo's sprite.
		Do ("tap Back To Contest Button");
		Assert.True (Shown ("Page 1") && Shown ("Section Title") && Shown ("Back Button"));
		Assert.False (Shown ("Page 2 (Photo)"));
		Assert.Null (photo.sprite);
	}

	/// <summary>The form opens cleared each time, and valid details are saved before the centre choice.</summary>
	[Fact]
	public void RegistrationFormOpensClearedAndSavesTheDetails ()
	{
		AppScene scene = FormOpen ();
		Assert.Equal (L ("TITOLO_FORM"), TextOf ("Section Title"));
		// Details typed and a gender toggled, then abandoned with Back, must not survive into the
		// next opening.
		FillForm ("Old", "Name", "old@mail.example", "333 1234567");
		Do ("tap Toggle Maschio");
		Do ("tap Back Button");
		Assert.True (Shown ("Page 2 (Photo)"));
		scene.Contest.OnSendPhotoToCompetition ();
		EngineHost.Run (2);
		foreach (string name in new[] { "Input Nome", "Input Cognome", "Input CAP_Nazione", "Input Email", "Input Cellulare" }) {
			Assert.Equal ("", Field (name).text);
		}
		Assert.False (Find ("Toggle Maschio").GetComponent<Toggle> ().isOn);
		// The name is stored trimmed, the mobile number keeps its plus sign and spaces, and the
		// Femmina toggle is stored as F.
		FillForm (" Mario ", "Rossi", "mario@mail.example", "+39 333 1234567");
		Do ("tap Toggle Femmina");
		Do ("tap Accetta Button");
		Assert.True (Shown ("Page 4 (Form 2)"));
		Assert.False (Shown ("Page 3 (Form 1)") || Shown ("Alert"));
		Assert.Equal (L ("TITOLO_SCELTA_CENTRO"), TextOf ("Section Title"));
		Assert.Equal ("Mario", PlayerPrefs.GetString ("Nome"));
		Assert.Equal ("F", PlayerPrefs.GetString ("Sesso"));
		Assert.Equal ("+39 333 1234567", PlayerPrefs.GetString ("Cellulare"));
		// The same details are also copied into DataModel's static fields.
		Assert.Equal ("mario@mail.example", DataModel.USER_EMAIL);
		Assert.Equal ("Rossi", DataModel.USER_COGNOME);
	}

	/// <summary>Each field's rejection in order, its focus and the form back at the top on HideAlert; an empty mobile passes.</summary>
	[Fact]
	public void FormRejectsTheFirstBadFieldAndFocusesItAfterTheAlert ()
	{
		FormOpen ();
		string[][] cases = {
			new[] { "Al", "", "x", "x", "Input Nome", "CAMPO_NOME_NON_VALIDO" },
			new[] { "Ugo", " Ro ", "x", "x", "Input Cognome", "CAMPO_COGNOME_NON_VALIDO" },
			new[] { "Ugo", "Poe", "ugo@mail", "x", "Input Email", "CAMPO_EMAIL_NON_VALIDO" },
			new[] { "Ugo", "Poe", "ugo@mail.example", "333 12", "Input Cellulare", "CAMPO_CELLULARE_NON_VALIDO" },
		};
		foreach (string[] c in cases) {
			FillForm (c[0], c[1], c[2], c[3]);
			// The form is scrolled down first, so the test can check that OK brings it back to the
			// top.
			Do ("scroll Page 3 ScrollRect = 300");
			Do ("tap Accetta Button");
			// Focus moves to the bad field only once the alert is dismissed.
			Assert.False (Field (c[4]).isFocused);
			AlertThenOk (L ("ATTENZIONE"), L (c[5]));
			Assert.True (Field (c[4]).isFocused, c[4]);
			Assert.Equal (0, Y ("Page 3 ScrollRect/Content"));
			Assert.True (Shown ("Page 3 (Form 1)"));
		}
		// No row passed, so nothing was saved.
		Assert.False (PlayerPrefs.HasKey ("Nome"));
		// An empty mobile number passes and is saved as an empty string.
		FillForm ("Ugo", "Poe", "ugo@mail.example", "");
		Do ("tap Accetta Button");
		Assert.True (Shown ("Page 4 (Form 2)"));
		Assert.Equal ("Ugo", PlayerPrefs.GetString ("Nome"));
		Assert.True (PlayerPrefs.HasKey ("Cellulare"));
		Assert.Equal ("", DataModel.USER_CELLULARE);
	}

	/// <summary>A centre is required, a lost play shows the lose panel, home comes back, the next play skips the form.</summary>
	[Fact]
	public void LostPlayGoesBackHomeAndTheNextPlaySkipsTheForm ()
	{
		// With WinEvery=2, as the test shows, the first play loses and the second wins.
		using (ContestService server = new ContestService ("--WinEvery=2")) {
			AppScene scene = FormOpen ();
			server.Use ();
			FillForm ("Mario", "Rossi", "mario@mail.example", "");
			Do ("tap Accetta Button");
			Do ("tap Invia Button");
			AlertThenOk (L ("ATTENZIONE"), L ("SELEZIONARE_CENTRO"));
			Do ("tap Toggle Foggia");
			Do ("tap Invia Button");
			Assert.True (Shown ("Non Hai Vinto Panel"));
			Assert.False (Shown ("Hai Vinto Panel") || Shown ("Main View/Content") || Shown ("Loading") || Shown ("Menu Premi"));
			// A lost play stores no prize: Premi stays empty.
			Assert.Equal ("", PlayerPrefs.GetString ("Premi"));
			Do ("tap Non Hai Vinto Panel/Torna Home Button");
			Assert.True (Shown ("Home") && Shown ("Hamburger Button") && Shown ("Logo Apulia"));
			// Home must be fully back in place, at x 0 and alpha 1.
			Assert.Equal (0, ((RectTransform)Find ("Home").transform).anchoredPosition.x);
			Assert.Equal (1, Alpha ("Home"));
			Assert.False (Shown ("Gioca") || Shown ("Non Hai Vinto Panel") || Shown ("Section Title") || Shown ("Back Button"));
			// With the details saved, the next send goes straight to the centre choice, whose
			// toggles start cleared; Lecce's id 8 is the one stored.
			TakePhoto ();
			scene.Contest.OnSendPhotoToCompetition ();
			EngineHost.Run (2);
			Assert.True (Shown ("Page 4 (Form 2)"));
			Assert.False (Shown ("Page 3 (Form 1)") || Find ("Toggle Foggia").GetComponent<Toggle> ().isOn);
			Assert.Equal (L ("TITOLO_SCELTA_CENTRO"), TextOf ("Section Title"));
			Do ("tap Toggle Lecce");
			Do ("tap Invia Button");
			Assert.True (Shown ("Hai Vinto Panel"));
			Assert.Equal (8, JSON.Parse (PlayerPrefs.GetString ("Premi"))["premi"][0]["id_punto_vendita"].AsInt);
		}
	}

	/// <summary>Each refusal of the play: a generic FAILED, the play limit, an unreachable service.</summary>
	[Fact]
	public void EachRefusalOfThePlayShowsItsAlert ()
	{
		// MaxPlaysPerDevice=0 leaves no play allowed, which the second send shows.
		using (ContestService server = new ContestService ("--MaxPlaysPerDevice=0")) {
			FormOpen ();
			server.Use ();
			FillForm ("Mario", "Rossi", "mario@mail.example", "");
			Do ("tap Accetta Button");
			// The Lecce toggle's label is changed to LECCE, a spelling the case-sensitive name
			// lookup maps to no centre; this send ends in the generic server error.
			Find ("Toggle Lecce/Label").GetComponent<Text> ().text = "LECCE";
			Do ("tap Toggle Lecce");
			Do ("tap Invia Button");
			AlertThenOk (L ("ERRORE"), L ("ERRORE_GENERICO_SERVER"));
			// Tapping Lecce again turns it off before Taranto is chosen.
			Do ("tap Toggle Lecce");
			Do ("tap Toggle Taranto");
			Do ("tap Invia Button");
			AlertThenOk (L ("ATTENZIONE"), L ("NUMERO_MASSIMO_GIOCATE_RAGGIUNTO"));
			// Pointing the services at a closed port makes the third send fail to connect, and its
			// error alert shows a message other than the generic one.
			DataModel.SERVICES_URL = ClosedUrl ();
			Do ("tap Invia Button");
			AlertThenOk (L ("ERRORE"), null);
			Assert.True (Shown ("Page 4 (Form 2)"));
			Assert.False (Shown ("Loading") || Shown ("Hai Vinto Panel") || Shown ("Non Hai Vinto Panel"));
			Assert.Equal ("", PlayerPrefs.GetString ("Premi"));
		}
	}

	/// <summary>Centre ids are 1-based, 0 for an unknown name or a different case.</summary>
	[Fact]
	public void CentreIdsAreOneBasedAndMatchTheExactName ()
	{
		// Foggia is 1 and Lecce 8; lookups are exact, so lecce and an unlisted city both give 0.
		Assert.Equal (1, DataModel.GetIDCentroByName ("Foggia"));
		Assert.Equal (8, DataModel.GetIDCentroByName ("Lecce"));
		Assert.Equal (0, DataModel.GetIDCentroByName ("lecce"));
		Assert.Equal (0, DataModel.GetIDCentroByName ("Milano"));
	}

	/// <summary>Alerts of both systems hide on OK; the follow-up runs once and not after a later alert.</summary>
	[Fact]
	public void AlertsOfBothSystemsHideAndRunTheirFollowUpOnce ()
	{
		string path = NewDataPath ();
		FormOpen (path);
		RectTransform form = (RectTransform)Find ("Page 3 ScrollRect/Content").transform;
		// After a rejected form, tapping OK on the alert scrolls the form back to the top.
		Do ("scroll Page 3 ScrollRect = 300");
		Do ("tap Accetta Button");
		Assert.True (Shown ("Alert"));
		AlertThenOk (L ("ATTENZIONE"), L ("CAMPO_NOME_NON_VALIDO"));
		Assert.Equal (0, form.anchoredPosition.y);
		FillForm ("Mario", "Rossi", "mario@mail.example", "");
		// The later centre alert must leave the scroll at 300, which shows the form's follow-up
		// did not run again.
		Do ("scroll Page 3 ScrollRect = 300");
		Do ("tap Accetta Button");
		Do ("tap Invia Button");
		AlertThenOk (L ("ATTENZIONE"), L ("SELEZIONARE_CENTRO"));
		Assert.Equal (300, form.anchoredPosition.y);
		// With a prize stored and the services unreachable, confirming the coupon ends in the
		// error alert while the coupon stays shown.
		PlayerPrefs.SetString ("Premi", StoredPrize);
		Start (path);
		DataModel.SERVICES_URL = ClosedUrl ();
		Do ("tap Hamburger Button");
		Do ("tap Menu Premi");
		Do ("tap Prize Item(Clone)");
		Do ("tap Convalida Button");
		Do ("tap Conferma Button");
		Assert.True (Shown ("Alert"));
		AlertThenOk (L ("ERRORE"), null);
		Assert.True (Shown ("Coupon"));
	}
}
