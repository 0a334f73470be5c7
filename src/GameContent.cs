using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game intro.
/// </summary>
public class GameContent : TemplateBase {
    /// <summary>
    /// Imagen de fondo del juego.
    /// </summary>
    [SerializeField]
    private Image _image;

    /// <summary>
    /// The content.
    /// </summary>
    [SerializeField]
    private RectTransform _content;

    /// <summary>
    /// Type of the game.
    /// </summary>
    public const string GAME = "type";

    /// <summary>
    /// Content for the page.
    /// </summary>
    public const string CONTENT = "content";

    private bool _loaded;

    private Vector2 originalSize;

    protected override void Awake() {
        base.Awake();
        _loaded = false;
        _rotate = true;
    }

    public override void Load(int aPage, CCourse.Page aData, int aProgression) {
        base.Load(aPage, aData, aProgression);

        originalSize = _content.sizeDelta;
        CalculateStandaloneMargins();

        DoneLoading = true;
    }

    public override void OnShow() {
        base.OnShow();

        HideBottomShadow();
    }

    /// <summary>
    /// Pasa a la pantalla inicial.
    /// </summary>
    public void GoToMainMenu() {
        GlobalValues.LoadMainMenu();
    }

    /// <summary>
    /// Goes to game.
    /// </summary>
    public void GoToGame() {
        LoadingScreen.Load("TripleTriad Deck", true, null);
    }

    /// <summary>
    /// Goes to previous page.
    /// </summary>
    public void PreviousPage() {
        CBook.Inst.ResumePagination();
        CBook.Inst.OnPrevious();
    }

    /// <summary>
    /// Goes to next page.
    /// </summary>
    public void NextPage() {
        CBook.Inst.ResumePagination();
        CBook.Inst.OnNext();
    }

    /// <summary>
    /// Juega.
    /// </summary>
    public void Play() {
        if (!_loaded)
            GlobalValues.ExecuteNextFrame(() => {
                GlobalValues.currentGame = 0;
                CBook.Inst.StopAll();
                LoadingScreen.Load(ScenesManagement.GetActivitySceneName(GlobalValues.GameData.type), true, null);
                GlobalValues.loadGames = true;
                CBook.Inst.SetCameraActive(false);
                _loaded = true;
            }, 1);
    }

    public void CalculateStandaloneMargins() {
        _content.sizeDelta = new Vector2(originalSize.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f,
                                      originalSize.y);
    }
}
