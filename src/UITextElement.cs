/*
 * Keeps the sibling TextMeshProUGUI's shader in step with the global font settings. It applies
 * FontsRenderSettings once, on the first frame the text is enabled, and again each time
 * OnFontSettingsChange fires, until the component is destroyed.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class UITextElement : MonoBehaviour
{
    private bool initialized;

    private TextMeshProUGUI text;

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        FontsRenderSettings.OnFontSettingsChange += FontSettingsChangeHandler;
    }

    private void Update()
    {
        // Waiting for the text to be enabled means a label that starts hidden still gets its
        // shader on the first frame it shows.
        if (initialized || !text.enabled)
            return;

        FontSettingsChangeHandler();
        initialized = true;
    }

    private void OnDestroy()
    {
        FontsRenderSettings.OnFontSettingsChange -= FontSettingsChangeHandler;
    }

    private void FontSettingsChangeHandler()
    {
        FontsRenderSettings.SetTextMeshCanvasShader(text);
    }
}
