// The layout components as the screens hold them: a grid stretched to a fixed row count, a panel kept clear
// of the bars beside it, and an in-line layout from its left corners.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
	// Three rows and their gaps fill the 300-high grid; capped at 80, the padding above and below takes the rest;
	// kept at ratio 2, the cells stay 160 x 80 however often the grid is resized.
	[Fact]
	public void GridStretcherRowsFillTheAreaAndCappedRowsAreCentered()
	{
		EngineLoop.Reset();
		GameObject tGo = TestScene.Inactive("Grid");
		tGo.AddComponent<RectTransform>().sizeDelta = new Vector2(500, 300);
		GridLayoutGroup tGrid = tGo.AddComponent<GridLayoutGroup>();
		tGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
		tGrid.constraintCount = 3;
		tGrid.spacing = new Vector2(10, 10);
		GridStretcher tStretcher = tGo.AddComponent<GridStretcher>();
		tGo.SetActive(true);
		Assert.Equal(300, 3 * tGrid.cellSize.y + 20, 3);
		tStretcher.Set("_applyMaxSize", true).Set("_maxSize", 80f);
		tGo.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 400);
		EngineLoop.Step();
		Assert.Equal(80, tGrid.cellSize.y);
		Assert.Equal(400, tGrid.padding.top + 3 * 80 + 20 + tGrid.padding.bottom);
		tStretcher.Set("_keepRatio", true).Set("_ratio", 2f);
		tGo.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 430);
		EngineLoop.Step();
		tGo.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 400);
		EngineLoop.Step();
		Assert.Equal(new Vector2(160, 80), tGrid.cellSize);
	}

	// A bottom bar 80 high raises the panel's bottom edge by 80, under a top bar 50 high.
	[Fact]
	public void ConditionalMarginsKeepThePanelBetweenItsBars()
	{
		EngineLoop.Reset();
		RectTransform tScreen = new GameObject("Screen").AddComponent<RectTransform>();
		tScreen.sizeDelta = new Vector2(300, 600);
		GameObject tPanel = TestScene.Inactive("Panel", tScreen);
		RectTransform tRect = tPanel.AddComponent<RectTransform>();
		tRect.anchorMin = Vector2.zero;
		tRect.anchorMax = Vector2.one;
		tRect.sizeDelta = Vector2.zero;
		RectTransform tTop = new GameObject("TopBar").AddComponent<RectTransform>();
		tTop.sizeDelta = new Vector2(300, 50);
		RectTransform tBottom = new GameObject("BottomBar").AddComponent<RectTransform>();
		tBottom.sizeDelta = new Vector2(300, 80);
		tPanel.AddComponent<ConditionalMargins>().Set("_topMargin", tTop).Set("_bottomMargin", tBottom);
		tPanel.SetActive(true);
		EngineLoop.Step();
		Assert.Equal(80, tRect.offsetMin.y);
		Assert.Equal(470, tRect.rect.height);
	}

	// From the upper and the lower left corner, the first child starts at the left padding; a hidden child takes no room.
	[Theory]
	[InlineData(TextAnchor.UpperLeft)]
	[InlineData(TextAnchor.LowerLeft)]
	public void InLineLayoutFromTheLeftStartsAtTheLeftPadding(TextAnchor aAlignment)
	{
		EngineLoop.Reset();
		GameObject tGo = TestScene.Inactive("Row");
		tGo.AddComponent<RectTransform>();
		RectTransform tFirst = Scenes.Ui("First", tGo.transform).GetComponent<RectTransform>();
		Scenes.Ui("Second", tGo.transform);
		Scenes.Ui("Hidden", tGo.transform).SetActive(false);
		tGo.AddComponent<CInLineLayout>().Set("_padding", new RectOffset { left = 10, right = 30 }).Set("_alignment", aAlignment).Set("_horizontal", true).Set("_spacing", 5f);
		tGo.SetActive(true);
		Assert.Equal(10, tFirst.anchoredPosition.x);
		// The row is as wide as its shown children and the one gap between them.
		Assert.Equal(2 * tFirst.sizeDelta.x + 5, ((RectTransform)tGo.transform).sizeDelta.x);
	}
}
