/*
 * Renders the attached camera once into a 128 by 128 texture and returns the image as PNG bytes.
 * The camera is enabled only for the capture and is left disabled afterwards.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour 
{
	private Camera oScreenshotCamera;
	// Use this for initialization
	void Start () 
	{
		oScreenshotCamera = GetComponent<Camera>();
	}

	public byte[] TakeScreenshot()
	{
		Vector2 vScreenCapture = new Vector2(128,128);

		RenderTexture rt = new RenderTexture((int)vScreenCapture.y, (int)vScreenCapture.x, 24);
		oScreenshotCamera.enabled = true;
		oScreenshotCamera.targetTexture = rt;
		oScreenshotCamera.Render();

		// ReadPixels copies from the active render texture, so rt must be made active before the
		// read and reset to null afterwards. Both textures are destroyed once the bytes are
		// encoded.
		RenderTexture.active = rt;
		Texture2D oScreenshot = new Texture2D((int)vScreenCapture.y, (int)vScreenCapture.x, TextureFormat.RGB24, false);
		oScreenshot.ReadPixels(new Rect(0, 0, (int)vScreenCapture.y, (int)vScreenCapture.x), 0, 0);
		RenderTexture.active = null;

		oScreenshotCamera.targetTexture = null;
		oScreenshotCamera.enabled = false;
		byte[] bytes = oScreenshot.EncodeToPNG();
		Destroy(rt);
		Destroy(oScreenshot);

		return bytes;
	}
}
