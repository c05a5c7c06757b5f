// Test helpers: the app started as the example starts it (scene, intro, Android), its static state
// reset between tests, the user's actions through the example's Actions, and the contest stand-in
// started on a loopback port.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public static class TestApp
{
	private static readonly FieldInfo[] _dataModelFields = typeof (DataModel).GetFields (BindingFlags.Public | BindingFlags.Static);
	private static object[] _initialState;

	/// <summary>
	/// A new run of the app on the data folder (a new one when null), in the given language; the
	/// service address is a closed loopback port until a ContestService is used.
	/// </summary>
	public static AppScene Start (string dataPath = null, string language = "en", bool playIntro = true)
	{
		EngineHost.Reset ();
		if (_initialState == null) {
			_initialState = _dataModelFields.Select (f => f.GetValue (null)).ToArray ();
		}
		for (int i = 0; i < _dataModelFields.Length; i++) {
			object value = _initialState[i];
			_dataModelFields[i].SetValue (null, value is Array ? ((Array)value).Clone () : value);
		}
		DataModel.SERVICES_URL = "http://127.0.0.1:9/api/";
		EngineHost.SetDataPath (dataPath ?? NewDataPath ());
		EngineHost.SetPlatform (RuntimePlatform.Android);
		LanguageManager.Instance.ChangeLanguage (language);
		AppScene scene = AppScene.Build ();
		if (playIntro) {
			scene.PlayIntro ();
		}
		return scene;
	}

	public static string NewDataPath ()
	{
		return Path.Combine (Path.GetTempPath (), "app-tests", Guid.NewGuid ().ToString ("N"));
	}

	public static string Do (string line) { return Actions.Run (line); }

	/// <summary>Opens the contest and takes the photo of the Cattedrale; the play button's handler comes next.</summary>
	public static void TakePhoto ()
	{
		Do ("tap Box Gioca");
		Do ("tap Apri AR Button");
		Do ("track ImageTarget 1");
		Do ("click 540 960");
		Do ("tap Scatta Button");
	}

	public static GameObject Find (string name)
	{
		GameObject go = Actions.Find (name);
		Assert.True (go != null, "no active object " + name);
		return go;
	}

	public static bool Shown (string name) { return Actions.Find (name) != null; }

	public static string TextOf (string name) { return Find (name).GetComponent<Text> ().text; }

	public static float Alpha (string name) { return Find (name).GetComponent<CanvasGroup> ().alpha; }
}

/// <summary>The contest stand-in on a free loopback port, DataModel.SERVICES_URL pointing at it.</summary>
public sealed class ContestService : IDisposable
{
	private readonly Process _process;

	public ContestService (string settings = "")
	{
		TcpListener probe = new TcpListener (System.Net.IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		Url = "http://127.0.0.1:" + port + "/api/";
		ProcessStartInfo info = new ProcessStartInfo ("dotnet", "ContestServer.dll --urls http://127.0.0.1:" + port + " " + settings) {
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		_process = Process.Start (info);
		Stopwatch clock = Stopwatch.StartNew ();
		while (true) {
			try {
				using (new TcpClient ("127.0.0.1", port)) {
					break;
				}
			} catch (SocketException) {
				if (clock.Elapsed > TimeSpan.FromSeconds (30) || _process.HasExited) {
					throw new InvalidOperationException ("the contest stand-in did not start: " + _process.StandardError.ReadToEnd ());
				}
				System.Threading.Thread.Sleep (100);
			}
		}
	}

	public string Url { get; private set; }

	/// <summary>Points the app at this server; call after TestApp.Start, which resets DataModel.</summary>
	public void Use () { DataModel.SERVICES_URL = Url; }

	public void Dispose ()
	{
		if (!_process.HasExited) {
			_process.Kill (true);
		}
		_process.Dispose ();
	}
}
