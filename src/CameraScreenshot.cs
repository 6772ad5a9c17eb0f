/*
 * Captures the camera to PNG files at each configured resolution when Space is pressed, whatever
 * the screen size. The key sets a flag, and the next Update starts a coroutine that waits for the
 * end of the frame. TakeScreenshot then renders the camera into a temporary render texture of the
 * requested size and reads the pixels back.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[RequireComponent(typeof(Camera))]
public class CameraScreenshot : MonoBehaviour
{
    [SerializeField]
    private ScreenshotData[] _resolutions;
    private bool _takeScreenshot;

    [SerializeField]
    private string _filePrefix = "Screenshot";
    /// <summary>
    /// Grows by one for each saved image, not each key press, so names stay distinct within a
    /// session; it starts at 0 each session, and File.WriteAllBytes overwrites earlier files that
    /// have the same name.
    /// </summary>
    private int _counter = 0;

    private void Update()
    {
        if (_takeScreenshot)
        {
            StartCoroutine(SaveScreenshotToFile());
            _takeScreenshot = false;
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            _takeScreenshot = true;
        }
    }

    private Texture2D TakeScreenshot(int width, int height)
    {
        Camera c = GetComponent<Camera>();

        RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        c.targetTexture = rt;

        Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);

        c.Render();

        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();

        // The target and the active texture are restored to null before the temporary texture is
        // released, so normal rendering resumes.
        c.targetTexture = null;
        RenderTexture.active = null;

        rt.Release();
        Object.Destroy(rt);

        return screenShot;
    }

    private IEnumerator SaveScreenshotToFile()
    {
        yield return new WaitForEndOfFrame();
        foreach (ScreenshotData resolution in _resolutions)
        {
            string filename = _filePrefix + " - " + resolution.name + " " + _counter + ".png";
            Texture2D screenShot = TakeScreenshot(resolution.Width, resolution.Height);

            byte[] bytes = screenShot.EncodeToPNG();

            File.WriteAllBytes(filename, bytes);
            Object.Destroy(screenShot);
            _counter++;
        }
        Debug.Log("DONE Taking Screenshot");
    }
}
