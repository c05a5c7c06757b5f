using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

public class ContestTests
{
	/// <summary>Opens the contest, takes the photo and goes behind the hidden play button.</summary>
	private static AppScene PhotoTaken (string dataPath = null)
	{
		AppScene scene = Start (dataPath);
		Do ("tap Box Gioca");
		Do ("tap Apri AR Button");
		Do ("track ImageTarget 1");
		Do ("click 540 960");
		Do ("tap Scatta Button");
		return scene;
	}

	private static void FillForm (string name, string surname, string email, string mobile)
	{
		Do ("type Input Nome = " + name);
		Do ("type Input Cognome = " + surname);
		Do ("type Input Email = " + email);
		Do ("type Input Cellulare = " + mobile);
	}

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
}
