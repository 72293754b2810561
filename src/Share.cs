/*
 * Captures the screen into a texture on request, then on share blends an optional watermark into
 * its lower-left corner, writes the result as a PNG under the persistent data path and passes that
 * path to an Android share activity through a Java bridge class. Capture is a handshake:
 * CaptureScreenshot queues DoCaptureScreenshot, which waits out any capture still in progress and
 * enables the component. LateUpdate then starts the pixel read, and on the next LateUpdate it
 * disables itself and fires the callback. ShareScreenshot destroys the stored texture, so each
 * share needs a new capture first.
 */
using System;
using System.IO;
using UnityEngine;

public class Share : Singleton<Share> {
    public Texture2D watermark;
    /// <summary>
    /// takeScreenshot and resumeGame form a two-step sequence driven by LateUpdate: the first
    /// starts the read, and the second finishes the capture one LateUpdate later.
    /// </summary>
    public bool takeScreenshot, resumeGame, makeWatermark = true;
    public int freezeFrame;

    Texture2D screenshotTexture = null;
    bool screenshotStored;
    /// <summary>
    /// True from the moment a capture is queued until LateUpdate fires its callback;
    /// DoCaptureScreenshot waits on it.
    /// </summary>
    bool screenshotInProgress;
    // Screenshot capture completion callback
    Action screenshotCompletedCallback;

    // Size of the captured screenshot, taken from the screen size
    int textureWidth;
    int textureHeight;
    byte[] jpgBytes;

    void Awake() {
        if (makeWatermark && watermark == null)
            Debug.LogError("Watermark not set.");

        // The capture size is fixed at Awake, so every later capture texture keeps this size.
        textureWidth = Screen.width;
        textureHeight = Screen.height;

        screenshotStored = false;
    }

    public void ShareScreenshot(string shareTitle, string subject, string bodytext) {
		string filename = "JavelinResult.png";
		string directoryPath = Application.persistentDataPath;
		string screenshotPath = directoryPath + "/" + filename;

		//getting stored screenshot
		if(screenshotTexture == null){
			Debug.LogError("Screenshot texture is null");
			return;
		}
		// The watermark is blended into this texture in place, because scr and screenshotTexture
		// are the same object.
		Texture2D scr = screenshotTexture;

		if(makeWatermark && watermark != null){
			int unscaledW = watermark.width;
			int unscaledH = watermark.height;

			// The square side shrinks as screen height grows and is clamped to the watermark
			// width: for a capture 1080 pixels high, 360 * 360 / 1080 = 120 pixels.
			int targetHeight = 360 * 360 / textureHeight;
			if(targetHeight > unscaledW) //do not enlarge the image
				targetHeight = unscaledW;
			int targetWidth = targetHeight;

			//resize image
			Texture2D watermark2 = watermark;
			if(targetHeight != unscaledW || targetWidth != unscaledH)
				watermark2 = ScaleTexture(watermark, targetWidth, targetHeight);

			// Both this block and the screenshot block below are read row by row at the same size,
			// so index i refers to the same pixel in each.
			Color[] wpix2 = watermark2.GetPixels(0, 0, targetWidth, targetHeight);

			//adding to screenshot
			int targetx = 15;
			int targety = 15;
			// Pixel coordinates count from the bottom-left corner, so the watermark sits 15 pixels
			// in from the left and bottom edges.
			Color[] pix0 = scr.GetPixels(targetx, targety, targetWidth, targetHeight);

			for(int i = 0; i < pix0.Length; i++){
				// Alpha 0 keeps the screenshot pixel, alpha 1 replaces it, and 0.5 mixes half of
				// each.
				float alpha = wpix2[i].a;
				pix0[i] = Color.Lerp(pix0[i], wpix2[i], alpha);
			}

			scr.SetPixels(targetx, targety, targetWidth, targetHeight, pix0);
			// Only a scaled copy is destroyed; the watermark asset itself is kept.
			if(watermark2 != watermark)
				DestroyObject(watermark2);
		}

		//storing result image
		byte[] bytes = scr.EncodeToPNG();
		File.WriteAllBytes(screenshotPath, bytes);

		// instantiate the class Share
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// The Java Share object is built with the current activity and receives the title,
		// subject, file path and body text.
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject share = new AndroidJavaObject("com.selsaren.share.Share", jo);
		share.Call("LaunchShare", shareTitle, subject, screenshotPath, bodytext);	
		
		// Destroying the capture here means a second share without a fresh CaptureScreenshot logs
		// an error and returns.
		DestroyObject(screenshotTexture);
		screenshotTexture = null;
    }

	System.Collections.IEnumerator CaptureScreenshotRoutine() {

		// Reading after the frame has rendered captures the finished image.
		yield return new WaitForEndOfFrame();

		if (screenshotTexture != null) {
			DestroyObject(screenshotTexture);
			screenshotTexture = null;
		}

		screenshotTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
		screenshotTexture.name = "JavelinResult";

		// The GPU copy of these pixels is only updated when Apply runs.
		screenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);

        yield return true;

        screenshotTexture.Apply();
	}

	void LateUpdate () {
		if (takeScreenshot) {

			StartCoroutine (CaptureScreenshotRoutine ());
			takeScreenshot = false;
			resumeGame = true;
		} else if (resumeGame) {
			resumeGame = false;

			enabled = false;
			screenshotInProgress = false;
			// The callback passed to CaptureScreenshot is invoked directly, so it must not be
			// null.
			screenshotCompletedCallback();
		}
    }

    public void CaptureScreenshot(Action completedCallback) {
        screenshotCompletedCallback = completedCallback;

        StartCoroutine (DoCaptureScreenshot ());
    }

	System.Collections.IEnumerator DoCaptureScreenshot(){
		// Prevent trying simultaneous screenshot capture
		float maxWaitTime = 5f;
		// Real time keeps the 5-second limit running even when Time.timeScale is 0.
		float startTime = Time.realtimeSinceStartup;
		while (true) {
			if (screenshotInProgress)
				yield return true;
			else
				break;
			if (Time.realtimeSinceStartup - startTime > maxWaitTime) {
				Debug.LogError ("Capture screenshot exceeds max waiting time, continuing anyway.");
				break;
			}
		}

		screenshotInProgress = true;
		enabled = true;
		takeScreenshot = true;
		resumeGame = false;
		freezeFrame = Time.frameCount;
	}

	public bool IsTakingScreenshot() {
		return takeScreenshot;
	}

    /// <summary>
    /// Resamples source bilinearly into a new mipmapped texture of the given size, or into result
    /// if one is passed; a zero dimension logs an error and returns source unchanged.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight, Texture2D result = null) {
		if (targetWidth == 0 || targetHeight == 0) {
			Debug.LogError("invalid scale size");
			return source;
		}
        if (result == null)
        {
            result = new Texture2D(targetWidth, targetHeight, source.format, true);
            result.name = "scaled-sharetexture";
        }
        Color[] rpixels = result.GetPixels(0);
        // incX reduces to 1 / targetWidth. Pixel px maps to column px % targetWidth and row px /
        // targetWidth, so with width 120, px 250 is column 10, row 2, sampled at u ≈ 0.083.
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
                incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    public void LaunchFacebook(string pageName, string pageId) {
        // instantiate the class FBShare
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // Both Java handles are disposed when the using blocks end.
            using (AndroidJavaObject share = new AndroidJavaObject("com.selsaren.share.Share", jo)) {
				share.Call ("LaunchFacebook", pageName, pageId);
            }
        }
    }


	public bool SharingEnabled() {
		return true;
	}
}
