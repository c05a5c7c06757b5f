using System;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using UnityEditor.iOS.Xcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

public class PrizeTests
{
	/// <summary>
	/// Shared path prefix of the prizes panel, used to build the paths of Items, Image and Legenda.
	/// </summary>
	private const string Panel = "Premi/ScrollRect/Content/Panel/";
	/// <summary>
	/// Dates are formatted and parsed with the invariant culture, so expected strings do not change
	/// with the machine's culture.
	/// </summary>
	private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// Runs the app from a fresh start to a won prize and returns to home. server.Use must follow
	/// Start, because Start resets DataModel and points SERVICES_URL at a closed port. The Assert
	/// fails the test right here if the win panel never appears, so callers can rely on a stored
	/// prize afterwards.
	/// </summary>
	private static AppScene Win (ContestService server, string dataPath = null)
	{
		AppScene scene = Start (dataPath);
		server.Use ();
		TakePhoto ();
		scene.Contest.OnSendPhotoToCompetition ();
		EngineHost.Run (2);
		Do ("type Input Nome = Mario");
		Do ("type Input Cognome = Rossi");
		Do ("type Input Email = mario@mail.example");
		Do ("tap Accetta Button");
		Do ("tap Toggle Bari Pasteur");
		Do ("tap Invia Button");
		Assert.True (Shown ("Hai Vinto Panel"));
		Do ("tap Torna Home Button");
		return scene;
	}

	/// <summary>
	/// Parses the JSON stored under "Premi" and returns the first entry of its "premi" array, which
	/// is the prize just won.
	/// </summary>
	private static JSONNode Saved () { return JSON.Parse (PlayerPrefs.GetString ("Premi"))["premi"][0]; }

	/// <summary>
	/// Returns the direct children of Items in sibling order, padding cells included.
	/// </summary>
	private static Transform[] Cells () { return Find (Panel + "Items").transform.Cast<Transform> ().ToArray (); }

	private static string Label (Transform cell) { return cell.Find ("Text").GetComponent<Text> ().text; }

	/// <summary>
	/// Formats the cell colour as lowercase two-digit hex for red, green and blue, ignoring alpha;
	/// pure white gives "ffffff".
	/// </summary>
	private static string Hex (Transform cell)
	{
		Color32 c = cell.GetComponent<Image> ().color;
		return string.Format ("{0:x2}{1:x2}{2:x2}", c.r, c.g, c.b);
	}

	/// <summary>
	/// The cast to RectTransform assumes a UI object. The value read is the anchored y, not the
	/// world position.
	/// </summary>
	private static float Y (string name) { return ((RectTransform)Find (name).transform).anchoredPosition.y; }

	private static Text Marker () { return Find ("Coupon/ScrollRect/Content/Marker").GetComponent<Text> (); }

	/// <summary>
	/// Parses the same format that Day produces and that the app stores for win and expiry dates.
	/// </summary>
	private static DateTime Date (string text) { return DateTime.ParseExact (text, "dd/MM/yyyy HH:mm:ss", Inv); }

	/// <summary>
	/// Produces a date relative to now; for example, Day(-40) is the moment 40 days ago, in
	/// dd/MM/yyyy HH:mm:ss.
	/// </summary>
	private static string Day (double days) { return DateTime.Now.AddDays (days).ToString ("dd/MM/yyyy HH:mm:ss", Inv); }

	/// <summary>
	/// Builds one prize record with its id as a string, code "C" plus the id, and a win date 40
	/// days ago. The expiry is that many days from now, and the collection text is inserted as
	/// given. For example, Prize(2, 2, -1.5, "") expired a day and a half ago and has an empty
	/// collection date.
	/// </summary>
	private static string Prize (int id, int centre, double expiry, string collected)
	{
		return "{\"id\":\"" + id + "\",\"id_punto_vendita\":\"" + centre + "\",\"codice\":\"C" + id + "\",\"data_vittoria\":\"" + Day (-40)
			+ "\",\"data_scadenza\":\"" + Day (expiry) + "\",\"data_riscossione\":\"" + collected + "\"}";
	}

	/// <summary>
	/// Convalida has to be tapped first because it is what reveals the Conferma button.
	/// </summary>
	private static void Confirm ()
	{
		Do ("tap Convalida Button");
		Do ("tap Conferma Button");
	}

	/// <summary>The prizes menu item opens the grid: the won prize dated, padded to four disabled blank cells, image and legend under it.</summary>
	[Fact]
	public void PrizesMenuShowsTheWonPrizeInAPaddedGrid ()
	{
		using (ContestService server = new ContestService ("--WinEvery=1")) {
			Win (server);
			JSONNode won = Saved ();
			Do ("tap Menu Premi");
			Transform[] cells = Cells ();
			// A single prize still gives four cells; the three extra ones are the blank, disabled
			// padding.
			Assert.Equal (4, cells.Length);
			// In English the label shows the win date as yyyy-MM-dd.
			Assert.Equal ("Prize of " + Date (won["data_vittoria"]).ToString ("yyyy-MM-dd", Inv), Label (cells[0]));
			Assert.True (cells[0].GetComponent<Button> ().enabled);
			Assert.All (cells.Skip (1), c => Assert.Equal ("", Label (c)));
			Assert.All (cells.Skip (1), c => Assert.False (c.GetComponent<Button> ().enabled));
			Assert.Equal ("ffffff", Hex (cells[0]));
			// These are the same positions the five-prize test expects, so four padded cells and
			// five real ones lay out alike.
			Assert.Equal (-1040f, Y (Panel + "Image"));
			Assert.Equal (-1340f, Y (Panel + "Legenda"));
		}
	}

	/// <summary>Collected prizes are green-yellow, those more than a day past expiry red, the rest untouched; Italian dates; layout after 0.3 s.</summary>
	[Fact]
	public void GridColoursCollectedExpiredAndPendingPrizes ()
	{
		// No server is used here. The grid is built only from the prize list written below, on a
		// new data folder.
		AppScene scene = Start (null, "it");
		// Prize 1 is collected and also long expired, and it is expected to take the collected
		// colour. Prize 2 expired 1.5 days ago and is uncollected, so it is expected in red. Prize
		// 3 expired only half a day ago. Prizes 4 and 5 carry "null" and a blank, which the
		// expected colours treat as not collected.
		DataModel.PREMI_VINTI = "{\"premi\":[" + string.Join (",", Prize (1, 1, -10, Day (-12)), Prize (2, 2, -1.5, ""),
			Prize (3, 3, -0.5, ""), Prize (4, 4, 20, "null"), Prize (5, 5, 20, " ")) + "]}";
		scene.Navigation.OnPremiVintiMenuItemClick ();
		// At 0.2 s the image has not moved yet; after the further two seconds it reaches its final
		// position.
		EngineHost.Run (0.2f);
		Assert.Equal (0f, Y (Panel + "Image"));
		EngineHost.Run (2);
		Transform[] cells = Cells ();
		Assert.Equal (new[] { "d5dc21", "e91c24", "ffffff", "ffffff", "ffffff" }, cells.Select (Hex));
		// The Italian label uses dd/MM/yyyy for the same win date 40 days back.
		Assert.Equal ("Premio del " + DateTime.Now.AddDays (-40).ToString ("dd/MM/yyyy", Inv), Label (cells[4]));
		// With five prizes there are no padding cells, so every cell is tappable.
		Assert.All (cells, c => Assert.True (c.GetComponent<Button> ().enabled));
		Assert.Equal (-1040f, Y (Panel + "Image"));
		Assert.Equal (-1340f, Y (Panel + "Legenda"));
	}

	/// <summary>The coupon shows centre, validity, winner and code; Indietro cancels; Conferma validates it (coupon, grid, PlayerPrefs); opened again from the grid it shows collected.</summary>
	[Fact]
	public void CouponValidatesThePrizeThroughTheContestService ()
	{
		using (ContestService server = new ContestService ("--WinEvery=1")) {
			Win (server);
			JSONNode won = Saved ();
			Do ("tap Menu Premi");
			// This path matches the first cloned prize cell, which is the only one with content.
			Do ("tap Items/Prize Item(Clone)");
			Assert.Equal ("Show this coupon at the information desk of the Bari Pasteur centre before the expiry date to collect your prize.", TextOf ("Text Parte 1"));
			Assert.Equal ("Valid until " + Date (won["data_scadenza"]).ToString ("yyyy-MM-dd", Inv), TextOf ("Valido Fino Al"));
			Assert.Equal ("Mario Rossi", TextOf ("Text Winner"));
			Assert.Equal ((string)won["codice"], TextOf ("Text Code"));
			// Before validation the marker exists but is fully transparent.
			Assert.Equal (0f, Marker ().color.a);
			Do ("tap Convalida Button");
			// Tapping Convalida swaps it for the Conferma and Indietro pair; Indietro swaps them
			// back without validating.
			Assert.True (Shown ("Conferma Button") && Shown ("Indietro Button") && !Shown ("Convalida Button"));
			Do ("tap Indietro Button");
			Assert.True (Shown ("Convalida Button") && !Shown ("Conferma Button") && !Shown ("Indietro Button"));
			Confirm ();
			Assert.Equal ("Validated", Marker ().text);
			Assert.Equal (0.7f, Marker ().color.a, 3);
			Assert.Equal ("The coupon has been validated.", TextOf ("Text State"));
			Assert.False (Shown ("Convalida Button") || Shown ("Alert"));
			// The service's collection date is compared as today's yyyy-MM-dd text in the stored
			// record.
			Assert.Equal (DateTime.Now.ToString ("yyyy-MM-dd", Inv), (string)Saved ()["data_riscossione"]);
			Do ("tap Back Button");
			Assert.False (Shown ("Coupon"));
			// After going back, the grid cell has already taken the collected colour.
			Assert.Equal ("d5dc21", Hex (Cells ()[0]));
			Do ("tap Items/Prize Item(Clone)");
			Assert.Equal (0.7f, Marker ().color.a, 3);
			Assert.True (Shown ("Text State") && !Shown ("Convalida Button"));
		}
	}

	/// <summary>The service's refusals of an expired prize and, on another device, of a prize it did not win show their alerts.</summary>
	[Fact]
	public void ValidationRefusalsShowTheirAlerts ()
	{
		using (ContestService server = new ContestService ("--WinEvery=1 --ValidityDays=-0.5")) {
			Win (server);
			// The stored prizes are copied before the restart, so the same record can be shown on
			// a new run that has its own data folder.
			string prizes = PlayerPrefs.GetString ("Premi");
			Do ("tap Menu Premi");
			Do ("tap Items/Prize Item(Clone)");
			Confirm ();
			Assert.Equal ("The deadline to collect this prize has passed.", TextOf ("Alert/Panel/Message"));
			// A refused validation leaves the marker hidden.
			Assert.Equal (0f, Marker ().color.a);
			// The second Start resets DataModel, so the service URL and prize list are set again
			// after it.
			AppScene scene = Start ();
			server.Use ();
			DataModel.PREMI_VINTI = prizes;
			scene.Navigation.OnPremiVintiMenuItemClick ();
			EngineHost.Run (2);
			Do ("tap Items/Prize Item(Clone)");
			Confirm ();
			Assert.Equal ("This prize has not been awarded.", TextOf ("Alert/Panel/Message"));
			// This run never won anything itself, so its own PlayerPrefs entry stays empty after
			// the refusal.
			Assert.Equal ("", PlayerPrefs.GetString ("Premi"));
		}
	}

	/// <summary>Coupon markers: collected and expired prizes get theirs (alpha 0.7, no Convalida), a pending one none; Italian validity date, centre by id.</summary>
	[Fact]
	public void CouponMarksCollectedAndExpiredPrizes ()
	{
		AppScene scene = Start (null, "it");
		// The names are set after Start, which would otherwise reset them.
		DataModel.USER_NOME = "Anna";
		DataModel.USER_COGNOME = "Bianchi";
		// The centre ids 1, 8 and 2 map to the centres expected below. Prize 1 is collected, prize
		// 2 expired more than a day ago, and prize 3 expired only half a day ago with "null" as
		// its collection text.
		DataModel.PREMI_VINTI = "{\"premi\":[" + string.Join (",", Prize (1, 1, 5, Day (-1)), Prize (2, 8, -1.5, ""), Prize (3, 2, -0.5, "null")) + "]}";
		scene.Navigation.OnPremiVintiMenuItemClick ();
		EngineHost.Run (2);
		// Index i holds the expectations for prize i+1; a null marker means the coupon is still
		// pending.
		string[] centres = { "Foggia", "Lecce", "Barletta" }, markers = { "Convalidato", "Scaduto", null };
		string[] states = { "Il coupon è stato convalidato.", "Il coupon è scaduto.", null };
		double[] expiry = { 5, -1.5, -0.5 };
		for (int i = 0; i < 3; i++) {
			// The "#n" suffix picks the nth clone, counting from 1.
			Do ("tap Items/Prize Item(Clone)#" + (i + 1));
			Assert.Contains (" centro " + centres[i] + " entro", TextOf ("Text Parte 1"));
			Assert.Equal ("Valido fino al " + DateTime.Now.AddDays (expiry[i]).ToString ("dd/MM/yyyy", Inv), TextOf ("Valido Fino Al"));
			Assert.Equal ("Anna Bianchi", TextOf ("Text Winner"));
			Assert.Equal ("C" + (i + 1), TextOf ("Text Code"));
			Assert.Equal (markers[i] != null ? 0.7f : 0f, Marker ().color.a, 3);
			// Only a pending coupon keeps the Convalida button.
			Assert.Equal (markers[i] == null, Shown ("Convalida Button"));
			if (markers[i] != null) {
				Assert.Equal (markers[i], Marker ().text);
				Assert.Equal (states[i], TextOf ("Text State"));
			} else {
				Assert.False (Shown ("Text State"));
			}
			Do ("tap Back Button");
			Assert.False (Shown ("Coupon"));
		}
	}

	/// <summary>A prize won in one run is shown after a restart on the same data folder: menu item, grid cell and the winner on its coupon.</summary>
	[Fact]
	public void WonPrizeSurvivesARestart ()
	{
		// Both runs use this folder, so the second Start sees what the first one saved.
		string path = NewDataPath ();
		string code;
		using (ContestService server = new ContestService ("--WinEvery=1")) {
			Win (server, path);
			// The code is read while the first run's state is still current; the second run has no
			// server.
			code = Saved ()["codice"];
		}
		Start (path);
		Assert.True (Shown ("Menu Premi"));
		Do ("tap Menu Premi");
		Assert.StartsWith ("Prize of ", Label (Cells ()[0]));
		Do ("tap Items/Prize Item(Clone)");
		Assert.Equal ("Mario Rossi", TextOf ("Text Winner"));
		Assert.Equal (code, TextOf ("Text Code"));
	}

	/// <summary>A plist dictionary holds typed values, enumerates them in key order and returns null for a missing key.</summary>
	[Fact]
	public void PlistDictHoldsTypedValuesInKeyOrder ()
	{
		// The keys are inserted in the order b, c, a so that the sorted enumeration can be told
		// apart from insertion order.
		PlistElementDict dict = new PlistElementDict ();
		dict.SetString ("b", "text");
		dict.SetInteger ("c", 7);
		dict.SetBoolean ("a", true);
		Assert.Equal (new[] { "a", "b", "c" }, dict.values.Select (kv => kv.Key));
		Assert.True (dict["a"].AsBoolean ());
		Assert.Equal ("text", dict["b"].AsString ());
		Assert.Equal (7, dict["c"].AsInteger ());
		Assert.Null (dict["missing"]);
	}

	/// <summary>CreateArray/CreateDict replace an entry of any type; As* casts and the element indexer throw InvalidCastException on another type.</summary>
	[Fact]
	public void PlistCreateReplacesEntriesAndCastsCheckTheType ()
	{
		PlistElementDict dict = new PlistElementDict ();
		dict.SetString ("k", "text");
		// CreateArray replaces the string stored under "k", even though the types differ.
		PlistElementArray array = dict.CreateArray ("k");
		array.values.Add (new PlistElementInteger (1));
		Assert.Same (array, dict["k"].AsArray ());
		PlistElementDict inner = dict.CreateDict ("k");
		inner.SetInteger ("n", 3);
		Assert.Equal (3, dict["k"]["n"].AsInteger ());
		// A single entry confirms that each Create call replaced the value rather than adding a
		// second one.
		Assert.Single (dict.values);
		Assert.Throws<InvalidCastException> (() => dict["k"].AsArray ());
		Assert.Throws<InvalidCastException> (() => inner["n"].AsString ());
		Assert.Throws<InvalidCastException> (() => inner["n"].AsBoolean ());
		// Indexing an integer element as a dictionary also throws.
		Assert.Throws<InvalidCastException> (() => array.values[0]["x"]);
	}
}
