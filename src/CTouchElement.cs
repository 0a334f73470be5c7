/*
 * Shows an image with touchable hotspots defined by button child nodes. Each hotspot either opens
 * a picture fullscreen or, when the node has no inner content, toggles its audio clip. SetText
 * loads the main image through the base class and starts loading every hotspot's picture and audio
 * into SubButton records. The hotspot buttons themselves are created only in OnLoadImage, because
 * their anchors are computed from the main sprite's pixel size. ShowImage and Update share
 * _audioSource and aButtonWasPlaying to keep the play and stop icons in step with playback.
 */
using UnityEngine;
using UnityEngine.UI;
using RhoTools.Audio;
using HtmlAgilityPack;

public class CTouchElement : ImageElement {
    public const string BUTTON = "button";
    public const string AUDIO_BUTTON = "audiobutton";

    const string POSX = "x";
    const string POSY = "y";
    const string WIDTH = "width";
    const string HEIGHT = "height";
    const string TEXT = "text";
    const string AUDIO = "audio";

    [SerializeField]
    private Button _buttonPref;
    [SerializeField]
    private GameObject _touchTutorial;

    [SerializeField]
    private Sprite _audioPlayImg;
    [SerializeField]
    private Sprite _audioStopImg;

    AudioSource _audioSource;

    /// <summary>
    /// Index of the hotspot last opened fullscreen; a late image load uses it to refresh only the
    /// picture being shown.
    /// </summary>
    int currentlyShownImage = -1;

    SubButton[] _buttons;

    /// <summary>
    /// Set when a hotspot starts audio, so Update resets the icons only once after playback ends.
    /// </summary>
    bool aButtonWasPlaying = false;

    public override void SetText(HtmlNode aText, XMLInterpreter aInterpreter)
    {
        // Make sure the main image gets loaded
        base.SetText(aText, aInterpreter);

        // Now we get all the images we'll have as subbuttons
        DoneLoading = false;

        HtmlNodeCollection tImgList = aText.SelectNodes(".//" + BUTTON);

        if (tImgList != null) {
            _buttons = new SubButton[tImgList.Count];

            int cont = 0;

            bool[] tDone = new bool[tImgList.Count];

            foreach (HtmlNode node in tImgList) {

                HtmlAttribute tAttrib = node.Attributes[TEXT];
                string tText = "";
                if (tAttrib != null) {
                    tText = tAttrib.Value;
                }

                SubButton tButton = new SubButton() {
                    text = tText,
                    position = GetPosition(node)
                };


                // First of all get by default the IMAGE
                int tInd = cont;

                // An empty inner content marks a hotspot as audio; otherwise the inner content is
                // the image path.
                tButton.isAudio = string.IsNullOrEmpty(node.InnerHtml);

                if (!tButton.isAudio) {
                    // The loading placeholder is shown if the hotspot is opened before its picture
                    // arrives.
                    tButton.image = GlobalValues.Inst._loadingImage;

                    StartCoroutine(GlobalValues.GetImageRoutine(node.InnerHtml, (Sprite aSprite) => {
                        tButton.image = aSprite;

                        if (_container != null && _container.showingFullscreen) {
                            // When the fullscreen view is open on this hotspot, it is refreshed
                            // with the newly loaded picture on the next frame.
                            GlobalValues.ExecuteNextFrame(() => {
                                if (tInd == currentlyShownImage) {
                                    _container.FullscreenImage(tButton.image, tButton.text, tButton.audioclip);
                                }
                            }, 1);
                        }
                    }, false));
                }


                // AUDIO        
                tAttrib = node.Attributes[AUDIO];
                string tAudio = "";
                if (tAttrib != null) {
                    tAudio = tAttrib.Value;
                }

                if (!string.IsNullOrEmpty(tAudio)) {
                    StartCoroutine(GlobalValues.GetAudioRoutine(tAudio, (AudioClip aAudioClip) => {
                        tButton.audioclip = aAudioClip;
                    }));
                }

                _buttons[cont] = tButton;
                cont++;
            }
        }
        else {
            _buttons = new SubButton[0];
        }

        // Only the requests have been started here; pictures and clips arrive later through the
        // callbacks and fill in the SubButton objects, which the array already holds.
        DoneLoading = true;
    }

    /// <summary>
    /// Missing or non-numeric attributes leave that value at 0.
    /// </summary>
    Rect GetPosition(HtmlNode tNode) {
        HtmlAttribute tAttrib = tNode.Attributes[POSX];
        int x = 0; //def value
        if (tAttrib != null) {
            int.TryParse(tAttrib.Value, out x);
        }

        tAttrib = tNode.Attributes[POSY];
        int y = 0;
        if (tAttrib != null) {
            int.TryParse(tAttrib.Value, out y);
        }

        tAttrib = tNode.Attributes[WIDTH];
        int w = 0;
        if (tAttrib != null) {
            int.TryParse(tAttrib.Value, out w);
        }

        tAttrib = tNode.Attributes[HEIGHT];
        int h = 0;
        if (tAttrib != null) {
            int.TryParse(tAttrib.Value, out h);
        }

        return new Rect(x, y, w, h);
    }

    protected override void OnLoadImage(Sprite aSprite)
    {
        if (this.gameObject == null) {
            if (aSprite != null) {
                Destroy(aSprite.texture);
            }
            
            return;
        }

        base.OnLoadImage(aSprite);

        bool tInstantiatedTutorial = false;

        // Buttons are parented to the main image, so their anchors follow its rect.
        for (int i = 0; i < _buttons.Length; i++) {
            int tInd = i;
            SubButton tButton = _buttons[i];

            Button tNewButton = Instantiate(_buttonPref, _image.transform, false);

            AnchorImageToParent(tNewButton.transform as RectTransform, _image.sprite, tButton.position);

            tNewButton.onClick.AddListener(() => {
                ShowImage(tInd);
            });

            tButton.img = tNewButton.GetComponent<Image>();

            // The touch tutorial is attached only to the first hotspot.
            if (!tInstantiatedTutorial) {
                Instantiate(_touchTutorial, tNewButton.transform, false);
                tInstantiatedTutorial = true;
            }

            if (tButton.isAudio) {
                tButton.img.sprite = _audioPlayImg;
                tButton.img.preserveAspect = true;
                tButton.img.color = Color.white;
            }
        }
    }

    private void Update () {
        // Once playback that a hotspot started has finished, every icon goes back to play.
        if (_audioSource != null && _buttons.Length > 0 && !_audioSource.isPlaying && aButtonWasPlaying) {
            foreach (SubButton item in _buttons) {
                item.img.sprite = _audioPlayImg;
            }

            aButtonWasPlaying = false;
        }
    }

    /// <summary>
    /// Left empty so tapping the main image does not open it fullscreen; only the hotspots react.
    /// </summary>
    public override void OnClick()
    {
    }

    private class SubButton
    {
        public Sprite image;
        public Rect position;
        public string text;
        public AudioClip audioclip;
        public Image img;
        public bool isAudio;
    }

    public void ShowImage (int aIndex) {
        SubButton tButton = _buttons[aIndex];

        if (!tButton.isAudio) {
            currentlyShownImage = aIndex;

            if (_container != null) {
                _container.FullscreenImage(tButton.image, tButton.text, tButton.audioclip);
            }
        }
        else {
            // When nothing is playing, the tapped clip starts. Otherwise the current sound stops,
            // and if it belonged to a different hotspot, the tapped clip starts in its place.
            if (_audioSource == null || !_audioSource.isPlaying) {
                foreach (SubButton item in _buttons) {
                    item.img.sprite = _audioPlayImg;
                }


                _audioSource = AudioManager.PlayFX(tButton.audioclip, false, 128);
                tButton.img.sprite = _audioStopImg;
                aButtonWasPlaying = true;
            }
            else {
                // stop audio
                _audioSource.Stop ();
                tButton.img.sprite = _audioPlayImg;

                if (_audioSource.clip != tButton.audioclip) {
                    foreach (SubButton item in _buttons) {
                        item.img.sprite = _audioPlayImg;
                    }

                    _audioSource = AudioManager.PlayFX(tButton.audioclip, false, 128);
                    tButton.img.sprite = _audioStopImg;
                    aButtonWasPlaying = true;
                }
            }
        }
    }

    // anchorsMin/anchorsMax in percentages from the parent
    // Called once the image on which the points are to be anchored is loaded
    public static void AnchorImageToParent (RectTransform aChild, Sprite aImageParent, Rect aPosition) {
        Vector2 tPos = aPosition.position;
        tPos.x /= aImageParent.rect.width;
        tPos.y = (aImageParent.rect.height - tPos.y) / aImageParent.rect.height; // We invert it because pos(0) is bottom & yPosImposed(0) is top, the width is maintained because its the same width

        Vector2 tSize = new Vector2(aPosition.width / aImageParent.rect.width, aPosition.height / aImageParent.rect.height);
        aChild.anchorMax = tPos + tSize * 0.5f;
        aChild.anchorMin = tPos - tSize * 0.5f;

        // Zero offsets make the child fill exactly the anchored area.
        aChild.offsetMax = Vector2.zero;
        aChild.offsetMin = Vector2.zero;
    }
}
