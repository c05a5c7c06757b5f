// The app on a console, as an Android device: the scene is built, the intro played, and then each
// line of standard input is one action of the user (see Actions), echoed with its output.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main ()
	{
		string lang = Environment.GetEnvironmentVariable ("LANG");
		if (!string.IsNullOrEmpty (lang) && lang.Length >= 2 && lang != "C" && !lang.StartsWith ("C.", StringComparison.Ordinal) && lang != "POSIX") {
			try {
				CultureInfo culture = new CultureInfo (lang.Substring (0, 2));
				CultureInfo.CurrentUICulture = culture;
				CultureInfo.DefaultThreadCurrentUICulture = culture;
			} catch (CultureNotFoundException) {
				Console.Error.WriteLine ("Unknown language in LANG: " + lang);
			}
		}
		DataModel.SERVICES_URL = Environment.GetEnvironmentVariable ("SERVICES_URL") ?? "http://127.0.0.1:5080/api/";
		EngineHost.SetDataPath (Environment.GetEnvironmentVariable ("APP_DATA") ?? Path.Combine (Directory.GetCurrentDirectory (), "app-data"));
		EngineHost.SetPlatform (RuntimePlatform.Android);

		AppScene scene = AppScene.Build ();
		scene.PlayIntro ();

		string line;
		while ((line = Console.ReadLine ()) != null) {
			if (line.Trim ().Length == 0) {
				continue;
			}
			Console.WriteLine ("> " + line);
			try {
				string output = Actions.Run (line);
				if (output.Length > 0) {
					Console.WriteLine (output);
				}
			} catch (Exception e) {
				Console.WriteLine ("error: " + e.GetType ().Name + ": " + e.Message);
				Console.Error.WriteLine (e);
			}
		}
	}
}
