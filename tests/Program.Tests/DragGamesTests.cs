// The mini-games that the book's game list starts by type (dnd1 drag and drop, balloons, puzzle, cat): each runs on
// the downloaded course's game data in a scene built here with its GameUI and prefabs, and a play through to
// EndGame leaves the score in CGameSave, queued for the server.
using System;
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DragGamesTests
{
	// The activity scene of a game type: a camera, the canvas with GameUI and its feedback system, and the
	// game's manager that aBuild fills with its prefabs; StartSequencer starts GameUI and then the manager.
	private static void Scene<T>(Action<T, Transform> aBuild) where T : GameManager
	{
		GameObject tRoot = TestScene.Inactive("Game");
		new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(tRoot.transform);
		new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(tRoot.transform);
		Transform tCanvas = Scenes.Ui("Canvas", tRoot.transform, typeof(Canvas), typeof(CanvasScaler)).transform;
		tCanvas.gameObject.AddComponent<CDragAndDropCanvasOld>();

		GameUI tUi = Scenes.Ui("GameUI", tCanvas).AddComponent<GameUI>();
		Transform tEnd = Scenes.Ui("EndGameMenu", tUi.transform, typeof(UIElement)).transform;
		FeedbackSystem tFeedback = Scenes.Ui("Feedback", tUi.transform, typeof(Animator)).AddComponent<FeedbackSystem>();
		tFeedback.Set("_timeText", Scenes.Text("Time", tFeedback.transform)).Set("_timeObject", tFeedback.gameObject)
			.Set("_feedbackAnimator", tFeedback.GetComponent<Animator>()).Set("_progress", Scenes.Ui("Progress", tFeedback.transform, typeof(Image)).GetComponent<Image>())
			.Set("_positiveParticles", new GameObject("Positive").AddComponent<ParticleSystem>()).Set("_negativeParticles", new GameObject("Negative").AddComponent<ParticleSystem>())
			.Set("_audioPositive", ScriptableObject.CreateInstance<SimpleAudioEvent>()).Set("_audioNegative", ScriptableObject.CreateInstance<SimpleAudioEvent>());
		tUi.Set("_stars", new[] { 0, 1, 2 }.Select(i => Scenes.Ui("Star" + i, tEnd, typeof(Image)).GetComponent<Image>()).ToArray())
			.Set("_victoryStrings", new[] { "Bien", "Muy bien", "Excelente" }).Set("_victoryText", Scenes.Text("Victory", tEnd))
			.Set("_feedbackSystem", tFeedback).Set("_endGameMenu", tEnd.GetComponent<UIElement>())
			.Set("_gameRoot", Scenes.Ui("GameRoot", tUi.transform).transform).Set("_helpRoot", Scenes.Ui("HelpRoot", tUi.transform, typeof(UIElement)).transform)
			.Set("_summaryMenu", Scenes.Ui("Summary", tUi.transform, typeof(UIElement)).GetComponent<UIElement>())
			.Set("_cardMenu", Scenes.Ui("CardMenu", tUi.transform, typeof(UIElement)).GetComponent<UIElement>());
		tUi.CardUnlocked = Scenes.Ui("CardUnlocked", tEnd);
		tUi._noCardUnlocked = Scenes.Ui("NoCardUnlocked", tEnd);
		tUi.AllCardsUnlocked = Scenes.Ui("AllCardsUnlocked", tEnd);

		T tGame = Scenes.Ui("Game", tCanvas).AddComponent<T>();
		tGame.Set("_helpPrefab", Scenes.Ui("Help", null));
		aBuild(tGame, tCanvas);
		tRoot.AddComponent<StartSequencer>().Set("_objects", new[] { tUi.gameObject, tGame.gameObject });
		tRoot.SetActive(true);
	}

	// The book's game button for aType on the downloaded course: the game's scene loads, its data loads and
	// the help screen is tapped away; the game is then playing.
	private static T Start<T>(string aType, Action<T, Transform> aBuild) where T : GameManager
	{
		TestScene.LoadedCourse();
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		// A card pool with no card that games unlock: EndGame takes the collection-full branch, not TTCard's.
		CardData tCards = ScriptableObject.CreateInstance<CardData>();
		tCards.pool = new[] { new CardData.Card { id = 1, activityUnlockable = false } };
		GlobalValues.Inst.Set("_cardData", tCards);
		string tScene = ScenesManagement.GetActivitySceneName(aType);
		UnityEngine.SceneManagement.SceneManager.builders[tScene] = () => Scene(aBuild);
		GlobalValues.currentGame = Array.FindIndex(GlobalValues.currentUnit.games, g => g.type == aType);
		GlobalValues.loadGames = true;
		LoadingScreen.Load(tScene, true, null);
		Assert.True(EngineLoop.StepUntil(() => GameManager.Inst is T && State(GameManager.Inst) == "HelpScreen"));
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		Assert.True(EngineLoop.StepUntil(() => GameManager.Inst.IsPlaying()));
		return (T)GameManager.Inst;
	}

	private static string State(GameManager aGame) { return aGame.Get("_state").ToString(); }

	// EndGame reached: the stars that CGameSave queued for the game, as the server keeps them once sent.
	private static int EndStars()
	{
		Assert.True(EngineLoop.StepUntil(() => State(GameManager.Inst) == "EndGame"));
		CCourse.Game tGame = GlobalValues.GameData;
		Assert.Contains(CGameSave.Inst.saves.Values.SelectMany(p => p.pendingGameStatsSend), s => s.Unit == GlobalValues.currentUnit.id && s.Game == tGame.id);
		Assert.True(GameUI.Inst.AllCardsUnlocked.activeSelf);
		return TestScene.ServerStars(GlobalValues.currentUnit.id, tGame.id);
	}

	private static CatGameManager StartCat()
	{
		return Start<CatGameManager>("cat", (g, c) =>
		{
			CatGameOption tOption = Scenes.Button("Option", null, null).gameObject.AddComponent<CatGameOption>();
			tOption.Set("_text", tOption.GetComponentInChildren<TextMeshProUGUI>()).Set("particleCorrect", new GameObject("Right")).Set("particleWrong", new GameObject("Wrong"));
			GameObject tCat = Scenes.Ui("Cat", c, typeof(Animator), typeof(Image));
			g.Set("questionText", Scenes.Text("Question", c)).Set("answerParent", (RectTransform)Scenes.Ui("Answers", c).transform).Set("answerPrefab", tOption)
				.Set("catObject", tCat).Set("catAnim", tCat.GetComponent<Animator>()).Set("catImage", tCat.GetComponent<Image>())
				.Set("catSprites", new Sprite[1]).Set("gameoverElement", Scenes.Ui("GameOver", c, typeof(UIElement)).GetComponent<UIElement>());
		});
	}

	// Taps the right or a wrong option of the question shown and waits for the next one (or the end).
	private static void Answer(CatGameManager aGame, bool aRight)
	{
		TextMeshProUGUI tQuestion = (TextMeshProUGUI)aGame.Get("questionText");
		string tShown = tQuestion.text;
		CCourse.GameItem tItem = Array.Find(GlobalValues.GameData.items, q => q.text == tShown);
		Array.Find(((RectTransform)aGame.Get("answerParent")).GetComponentsInChildren<CatGameOption>(), o => (o.GetComponentInChildren<TextMeshProUGUI>().text == tItem.options[tItem.correct[0]]) == aRight).Click();
		Assert.True(EngineLoop.StepUntil(() => tQuestion.text != tShown || State(aGame) == "EndGame"));
	}

	[Fact]
	public void CatGameAnsweredRightToTheEndGivesThreeStars()
	{
		CatGameManager tGame = StartCat();
		Answer(tGame, true);
		Answer(tGame, true);
		Assert.Equal(3, EndStars());
	}

	// A wrong answer shakes the cat, asks that question again last and costs its points: one star of three.
	[Fact]
	public void CatGameWithOneWrongAnswerAsksItAgainAndGivesOneStar()
	{
		CatGameManager tGame = StartCat();
		string tFirst = ((TextMeshProUGUI)tGame.Get("questionText")).text;
		Answer(tGame, false);
		Answer(tGame, true);
		Assert.Equal(tFirst, ((TextMeshProUGUI)tGame.Get("questionText")).text);
		Answer(tGame, true);
		Assert.Equal(1, EndStars());
	}

	[Fact]
	public void BalloonsOfTheCategoryPoppedEndTheGameWithThreeStars()
	{
		BalloonsManager tGame = Start<BalloonsManager>("balloons", (g, c) =>
		{
			c.parent.Find("Main Camera").GetComponent<Camera>().orthographic = true;
			GameObject tBalloon = new GameObject("Balloon", typeof(Animator), typeof(BoxCollider2D), typeof(SpriteRenderer));
			GameObject tItem = new GameObject("Item", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(ItemSelfdestruct));
			tItem.transform.SetParent(tBalloon.transform);
			tBalloon.SetActive(false);
			tBalloon.AddComponent<BalloonObject>().Set("horizontalSpeeds", new[] { 1f }).Set("possibleColors", new[] { Color.red })
				.Set("image", tBalloon.GetComponent<SpriteRenderer>()).Set("carriedItem", tItem);
			tBalloon.SetActive(true);
			tBalloon.transform.SetParent(null);
			g.Set("balloonPrefab", tBalloon).Set("balloonsParent", Scenes.Ui("Balloons", c).transform).Set("categoryText", Scenes.Text("Category", c))
				.Set("zDistances", new[] { 0f, 1f }).Set("leftEdge", -5f).Set("rightEdge", 5f);
		});
		Assert.Equal("Pincha los globos que no sean de: " + GlobalValues.GameData.title, ((TextMeshProUGUI)tGame.Get("categoryText")).text);
		foreach (BalloonObject b in ((System.Collections.Generic.List<BalloonObject>)tGame.Get("balloons")).Where(b => b.Belongs).ToArray())
		{
			b.SendMessage("OnMouseDown");
		}
		Assert.Equal(3, EndStars());
	}

	[Fact]
	public void EachPuzzleTurnedWholeThenAnsweredRightGivesThreeStars()
	{
		PuzzleGameManager tGame = Start<PuzzleGameManager>("puzzle", (g, c) =>
		{
			PuzzlePiece tPiece = Scenes.Ui("Piece", null, typeof(Animator)).AddComponent<PuzzlePiece>();
			tPiece.Set("image", Scenes.Ui("Image", tPiece.transform, typeof(Image)).GetComponent<Image>()).Set("rotatingTransforms", new[] { tPiece.transform })
				.Set("fx_rotatePiece", ScriptableObject.CreateInstance<SimpleAudioEvent>());
			PuzzleOption tOption = Scenes.Button("Option", null, null).gameObject.AddComponent<PuzzleOption>();
			tOption.Set("text", tOption.GetComponentInChildren<TextMeshProUGUI>());
			// The puzzle's animator and its clear clip's events: the pieces go, then the next puzzle is built.
			GameObject tPieces = Scenes.Ui("Pieces", c, typeof(GridLayoutGroup), typeof(Animator), typeof(PuzzleAnimatorAuxiliary));
			Animator tAnim = tPieces.GetComponent<Animator>();
			tAnim.AddEvent("clear", "PuzzleClear", 0.5f);
			tAnim.AddEvent("clear", "CreatePuzzle", 1f);
			g.Set("puzzlePiecePrefab", tPiece).Set("puzzlePieceParent", tPieces.transform).Set("anim", tAnim)
				.Set("questionPopup", Scenes.Ui("Question", c, typeof(UIElement)).GetComponent<UIElement>()).Set("questionText", Scenes.Text("QuestionText", c))
				.Set("optionPrefab", tOption).Set("optionParent", Scenes.Ui("Options", c).transform);
		});
		// The puzzles come in any order; each is built once the one before is cleared.
		System.Collections.Generic.List<string> tAsked = new System.Collections.Generic.List<string>();
		Func<PuzzlePiece[]> tPieces = () => ((Transform)tGame.Get("puzzlePieceParent")).GetComponentsInChildren<PuzzlePiece>();
		Func<string> tQuestion = () => ((TextMeshProUGUI)tGame.Get("questionText")).text;
		while (tAsked.Count < GlobalValues.GameData.items.Length)
		{
			Assert.True(EngineLoop.StepUntil(() => !tAsked.Contains(tQuestion()) && tPieces().Length > 0 && tPieces().All(p => p.ClickEnabled)));
			CCourse.GameItem tItem = Array.Find(GlobalValues.GameData.items, i => i.text == tQuestion());
			tAsked.Add(tItem.text);
			Assert.Equal(tItem.images.Length, tPieces().Length);
			foreach (PuzzlePiece p in tPieces())
			{
				while (p.Position != 0)
				{
					p.ClickRotate();
					Assert.True(EngineLoop.StepUntil(() => !(bool)p.Get("isRotating")));
				}
			}
			Assert.True(EngineLoop.StepUntil(() => ((UIElement)tGame.Get("questionPopup")).isVisible));
			((Transform)tGame.Get("optionParent")).GetComponentsInChildren<PuzzleOption>().First(o => o.GetComponentInChildren<TextMeshProUGUI>().text == tItem.options[tItem.correct[0]]).TryOption();
		}
		Assert.Equal(3, EndStars());
	}

	// dnd1, dnd2 and dnd3 play in one scene, on the game's title image as background, fetched with the course.
	[Theory]
	[InlineData("dnd1")]
	[InlineData("dnd2")]
	[InlineData("dnd3")]
	public void DragAndDropOneWithEachAnimalOnItsSlotGivesThreeStars(string aType)
	{
		CDragAndDropGame1 tGame = Start<CDragAndDropGame1>(aType, (g, c) =>
		{
			Transform tPrefabs = TestScene.Inactive("Prefabs", c).transform;
			GameObject tOption = Scenes.Ui("Option", tPrefabs, typeof(LayoutElement), typeof(CanvasGroup));
			Image tImage = Scenes.Ui("Image", tOption.transform, typeof(Image)).GetComponent<Image>();
			tOption.AddComponent<ShakeImageUI>().go = tImage.gameObject;
			tOption.AddComponent<CDraggable>();
			CDropZone tDrop = Scenes.Ui("Drop", tPrefabs).AddComponent<CDropZone>();
			Scenes.Ui("Image", tDrop.transform, typeof(Image));
			g.Set("_optionsRoot", Scenes.Ui("Options", c, typeof(CDropZone)).transform).Set("_optionPref", tOption.AddComponent<CTargetedDraggable>().Set("_image", tImage))
				.Set("_dropPref", tDrop).Set("_background", Scenes.Ui("Background", c, typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>())
				.Set("_helpText", Scenes.Text("Help", c));
		});
		Assert.Equal(GlobalValues.GameData.description, ((TextMeshProUGUI)tGame.Get("_helpText")).text);
		Assert.NotEqual("whiteimage", ((Image)tGame.Get("_background")).sprite.texture.name);
		foreach (CTargetedDraggable d in ((System.Collections.Generic.List<CTargetedDraggable>)tGame.Get("_gItems")))
		{
			DragTo(d.gameObject, (CDropZone)d.Get("_targetDrop"));
		}
		tGame.CheckState();
		Assert.Equal(3, EndStars());
	}

	// Each item's shadow hands out copies to drag onto that item's slots; the extra slot stays empty. The background
	// and the items' images are read from their files over frames (no raw copy kept), and still show.
	[Fact]
	public void DragAndDropTwoWithEachAnimalOnItsOwnSlotGivesThreeStars()
	{
		CDragAndDropGame2 tGame = Start<CDragAndDropGame2>("draganddrop", (g, c) =>
		{
			foreach (string f in GlobalValues.GameData.items.Select(i => i.image).Append(GlobalValues.GameData.title)) System.IO.File.Delete(COptions.Inst.dataPath + "/" + GlobalValues.FilePathToLocal(f) + ".raw");
			Transform tPrefabs = TestScene.Inactive("Prefabs", c).transform;
			GameObject tItem = Scenes.Ui("Item", tPrefabs, typeof(CanvasGroup), typeof(CSpawnedItem));
			Scenes.Ui("Image", tItem.transform, typeof(Image));
			CDropZone2 tSlot = Scenes.Ui("Slot", tPrefabs, typeof(Image)).AddComponent<CDropZone2>();
			g.Set("_background", Scenes.Ui("Background", c, typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>()).Set("_helpText", Scenes.Text("Help", c))
				.Set("_spawnerPref", Scenes.Ui("Spawner", tPrefabs, typeof(Image)).AddComponent<CDNDSpawner>().Set("_itemPref", tItem)).Set("_dropPref", tSlot);
		});
		System.Collections.Generic.List<CDropZone2> tSlots = (System.Collections.Generic.List<CDropZone2>)tGame.Get("_gSlots");
		foreach (CDNDSpawner s in (System.Collections.Generic.List<CDNDSpawner>)tGame.Get("_gSpawners"))
		{
			Assert.NotNull(s.GetComponent<Image>().sprite);
			Assert.NotNull(s.GetComponentInChildren<CSpawnedItem>().GetComponentInChildren<Image>().sprite);
			DragTo(s.GetComponentInChildren<CSpawnedItem>().gameObject, tSlots.Single(z => z.GetId() == s.GetId()));
		}
		tGame.CheckResult();
		Assert.Equal(3, EndStars());
	}

	// A drag as the event system sends it: begin on the item, enter the target zone, drop on it, end.
	private static void DragTo(GameObject aItem, IPointerEnterHandler aZone)
	{
		PointerEventData tEvent = new PointerEventData(EventSystem.current) { pointerDrag = aItem };
		aItem.GetComponent<IBeginDragHandler>().OnBeginDrag(tEvent);
		aZone.OnPointerEnter(tEvent);
		((IDropHandler)aZone).OnDrop(tEvent);
		aItem.GetComponent<IEndDragHandler>().OnEndDrag(tEvent);
	}
}
