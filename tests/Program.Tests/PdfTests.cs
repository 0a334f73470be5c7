using System;
using System.IO;
using System.Linq;
using TMPro;
using UglyToad.PdfPig;
using UnityEngine;
using Xunit;

public class PdfTests
{
	[Fact]
	public void TheCurrentPageIsExportedToAPdfWhereTheSavePanelSays()
	{
		CCourse.Page tData = TestScene.LoadedCourse().units[0].pages[0];
		GameObject tPrefab = TestScene.Inactive("TextElement");
		tPrefab.AddComponent<TextElement>().Set("_tmp", tPrefab.AddComponent<TextMeshProUGUI>());
		XMLTagData tTags = ScriptableObject.CreateInstance<XMLTagData>();
		tTags.textTags = new[] { "h1", "p" };
		tTags.textPrefab = new[] { tPrefab, tPrefab };

		// The page as the book loads it: its interpreter reads the page's HTML into elements.
		XMLInterpreter tInterpreter = Scenes.Ui("Page", null).AddComponent<XMLInterpreter>().Set("_xmlData", tTags);
		BasicContent tPage = TestScene.Inactive("BasicContent", tInterpreter.transform).AddComponent<BasicContent>().Set("_interpreter", tInterpreter);
		tPage.pageTitle = tData.title;
		tInterpreter.ReadText(tData.text, Scenes.Ui("Text", tPage.transform).transform, tPage);

		SFB.StandaloneFileBrowser.savePath = Path.Combine(TestScene.Folder, "page.pdf");
		TestScene.Inactive("BookUI").AddComponent<CBook>().Set("_currentPage", tPage).CreateCurrentPagePDF();

		using (PdfDocument tPdf = PdfDocument.Open(SFB.StandaloneFileBrowser.savePath))
		{
			Assert.Equal(1, tPdf.NumberOfPages);
			string tText = string.Join(" ", tPdf.GetPage(1).GetWords().Select(w => w.Text));
			Assert.Equal("Los animales de la granja Los animales de la granja En la granja viven muchos animales. El gato duerme al sol y la vaca da leche. Lee más en este enlace y busca la palabra granja.", tText);
			Assert.Equal(new[] { "Segoe WP", "Segoe WP,Bold" }, new[] { "viven", "muchos" }.Select(t => tPdf.GetPage(1).GetWords().First(w => w.Text == t).Letters[0].FontName.Split('+').Last()));
		}

		// An image taller than wide but wider than the page takes the page's printable width.
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "assets"));
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "assets", "alta.png"), new Texture2D(600, 700).EncodeToPNG());
		PDFCreator tCreator = new PDFCreator("Alta", "EDU");
		tCreator.AddImage("alta.png");
		tCreator.CreatePDF(Path.Combine(TestScene.Folder, "alta.pdf"));
		using (PdfDocument tPdf = PdfDocument.Open(Path.Combine(TestScene.Folder, "alta.pdf")))
		{
			Assert.Equal(555, tPdf.GetPage(1).GetImages().Single().Bounds.Width, 1);
		}
	}

	// The whole book goes to the desktop as its unit (the course's second), a missing image as the blank placeholder.
	[Fact]
	public void TheBookIsExportedToTheDesktopAsItsUnitWithAPlaceholderForAMissingImage()
	{
		CBook tBook = BookTests.OpenBook(BookTests.OwnPage);
		string tHome = Environment.GetEnvironmentVariable("HOME");
		Environment.SetEnvironmentVariable("HOME", TestScene.Folder);
		try
		{
			Directory.CreateDirectory(Path.Combine(TestScene.Folder, "Desktop"));
			tBook.CreateBookPDF();
			Assert.True(EngineLoop.StepUntil(() => !((DoozyUI.UIElement)tBook.Get("_loadingMsg")).isVisible));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", tHome);
		}
		using (PdfDocument tPdf = PdfDocument.Open(Path.Combine(TestScene.Folder, "Desktop", "Unidad-1.pdf")))
		{
			Assert.Equal(5, tPdf.NumberOfPages);
			// The page of its own: its image, the placeholder for the one that does not exist, and the touch image.
			Assert.Equal(3, tPdf.GetPage(2).NumberOfImages);
			Assert.EndsWith("Vuelve a la portada con negrita y cursiva.", string.Join(" ", tPdf.GetPage(2).GetWords().Select(w => w.Text)));
		}
	}
}
