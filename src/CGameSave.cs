/*
 * Keeps each profile's game progress in a singleton that loads on first use and is stored through
 * CSaveLoad under the name "game". Progress is keyed by profile id (0 when CConnection.UserProfile
 * is null), then by unit, then by game, and each entry holds the best stars and score.
 * SetGameStars raises the stored values, queues improved unit/game pairs for upload and saves.
 * UploadPendingGames later sends the current profile's queue and drops the entries whose upload
 * callback reports false. SyncScore pulls server stats and merges them through SetGameStars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class CGameSave
{
	private const string FILENAME = "game";

	private static CGameSave _inst;

	private const string ID = "id";

	private const string PROFILE = "profile";

	private const string UNIT = "unit";

	private const string GAME = "game";

	private const string TIME_SPENT = "time_spent";

	private const string SCORE = "score";

	private const string STARS = "stars";

	public int profileId;

	/// <summary>
	/// The first read of Inst loads from disk, so it does file I/O.
	/// </summary>
	public static CGameSave Inst
	{
		get
		{
			if (CGameSave._inst == null)
			{
				CGameSave.Load();
			}
			return CGameSave._inst;
		}
	}

	/// <summary>
	/// A fresh instance replaces the current one before loading, so unsaved in-memory changes are
	/// discarded. A loaded file without saves gets an empty dictionary, so later lookups need no
	/// null check.
	/// </summary>
	public static void Load()
	{
		CGameSave._inst = new CGameSave();
		CGameSave.currentFileName = FILENAME;
		CSaveLoad.Load<CGameSave>(ref CGameSave._inst, CGameSave.currentFileName);
		if (CGameSave._inst.saves == null)
		{
			CGameSave._inst.saves = new Dictionary<int, CGameSave.ProfileSaveGame>();
		}
	}

	public static void Save()
	{
		if (CGameSave._inst != null)
		{
			CSaveLoad.Save<CGameSave>(CGameSave._inst, CGameSave.currentFileName);
		}
	}

	/// <summary>
	/// Writes the current state and then reloads it into a new instance; it does not clear
	/// progress.
	/// </summary>
	public static void Reset()
	{
		CGameSave.Save();
		CGameSave.Load();
	}

	public Dictionary<int, CGameSave.ProfileSaveGame> saves = new Dictionary<int, CGameSave.ProfileSaveGame>();

	/// <summary>
	/// Creates an empty entry for a missing or null key, so the result is never null and even a
	/// read adds the profile to saves.
	/// </summary>
	private CGameSave.ProfileSaveGame dataForCurrentProfile()
	{
		int key = 0;
		if (CConnection.UserProfile != null)
		{
			key = CConnection.UserProfile.id;
		}
		if (!this.saves.ContainsKey(key) || this.saves[key] == null)
		{
			this.saves[key] = new CGameSave.ProfileSaveGame();
		}
		return this.saves[key];
	}

	public TTData ttData
	{
		get
		{
			return this.dataForCurrentProfile().ttData;
		}
	}

	/// <summary>
	/// A null games map is rebuilt through SetGameStars(0,0,0,0), which through GetData leaves a
	/// zero-star unit 0/game 0 entry. Zero values never count as an improvement, so nothing is
	/// queued or saved. Example: unit 1 games with 2 and 3 stars plus unit 2 with 1 star give 6.
	/// </summary>
	public int TotalScore()
	{
		CGameSave.ProfileSaveGame profileSaveGame = this.dataForCurrentProfile();
		if (profileSaveGame.games == null)
		{
			this.SetGameStars(0, 0, 0, 0);
		}
		return profileSaveGame.games.Values.Sum((Dictionary<int, CGameSave.GameData> unit) => unit.Values.Sum((CGameSave.GameData g) => g.stars));
	}

	/// <summary>
	/// A missing unit is handled the same way: the zero-star call creates that unit with game 0, so
	/// the indexer below cannot throw.
	/// </summary>
	public int UnitScore(int unit)
	{
		CGameSave.ProfileSaveGame profileSaveGame = this.dataForCurrentProfile();
		if (profileSaveGame.games == null || !profileSaveGame.games.ContainsKey(unit))
		{
			this.SetGameStars(unit, 0, 0, 0);
		}
		return profileSaveGame.games[unit].Values.Sum((CGameSave.GameData g) => g.stars);
	}

	public int GameScore(int unit, int game)
	{
		return this.dataForCurrentProfile().GetData(unit, game).stars;
	}

	/// <summary>
	/// Get-or-create: a missing key or a null value is replaced by new TValue(), so the returned
	/// value is never null.
	/// </summary>
	public static TValue initDictFor<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key) where TValue : new()
	{
		if (!dict.ContainsKey(key) || dict[key] == null)
		{
			dict[key] = new TValue();
		}
		return dict[key];
	}

	/// <summary>
	/// Stars and score are kept as independent maxima. Example: stored 2 stars and 100 score,
	/// called with 3 and 80, gives 3 and 100 and counts as improved, while 2 and 100 again changes
	/// nothing. Only an improvement queues the pair and writes the save file.
	/// </summary>
	public void SetGameStars(int unit, int game, int stars, int score)
	{
		CGameSave.ProfileSaveGame profileSaveGame = this.dataForCurrentProfile();
		Dictionary<int, Dictionary<int, CGameSave.GameData>> games = profileSaveGame.games;
		CGameSave.GameData data = profileSaveGame.GetData(unit, game);
		bool improved = false;
		if (stars > data.stars)
		{
			improved = true;
			data.stars = stars;
		}
		if (score > data.score)
		{
			improved = true;
			data.score = score;
		}
		if (improved)
		{
			// There is no duplicate check, so repeated improvements add repeated entries, which
			// one upload callback removes together.
			profileSaveGame.pendingGameStatsSend.Add(new CGameSave.UnitGame
			{
				Game = game,
				Unit = unit
			});
			this.dataForCurrentProfile().GetData(unit, game);
			CGameSave.Save();
		}
	}

	/// <summary>
	/// Reads the logged-in profile's id without a guard, so UserProfile must be set; time spent is
	/// always sent as "0".
	/// </summary>
	public static void UploadGameScore(int unit, int game, int stars, int score, Action<bool> onDone)
	{
		Dictionary<string, string> postData = new Dictionary<string, string>
		{
			{
				PROFILE,
				CConnection.UserProfile.id.ToString()
			},
			{
				UNIT,
				unit.ToString()
			},
			{
				GAME,
				game.ToString()
			},
			{
				STARS,
				stars.ToString()
			},
			{
				SCORE,
				score.ToString()
			},
			{
				TIME_SPENT,
				"0"
			}
		};
		SaveData.UploadDataRec(CConnection.UpdateScoreUrl(CConnection.UserProfile.id), postData, onDone);
	}

	/// <summary>
	/// For each queued pair of the current profile it sends the latest stored stars and score, not
	/// the values at queue time.
	/// </summary>
	public void UploadPendingGames()
	{
		foreach (KeyValuePair<int, CGameSave.ProfileSaveGame> keyValuePair in this.saves)
		{
			if (keyValuePair.Key == CConnection.UserProfile.id)
			{
				CGameSave.ProfileSaveGame save = keyValuePair.Value;
				new List<CGameSave.UnitGame>().AddRange(save.pendingGameStatsSend);
				foreach (CGameSave.UnitGame pendingStat in save.pendingGameStatsSend)
				{
					CGameSave.UnitGame statReference = pendingStat;
					CGameSave.GameData data = save.GetData(pendingStat.Unit, pendingStat.Game);
					// Each callback captures its own copy of the pair. A true result leaves it
					// queued for a later attempt; any other result removes every queued entry with
					// the same unit and game.
					CGameSave.UploadGameScore(pendingStat.Unit, pendingStat.Game, data.stars, data.score, delegate(bool error)
					{
						if (error)
						{
							return;
						}
						save.pendingGameStatsSend.RemoveAll((CGameSave.UnitGame stat) => statReference.Unit == stat.Unit && stat.Game == statReference.Game);
					});
				}
			}
		}
	}

	/// <summary>
	/// Failed requests and non-array replies change nothing. Array items need a numeric unit and
	/// game, and a missing or non-numeric stars or score counts as 0. Merging goes through
	/// SetGameStars, so server values only ever raise local ones, and each raise is queued for
	/// upload again.
	/// </summary>
	public void SyncScore()
	{
		Dictionary<int, Dictionary<int, CGameSave.GameData>> games = this.dataForCurrentProfile().games;
		CConnection.Inst.Get(CConnection.GameStatsUrl(CConnection.UserProfile.id), delegate(UnityWebRequest aRequest)
		{
			if (aRequest.isHttpError || aRequest.isNetworkError)
			{
				return;
			}
			SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(aRequest.downloadHandler.text);
			if (json.IsArray)
			{
				foreach (SimpleJSON.JSONNode aNode in json.AsArray)
				{
					SimpleJSON.JSONNode unitNode = aNode[UNIT];
					SimpleJSON.JSONNode gameNode = aNode[GAME];
					if (unitNode != null && unitNode.IsNumber && gameNode != null && gameNode.IsNumber)
					{
						SimpleJSON.JSONNode starsNode = aNode[STARS];
						int stars = 0;
						if (starsNode != null && starsNode.IsNumber)
						{
							stars = starsNode.AsInt;
						}
						SimpleJSON.JSONNode scoreNode = aNode[SCORE];
						int score = 0;
						if (scoreNode != null && scoreNode.IsNumber)
						{
							score = scoreNode.AsInt;
						}
						this.SetGameStars(unitNode.AsInt, gameNode.AsInt, stars, score);
					}
				}
				CGameSave.Save();
			}
		});
	}

	/// <summary>
	/// Set by Load; Save writes to whichever name the last Load used.
	/// </summary>
	private static string currentFileName = "";

	[Serializable]
	public class ProfileSaveGame
	{
		/// <summary>
		/// Builds any missing level (games map, unit map, game entry) on the way, so it never
		/// returns null and a mere read inserts a zero entry.
		/// </summary>
		public CGameSave.GameData GetData(int unit, int game)
		{
			return CGameSave.initDictFor<int, CGameSave.GameData>(CGameSave.initDictFor<int, Dictionary<int, CGameSave.GameData>>(this.games ??= new Dictionary<int, Dictionary<int, CGameSave.GameData>>(), unit), game);
		}

		public Dictionary<int, Dictionary<int, CGameSave.GameData>> games = new Dictionary<int, Dictionary<int, CGameSave.GameData>>();

		public TTData ttData = new TTData();

		public List<CGameSave.UnitGame> pendingGameStatsSend = new List<CGameSave.UnitGame>();
	}

	[Serializable]
	public class GameData
	{
		public int stars;

		public int score;
	}

	[Serializable]
	public struct UnitGame
	{
		public int Unit;

		public int Game;
	}
}
