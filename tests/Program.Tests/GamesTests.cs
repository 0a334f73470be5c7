// The book's mini-games with scores and card rewards (true/false, classification, fill, multiple choice 1
// and 2, memory, word complete): each game's scene is built here with GameUI and the game's prefabs, loads
// the downloaded course's game data, and a play through to EndGame leaves the stars in CGameSave, queued for
// the server, and the card reward in the end-game menu. Trivia runs from its own scene on the TriviaData asset.
using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GamesTests
{
	// GameUI as the activity scenes hold it: the feedback system, the end-game menu with its stars, victory
	// text, card messages and card holder, the help root and the summary and card menus.
	private static GameUI BuildUi(Transform aCanvas)
	{
		GameUI tUi = Scenes.Ui("GameUI", aCanvas).AddComponent<GameUI>();
		Transform tEnd = Scenes.Ui("EndGameMenu", tUi.transform, typeof(UIElement)).transform;
		FeedbackSystem tFeedback = Feedback(tUi.transform);
		GameObject tCard = TestScene.Inactive("CardPrefab");
		tCard.AddComponent<RectTransform>();
		tCard.AddComponent<Animator>();
		tCard.AddComponent<Drag>();
		TTCard tTTCard = tCard.AddComponent<TTCard>();
		foreach (string tSide in new[] { "_topCounters", "_rightCounters", "_bottomCounters", "_leftCounters" })
		{
			GameObject tCounters = Scenes.Ui(tSide, tCard.transform);
			for (int i = 0; i < 9; i++) Scenes.Ui("Point", tCounters.transform, typeof(Image));
			tTTCard.Set(tSide, tCounters);
		}
		tTTCard.Set("_background", Scenes.Ui("Background", tCard.transform, typeof(Image)).GetComponent<Image>()).Set("_cardImage", Scenes.Ui("Image", tCard.transform, typeof(Image)).GetComponent<Image>());
		tCard.SetActive(true);
		tUi.Set("_stars", new[] { 0, 1, 2 }.Select(i => Scenes.Ui("Star" + i, tEnd, typeof(Image)).GetComponent<Image>()).ToArray())
			.Set("_victoryStrings", new[] { "Bien", "Muy bien", "Excelente" }).Set("_victoryText", Scenes.Text("Victory", tEnd))
			.Set("_feedbackSystem", tFeedback).Set("_endGameMenu", tEnd.GetComponent<UIElement>()).Set("_gameRoot", Scenes.Ui("GameRoot", tUi.transform).transform)
			.Set("_helpRoot", Scenes.Ui("HelpRoot", tUi.transform, typeof(UIElement)).transform).Set("cardPrefab", tCard).Set("cardHolder", Scenes.Ui("CardHolder", tEnd).transform)
			.Set("_summaryMenu", Scenes.Ui("Summary", tUi.transform, typeof(UIElement)).GetComponent<UIElement>())
			.Set("_cardMenu", Scenes.Ui("CardMenu", tUi.transform, typeof(UIElement)).GetComponent<UIElement>());
		tUi.CardUnlocked = Scenes.Ui("CardUnlocked", tEnd);
		tUi._noCardUnlocked = Scenes.Ui("NoCardUnlocked", tEnd);
		tUi.AllCardsUnlocked = Scenes.Ui("AllCardsUnlocked", tEnd);
		return tUi;
	}

	// The feedback system with its animator, particles and sounds.
	private static FeedbackSystem Feedback(Transform aParent)
	{
		FeedbackSystem tFeedback = Scenes.Ui("Feedback", aParent, typeof(Animator)).AddComponent<FeedbackSystem>();
		return tFeedback.Set("_timeText", Scenes.Text("Time", tFeedback.transform)).Set("_timeObject", Scenes.Ui("TimeObject", tFeedback.transform))
			.Set("_feedbackAnimator", tFeedback.GetComponent<Animator>()).Set("_progress", Scenes.Ui("Progress", tFeedback.transform, typeof(Image)).GetComponent<Image>())
			.Set("_positiveParticles", Scenes.Ui("Positive", tFeedback.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>())
			.Set("_negativeParticles", Scenes.Ui("Negative", tFeedback.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>())
			.Set("_audioPositive", ScriptableObject.CreateInstance<SimpleAudioEvent>()).Set("_audioNegative", ScriptableObject.CreateInstance<SimpleAudioEvent>());
	}

	// The activity scene: the camera over the game's bounds, the canvas with GameUI, and the game's manager that
	// aBuild gives its prefabs; the scene's StartSequencer starts GameUI and then the manager.
	private static void Scene<T>(Action<T, Transform> aBuild) where T : GameManager
	{
		GameObject tRoot = TestScene.Inactive("Game");
		Camera tCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
		tCamera.orthographic = true;
		tCamera.transform.SetParent(tRoot.transform);
		new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(tRoot.transform);
		Transform tCanvas = Scenes.Ui("Canvas", tRoot.transform, typeof(Canvas)).transform;
		GameUI tUi = BuildUi(tCanvas);
		T tGame = Scenes.Ui("Manager", tRoot.transform).AddComponent<T>();
		BoxCollider2D tBounds = new GameObject("Bounds").AddComponent<BoxCollider2D>();
		tBounds.size = new Vector2(16, 9);
		tBounds.transform.SetParent(tRoot.transform);
		tGame.Set("_helpPrefab", Scenes.Ui("Help", null)).Set("_camera", tCamera).Set("_cameraBounds", tBounds);
		aBuild(tGame, tCanvas);
		tRoot.AddComponent<StartSequencer>().Set("_objects", new[] { tUi.gameObject, tGame.gameObject });
		tRoot.SetActive(true);
	}

	// The book's game list starts the course's game of aType: its scene loads, the data loads, the help
	// screen is tapped away and the game plays. Cards 2 and 3 of the card data are for activities.
	private static T Play<T>(string aType, Action<T, Transform> aBuild, string aScene = null) where T : GameManager
	{
		TestScene.LoadedCourse();
		CardData tCards = ScriptableObject.CreateInstance<CardData>();
		tCards.types = new[] { new CardData.CardType() };
		tCards.pool = new[] { 1, 2, 3 }.Select(i => new CardData.Card { id = i, value = i, activityUnlockable = i > 1, cardType = tCards.types[0] }).ToArray();
		GlobalValues.Inst.Set("_cardData", tCards);
		GlobalValues.currentGame = Array.FindIndex(GlobalValues.currentUnit.games, g => g.type == aType);
		GlobalValues.loadGames = true;
		string tScene = ScenesManagement.GetActivitySceneName(aType);
		Assert.Equal(aScene ?? tScene, tScene);
		SceneManager.builders[tScene] = () => Scene(aBuild);
		LoadingScreen.Load(tScene, true, null);
		Assert.True(EngineLoop.StepUntil(() => GameManager.Inst is T && State() == "HelpScreen"), State());
		Tap(new Vector2(Screen.width / 2, Screen.height / 2));
		Assert.True(EngineLoop.StepUntil(() => GameManager.Inst.IsPlaying()), State());
		return (T)GameManager.Inst;
	}

	private static string State() { return GameManager.Inst == null ? "no game" : GameManager.Inst.Get("_state").ToString(); }

	private static void Tap(Vector2 aScreen)
	{
		Input.mousePosition = aScreen;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
	}

	// The game reached EndGame: the card message shown and the stars queued, as the server keeps them once sent.
	private static int EndStars(GameObject aCardMessage)
	{
		Assert.True(EngineLoop.StepUntil(() => State() == "EndGame"), State());
		int tGame = GlobalValues.GameData.id;
		Assert.Contains(CGameSave.Inst.saves[CConnection.UserProfile.id].pendingGameStatsSend, s => s.Unit == GlobalValues.currentUnit.id && s.Game == tGame);
		Assert.True(aCardMessage.activeSelf);
		return TestScene.ServerStars(GlobalValues.currentUnit.id, tGame);
	}

	private static void TrueFalseScene(TrueFalseManager aGame, Transform aCanvas)
	{
		GameObject tCard = new GameObject("Card", typeof(BoxCollider2D), typeof(SpriteRenderer));
		tCard.GetComponent<BoxCollider2D>().size = new Vector2(3, 4);
		tCard.AddComponent<LateralSwipeController>().Set("_trueGraphic", Child<TextMeshPro>("True", tCard)).Set("_falseGraphic", Child<TextMeshPro>("False", tCard));
		tCard.AddComponent<CardObject>().Set("_frontCard", Child<Transform>("Front", tCard)).Set("_backCard", Child<Transform>("Back", tCard)).Set("_halfFlipTime", 0.1f);
		tCard.AddComponent<TrueFalseCard>().Set("_text", Child<TextMeshPro>("Text", tCard)).Set("_image", tCard.GetComponent<SpriteRenderer>());
		aGame.Set("_cardPrefab", tCard).Set("_cardsRoot", aGame.transform).Set("_cardsStartPosition", new GameObject("CardsStart").transform)
			.Set("_leftText", new GameObject("Left").AddComponent<TextMeshPro>()).Set("_rightText", new GameObject("Right").AddComponent<TextMeshPro>());
		tCard.transform.position = Vector3.right * 100;
	}

	private static T Child<T>(string aName, GameObject aParent) where T : Component
	{
		GameObject tGo = new GameObject(aName);
		tGo.transform.SetParent(aParent.transform, false);
		return tGo.GetComponent<T>() ?? tGo.AddComponent<T>();
	}

	// Swipes the card on top, once the card before has left, to the side of its value (right is true) or the other.
	private static void Swipe(TrueFalseManager aGame, bool aRight)
	{
		Assert.True(EngineLoop.StepUntil(() => aGame.Get("_currentCard").Get("_state").ToString() == "Idle"
			&& aGame.GetComponentsInChildren<LateralSwipeController>().All(c => c.Get("_state").ToString() != "LEAVING")));
		Slide(new Vector2(Screen.width / 2, Screen.height / 2), aRight);
	}

	// The pointer pressed at aScreen, dragged 500 pixels to the right or the left and let go.
	private static void Slide(Vector3 aScreen, bool aRight)
	{
		Input.mousePosition = aScreen;
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.mousePosition = aScreen + Vector3.right * (aRight ? 500 : -500);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step(2);
	}

	[Fact]
	public void TrueFalseSwipedRightToTheEndGivesThreeStarsAndANewCard()
	{
		TrueFalseManager tGame = Play<TrueFalseManager>("truefalse", TrueFalseScene);
		for (int i = 0; i < 3; i++) Swipe(tGame, (bool)tGame.Get("_currentCard").Get("_value"));
		Assert.Equal(3, EndStars(GameUI.Inst.CardUnlocked));
		Assert.Equal("Excelente", ((TextMeshProUGUI)GameUI.Inst.Get("_victoryText")).text);
		Assert.NotNull(GameObject.Find("CardHolder").GetComponentInChildren<TTCard>());
	}

	// The classification scene: the notifications fall in a stack over the game area, under the category labels.
	private static void ClassificationScene(NotificationTetris aGame, Transform aCanvas)
	{
		GameObject tCard = TestScene.Inactive("Notification");
		tCard.AddComponent<BoxCollider2D>().size = new Vector2(3, 2);
		tCard.AddComponent<SpriteRenderer>();
		GameObject tTextObject = Child<Transform>("TextObject", tCard).gameObject;
		tCard.AddComponent<NotificationElement>().Set("_text", Child<TextMeshPro>("Text", tTextObject)).Set("_image", Child<SpriteRenderer>("Image", tCard)).Set("_textObject", tTextObject);
		aGame.Set("_gameArea", aGame.Get("_cameraBounds")).Set("_notificationPref", tCard)
			.Set("_textLeft", new GameObject("Left").AddComponent<TextMeshPro>()).Set("_textRight", new GameObject("Right").AddComponent<TextMeshPro>());
	}

	// Slides the notification to the side of its value (right is true) or the other, pressed where it shows in the
	// upper half of the screen, once no other is held.
	private static void Swipe(NotificationElement aCard, bool aRight)
	{
		Func<Vector3> tScreen = () => Camera.main.WorldToScreenPoint(aCard.GetPos());
		Assert.True(EngineLoop.StepUntil(() => tScreen().y > Screen.height / 2 && tScreen().y < Screen.height - 100 && !(bool)GameManager.Inst.Get("_selected")));
		Slide(tScreen(), aRight);
		Assert.True(EngineLoop.StepUntil(() => !(bool)aCard.Get("_selected")));
	}

	// The course's categories label the sides. A notification slid to the wrong side goes on top of the stack and
	// falls onto it again; it scores as a retry once slid right.
	[Fact]
	public void ClassificationSortsByTheCourseCategoriesAndAWrongSideComesBackOnTheStack()
	{
		NotificationTetris tGame = Play<NotificationTetris>("classification", ClassificationScene, "Classification");
		Assert.Equal(GlobalValues.GameData.extra, new[] { ((TextMeshPro)tGame.Get("_textLeft")).text, ((TextMeshPro)tGame.Get("_textRight")).text });
		List<NotificationElement> tStack = (List<NotificationElement>)tGame.Get("_stack");
		NotificationElement tWrong = tStack.Last();
		Swipe(tWrong, !tWrong.IsRight());
		Assert.Same(tWrong, tStack.Last());
		float tTop = tWrong.GetPos().y;
		EngineLoop.Step(30);
		Assert.True(tWrong.GetPos().y < tTop, tWrong.GetPos().y + " from " + tTop);
		while (tStack.Count > 0)
		{
			Swipe(tStack.Last(), tStack.Last().IsRight());
		}
		Assert.Equal(2, EndStars(GameUI.Inst.CardUnlocked));
		// The pool started again without a purge takes back a notification handed out, hidden.
		CObjectPool<NotificationElement> tPool = (CObjectPool<NotificationElement>)tGame.Get("_pool");
		NotificationElement tOut = tPool.GetObject();
		tPool.APIInit(((Collider2D)tGame.Get("_gameArea")).transform, false);
		Assert.False(tOut.gameObject.activeSelf);
	}

	// The options light up in turn; the scene's button takes the lit one, marked in the right or wrong colour.
	[Fact]
	public void MultipleChoiceTakesTheLitOptionAndARetryCostsAStar()
	{
		MultipleChoiceGame tGame = Play<MultipleChoiceGame>("multiplechoice", (g, c) =>
		{
			g.Text = Scenes.Text("Question", c);
			g.Options = new[] { 0, 1, 2, 3 }.Select(i => Scenes.Ui("Option" + i, c, typeof(Image)).AddComponent<MultipleChoiceOption>()).ToArray();
			foreach (MultipleChoiceOption o in g.Options) o.TextHolder = Scenes.Text("Text", o.transform);
			g.Set("_onClickAudio", ScriptableObject.CreateInstance<SimpleAudioEvent>());
			Scenes.Button("Choose", c, g.OnClick);
		});
		Button tChoose = GameObject.Find("Choose").GetComponent<Button>();
		bool tWrong = true;
		while (State() == "Playing")
		{
			MultipleChoiceGame.ItemData tItem = (MultipleChoiceGame.ItemData)tGame.Get("currentItem");
			Assert.True(EngineLoop.StepUntil(() => ((int)tGame.Get("currentChoice") == tItem.Correct) != tWrong));
			MultipleChoiceOption tOption = tGame.Options[(int)tGame.Get("currentChoice")];
			tChoose.onClick.Invoke();
			Assert.Equal(tWrong ? Color.red : Color.green, tOption.GetComponent<Image>().color);
			tWrong = false;
			EngineLoop.StepUntil(() => tGame.Get("currentItem") != tItem || State() != "Playing");
		}
		Assert.Equal(2, EndStars(GameUI.Inst.CardUnlocked));
	}

	// Two cards turned that differ turn back; each pair found asks the question of its item, answered on the
	// question card. The flow runs Loading (the preview of the first commit) → HelpScreen → Start → Playing.
	[Fact]
	public void MemoryPairsFoundAndAnsweredGiveThreeStars()
	{
		MemoryManager tGame = Play<MemoryManager>("memory", (g, c) =>
		{
			GameObject tCard = TestScene.Inactive("MemoryCard");
			tCard.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 2.5f);
			tCard.AddComponent<CardObject>().Set("_frontCard", Child<Transform>("Front", tCard)).Set("_backCard", Child<Transform>("Back", tCard)).Set("_halfFlipTime", 0.1f);
			tCard.AddComponent<MemoryCard>().Set("_image", Child<SpriteRenderer>("Image", tCard)).Set("_matchFront", Child<Transform>("Match", tCard).gameObject);
			tCard.SetActive(true);
			GameObject tQuestion = new GameObject("QuestionCard");
			tQuestion.transform.SetParent(g.transform.parent);
			OptionButton tOption = Child<OptionButton>("Option", tQuestion);
			tOption.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
			tOption.gameObject.AddComponent<Animator>();
			tOption.Set("_text", Child<TextMeshPro>("Text", tOption.gameObject)).transform.position = new Vector3(0, -2, 0);
			tQuestion.AddComponent<QuestionCard>().Set("_frontCard", Child<Transform>("Front", tQuestion)).Set("_backCard", Child<Transform>("Back", tQuestion)).Set("_halfFlipTime", 0.1f)
				.Set("_image", Child<SpriteRenderer>("Image", tQuestion)).Set("_options", new[] { tOption }).Set("_question", Child<TextMeshPro>("Question", tQuestion));
			g.Set("_cardPrefab", tCard).Set("_cardsRoot", g.transform).Set("_gameArea", g.Get("_cameraBounds")).Set("_questionCard", tQuestion.GetComponent<QuestionCard>()).Set("_cardSize", new Vector2(2.5f, 2f));
		});
		// Cards 2 high in three rows fit the area 9 high.
		Assert.All((Vector3[])tGame.Get("_positions"), p => Assert.InRange(p.y, -3.5f, 3.5f));
		MemoryCard[] tCards = (MemoryCard[])tGame.Get("_cards");
		int[] tPairs = (int[])tGame.Get("_cardsIndex");
		Func<string> tGameState = () => tGame.Get("_gameState").ToString();
		Action<int> tTurn = i => Tap(Camera.main.WorldToScreenPoint(tCards[i].transform.position));
		int tOther = Array.FindIndex(tPairs, p => p != tPairs[0]);
		tTurn(0);
		tTurn(tOther);
		Assert.True(EngineLoop.StepUntil(() => tCards[0].IsHidden() && tCards[tOther].IsHidden() && tGameState() == "Chosing"));
		foreach (int tPair in tPairs.Distinct())
		{
			tTurn(Array.IndexOf(tPairs, tPair));
			tTurn(Array.LastIndexOf(tPairs, tPair));
			Assert.True(EngineLoop.StepUntil(() => tGameState() == "Question"));
			Assert.Equal(GlobalValues.GameData.items[tPair].options[0], ((TextMeshPro)GameObject.Find("Option").GetComponent<OptionButton>().Get("_text")).text);
			Tap(Camera.main.WorldToScreenPoint(new Vector3(0, -2, 0)));
			Assert.True(EngineLoop.StepUntil(() => tGameState() == "Chosing" || State() == "EndGame"));
		}
		Assert.Equal(3, EndStars(GameUI.Inst.CardUnlocked));
	}

	// The big right and wrong effects that fill and multiple choice 2 play over the answer.
	private static void Vfx(Transform aCanvas)
	{
		UIFeedbackVFX tVfx = Scenes.Ui("FeedbackVFX", aCanvas).AddComponent<UIFeedbackVFX>();
		tVfx.vfxOkBig = Scenes.Ui("OkBig", null);
		tVfx.vfxFailBig = Scenes.Ui("FailBig", null);
	}

	// The keys are tapped in the word's order; a word spelled wrong comes back after the others, at retry points.
	// The clue button is on while the counter has clues.
	[Fact]
	public void FillSpelledWrongComesBackLastAndCostsAStar()
	{
		FillGame tGame = Play<FillGame>("fill", (g, c) =>
		{
			Vfx(c);
			GameObject tLetter = Scenes.Ui("FillLetter", null);
			FillLetter tFillLetter = tLetter.AddComponent<FillLetter>();
			tFillLetter.Text = Scenes.Text("Text", tLetter.transform);
			tFillLetter.background = Scenes.Ui("Background", tLetter.transform, typeof(Image)).GetComponent<Image>();
			GameObject tKey = Scenes.Ui("FillKey", null);
			FillKey tFillKey = tKey.AddComponent<FillKey>().Set("_onClickAudio", ScriptableObject.CreateInstance<SimpleAudioEvent>());
			tFillKey.Text = Scenes.Text("Text", tKey.transform);
			tFillKey.background = tKey.AddComponent<Image>();
			g.Set("_clueButton", Scenes.Button("Clue", g.transform, g.UseClue)).Set("_cluesCounter", Scenes.Text("Clues", g.transform));
			g.LetterContainer = Scenes.Ui("Letters", g.transform).GetComponent<RectTransform>();
			g.Keyboard = Scenes.Ui("Keyboard", g.transform).GetComponent<RectTransform>();
			g.KeyboardTop = Scenes.Ui("Top", g.Keyboard).GetComponent<RectTransform>();
			g.KeyboardBottom = Scenes.Ui("Bottom", g.Keyboard).GetComponent<RectTransform>();
			g.LetterPrefab = tLetter;
			g.KeyPrefab = tKey;
			g.Image = Scenes.Ui("Image", g.transform, typeof(Image)).GetComponent<Image>();
			g.Text = Scenes.Text("Clue", g.transform);
		});
		List<string> tWords = new List<string>();
		while (State() == "Playing")
		{
			string tWord = ((FillGame.BaseData)tGame.Get("currentCard")).word.ToUpper();
			tWords.Add(tWord);
			Assert.Equal(((TextMeshProUGUI)tGame.Get("_cluesCounter")).text != "0", ((Button)tGame.Get("_clueButton")).interactable);
			foreach (char tChar in tWords.Count == 1 ? tWord.Reverse() : tWord)
			{
				((List<FillKey>)tGame.Get("keys")).First(k => k.Enabled && k.Letter == tChar.ToString()).OnClick();
			}
			Assert.True(tGame.Stopped());
			Assert.True(EngineLoop.StepUntil(() => !tGame.Stopped() || State() != "Playing"));
		}
		Assert.Equal(GlobalValues.GameData.items.Select(i => i.title.ToUpper()).Append(tWords[0]), tWords);
		Assert.Equal(2, EndStars(GameUI.Inst.CardUnlocked));
	}

	// Each option of the question shows in turn and is marked right or not; one marked wrong comes round again.
	[Fact]
	public void MultipleChoice2MarksEachOptionAndAWrongMarkCostsAStar()
	{
		CMultipleChoice2Manager tGame = Play<CMultipleChoice2Manager>("multiplechoice2", (g, c) =>
		{
			Vfx(c);
			GameObject tOption = Scenes.Ui("Option", null, typeof(Animator), typeof(CanvasGroup));
			CMultipleChoiceOption tChoice = tOption.AddComponent<CMultipleChoiceOption>();
			tChoice._text = Scenes.Text("Text", tOption.transform);
			tChoice.textIndex = Scenes.Text("Index", tOption.transform);
			tChoice.textSuccessCard = Scenes.Text("SuccessText", tOption.transform);
			tChoice.textIndexSuccessCard = Scenes.Text("SuccessIndex", tOption.transform);
			tChoice.canvasGroup = tOption.GetComponent<CanvasGroup>();
			tChoice.backgroundSuccess = Scenes.Ui("Success", tOption.transform, typeof(Image)).GetComponent<Image>();
			GameObject tAnswer = Scenes.Ui("Answer", null, typeof(Image));
			tAnswer.AddComponent<CAnswerObj>().Set("_selectedObj", Scenes.Ui("Selected", tAnswer.transform)).Set("_num", Scenes.Text("Num", tAnswer.transform))
				.Set("_image", tAnswer.GetComponent<Image>()).Set("_coloredObjs", new Graphic[] { tAnswer.GetComponent<Image>() });
			g.Set("_optionsRoot", Scenes.Ui("Options", c).transform).Set("_optionPref", tChoice).Set("_questionTexts", new[] { Scenes.Text("Question", c) })
				.Set("_images", new[] { Scenes.Ui("Image", c, typeof(Image)).GetComponent<Image>() }).Set("_answerPref", tAnswer.GetComponent<CAnswerObj>())
				.Set("_answersRoot", Scenes.Ui("Answers", c).transform);
			// The loading panel's in-animation loads the next question, as the scene wires it.
			UIElement tLoading = Scenes.Ui("Loading", c, typeof(UIElement)).GetComponent<UIElement>();
			tLoading.useInAnimationsStartEvents = true;
			tLoading.onInAnimationsStart.AddListener(g.Refresh);
			g.Set("_loadingPanel", tLoading);
		});
		List<string> tAsked = new List<string>();
		bool tWrong = true;
		while (EngineLoop.StepUntil(() => tGame.buttonsEnabled || State() != "Playing") && State() == "Playing")
		{
			CMultipleChoiceOption[] tOptions = (CMultipleChoiceOption[])tGame.Get("_options");
			CCourse.GameItem tItem = Array.Find(GlobalValues.GameData.items, i => i.text == ((TextMeshProUGUI[])tGame.Get("_questionTexts"))[0].text);
			if (!tAsked.Contains(tItem.text)) tAsked.Add(tItem.text);
			Assert.Equal(tItem.correct.Select(i => tItem.options[i]).OrderBy(t => t), tOptions.Where(o => o.IsCorrect()).Select(o => o._text.text).OrderBy(t => t));
			CMultipleChoiceOption tOption = tOptions[(int)tGame.Get("_currentOption")];
			tGame.ButtonOption(tOption.IsCorrect() != tWrong);
			// A second press in the same frame counts once.
			tGame.ButtonOption(tOption.IsCorrect() != tWrong);
			tWrong = false;
			Assert.True(EngineLoop.StepUntil(() => !tGame.buttonsEnabled));
		}
		Assert.Equal(GlobalValues.GameData.items.Select(i => i.text).OrderBy(t => t), tAsked.OrderBy(t => t));
		Assert.Equal(2, EndStars(GameUI.Inst.CardUnlocked));
	}

	// The pointer's drag of a label onto a zone, as the event system sends it.
	private static void Drag(CTextDraggable aLabel, CDropZone aZone)
	{
		PointerEventData tEvent = new PointerEventData(EventSystem.current) { pointerDrag = aLabel.gameObject, position = Camera.main.WorldToScreenPoint(aZone.transform.position) };
		aLabel.OnBeginDrag(tEvent);
		aLabel.OnDrag(tEvent);
		aZone.OnDrop(tEvent);
		aLabel.OnEndDrag(tEvent);
		EngineLoop.Step();
	}

	// The bracketed word is a gap among the labels; a wrong label checked, then swapped for the right one, scores as a retry.
	[Fact]
	public void WordCompleteCheckedWrongThenSwappedScoresARetry()
	{
		CWordComplete tGame = Play<CWordComplete>("wordcomplete", (g, c) =>
		{
			c.gameObject.AddComponent<CanvasScaler>();
			c.GetComponent<Canvas>().worldCamera = (Camera)g.Get("_camera");
			Scenes.Ui("DragCanvas", c).AddComponent<CDragAndDropCanvasOld>();
			GameObject tLabel = Scenes.Ui("Label", null, typeof(CanvasGroup), typeof(LayoutElement));
			Scenes.Ui("Background", tLabel.transform, typeof(Image));
			Scenes.Ui("FailOutline", tLabel.transform);
			CTextDraggable tDraggable = tLabel.AddComponent<CTextDraggable>().Set("_text", Scenes.Text("Text", tLabel.transform));
			CTextDropZone tGap = Scenes.Ui("Gap", null, typeof(Animator)).AddComponent<CTextDropZone>().Set("_limit", true);
			CDropZone tStart = Scenes.Ui("Start", null).AddComponent<CDropZone>().Set("_limit", true);
			GameObject tExercise = Scenes.Ui("Exercise", c, typeof(AudioSource));
			CDNDExercise tVocabulary = tExercise.AddComponent<CDNDExercise>();
			tVocabulary.checkButton = Scenes.Button("Check", c, g.Verify).gameObject;
			tVocabulary.Set("_text", Scenes.Text("Text", tExercise.transform)).Set("_textContainer", tExercise.GetComponent<RectTransform>())
				.Set("_description", Scenes.Text("Description", tExercise.transform)).Set("_descriptionContainer", Scenes.Ui("DescriptionBox", tExercise.transform))
				.Set("_audioSource", tExercise.GetComponent<AudioSource>()).Set("_audioButton", Scenes.Ui("Audio", tExercise.transform))
				.Set("_optionsRoot", Scenes.Ui("Labels", tExercise.transform, typeof(GridLayoutGroup)).transform).Set("_draggablePref", tDraggable)
				.Set("_dropZonePref", tGap).Set("_startDropZonePref", tStart);
			g.Set("_vocabulary", tVocabulary).Set("_continuePanel", Scenes.Ui("Continue", c, typeof(CanvasGroup), typeof(Animator)))
				.Set("_loadingPanel", Scenes.Ui("Loading", c, typeof(UIElement)).GetComponent<UIElement>());
		});
		CTextDraggable[] tLabels = (CTextDraggable[])CDNDExercise.Inst.Get("_draggables");
		CTextDropZone tGap = ((List<CTextDropZone>)CDNDExercise.Inst.Get("_dropzones")).Single();
		CCourse.GameItem tItem = GlobalValues.GameData.items[0];
		Assert.Equal(tItem.options.Prepend(tItem.text.Split('[', ']')[1]), tLabels.Select(l => l.ItemText));
		Assert.True(((GameObject)CDNDExercise.Inst.Get("_descriptionContainer")).activeSelf);
		Assert.Equal(tItem.description, ((TextMeshProUGUI)CDNDExercise.Inst.Get("_description")).text);
		Button tCheck = CDNDExercise.Inst.checkButton.GetComponent<Button>();
		Assert.False(tCheck.gameObject.activeSelf);
		Drag(tLabels[1], tGap);
		tCheck.onClick.Invoke();
		Assert.True(tLabels[1].transform.Find("FailOutline").gameObject.activeSelf);
		Drag(tLabels[0], tGap);
		Assert.Same(tGap.transform, tLabels[0].transform.parent);
		Assert.False(tLabels[1].transform.Find("FailOutline").gameObject.activeSelf);
		tCheck.onClick.Invoke();
		Assert.True(((GameObject)tGame.Get("_continuePanel")).activeSelf);
		tGame.Continue();
		Assert.Equal(1, EndStars(GameUI.Inst.CardUnlocked));
	}

	// Trivia from its scene's start: the wheel picks a category and its question; the right option raises the combo,
	// also on a question with fewer options than the panel holds, and past the last level. The best combo is kept.
	[Fact]
	public void TriviaRightAnswersRaiseTheComboPastTheLastLevelAndKeepTheRecord()
	{
		TestScene.LoadedCourse();
		List<string> tErrors = new List<string>();
		Application.LogCallback tLog = (m, t, k) => { if (k == LogType.Exception) tErrors.Add(m); };
		Application.logMessageReceived += tLog;
		GameObject tRoot = TestScene.Inactive("Trivia");
		new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(tRoot.transform);
		Transform tCanvas = Scenes.Ui("Canvas", tRoot.transform, typeof(Canvas)).transform;
		Transform tPrefabs = TestScene.Inactive("Prefabs", tCanvas).transform;
		CTriviaOption tOption = Scenes.Button("Option", tPrefabs, null).gameObject.AddComponent<CTriviaOption>().Set("_text", Scenes.Text("Text", tPrefabs));
		GameObject tQuestion = Scenes.Ui("Question", tCanvas, typeof(UIElement));
		CQuestionPanel tPanel = tQuestion.AddComponent<CQuestionPanel>().Set("_questionText", Scenes.Text("Text", tQuestion.transform)).Set("_optionPrefab", tOption)
			.Set("_optionsRoot", Scenes.Ui("Options", tQuestion.transform).transform).Set("_questionImage", Scenes.Ui("Image", tQuestion.transform, typeof(Image)).GetComponent<Image>())
			.Set("_questionWatermark", Scenes.Ui("Watermark", tQuestion.transform, typeof(Image)).GetComponent<Image>());
		GameObject tBook = Scenes.Ui("Book", tPrefabs, typeof(Image), typeof(Animator), typeof(AudioSource));
		tBook.AddComponent<CTriviaBook>().Set("_image", tBook.GetComponent<Image>()).Set("_sprites", new Sprite[1]).Set("anim", tBook.GetComponent<Animator>()).Set("fx", tBook.GetComponent<AudioSource>());
		Transform tConfirm = Scenes.Ui("Confirm", tCanvas).transform;
		GameObject tMeter = Scenes.Ui("Meter", tCanvas, typeof(Image), typeof(Animator));
		CTriviaManager tTrivia = Scenes.Ui("Manager", tCanvas, typeof(AudioSource)).AddComponent<CTriviaManager>();
		tTrivia.Set("_feedbackSystem", Feedback(tCanvas)).Set("_data", Scenes.Asset<CTriviaData>("TriviaData")).Set("_triesUntilGivingUpFindingQuestion", 10)
			.Set("_catSelect", Scenes.Ui("CatSelect", tCanvas, typeof(UIElement)).GetComponent<UIElement>()).Set("_question", tQuestion.GetComponent<UIElement>())
			.Set("_confirmMenu", tConfirm.gameObject.AddComponent<ConfirmMenu>().Set("_yesButton", Scenes.Button("Yes", tConfirm, null)).Set("_noButton", Scenes.Button("No", tConfirm, null)))
			.Set("_levelText", Scenes.Ui("Level", tCanvas, typeof(TextMeshProUGUI), typeof(Animator)).GetComponent<TextMeshProUGUI>()).Set("_maxLevel", 2).Set("_comboForNextLevel", new[] { 2, 4 })
			.Set("_partConfetti", Scenes.Ui("Confetti", tCanvas, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).Set("_comboText", Scenes.Text("Combo", tCanvas))
			.Set("_comboImage", Scenes.Ui("ComboImage", tCanvas, typeof(UIElement)).GetComponent<UIElement>()).Set("_comboFloor", Scenes.Ui("Floor", tCanvas).transform)
			.Set("_bookPrefs", new[] { tBook, tBook, tBook }).Set("_comboMeter", tMeter.GetComponent<Image>()).Set("_comboMeterSprites", new Sprite[2])
			.Set("_comboMeterFluid", Scenes.Ui("Fluid", tMeter.transform, typeof(Image)).GetComponent<Image>()).Set("_comboMeterAnimator", tMeter.GetComponent<Animator>())
			.Set("_recordText", Scenes.Text("Record", tCanvas)).Set("_newRecordText", Scenes.Ui("NewRecord", tCanvas));
		CCategoryWheel tWheel = Scenes.Ui("Wheel", tCanvas).AddComponent<CCategoryWheel>().Set("_nroDeGajos", 3);
		tWheel.Set("_wheelTransform", tWheel.transform);
		CCatSelect tSpin = tWheel.gameObject.AddComponent<CCatSelect>().Set("_wheel", tWheel).Set("_category0Gajos", new[] { 0 }).Set("_category1Gajos", new[] { 1 }).Set("_category2Gajos", new[] { 2 });
		tRoot.AddComponent<StartSequencer>().Set("_objects", new[] { tTrivia.gameObject });
		tRoot.SetActive(true);
		Assert.True(EngineLoop.StepUntil(() => tTrivia.Get("_questionPanel") != null));

		// Right answers until the combo is past the last level and a question with fewer options came before the last one.
		int tCombo = 0, tFewerAt = 0;
		while ((tCombo < 6 || tFewerAt == 0 || tFewerAt == tCombo) && tCombo < 40)
		{
			Assert.True(EngineLoop.StepUntil(() => tTrivia.GetCanSpin()));
			tSpin.SelectCategory();
			Assert.True(EngineLoop.StepUntil(() => !tTrivia.GetCanSpin(), 30f));
			CTriviaOption[] tShown = tQuestion.GetComponentsInChildren<CTriviaOption>();
			if (tFewerAt == 0 && tShown.Length < ((Transform)tPanel.Get("_optionsRoot")).childCount) tFewerAt = tCombo + 1;
			tShown.Single(o => (bool)o.Get("_correct")).Select();
			Assert.Equal(++tCombo, tTrivia.GetCombo());
		}
		Assert.True(EngineLoop.StepUntil(() => tTrivia.GetCanSpin()));
		Application.logMessageReceived -= tLog;
		Assert.Empty(tErrors);
		Assert.Equal(2, tTrivia.GetLevel());
		Assert.Equal(tCombo, SaveData.Inst.GetTriviaRecord());
	}
}
