/*
 * Runs a one-time render check on the first frame. A camera renders into its target texture and
 * the bottom-left pixel is read. The result sets FontsRenderSettings.useBitmapFonts and may show a
 * warning object, after which this object deactivates itself.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class BitmapFontTest : MonoBehaviour
{
    public Camera cam;
    public GameObject feedback;
    public GameObject feedbackLinuxSoftwareEmulation;

    /// <summary>
    /// Static, so the check runs once per application run; later instances remove this component in
    /// Start.
    /// </summary>
    private static bool initialized;

    private const string softwareEmulationArg = "LIBGL_ALWAYS_SOFTWARE";

    void Start()
    {
        if (initialized)
        {
            Destroy(this);
        }
    }

    void Update()
    {
        if (!initialized)
        {
            initialized = true;

            bool bitmapFontRenders = CheckFontRenderer();
            // A pure white pixel sets useBitmapFonts to false; any other colour turns it on and
            // shows feedback.
            FontsRenderSettings.useBitmapFonts = !bitmapFontRenders;
            if (!bitmapFontRenders)
            {
                feedback.gameObject.SetActive(true);
            }

            foreach(string commandLineArg in Environment.GetCommandLineArgs())
            {
                print(commandLineArg);
                // An argument exactly equal to the software-emulation name swaps the generic
                // warning for the emulation-specific one.
                if(softwareEmulationArg.Equals(commandLineArg))
                {
                    feedbackLinuxSoftwareEmulation.gameObject.SetActive(true);
                    feedback.gameObject.SetActive(false);
                }
            }

            gameObject.SetActive(false);
        }
    }

    private bool CheckFontRenderer()
    {
        Texture2D fontTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        cam.Render();
        RenderTexture.active = cam.targetTexture;
        fontTexture.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
        fontTexture.Apply();

        Color color = fontTexture.GetPixel(0, 0);
        print(color.ToString());
        return color.r == 1 && color.g == 1 && color.b == 1;
    }
}
