/*
 * Holds per-book settings as an asset: unit text assets with their titles, game assets, image and
 * object names, a title font, labels for the exercise types, and font and background colors for
 * day and night modes.
 */
using UnityEngine;

public class BookData : ScriptableObject {
    public TextAsset[] units;
    public string[] unitTitles;
    public TextAsset[] games;
    public string[] images;
    public string[] gameObjects;
    public FontData titleFont;
    public string fluidityType = "fluidity";
    public string fluidityTitle = "";
    public string fluidityHelp = "";
    public string comprehensionType = "comprehension";
    public string comprehensionTitle = "";
    public string punctuationTitle = "";
    public string vocabularyTitle = "";

    public Color dayFontColor = Color.black;
    public Color nightFontColor = Color.white;
    public Color dayBGColor = Color.white;
    public Color nightBGColor = Color.black;
}
