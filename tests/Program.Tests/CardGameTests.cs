// The card game against the AI: the boss map, the deck, a match and the tutorial, with the scenes' objects
// built as the scenes hold them.
using System.Linq;
using DoozyUI;
using Edu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds the card game's scenes as test fixtures and plays them through the scene loader, the save
/// data and the pointer-facing components. Each builder makes its objects under an inactive root,
/// sets their fields, then activates the root.
/// </summary>
public class CardGameTests
{
	/// <summary>
	/// Inactive holder for the templates of the scene being built. Prefab creates it on first use,
	/// and Root clears it so each scene gets a fresh one.
	/// </summary>
	private static Transform s_Prefabs;

	/// <summary>
	/// Must run before LoadingScreen.Load, so that loading these scene names runs the builders
	/// below. The level-two scene gets a six-slot board. The tutorial scene's back button looks up
	/// its TTTutorial only when clicked.
	/// </summary>
	private static void Register()
	{
		SceneManager.builders[ScenesManagement.nameCardsGameMapScene] = Map;
		SceneManager.builders[ScenesManagement.nameCardsGameDeckScene] = Deck;
		SceneManager.builders[ScenesManagement.nameCardsGameLevel2Scene] = () => Game(6);
		SceneManager.builders[ScenesManagement.nameCardsGameTutorialScene] = () => Scenes.Button("ButtonBack", Scenes.Ui("Tutorial", null, typeof(TTTutorial)).transform, () => Object.FindObjectOfType<TTTutorial>().OnBackClick());
	}

	/// <summary>
	/// Every template shares the one holder, so cards, slots and effects copied from it come from
	/// objects that are not active themselves.
	/// </summary>
	private static GameObject Prefab(string aName, params System.Type[] aComponents)
	{
		if (s_Prefabs == null) s_Prefabs = TestScene.Inactive("Prefabs").transform;
		return Scenes.Ui(aName, s_Prefabs, aComponents);
	}

	private static Image Image(string aName, Transform aParent) { return Scenes.Ui(aName, aParent, typeof(Image)).GetComponent<Image>(); }

	/// <summary>
	/// Card template: each of the four sides gets nine Point images as its counters. Set assigns
	/// the named fields and returns the component, which is why the calls can be chained.
	/// </summary>
	private static GameObject CardPrefab()
	{
		GameObject tCard = Prefab("Card", typeof(Canvas), typeof(Animator), typeof(Drag));
		((RectTransform)tCard.transform).sizeDelta = new Vector2(100, 140);
		TTCard tTTCard = tCard.AddComponent<TTCard>();
		foreach (string tSide in new[] { "_topCounters", "_rightCounters", "_bottomCounters", "_leftCounters" })
		{
			GameObject tCounters = Scenes.Ui(tSide, tCard.transform);
			for (int i = 0; i < 9; i++) Image("Point", tCounters.transform);
			tTTCard.Set(tSide, tCounters);
		}
		tTTCard.Set("_background", Image("Background", tCard.transform)).Set("_cardImage", Image("Image", tCard.transform));
		tTTCard.HiddenSide = Image("Hidden", tCard.transform);
		tTTCard.GlowEffect = Scenes.Ui("Glow", tCard.transform);
		return tCard;
	}

	/// <summary>
	/// The root starts inactive, and each builder activates it only as its last step. This way the
	/// components find their fields already filled when they become active.
	/// </summary>
	private static GameObject Root(string aName)
	{
		GameObject tRoot = Scenes.Ui(aName, null, typeof(Canvas));
		tRoot.SetActive(false);
		s_Prefabs = null;
		return tRoot;
	}

	/// <summary>
	/// The element's name equals the object's name, so elements can be looked up by the names used
	/// here.
	/// </summary>
	private static UIElement Element(string aName, Transform aParent)
	{
		UIElement tElement = Scenes.Ui(aName, aParent).AddComponent<UIElement>();
		tElement.elementName = aName;
		return tElement;
	}

	/// <summary>
	/// Three boss icons. Each has a hidden CantPlay element that holds the Notification text, plus
	/// a NameLabel and a play button wired to its own profile.
	/// </summary>
	private static void Map()
	{
		GameObject tRoot = Root("Map");
		TTBossSelectorHandler tHandler = tRoot.AddComponent<TTBossSelectorHandler>();
		GameObject[] tIcons = new GameObject[3];
		for (int i = 0; i < tIcons.Length; i++)
		{
			tIcons[i] = Scenes.Ui("Boss" + i, tRoot.transform);
			TTBossProfile tProfile = tIcons[i].AddComponent<TTBossProfile>();
			tProfile.cantPlay = Element("CantPlay", tIcons[i].transform);
			// Hidden at the start. The first test reads the Notification text under it once Boss1
			// is refused.
			tProfile.cantPlay.Hide(true);
			tProfile.Name = Scenes.Text("Name", tIcons[i].transform);
			tProfile.ProfilePicture = Image("Picture", tIcons[i].transform);
			tProfile.Set("notificationText", Scenes.Text("Notification", tProfile.cantPlay.transform)).Set("nameLabel", Scenes.Ui("NameLabel", tIcons[i].transform)).Set("particle", Scenes.Ui("Particle", tIcons[i].transform));
			Scenes.Button("ButtonPlay", tIcons[i].transform, tProfile.OnPlayClick);
		}
		tHandler.BossData = Scenes.Asset<BossData>("BossData");
		tHandler.Set("bossIcons", tIcons).Set("newCardNotification", Scenes.Ui("NewCard", tRoot.transform)).Set("cardData", GlobalValues.Inst.GetCardData());
		// Four empty map sprites, and a secret card position of 15.
		tHandler.Set("mapImage", Image("MapImage", tRoot.transform)).Set("mapSprites", new Sprite[4]).Set("secretCardPos", 15);
		tHandler.Set("secretCardElement", Element("SecretCard", tRoot.transform)).Set("cardPrefab", CardPrefab()).Set("cardHolder", Scenes.Ui("CardHolder", tRoot.transform).transform);
		Scenes.Button("ButtonDeck", tRoot.transform, tHandler.OnDeckClick);
		tRoot.SetActive(true);
	}

	private static void Deck()
	{
		GameObject tRoot = Root("Deck");
		TTDeckHandler tHandler = tRoot.AddComponent<TTDeckHandler>();
		tRoot.AddComponent<LayoutElement>();
		// Five deck slots, DeckSlot0 to DeckSlot4. The deck test clicks the first one.
		tHandler.DeckSlots = Enumerable.Range(0, 5).Select(i => Scenes.Ui("DeckSlot" + i, tRoot.transform, typeof(Animator), typeof(TTDeckSlot)).GetComponent<TTDeckSlot>()).ToArray();
		GameObject tPoolSlot = Prefab("PoolSlot");
		// The pool slot template carries its own card template. The pool is filled from it once
		// the handler runs.
		tPoolSlot.AddComponent<TTPoolSlot>().Set("emptyCardImage", Image("Empty", tPoolSlot.transform)).CardPrefab = CardPrefab();
		tHandler.PoolSlotPrefab = tPoolSlot;
		tHandler.Pool = (RectTransform)Scenes.Ui("Pool", tRoot.transform).transform;
		tHandler.CardsData = GlobalValues.Inst.GetCardData();
		tHandler.WidthReference = (RectTransform)tRoot.transform;
		tHandler.SideMenu = (RectTransform)Scenes.Ui("SideMenu", tRoot.transform).transform;
		tHandler.Set("newCardNotification", Element("NewCard", tRoot.transform));
		Scenes.Button("ButtonHelp", tRoot.transform, tHandler.OnHelpClick);
		tRoot.SetActive(true);
	}

	/// <summary>
	/// aY places the panel on the vertical axis: the player at -600 and the AI at 600, below and
	/// above a board centred on zero.
	/// </summary>
	private static TTPlayer Player(string aName, Transform aParent, float aY)
	{
		GameObject tPlayer = Scenes.Ui(aName, aParent);
		tPlayer.transform.localPosition = new Vector3(0, aY);
		TTPlayer tTTPlayer = tPlayer.AddComponent<TTPlayer>();
		tTTPlayer.TurnText = Scenes.Text("TurnText", tPlayer.transform);
		tTTPlayer.PlayerNameText = Scenes.Text("Name", tPlayer.transform);
		tTTPlayer.CardPanel = Scenes.Ui("CardPanel", tPlayer.transform);
		tTTPlayer.PlayerName = aName;
		return tTTPlayer;
	}

	// A match scene with aSlots board slots in rows of three, 200 apart, the hands above and below.
	private static void Game(int aSlots)
	{
		GameObject tRoot = Root("Game");
		Scenes.Button("ButtonHelp", tRoot.transform, null);
		GameObject tBoard = Scenes.Ui("Board", tRoot.transform);
		TTGame tGame = tRoot.AddComponent<TTGame>();
		tRoot.AddComponent<DragAndDrop>();
		tGame.CardData = GlobalValues.Inst.GetCardData();
		tGame.BossData = Scenes.Asset<BossData>("BossData");
		for (int i = 0; i < aSlots; i++)
		{
			GameObject tSlot = Scenes.Ui("Slot" + i, tBoard.transform, typeof(Drop), typeof(BoardSlot));
			((RectTransform)tSlot.transform).sizeDelta = new Vector2(100, 140);
			// Columns sit at x = -200, 0 and 200, and rows step down by 200 from y = 100. Slot 0
			// lands at (-200, 100), slot 2 at (200, 100), and slot 4 at (0, -100), the middle of
			// the second row.
			tSlot.transform.localPosition = new Vector3(i % 3 * 200 - 200, 100 - i / 3 * 200);
			tGame.boardSlots.Add(tSlot.GetComponent<BoardSlot>());
		}
		tGame.Set("arrowInfluenceAnim", Prefab("Arrow")).Set("winInfluenceAnim", Prefab("Win")).Set("failInfluenceAnim", Prefab("Fail"));
		tGame.CardPrefab = CardPrefab();
		tGame.DeckHolderPrefab = Prefab("Holder", typeof(Drop));
		((RectTransform)tGame.DeckHolderPrefab.transform).sizeDelta = new Vector2(100, 140);
		tGame.BossAvatar = Image("BossAvatar", tRoot.transform);
		tGame.BossName = Scenes.Text("BossName", tRoot.transform);
		tGame.YourTurn = Element("YourTurn", tRoot.transform);
		Transform tScores = Scenes.Ui("Scores", tRoot.transform).transform;
		tGame.Scores = new[] { Scenes.Text("Score1", tScores), Scenes.Text("Score2", tScores) };
		tGame.Deck1 = Player("Player", tRoot.transform, -600);
		tGame.Deck2 = Player("AI", tRoot.transform, 600);
		// Two slots need three victories to end the match; any other count needs one. The six-slot
		// level therefore ends after a single win.
		tGame.Set("_victoriesToEnd", aSlots == 2 ? 3 : 1);

		GameObject tEnd = Scenes.Ui("EndGame", tRoot.transform);
		TTEndGame tEndGame = tEnd.AddComponent<TTEndGame>();
		tGame.EndGame = tEndGame;
		tEndGame.Game = tGame;
		tEndGame.WinText = Scenes.Text("WinText", tEnd.transform);
		tEndGame.FinalText = Scenes.Text("FinalText", tEnd.transform);
		foreach (string tSign in new[] { "WinSign", "LoseSign", "FinalSign", "WinCardsButton", "RetryButton" }) tEndGame.Set(tSign, Scenes.Ui(tSign, tEnd.transform));
		tEndGame.CardHolder = (RectTransform)Scenes.Ui("CardHolder", tEnd.transform).transform;
		tEndGame.IslandTop = Image("IslandTop", tEnd.transform);
		tEndGame.IslandFinal = Image("IslandFinal", tEnd.transform);
		tEndGame.IslandTop.material = new Material((Shader)null);
		tEndGame.IslandFinal.material = new Material((Shader)null);
		// Three 1×1 sprites fill the island versions.
		tEndGame.IslandVersions = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
		foreach (string tElement in new[] { "TTEndGame", "EndGameVictory", "EndGameDefeat", "EndGameFinal", "EndGameButtons" }) Element(tElement, tEnd.transform);
		Scenes.Button("ButtonBack", tEnd.transform, tEndGame.GoBack);

		GameObject tTutorial = Scenes.Ui("Tutorial", tRoot.transform);
		tRoot.AddComponent<TTTutorialSequence>().Set("_tutorial", tTutorial);
		// Closing the tutorial hides it and restarts the match. The first test relies on this
		// click to start the player's turn.
		Scenes.Button("ButtonCloseTutorial", tTutorial.transform, () => { tTutorial.SetActive(false); tGame.Restart(); });
		tRoot.SetActive(true);
	}

	/// <summary>
	/// Invokes the button's listeners directly, with no pointer event. aPath is a hierarchy path
	/// starting at a root object.
	/// </summary>
	private static void Click(string aPath) { GameObject.Find(aPath).GetComponent<Button>().onClick.Invoke(); }

	/// <summary>
	/// Reads activeSelf, so only the object's own flag counts, not whether its parents are active.
	/// </summary>
	private static bool Shown(string aRoot, string aPath) { return GameObject.Find(aRoot).transform.Find(aPath).gameObject.activeSelf; }

	// The scene is shown and its Start coroutines have run their first frames.
	private static bool Loaded(string aRoot)
	{
		// Waits up to 20 seconds. The three extra steps run even if this wait fails, and its
		// result is what the method returns.
		bool tShown = EngineLoop.StepUntil(() => GameObject.Find(aRoot) != null && !GlobalValues.LoadingScreen.gameObject.activeSelf, 20f);
		EngineLoop.Step(3);
		return tShown;
	}

	private static Drag[] Hand() { return TTGame.Inst.Deck1.CardPanel.GetComponentsInChildren<Drag>(); }

	// The player's turn as the pointer plays it: an enabled card of the hand dragged to aSlot, or anywhere.
	private static Drag DragCard(Vector3 aWhere)
	{
		// Takes the first enabled card whose last drop is not a board slot, that is, a card still
		// in the hand.
		Drag tDrag = Hand().First(d => d.enabled && d.LastDrop.GetComponent<BoardSlot>() == null);
		tDrag.MoveTo(aWhere);
		return tDrag;
	}

	[Fact]
	public void PickingABossOnTheMapPlaysAMatchToVictoryAndUnlocksTheNextBossAndItsCard()
	{
		TestScene.LoadedCourse();
		// Waits for the course's own scene load to finish before another load is started.
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		Register();
		LoadingScreen.Load(ScenesManagement.nameCardsGameMapScene);
		Assert.True(Loaded("Map"));
		// The deck saved for a new game.
		Assert.Equal(new[] { 1, 2, 6, 7, 8 }, CGameSave.Inst.ttData.Deck);
		Click("Map/Boss1/ButtonPlay");
		// Boss1 stays locked until Boss0 is beaten, and its refusal shows this message.
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("Map/Boss1/CantPlay/Notification").GetComponent<TextMeshProUGUI>().text == "¡Debes ganarle al jefe anterior!"));

		CGameSave.Inst.ttData.Deck = new[] { 11, 12, 13, 14, 15 };
		// Cards 11 to 15 go into the deck, and a fixed seed makes the AI's answers repeatable from
		// run to run.
		UnityEngine.Random.InitState(1);
		Click("Map/Boss0/ButtonPlay");
		Assert.True(Loaded("Game"));
		Assert.Equal("Bufón", TTGame.Inst.BossName.text);
		// The first match opens paused under the tutorial; closing it starts the player's turn.
		EngineLoop.Step(5);
		Assert.True(Shown("Game", "Tutorial") && !Hand().Any(d => d.enabled));
		Click("Game/Tutorial/ButtonCloseTutorial");
		while (TTGame.Inst.boardSlots.Any(s => s.Card == null))
		{
			Assert.True(EngineLoop.StepUntil(() => Hand().Any(d => d.enabled), 30f));
			// Picks an empty slot, preferring one that touches an AI card (key 0) over any other
			// (key 1).
			BoardSlot tSlot = TTGame.Inst.boardSlots.Where(s => s.Card == null).OrderBy(s => s.Adyacent.Any(a => a != null && a.Card != null && a.Card.Owner == TTGame.Inst.Deck2) ? 0 : 1).First();
			DragCard(tSlot.transform.position);
			Assert.Same(TTGame.Inst.Deck1, tSlot.Card.Owner);
			// An even card count means the AI has answered the player's move, so six slots take
			// three rounds. The result is not checked; the loop condition is what stops it.
			EngineLoop.StepUntil(() => TTGame.Inst.boardSlots.Count(s => s.Card != null) % 2 == 0, 30f);
		}
		Assert.True(EngineLoop.StepUntil(() => Shown("Game", "EndGame/WinSign"), 30f));
		Assert.False(Shown("Game", "EndGame/LoseSign"));
		// The win opens boss index 1 and unlocks card index 9, and that card is shown in the end
		// screen's holder.
		Assert.Equal(1, CGameSave.Inst.ttData.UnlockedBoss);
		Assert.True(CGameSave.Inst.ttData.UnlockedCardIndex[9]);
		Assert.NotNull(GameObject.Find("Game/EndGame/CardHolder").GetComponentInChildren<TTCard>());

		// Back on the map the next boss is open and the new card is announced.
		Click("Game/EndGame/ButtonBack");
		Assert.True(Loaded("Map"));
		// Boss1's label now shows and Boss2's does not, and the new-card element is shown.
		Assert.True(Shown("Map", "Boss1/NameLabel") && !Shown("Map", "Boss2/NameLabel") && Shown("Map", "NewCard"));
		Assert.True(SaveData.Inst.ttGameTutorialSeen);
	}

	[Fact]
	public void TheDeckTakesOnlyOwnedCardsAndKeepsThemAndTheTutorialReturnsToIt()
	{
		TestScene.Reset();
		TestScene.StartApp();
		Register();
		// A card that a mini-game gave, not seen yet.
		CGameSave.Inst.ttData.UnlockedCardIndex[3] = true;
		SaveData.Inst.newCardNotificationSeen = false;
		LoadingScreen.Load(ScenesManagement.nameCardsGameDeckScene, true);
		Assert.True(Loaded("Deck") && Shown("Deck", "NewCard"));
		TTPoolSlot[] tPool = GameObject.Find("Deck/Pool").GetComponentsInChildren<TTPoolSlot>();
		TTDeckSlot tSlot = GameObject.Find("Deck/DeckSlot0").GetComponent<TTDeckSlot>();
		((IPointerClickHandler)tPool.First(p => p.CardData.id == 4)).OnPointerClick(null);
		((IPointerClickHandler)tSlot).OnPointerClick(null);
		// Card 4 is not owned, so choosing it leaves the first deck entry at 0.
		Assert.Equal(0, CGameSave.Inst.ttData.Deck[0]);
		((IPointerClickHandler)tPool.First(p => p.CardData.id == 3)).OnPointerClick(null);
		((IPointerClickHandler)tSlot).OnPointerClick(null);
		Assert.Same(tSlot.transform, tPool.First(p => p.CardData.id == 3).card.transform.parent);
		// Reloading the save shows that placing card 3 was written to the saved data, not just to
		// the slot.
		CGameSave.Load();
		Assert.Equal(3, CGameSave.Inst.ttData.Deck[0]);
		GameObject.Find("Deck").GetComponent<TTDeckHandler>().HideNotification();
		// Hiding the notification stores that it was seen.
		Assert.True(SaveData.Inst.newCardNotificationSeen);

		// Help loads the tutorial scene, and its back button loads the deck again.
		Click("Deck/ButtonHelp");
		Assert.True(Loaded("Tutorial"));
		Click("Tutorial/ButtonBack");
		Assert.True(Loaded("Deck"));
	}

	[Fact]
	public void ACardReleasedOffTheBoardOrOnATakenSlotGoesBackToTheHand()
	{
		TestScene.Reset();
		TestScene.StartApp();
		Register();
		SaveData.Inst.ttGameTutorialSeen = true;
		CGameSave.Inst.ttData.Deck = new[] { 1, 2, 6, 7, 8 };
		// The tutorial is marked seen, so the six-slot match starts without pausing.
		LoadingScreen.Load(ScenesManagement.nameCardsGameLevel2Scene, true);
		Assert.True(Loaded("Game") && EngineLoop.StepUntil(() => Hand().Any(d => d.enabled)));
		// Released far off the board at x = 2000, the card goes back to its last drop in the hand
		// and stays playable.
		Drag tDrag = DragCard(new Vector3(2000, 0));
		Assert.Equal(tDrag.LastDrop.transform.position, tDrag.transform.position);
		Assert.True(tDrag.enabled && TTGame.Inst.boardSlots.All(s => s.Card == null));

		BoardSlot tSlot = TTGame.Inst.boardSlots[0];
		// On an empty slot, the slot's Drop keeps the card and the card is disabled.
		tDrag = DragCard(tSlot.transform.position);
		Assert.Same(tDrag, tSlot.GetComponent<Drop>().CurrentDrag);
		Assert.False(tDrag.enabled);
		// Two cards on the board and a playable hand mean the AI has moved and the player's turn
		// is back.
		Assert.True(EngineLoop.StepUntil(() => TTGame.Inst.boardSlots.Count(s => s.Card != null) == 2 && Hand().Any(d => d.enabled), 30f));
		// A second card dropped on the taken slot leaves the first one in place and returns to the
		// hand, still enabled.
		Drag tOther = DragCard(tSlot.transform.position);
		Assert.Same(tDrag, tSlot.GetComponent<Drop>().CurrentDrag);
		Assert.Null(tOther.LastDrop.GetComponent<BoardSlot>());
		Assert.True(tOther.enabled);
	}
}
