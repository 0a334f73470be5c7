using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What the app keeps of the served files under the data path, and where it looks for them.
public class CacheTests
{
	private static CBook OpenBook()
	{
		SceneManager.builders[ScenesManagement.nameUnitScene] = BookTests.BookScene;
		GlobalValues.LoadBook(GlobalValues.currentUnit, GlobalValues.currentCourse);
		Assert.True(EngineLoop.StepUntil(() => CBook.Inst != null && CBook.Inst.GetCurrentPage() != null && !GlobalValues.LoadingScreen.gameObject.activeSelf, 30f));
		return CBook.Inst;
	}

	private static AudioClip Narration(CBook aBook)
	{
		NarrationElement tNarration = aBook.GetCurrentPage().GetComponentInChildren<NarrationElement>();
		Assert.True(EngineLoop.StepUntil(() => tNarration.GetClip() != null));
		return tNarration.GetClip();
	}

	[Fact]
	public void ANarrationClipSavedOnItsFirstPlayIsTakenFromItsFileAfterwards()
	{
		TestScene.LoadedCourse();
		AudioClip tServed = Narration(OpenBook());
		string tSaved = Path.Combine(COptions.Inst.dataPath, "assets", "u1_narracion.wav");
		Assert.True(File.Exists(tSaved));
		// The saved file is cut to half its samples: the clip comes from the file, not from a new download.
		byte[] tWav = File.ReadAllBytes(tSaved);
		int tData = BitConverter.ToInt32(tWav, 40) / 2;
		Array.Resize(ref tWav, 44 + tData);
		BitConverter.GetBytes(tData).CopyTo(tWav, 40);
		File.WriteAllBytes(tSaved, tWav);

		Assert.Equal(tServed.samples / 2, Narration(OpenBook()).samples);
	}

	[Fact]
	public void TheSettingsFilesDataPathHoldsTheDownloadedCourses()
	{
		TestScene.Reset();
		string tSettings = Path.Combine(Application.dataPath, "..", "settings.txt");
		string tData = Path.Combine(TestScene.Folder, "data");
		Directory.CreateDirectory(tData);
		File.WriteAllText(tSettings, "data_path = " + tData + "\n");
		try
		{
			TestScene.LoadedCourse();
			Assert.Equal(tData, COptions.Inst.dataPath);
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(tData, CCourseRetriever.COURSES_FOLDER), "*.json"));
			Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, CCourseRetriever.COURSES_FOLDER)));
		}
		finally
		{
			File.Delete(tSettings);
		}
	}

	// GetImage takes a file saved under the data path before the one that the app ships in Resources.
	[Fact]
	public void AnImageSavedUnderTheDataPathIsTakenBeforeTheOneInResources()
	{
		TestScene.Reset();
		TestScene.StartApp();
		Sprite tSprite = null;
		GlobalValues.GetImage("Default/whiteimage.png", s => tSprite = s);
		Assert.True(EngineLoop.StepUntil(() => tSprite != null));
		Assert.Equal(4, tSprite.texture.width);

		string tSaved = Path.Combine(COptions.Inst.dataPath, GlobalValues.FilePathToLocal("Default/whiteimage.png"));
		Directory.CreateDirectory(Path.GetDirectoryName(tSaved));
		File.WriteAllBytes(tSaved, new Texture2D(8, 8).EncodeToPNG());
		tSprite = null;
		GlobalValues.GetImage("Default/whiteimage.png", s => tSprite = s);
		Assert.True(EngineLoop.StepUntil(() => tSprite != null));
		Assert.Equal(8, tSprite.texture.width);
	}

	// An image that the app ships with its meta is asked for with the meta's ETag: the server answers 304 and the
	// file saved from the first download stays as it is.
	[Fact]
	public void ASecondDownloadAnsweredNotModifiedKeepsTheSavedFile()
	{
		TestScene.LoadedCourse();
		string tSaved = Path.Combine(COptions.Inst.dataPath, GlobalValues.FilePathToLocal("u1_portada.png"));
		string tShipped = Path.Combine(Application.dataPath, "Resources", GlobalValues.FilePathToLocal("u1_portada.png.meta.json"));
		Directory.CreateDirectory(Path.GetDirectoryName(tShipped));
		File.Copy(CConnection.ImageMetaFilePath(tSaved), tShipped);
		try
		{
			DateTime tWritten = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			File.SetLastWriteTimeUtc(tSaved, tWritten);
			bool tDone = false;
			CConnection.Inst.StartCoroutine(CConnection.Inst.ConnectionGetImage("u1_portada.png", s => tDone = true, true));
			Assert.True(EngineLoop.StepUntil(() => tDone));
			Assert.Equal(tWritten, File.GetLastWriteTimeUtc(tSaved));
		}
		finally
		{
			File.Delete(tShipped);
		}
	}
}
