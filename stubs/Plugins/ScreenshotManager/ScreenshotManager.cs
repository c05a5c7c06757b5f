// Stand-in for the ScreenshotManager package (saving screenshots to the device's photo album):
// SaveScreenshot waits for the end of the frame on a behaviour of its own, takes a Texture2D of the
// screen (blank, as nothing is rendered, and a quarter of the screen's width and height to keep files
// small), writes it as PNG whatever the file type asked to <persistentDataPath>/<album>/<name>_<n>.png
// (n = 1, 2, ... the first number unused in that folder), then raises OnScreenshotTaken and
// OnScreenshotSaved.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
	private const int ScaleDown = 4;

	private static ScreenshotManager _instance;

	public static event Action<Texture2D> OnScreenshotTaken;
	public static event Action<string> OnScreenshotSaved;

	static ScreenshotManager ()
	{
		EngineHost.SceneReset += () => _instance = null;
	}

	/// <summary>fileType ("jpeg", "png"...) is ignored: the file is always a PNG.</summary>
	public static void SaveScreenshot (string fileName, string albumName, string fileType)
	{
		if (_instance == null) {
			_instance = new GameObject ("ScreenshotManager").AddComponent<ScreenshotManager> ();
		}
		_instance.StartCoroutine (_instance.Capture (fileName, albumName));
	}

	private IEnumerator Capture (string fileName, string albumName)
	{
		yield return new WaitForEndOfFrame ();
		Texture2D texture = new Texture2D (Math.Max (1, Screen.width / ScaleDown), Math.Max (1, Screen.height / ScaleDown));
		for (int y = 0; y < texture.height; y++) {
			for (int x = 0; x < texture.width; x++) {
				texture.SetPixel (x, y, Color.black);
			}
		}
		texture.Apply ();
		texture.name = fileName;
		string folder = Path.Combine (Application.persistentDataPath, albumName ?? string.Empty);
		Directory.CreateDirectory (folder);
		string path;
		int n = 1;
		while (File.Exists (path = Path.Combine (folder, fileName + "_" + n + ".png"))) {
			n++;
		}
		File.WriteAllBytes (path, texture.EncodeToPNG ());
		if (OnScreenshotTaken != null) {
			OnScreenshotTaken (texture);
		}
		if (OnScreenshotSaved != null) {
			OnScreenshotSaved (path);
		}
	}
}
