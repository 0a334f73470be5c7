using UnityEngine;
using UnityEngine.UI;

public class FinalPage : TemplateBase {
    /// <summary>
    /// Seguimiento de cartas.
    /// </summary>
    [SerializeField]
    private CardData _cardsData;

    /// <summary>
    /// Data of BossCard.
    /// </summary>
    [SerializeField]
    private BossData _bossData;
    /// <summary>
    /// Prefab de carta.
    /// </summary>
    [SerializeField]
    private GameObject _cardPrefab;
    /// <summary>
    /// De donde las cartas cuelgan.
    /// </summary>
    [SerializeField]
    private Transform _cardRoot;

    /// <summary>
    /// No ejecutar la carga al inicio.
    /// </summary>
    [SerializeField]
    private bool _notRunOnStart;

    [SerializeField]
    private bool _ignoreNotUnlocked;
    
    [SerializeField]
    private GameObject[] _noCardsObjects;
    [SerializeField]
    private GameObject[] _cardsObjects;

    void Start() {
        if (_notRunOnStart) return;
        LoadCards();
    }

    /// <summary>
    /// Muestra los objetos de pantalla sin cartas.
    /// </summary>
    public void LoadCards() {
        for (int a = 0; a < _noCardsObjects.Length; a++) {
            _noCardsObjects[a].SetActive(true);
        }
        for (int a = 0; a < _cardsObjects.Length; a++) {
            _cardsObjects[a].SetActive(false);
        }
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
}
