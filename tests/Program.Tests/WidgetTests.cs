// Widgets as the scenes hold them: a card that flips between its back and front, and a button that tints
// every graphic under it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WidgetTests
{
	// A Show asked for while the card flips to its back waits for that flip, then flips the card to its front
	// and calls back.
	[Fact]
	public void CardShownWhileHidingFlipsBackAndCallsBack()
	{
		EngineLoop.Reset();
		GameObject tCard = TestScene.Inactive("Card");
		Transform tFront = new GameObject("Front").transform;
		Transform tBack = new GameObject("Back").transform;
		tFront.SetParent(tCard.transform);
		tBack.SetParent(tCard.transform);
		CardObject tObject = tCard.AddComponent<CardObject>().Set("_frontCard", tFront).Set("_backCard", tBack).Set("_halfFlipTime", 0.1f);
		tCard.SetActive(true);
		EngineLoop.Step();
		tObject.Show(false);
		tObject.Hide();
		EngineLoop.Step();
		bool tShown = false;
		tObject.Show(true, () => tShown = true);
		Assert.True(EngineLoop.StepUntil(() => tShown, 2f));
		Assert.True(tObject.IsShown() && tFront.gameObject.activeSelf && !tBack.gameObject.activeSelf);
	}

	// Feedback that only shakes an image leaves it in its own colour.
	[Fact]
	public void ShakeOnlyFeedbackKeepsTheImagesColour()
	{
		EngineLoop.Reset();
		GameObject tGo = TestScene.Inactive("Option");
		Image tImage = Scenes.Ui("Image", tGo.transform, typeof(Image)).GetComponent<Image>();
		tImage.color = Color.blue;
		tGo.AddComponent<ShakeImageUI>().go = tImage.gameObject;
		tGo.SetActive(true);
		EngineLoop.Step();
		tGo.GetComponent<ShakeImageUI>().StartFeedback(true);
		EngineLoop.Step(30);
		Assert.Equal(Color.blue, tImage.color);
	}

	// Pointing at the selected button tints its icon with the selected colour.
	[Fact]
	public void MultiImageButtonSelectedTintsItsIcons()
	{
		EngineLoop.Reset();
		new GameObject("EventSystem", typeof(EventSystem));
		GameObject tGo = TestScene.Inactive("Button");
		tGo.AddComponent<RectTransform>();
		Image tIcon = Scenes.Ui("Icon", tGo.transform, typeof(Image)).GetComponent<Image>();
		MultiImageButton tButton = tGo.AddComponent<MultiImageButton>();
		tButton.targetGraphic = tGo.AddComponent<Image>();
		tGo.SetActive(true);
		tButton.Select();
		tButton.OnPointerEnter(new PointerEventData(EventSystem.current));
		EngineLoop.Step(10);
		Assert.Equal(tButton.colors.selectedColor, tIcon.canvasRenderer.GetColor());
	}
}
