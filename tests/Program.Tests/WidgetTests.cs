// Widgets as the scenes hold them: a card that flips between its back and front, a button that tints every
// graphic under it, a panel that zooms open and closed, a tiled sprite, tabbed content and the show-all button.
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

	// A panel opened again while it zooms closed stays open at its full size.
	[Fact]
	public void ZoomPanelReopenedWhileClosingStaysOpen()
	{
		EngineLoop.Reset();
		RectTransform tButton = new GameObject("Button").AddComponent<RectTransform>();
		ZoomOpen tZoom = new GameObject("Panel").AddComponent<ZoomOpen>();
		tZoom.openScale = Vector3.one;
		tZoom.Open(tButton);
		EngineLoop.Step(60);
		tZoom.Close(tButton);
		EngineLoop.Step(2);
		tZoom.Open(tButton);
		EngineLoop.Step(60);
		Assert.True(tZoom.gameObject.activeSelf);
		Assert.Equal(Vector3.one, tZoom.transform.localScale);
	}

	// A tiled sprite makes its mesh and material once, not again each frame.
	[Fact]
	public void TiledSpriteKeepsItsMeshAndMaterial()
	{
		EngineLoop.Reset();
		GameObject tGo = TestScene.Inactive("Tiled");
		MeshFilter tFilter = tGo.AddComponent<MeshFilter>();
		MeshRenderer tRenderer = tGo.AddComponent<MeshRenderer>();
		tGo.AddComponent<TiledSprite>().Set("_sprite", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one * 0.5f)).Set("_tileX", true);
		tGo.SetActive(true);
		EngineLoop.Step(1);
		Mesh tMesh = tFilter.mesh;
		Material tMaterial = tRenderer.sharedMaterial;
		EngineLoop.Step(3);
		Assert.Same(tMesh, tFilter.mesh);
		Assert.Same(tMaterial, tRenderer.sharedMaterial);
	}

	// On a portrait screen, switching from the first tab to the third ends on the third.
	[Fact]
	public void TabbedContentSwitchesToTheTabAskedFor()
	{
		TestScene.Reset();
		Screen.width = 720;
		Screen.height = 1280;
		GameObject tCanvas = Scenes.Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
		tCanvas.SetActive(false);
		TabsConfig tConfig = ScriptableObject.CreateInstance<TabsConfig>();
		tConfig.tabs = new TabsConfig.Tab[3];
		TabbedContent.Tab[] tTabs = new TabbedContent.Tab[3];
		for (int i = 0; i < 3; i++)
		{
			tConfig.tabs[i] = new TabsConfig.Tab { content = Scenes.Ui("Content" + i, null) };
			tTabs[i] = new TabbedContent.Tab { obj = Scenes.Ui("Tab" + i, tCanvas.transform), title = Scenes.Button("Title" + i, tCanvas.transform, null) };
			tTabs[i].renderer = tTabs[i].title.GetComponent<Image>();
		}
		TabbedContent tTabbed = tCanvas.AddComponent<TabbedContent>().Set("_tabsConfig", tConfig).Set("_tabs", tTabs);
		tTabbed.Set("_content", Scenes.Ui("Tabs", tCanvas.transform).transform).Set("_titles", Scenes.Ui("Titles", tCanvas.transform).transform);
		tCanvas.SetActive(true);
		EngineLoop.Step(2);
		Assert.True(tTabbed.TabMode());
		tTabbed.SwitchTo(2);
		for (int i = 0; i < 60; i++)
		{
			tTabbed.ApiUpdate();
			EngineLoop.Step(1);
		}
		Screen.width = 1280;
		Screen.height = 720;
		Assert.Equal(2, tTabbed.GetTab());
	}

	// The show-all button says, in its flag, whether the added content is shown.
	[Fact]
	public void ShowAllContentButtonFlagsTheContentShown()
	{
		EngineLoop.Reset();
		GameObject tGo = TestScene.Inactive("ShowAll");
		ShowAllContentButton tButton = tGo.AddComponent<ShowAllContentButton>();
		tButton.addedCoursesActive = ScriptableObject.CreateInstance<BoolVariable>();
		GameObject tShow = new GameObject("Mostrar");
		GameObject tHide = new GameObject("Ocultar");
		tButton.Set("mostrarText", tShow).Set("ocultarText", tHide);
		tGo.SetActive(true);
		EngineLoop.Step(1);
		tButton.ToggleText();
		Assert.True(tHide.activeSelf && tButton.addedCoursesActive.Value);
		tButton.ToggleText();
		Assert.True(tShow.activeSelf && !tButton.addedCoursesActive.Value);
	}
}
