/*
 * Toggles the global bitmap-font flag each time the button is clicked and refreshes the button's
 * label and sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FontRendererModeButton : MonoBehaviour
{

	public Sprite spriteON;
	public Sprite sprteOFF;

	private Button btn;
	private Text btnText;
	private Image btnImage;

	// Use this for initialization
	void Start()
	{
		btn = GetComponent<UnityEngine.UI.Button>();
		// Registered in Start, so the button also reads the current flag on its first frame.
		btn.onClick.AddListener(ClickHandler);
		btnText = btn.GetComponentInChildren<Text>();
		btnImage = GetComponent<Image>();
		UpdateBtnText();
		UpdateImage();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void ClickHandler()
	{
		FontsRenderSettings.useBitmapFonts = !FontsRenderSettings.useBitmapFonts;
		UpdateBtnText();
		UpdateImage();
	}

	private void UpdateBtnText()
	{
		if (btnText != null)
			btnText.text = (FontsRenderSettings.useBitmapFonts ? "Disable" : "Enable") + " BitmapFonts";
	}

	private void UpdateImage()
	{
		// The sprite changes only when both sprites are assigned, and otherwise the Image keeps
		// its current sprite.
		if (btnImage != null && spriteON != null && sprteOFF != null)
			btnImage.sprite = FontsRenderSettings.useBitmapFonts ? spriteON : sprteOFF;
	}
}
