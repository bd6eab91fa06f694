/*
 * Saves a fixed-resolution PNG of the main camera's view under the storage directory with a
 * timestamped name. The camera renders into a temporary RenderTexture, which is read into a
 * Texture2D. The camera target is then restored and both textures are freed before the bytes are
 * written.
 */
using UnityEngine;
using System.IO;
using System;

public class ScreenShoot : MonoBehaviour
{
	private bool takeHiResShot;
	public int resWidth = 1920;
	public int resHeight = 1080;

	void Awake()
	{
	}

	public static string ScreenShotName(int width, int height)
	{
		// For example, 1920x1080 gives screen_1920x1080_ followed by the time to the second, so
		// two shots in the same second share a filename.
		return string.Format("{0}/screen_{1}x{2}_{3}.png",
							 GlobalCommand.CreateDirectoryIfNotExists(GlobalCommand.GetStorageDirectory() + "/Universal Sandbox/Screenshots/"),
							 width, height,
							 System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	public void TakeScreenShot()
	{
		// takeHiResShot blocks re-entry while a capture runs. Both the success and exception paths
		// reset it.
		if (takeHiResShot == true)
		{
			return;
		}

		takeHiResShot = true;

		try
		{
			UnityEngine.Camera camera = Camera.main;

			RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 24);
			camera.targetTexture = renderTexture;
			Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
			camera.Render();
			// ReadPixels copies from the active RenderTexture, so it is set after Render and
			// cleared after reading.
			RenderTexture.active = renderTexture;
			screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
			camera.targetTexture = null;
			RenderTexture.active = null;
			Destroy(renderTexture);
			byte[] bytes = screenShot.EncodeToPNG();
			Destroy(screenShot);
			string filename = ScreenShotName(resWidth, resHeight);
			File.WriteAllBytes(filename, bytes);

			takeHiResShot = false;

		}
		catch (Exception e)
		{
			Debug.LogException(e);
			takeHiResShot = false;
		}
	}
}
