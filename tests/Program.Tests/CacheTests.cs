using System;
using System.IO;
using System.Linq;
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

		// A thumbnail of a served image that is not saved yet comes once the image is downloaded.
		Sprite tThumb = null;
		GlobalValues.GetImage("u1_portada.png", s => tThumb = s, true);
		Assert.True(EngineLoop.StepUntil(() => tThumb != null));
		Assert.True(File.Exists(Path.Combine(COptions.Inst.dataPath, GlobalValues.FilePathToLocal("u1_portada.png"))));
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
			// The course's images, all saved, end their download once.
			foreach (string i in CCourseRetriever.GetAllImages(GlobalValues.currentCourse).Select(GlobalValues.FilePathToLocal))
			{
				if (!File.Exists(Path.Combine(COptions.Inst.dataPath, i))) File.WriteAllBytes(Path.Combine(COptions.Inst.dataPath, i), new Texture2D(4, 4).EncodeToPNG());
			}
			int tEnded = 0;
			GlobalValues.DownloadCoursesImages(new[] { GlobalValues.currentCourse }, t => { }, null, () => tEnded++);
			EngineLoop.StepUntil(() => false, 1f);
			Assert.Equal(1, tEnded);
		}
		finally
		{
			File.Delete(tShipped);
		}
	}

	// Two addresses whose paths end in the same file name keep their textures apart in the cache.
	[Fact]
	public void TexturesOfTwoAddressesEndingInTheSameFileNameAreCachedApart()
	{
		TestScene.Reset();
		TestScene.StartApp();
		string[] tUrls = new string[2];
		for (int i = 0; i < tUrls.Length; i++)
		{
			string tFile = Path.Combine(TestScene.Folder, "site" + i, "image.png");
			Directory.CreateDirectory(Path.GetDirectoryName(tFile));
			File.WriteAllBytes(tFile, new Texture2D(4 * (i + 1), 4).EncodeToPNG());
			tUrls[i] = new Uri(tFile).AbsoluteUri;
			Texture2D tServed = null;
			CacheManager.LoadTexture(tUrls[i], t => tServed = t);
			Assert.True(EngineLoop.StepUntil(() => tServed != null));
			File.Delete(tFile);
		}
		int[] tWidths = new int[2];
		for (int i = 0; i < tUrls.Length; i++)
		{
			CacheManager.LoadTexture(tUrls[i], t => tWidths[i] = t.width);
		}
		Assert.Equal(new[] { 4, 8 }, tWidths);
	}

	// Courses that the app ships under Resources/courses are listed with the downloaded ones; a downloaded course
	// takes the place of a shipped one of the same id.
	[Fact]
	public void CoursesShippedInResourcesAreListedAndADownloadedOneTakesThePlaceOfItsId()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		string tDownloaded = Path.Combine(COptions.Inst.dataPath, CCourseRetriever.COURSES_FOLDER, tCourse.id.ToString());
		string tShipped = Path.Combine(Application.dataPath, "Resources", CCourseRetriever.COURSES_FOLDER);
		Directory.CreateDirectory(tShipped);
		try
		{
			foreach (int tId in new[] { tCourse.id, tCourse.id + 1 })
			{
				CCourse tOld = JsonUtility.FromJson<CCourse>(File.ReadAllText(tDownloaded + ".json"));
				tOld.id = tId;
				tOld.title = "Curso incluido " + tId;
				File.WriteAllText(Path.Combine(tShipped, tId + ".json"), JsonUtility.ToJson(tOld));
				File.Copy(tDownloaded + ".meta.json", Path.Combine(tShipped, tId + ".meta.json"));
			}
			CCourse[] tLocal = CCourseRetriever.GetLocalCourses();
			Assert.Equal(new[] { tCourse.title, "Curso incluido " + (tCourse.id + 1) }, tLocal.OrderBy(c => c.id).Select(c => c.title));
		}
		finally
		{
			Directory.Delete(tShipped, true);
		}
	}
}
