/*
 * Plays a frame-by-frame animation on a UI element, built either from a GIF fetched through
 * GlobalValues.GetGIF or from a comma-separated list of image paths whose per-frame lengths and
 * delays, in milliseconds, come from the node's attributes. SetText parses the attributes and
 * starts loading. Listed images are requested one at a time, each load callback starting the next,
 * until _frames is full. Then frame 0 is shown, DoneLoading is set and AdjustWidth runs on a later
 * frame. While isPlaying is true, Update waits out each frame's delay, then its length, fading the
 * next frame in over it, and advances CurFrameNum, which wraps and calls ShowFrame.
 */
using System.Collections;
using System.Collections.Generic;

using HtmlAgilityPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using static UniGif;

using DoozyUI;



public class CAnimationElement : TextElement {
    /// <summary>
    /// Paramaters para la etiqueta
    /// </summary>
    const string LENGTHS = "frames";
    const string DELAY = "delay";
    const string FADE = "fade";
    const string GIF = "gif";
    const string SRC = "src";

    /// <summary>
    /// Milliseconds, converted to seconds later, so 41 becomes 0.041 s; it is used for images with
    /// no frames entry or an unparsable one.
    /// </summary>
    const int DEFAULT_LENGTH = 41;

    //Referencias a los objetos de imagen
    [SerializeField] Image _frame1;
    /// <summary>
    /// _frame1 shows the current frame; _frame2 holds the following frame and, when fading, is
    /// faded in from transparent on top of it.
    /// </summary>
    [SerializeField] Image _frame2;

    //Eventos para botones
    [SerializeField] UnityEvent _onPlay;
    [SerializeField] UnityEvent _onPause;

    /// <summary>
    /// Subtracted from the height in AdjustWidth when the computed height exceeds the screen
    /// height.
    /// </summary>
    [SerializeField] float heightDifference = 100;

    [SerializeField] AnimationCurve _fadeCurve;//Animation de cambio de imagenes

    [SerializeField] UIElement _bufferingElement;//elemento de carga
    //Guarda todos los datos de las imagenes
    private Frame[] _frames;

    private int _curFrameNum;
    /// <summary>
    /// The setter needs _frames to be allocated and wraps only once: with 5 frames, setting 5 gives
    /// 0. Every assignment calls ShowFrame, which restarts the frame timer.
    /// </summary>
    private int CurFrameNum
    {
        get { return _curFrameNum; }
        set
        {
            _curFrameNum = value;
            if(_curFrameNum >= _frames.Length)
            {
                _curFrameNum -= _frames.Length;
            }
            ShowFrame(_curFrameNum);
        }
    }

    //Se esta reproduciendo?
    public bool isPlaying = false;

    //Tiempo de delay y de actualización actual
    float _frameTime;

    //frame de la animacion actual
    Frame _currentFrame;

    //transicion con fundido entre imagenes
    bool _fade;
    //delay entre imagenes
    bool _delay;

    //imagenes que se cargaron de internet
    int _loadedCount = 0;


    public override bool DoneLoading
    {
        get
        {
            return base.DoneLoading;
        }

        protected set
        {
            // Loading shows the buffering element; finishing hides it.
            base.DoneLoading = value;
            if (value)
            {
                _bufferingElement.Hide(false);
            }
            else
            {
                _bufferingElement.Show(false);
            }
        }
    }

    //Transparencia para el desarrugue
    static readonly Color TRANSPARENT = new Color(1, 1, 1, 0);

    //Info de la imagen
    private class Frame
    {
        public Sprite sprite;//image sprite
        public float length;
        public float delay;
    }

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter)
    {
        DoneLoading = false;
        HtmlAttribute att;

        //Revisa si es un gif o si son imagenes individuales
        att = aNode.Attributes[GIF];
        // The comparison ignores case. Any other value takes the image-list path, which reads the
        // "images" attribute.
        if (att != null && att.Value.ToLower() == "true")
        {
            att = aNode.Attributes[SRC];
            if (att != null)
            {
                GlobalValues.GetGIF(att.Value, LoadFromGIF);
            }
        }
        else
        {
            //Obtiene las diferentes rutas
            string[] tSprites = aNode.Attributes["images"].Value.Split(',');
            //arma un diccionario con las longitudes de cada imagen en la secuencia
            att = aNode.Attributes[LENGTHS];
            int[] tLengths = new int[tSprites.Length];
            // Prefilled so that without a frames attribute every image lasts DEFAULT_LENGTH.
            System.Array.Fill(tLengths, DEFAULT_LENGTH);
            if (att != null)
            {
                string[] temp = att.Value.Split(',');
                int len = Mathf.Min(temp.Length, tLengths.Length);
                int tValue = DEFAULT_LENGTH;
                for (int j = 0; j < len; j++)
                {
                    if (!int.TryParse(temp[j], out tValue))
                    {
                        tValue = DEFAULT_LENGTH;
                    }
                    tLengths[j] = tValue;
                }
                //si quedaron menos, se rellenan con el ultimo valor
                for (int j = len; j < tLengths.Length; j++)
                {
                    tLengths[j] = tValue;
                }
            }
            //arma un diccionario con los delays de cada imagen en la secuencia
            att = aNode.Attributes[DELAY];
            int[] tDelays = new int[tSprites.Length];
            if (att != null)
            {
                string[] temp = att.Value.Split(',');
                int len = Mathf.Min(temp.Length, tDelays.Length);
                int tValue = 0;
                for (int j = 0; j < len; j++)
                {
                    // A failed parse leaves tValue at 0, so that delay is 0. Without the attribute
                    // the array keeps its default zeros. For example, delay="500" with three
                    // images gives 500 ms before each frame.
                    int.TryParse(temp[j], out tValue);
                    tDelays[j] = tValue;
                }
                //si quedaron menos, se rellenan con el ultimo valor
                for (int j = len; j < tDelays.Length; j++)
                {
                    tDelays[j] = tValue;
                }
            }

            // Allocated before loading starts because the load callback compares _loadedCount with
            // _frames.Length to detect the last image.
            _frames = new Frame[tSprites.Length];
            StartCoroutine(GetImagesRoutine(tSprites, tLengths, tDelays));
        }

        att = aNode.Attributes[FADE];
        // Fading stays on unless the attribute is exactly "false", ignoring case.
        _fade = att == null || att.Value.ToLower() != "false";
    }

    IEnumerator GetImagesRoutine(string[] aSprites, int[] aLengths, int[] aDelays)
    {
        // _loadedCount is the index of the next image. Only one request is in flight at a time
        // because the next routine starts inside the callback, so frames fill in list order.
        if (_loadedCount < aSprites.Length)
        {
            Frame tFrame = new Frame { length = aLengths[_loadedCount] / 1000f, delay = aDelays[_loadedCount] / 1000f };
            _frames[_loadedCount] = tFrame;
            StartCoroutine(GlobalValues.GetImageRoutine(aSprites[_loadedCount],
                (Sprite aSprite) =>
                {
                    tFrame.sprite = aSprite;
                    _loadedCount++;
                    // After the last sprite arrives, frame 0 is shown first so the frame can be
                    // displayed. AdjustWidth is deferred through ExecuteNextFrame.
                    if (_loadedCount == _frames.Length)
                    {
                        CurFrameNum = 0;
                        DoneLoading = true;
                        GlobalValues.ExecuteNextFrame(() =>
                        {
                            AdjustWidth();
                        }, 1);
                    }
                    else
                    {
                        try
                        {
                            StartCoroutine(GetImagesRoutine(aSprites, aLengths, aDelays));
                        }
                        catch (System.NullReferenceException)
                        {
                            StopAllCoroutines();
                        }
                    }
                }, false));
            yield return null;
        } 
    }

    void LoadFromGIF(List<GifTexture> aGif)
    {
        _frames = new Frame[aGif.Count];
        // Every frame but the last gets the GIF delay as its display length and no delay. The last
        // frame gets it as a pre-delay with length 0. With three frames at 0.1 s, frames 0 and 1
        // show for 0.1 s each; frame 2 waits 0.1 s, then advances on the next Update.
        for (int i = 0; i < _frames.Length - 1; i++)
        {
            GifTexture gt = aGif[i];
            Frame tFrame = new Frame
            {
                sprite = Sprite.Create(gt.m_texture2d,
                    new Rect(0, 0, gt.m_texture2d.width, gt.m_texture2d.height), Vector2.zero),
                length = gt.m_delaySec
            };
            _frames[i] = tFrame;
        }
        GifTexture tLastgt = aGif[_frames.Length - 1];
        Frame tLastFrame = new Frame
        {
            sprite = Sprite.Create(tLastgt.m_texture2d,
                new Rect(0, 0, tLastgt.m_texture2d.width, tLastgt.m_texture2d.height), Vector2.zero),
            delay = tLastgt.m_delaySec
        };
        _frames[_frames.Length - 1] = tLastFrame;
        DoneLoading = true;
        GlobalValues.ExecuteNextFrame(() =>
        {
            AdjustWidth();
        }, 1);
        // The first frame is shown immediately, while the resize waits for the scheduled call.
        CurFrameNum = 0;
    }

    /// <summary>
    /// Height equals the smallest width divided by an aspect ratio. The width starts as the
    /// element's width, capped at screen height over canvas scale. Any narrower sprite lowers it
    /// and sets the ratio; otherwise the first non-null sprite's ratio is used, or 1 if there is
    /// none. Example: element 800 wide, screen 1080 at scale 1, one 400x200 sprite gives width 400,
    /// ratio 2, height 200.
    /// </summary>
    void AdjustWidth()
    {
        //obtiene la anchura varios items diferentes
        float tMinWidth = _transform.rect.width;
        if (Screen.height / _canvas.scaleFactor < tMinWidth)
        {
            tMinWidth = Screen.height / _canvas.scaleFactor;
        }
        float tAspectRatio = -1;
        for (int i = 0; i < _frames.Length; i++)
        {
            Sprite tSprite = _frames[i].sprite;
            if (tSprite != null)
            {
                if (tSprite.rect.width < tMinWidth)
                {
                    tMinWidth = tSprite.rect.width;
                    tAspectRatio = tSprite.rect.width / tSprite.rect.height;
                }
                else if (tAspectRatio < 0)
                {
                    tAspectRatio = tSprite.rect.width / tSprite.rect.height;
                }
            }
        }
        if (tAspectRatio <= 0)
        {
            tAspectRatio = 1;
        }
        _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tMinWidth / tAspectRatio);
        // This check uses raw screen pixels, not scaled ones, and subtracts heightDifference only
        // once.
        if (_transform.sizeDelta.y > Screen.height)
        {
            _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, _transform.sizeDelta.y - heightDifference);
        }
        // Rebuilds the parent layout so siblings move to fit the new height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
    }

    void ShowFrame(int aFrame)
    {
        // Out-of-range indices are clamped to the first or last frame.
        if (aFrame < 0)
        {
            aFrame = 0;
        }
        else if(aFrame >= _frames.Length){
            aFrame = _frames.Length - 1;
        }

        _currentFrame = _frames[aFrame];
        _frame1.sprite = _currentFrame.sprite;

        if (_fade)
        {
            // The next frame wraps to 0 after the last one. It starts transparent, and Update
            // raises its alpha.
            int tSecondary = aFrame + 1;
            if (tSecondary >= _frames.Length)
            {
                tSecondary = 0;
            }

            _frame2.sprite = _frames[tSecondary].sprite;
            _frame2.color = TRANSPARENT;
        }

        _frameTime = 0;
        // A positive delay puts the frame into its waiting phase. With zero delay, display timing
        // starts at once.
        if (_currentFrame.delay > 0)
        {
            _delay = true;
        }
    }

    private void Update()
    {
        if (isPlaying)
        {
            if (_delay)
            {
                // When the delay ends, the timer resets and the method returns, so that Update's
                // deltaTime is not counted toward the display length.
                if(_frameTime >= _currentFrame.delay)
                {
                    _delay = false;
                    _frameTime = 0;
                    return;
                }
            }
            else{
                if(_frameTime >= _currentFrame.length)
                {
                    // Advancing through the property shows the next frame and resets _frameTime to
                    // 0.
                    CurFrameNum++;
                    return;
                }
                else if(_fade)
                {
                    // Progress runs through the curve: with length 0.5 s and 0.25 s elapsed, the
                    // alpha follows _fadeCurve.Evaluate(0.5).
                    _frame2.color 
                        = Color.Lerp(TRANSPARENT, Color.white, _fadeCurve.Evaluate(_frameTime / _currentFrame.length));
                }
            }
            // Time accumulates only while playing, so pausing freezes the current phase.
            _frameTime += Time.deltaTime;
        }
    }

    //Reproduce y pausa el item
    public void Play()
    {
        isPlaying = true;
        _onPlay.Invoke();
    }
    public void Pause()
    {
        isPlaying = false;
        _onPause.Invoke();
    }

    /// <summary>
    /// Pause runs first, so _onPause fires before the animation returns to frame 0.
    /// </summary>
    public void Stop()
    {
        Pause();
        CurFrameNum = 0;
    }

    //Funciones para comfiguracion en editor
    public void TogglePlay()
    {
        if (isPlaying)
        {
            Pause();
        }
        else
        {
            Play();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
