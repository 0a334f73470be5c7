using TMPro;
using UnityEngine;

/// <summary>
/// Provides information about currently used font settings
/// especially for "Use Bitmap Fonts" option
/// </summary>
public class FontsRenderSettings {
    /// <summary>
    /// A handler that is called when any of the font settings are changed
    /// </summary>
    public delegate void FontSettingsChangeHandler();
    public static FontSettingsChangeHandler OnFontSettingsChange;

    public static bool useBitmapFonts {
        set {
            if (useBitmapFonts != value) {
                PlayerPrefs.SetInt("useBitmapFonts", value ? 1 : 0);
                PlayerPrefs.Save();

                if (OnFontSettingsChange != null) {
                    OnFontSettingsChange();
                }
            }
        }
        get {
            return PlayerPrefs.GetInt("useBitmapFonts", 0) != 0;
        }
    }

	private static Shader _bitmapShader;
	private static Shader _defaultShader;

    public static Shader fontsShader {
        get {
            if (useBitmapFonts) {
				if (_bitmapShader == null) {
					_bitmapShader = Shader.Find ("TextMeshPro/Mobile/Bitmap");
				}
                return _bitmapShader;
            } else {
				if (_defaultShader == null) {
					_defaultShader = Shader.Find ("TextMeshPro/Mobile/Distance Field");
				}
                return _defaultShader;
            }
        }
    }

    /// <summary>
    /// Runs through text with all its canvases and sets the calculated shader
    /// </summary>
    /// <param name="text"></param>
    public static void SetTextMeshCanvasShader (TextMeshProUGUI text) {
        SetTextMeshCanvasShader (text, fontsShader);
    }

    public static void SetTextMeshCanvasShader (TextMeshProUGUI text, Shader shader) {
        if (text == null) {
            return;
        }
        if (shader == null) {
            return;
        }

        var materials = new System.Collections.Generic.List<Material>();

        materials.Add (text.GetComponent<CanvasRenderer>().GetMaterial());

        var textObjects = text.GetComponentsInChildren<TMP_SubMeshUI>();
        foreach (var textObject in textObjects) {
            materials.Add (textObject.gameObject.GetComponent<CanvasRenderer>().GetMaterial());
        }

        foreach (var material in materials) {
            if (material == null) {
                continue;
            }
            if (material.shader != shader) {
                material.shader = shader;
            }
        }
    }
}
