/*
 * Drives the app end to end through stored sessions, saved files and course downloads. Most tests
 * set up state, restart with TestScene.Reset(aKeepFiles: true) and TestScene.StartApp, then step
 * the engine loop until the expected outcome appears or StepUntil gives up. Api reads and writes
 * the server's records directly, so a test can compare what the app sent with what the server
 * holds. The tests share static state such as CConnection.Inst, SaveData.Inst and CGameSave.Inst.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SessionTests
{
	// What the server replacement holds, read (or posted) as the user of aToken.
	internal static JToken Api(string aPath, string aToken, Dictionary<string, string> aForm = null)
	{
		// Each call builds and disposes its own client, so no header carries over between users.
		using (HttpClient tClient = new HttpClient())
		{
			// The bearer token makes the server answer as that user.
			tClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", aToken);
			string tUrl = "http://127.0.0.1:" + TestScene.Port + "/api/v1/" + aPath;
			// Without a form the body comes from a GET, which throws on an error status; with a
			// form it is POSTed URL-encoded and whatever body comes back is parsed.
			return JToken.Parse(aForm == null ? tClient.GetStringAsync(tUrl).Result : tClient.PostAsync(tUrl, new FormUrlEncodedContent(aForm)).Result.Content.ReadAsStringAsync().Result);
		}
	}

	[Fact]
	public void SavedSessionSendsStatsAndScoresDownloadsCoursesThenOpensTheMainMenu()
	{
		TestScene.SaveSession("alumno.b", "alumnob123");
		// SaveSession leaves the token and profile set on CConnection, so they can be read
		// straight away.
		string tToken = CConnection.Token.access_token;
		string tStats = "profiles/" + CConnection.UserProfile.id + "/unit_game_stats/";
		// A game played offline waits to be sent; another was played on another device.
		CGameSave.Inst.SetGameStars(1, 1, 2, 40);
		// Unit 1, game 2 gets 3 stars on the server only, so after the restart GameScore(1, 2)
		// reaching 3 shows the remote score was downloaded.
		Api(tStats + "update_score/", tToken, new Dictionary<string, string> { { "unit", "1" }, { "game", "2" }, { "stars", "3" }, { "score", "90" } });
		string tLoginStats = "login_stats/?profile=" + CConnection.UserProfile.id;
		// The login count before the restart, so that the start must add exactly one.
		int tLogins = Api(tLoginStats, tToken).Count();

		// Keeping files keeps the stored session and the local game save for the next start.
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		IntVariable tDifficulty = Object.FindObjectOfType<BokiflixLogin>().gradeDifficulty;
		Image tBar = Object.FindObjectOfType<UILoaderComponents>().progressBar;
		// Each step adds the bar's fill amount, so a bar that only showed 0 and then 1 fails the
		// check below.
		HashSet<float> tProgress = new HashSet<float>();
		Assert.True(EngineLoop.StepUntil(() =>
		{
			tProgress.Add(tBar.fillAmount);
			// The loop ends once the home scene is loaded, or after 30 seconds.
			return SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid();
		}, 30f));
		Assert.Contains(tProgress, p => p > 0f && p < 1f);
		Assert.Equal(3, tDifficulty.Value);
		CCourse tCourse = CCourseRetriever.GetLocalCourses()[0];
		Assert.Equal("Lenguaje 3° Básico", tCourse.title);
		Assert.NotEmpty(tCourse.units[0].pages);

		// The upload, the login record and the score download are polled together, with one server
		// read per step.
		Assert.True(EngineLoop.StepUntil(() => CGameSave.Inst.GameScore(1, 2) == 3 && Api(tLoginStats, tToken).Count() == tLogins + 1
			&& Api(tStats, tToken).Any(s => (int)s["unit"] == 1 && (int)s["game"] == 1 && (int)s["stars"] >= 2)));
	}

	[Fact]
	public void ExpiredSessionIsRefreshedThenRefusedWithoutLicence()
	{
		// The session is stored as expired, so the start must try to refresh it; this user ends up
		// refused.
		TestScene.SaveSession("alumno", "alumno123", aExpired: true);
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		// Refusal shows as the login form, with no login remembered and no home scene.
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("LoginForm") != null));
		Assert.False(CConnection.SometimeLoggedIn);
		Assert.False(SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid());
	}

	[Fact]
	public void SaveDataAndGameSaveAreKeptAcrossARestart()
	{
		TestScene.LoadedCourse();
		SaveData.PageData tPage = new SaveData.PageData { seenOnce = true, timeSpent = 12.5f };
		tPage.setVocabularyData(4, new SaveData.VocabularyData { id = 4, positions = { new Vector2(1f, 2f) }, drops = { 3 } });
		SaveData.Inst.SetData(1, 2, tPage);
		// Stored with a null vocabulary list, for the check after the restart.
		SaveData.Inst.SetData(1, 3, new SaveData.PageData { vocabulary = null });
		SaveData.Inst.nightMode = true;
		SaveData.Save();
		// The deck change gets no explicit save call, yet it is expected to survive the restart.
		CGameSave.Inst.ttData.Deck[0] = 7;
		CGameSave.Inst.SetGameStars(1, 3, 3, 70);

		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		SaveData.PageData tKept = SaveData.Inst.GetData(1, 2);
		Assert.True(tKept.seenOnce && SaveData.Inst.nightMode);
		Assert.Equal(12.5f, tKept.timeSpent);
		Assert.Equal(new Vector2(1f, 2f), (Vector2)tKept.vocabularyDataForId(4).positions[0]);
		Assert.Equal(3, tKept.vocabularyDataForId(4).drops[0]);
		Assert.Equal(7, CGameSave.Inst.ttData.Deck[0]);
		Assert.Equal(3, CGameSave.Inst.GameScore(1, 3));
		// A page kept without its vocabulary list takes one, and games kept as null count no stars.
		SaveData.Inst.GetData(1, 3).setVocabularyData(5, new SaveData.VocabularyData { id = 5 });
		Assert.Equal(5, SaveData.Inst.GetData(1, 3).vocabularyDataForId(5).id);
		// With the current profile's games set to null, TotalScore counts nothing and returns 0.
		CGameSave.Inst.saves[CConnection.UserProfile.id].games = null;
		Assert.Equal(0, CGameSave.Inst.TotalScore());
	}

	// Each part of a course reads its own fields; an answer with an error status fails its download, and a
	// teacher whose two course lists are one address gets them once.
	[Fact]
	public void CourseDataIsReadIntoItsPartsAndErrorStatusesFailTheirDownloads()
	{
		TestScene.SaveSession("profesora", "profe123");
		// The type field picks the content type: dialogue gives Dialogue, curiosity gives
		// TextPopup.
		CCourse.ExtraContent tDialogue = new CCourse.ExtraContent(CConnection.Inst);
		tDialogue.ApplyData(SimpleJSON.JSON.Parse("{\"type\": \"dialogue\", \"lines\": [{\"line\": \"Hola\"}]}"));
		CCourse.ExtraContent tPopup = new CCourse.ExtraContent(CConnection.Inst);
		tPopup.ApplyData(SimpleJSON.JSON.Parse("{\"type\": \"curiosity\", \"text\": \"Dato\"}"));
		Assert.Equal(CCourse.ExtraContent.ContentType.Dialogue, tDialogue.contentType);
		Assert.Equal(CCourse.ExtraContent.ContentType.TextPopup, tPopup.contentType);
		CCourse.Game tGame = new CCourse.Game(CConnection.Inst);
		tGame.ApplyData(SimpleJSON.JSON.Parse("{\"items\": [{\"position\": {\"x\": 3, \"y\": 4}}]}"));
		Assert.Equal(new Vector2(3f, 4f), tGame.items[0].position);
		CCourse.Unit tUnit = new CCourse.Unit(CConnection.Inst);
		// A unit with only an id counts as loaded and not failed.
		tUnit.ApplyData(SimpleJSON.JSON.Parse("{\"id\": 9}"));
		Assert.True(tUnit.Loaded);
		Assert.False(tUnit.Failed());

		CCourse.Page tPage = new CCourse.Page(CConnection.Inst);
		// No page 999 exists, so the answer carries an error status and the page is marked failed.
		CConnection.Inst.Get(CConnection.Inst.PageUrl(999), r => tPage.ApplyData(r));
		CCourse tMissing = new CCourse(CConnection.Inst) { id = 999 };
		tMissing.ReDownload();
		CCourse tCourse = null;
		bool tAnswered = false;
		CCourseRetriever.Inst.GetCourse(999, c => { tCourse = c; tAnswered = true; });
		// Setting the private static teacher directory to the student one makes both course lists
		// the same address.
		typeof(CConnection).GetField("_coursesAsTeacherDir", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, CConnection.CoursesAsStudentDir);
		bool tListed = false;
		CCourseRetriever.Inst.GetAssignedCourses(() => tListed = true, null, null);
		// All four answers are polled together; the missing course is answered with null.
		Assert.True(EngineLoop.StepUntil(() => tPage.failed && tMissing.failed && tAnswered && tListed));
		Assert.Null(tCourse);
	}
}
