/*
 * An option button whose label follows Text, and which Highlight recolours with SelectedSprite
 * while Restore returns the sprite and colour saved in Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoiceOption : MonoBehaviour {
    public TextMeshProUGUI TextHolder;
    private Image image;
    private Color originalColor;
    public Sprite SelectedSprite;
    Sprite OriginalSprite;

    private string text;
	
    public string Text {
        get { return text; }
        set {
            TextHolder.text = value;
            text = value;
        }
    }
#region Start
    /// <summary>
    /// Highlight and Restore need the Image cached here, so they must not run before Start.
    /// </summary>
    void Start ()
    {
            image = GetComponent<Image>();
        OriginalSprite = image.sprite;
            originalColor = image.color;
        }
        #endregion
        public void Highlight(Color aColor) {
            image.sprite = SelectedSprite;
            image.color = aColor;
        }

    public void Restore() {
        image.sprite = OriginalSprite;
        image.color = originalColor;
    }
}
