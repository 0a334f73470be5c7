// Stand-in for the app's web API: OAuth2 password/refresh grants, Bearer checks, profiles, groups, curricula, courses and stats.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public class Api
{
	public const string TokenPath = "/oauth2/token";
	public const string Root = "/api/v1/";
	const int MaxStars = 3;
	static readonly string[] Content = { "courses", "grades", "units", "pages", "games", "extra_contents" };

	class Grant
	{
		public string Access;
		public string Refresh;
		public int Profile;
		public DateTime AccessEnd;
		public DateTime RefreshEnd;
	}

	readonly Data _data;
	readonly Dictionary<string, Grant> _byAccess = new Dictionary<string, Grant>();
	readonly Dictionary<string, Grant> _byRefresh = new Dictionary<string, Grant>();

	public Api(Data data)
	{
		_data = data;
	}

	JsonObject Config => _data.Section("config");

	#region OAuth2

	public Resp Token(Req req)
	{
		if (req.Method != "POST")
			return Resp.Error(405, "Method not allowed.");
		string id = req.Field("client_id");
		string secret = req.Field("client_secret");
		bool client = _data.All("clients").Any(c => (string)c["client_id"] == id && (string)c["client_secret"] == secret);
		if (!client)
			return OAuthError(401, "invalid_client", "Client authentication failed.");
		string grant = req.Field("grant_type");
		if (grant == "password")
		{
			string username = req.Field("username");
			string password = req.Field("password");
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
				return OAuthError(400, "invalid_request", "Missing username or password.");
			JsonObject user = _data.All("users").FirstOrDefault(u => string.Equals((string)u["username"], username, StringComparison.OrdinalIgnoreCase));
			if (user == null || !Passwords.Check(password, (string)user["password"]))
				return OAuthError(400, "invalid_grant", "Invalid credentials given.");
			req.User = (string)user["username"];
			return Issue(Data.Id(user));
		}
		if (grant == "refresh_token")
		{
			string refresh = req.Field("refresh_token");
			if (string.IsNullOrEmpty(refresh) || !_byRefresh.TryGetValue(refresh, out Grant old) || old.RefreshEnd < DateTime.UtcNow)
				return OAuthError(400, "invalid_grant", "Invalid refresh token.");
			Revoke(old);
			req.User = (string)_data.Find("users", old.Profile)?["username"];
			return Issue(old.Profile);
		}
		return OAuthError(400, "unsupported_grant_type", "Use grant_type password or refresh_token.");
	}

	static Resp OAuthError(int status, string error, string description)
	{
		return Resp.Json(status, new JsonObject { ["error"] = error, ["error_description"] = description });
	}

	Resp Issue(int profile)
	{
		int seconds = Data.Int(Config["access_token_seconds"]);
		if (seconds <= 0)
			seconds = 3600;
		int refreshSeconds = Data.Int(Config["refresh_token_seconds"]);
		if (refreshSeconds <= 0)
			refreshSeconds = 30 * 24 * 3600;
		var g = new Grant
		{
			Access = Passwords.NewToken(),
			Refresh = Passwords.NewToken(),
			Profile = profile,
			AccessEnd = DateTime.UtcNow.AddSeconds(seconds),
			RefreshEnd = DateTime.UtcNow.AddSeconds(refreshSeconds)
		};
		_byAccess[g.Access] = g;
		_byRefresh[g.Refresh] = g;
		return Resp.Ok(new JsonObject
		{
			["access_token"] = g.Access,
			["token_type"] = "Bearer",
			["expires_in"] = seconds,
			["refresh_token"] = g.Refresh,
			["scope"] = "read write"
		});
	}

	void Revoke(Grant g)
	{
		_byAccess.Remove(g.Access);
		_byRefresh.Remove(g.Refresh);
	}

	JsonObject Authenticate(Req req)
	{
		string token = req.Bearer();
		if (token == null || !_byAccess.TryGetValue(token, out Grant g))
			return null;
		if (g.AccessEnd < DateTime.UtcNow)
		{
			_byAccess.Remove(token);
			return null;
		}
		JsonObject user = _data.Find("users", g.Profile);
		req.User = (string)user?["username"];
		return user;
	}

	#endregion

	public Resp Handle(Req req)
	{
		string rest = req.Path.Substring(Root.Length).Trim('/');
		if (rest.EndsWith(".json"))
			rest = rest.Substring(0, rest.Length - 5);
		string[] seg = rest.Split('/');
		string head = seg[0];
		int id = seg.Length > 1 ? Data.Int(JsonValue.Create(seg[1])) : 0;
		string sub = seg.Length > 2 ? string.Join("/", seg.Skip(2)) : "";
		bool get = req.Method == "GET" || req.Method == "HEAD";
		bool post = req.Method == "POST" || req.Method == "PUT";

		if (head == "client_configuration" && seg.Length == 1 && get)
			return Resp.Ok(Config["client_configuration"]?.DeepClone());

		JsonObject me = Authenticate(req);
		if (me == null)
			return Resp.Error(401, "Authentication credentials were not provided or have expired.");
		int meId = Data.Id(me);

		if (head == "me" && seg.Length == 1 && get)
			return Resp.Ok(Profile(me));
		if (head == "login_stats" && seg.Length == 1)
			return get ? LoginStats(req, meId) : post ? AddLoginStats(req, meId) : Resp.Error(405, "Method not allowed.");
		if (Content.Contains(head) && get)
		{
			if (seg.Length == 1)
				return Resp.Ok(_data.List(head).DeepClone());
			JsonObject item = _data.Find(head, id);
			return seg.Length == 2 && item != null ? Resp.Ok(item.DeepClone()) : Resp.Error(404, "Not found.");
		}
		if (seg.Length < 2)
			return Resp.Error(404, "Not found.");

		switch (head)
		{
			case "profiles":
				return ProfileRoute(req, meId, id, sub, get, post);
			case "groups":
			{
				JsonObject g = _data.Find("groups", id);
				if (g == null)
					return Resp.Error(404, "Not found.");
				if (!InGroup(meId, g) && !ManagesGroup(meId, g))
					return Resp.Error(403, "You do not belong to this group.");
				if (sub == "" && get)
					return Resp.Ok(Group(g));
				if (sub == "students" && get)
					return Resp.Ok(Data.Array(Data.Ints(g["students"]).Select(s => _data.Find("users", s)).Where(u => u != null).Select(u => (JsonNode)Profile(u))));
				if (sub == "select_units" && post)
					return SelectUnits(req, meId, g);
				break;
			}
			case "schools":
			{
				JsonObject s = _data.Find("schools", id);
				if (s == null || seg.Length != 2 || !get)
					return Resp.Error(404, "Not found.");
				var groups = _data.All("groups").Where(g => Data.Int(g["school"]) == id).ToList();
				if (Data.Int(s["administrator"]) != meId && !groups.Any(g => InGroup(meId, g)))
					return Resp.Error(403, "You do not belong to this school.");
				var o = (JsonObject)s.DeepClone();
				o["groups"] = Data.Array(groups.Select(Data.Id));
				return Resp.Ok(o);
			}
			case "curriculas":
			{
				JsonObject c = _data.Find("curriculas", id);
				if (c == null || !get)
					return Resp.Error(404, "Not found.");
				if (sub == "")
					return Resp.Ok(c.DeepClone());
				if (sub == "courses")
					return Resp.Ok(Courses(Data.Ints(c["courses"])));
				break;
			}
		}
		return Resp.Error(404, "Not found.");
	}

	#region Profiles

	Resp ProfileRoute(Req req, int meId, int id, string sub, bool get, bool post)
	{
		JsonObject user = _data.Find("users", id);
		if (user == null)
			return Resp.Error(404, "Not found.");
		if (!CanSee(meId, id))
			return Resp.Error(403, "You cannot see this profile.");
		if (get)
		{
			switch (sub)
			{
				case "":
					return Resp.Ok(Profile(user));
				case "students":
					return Resp.Ok(Data.Array(StudentsOf(id).Select(u => (JsonNode)Profile(u))));
				case "courses_as_student":
					return Resp.Ok(Courses(Data.Ints(user["courses"]).Concat(CurriculaCourses(GroupsWhere(id, "students")))));
				case "courses_as_teacher":
					return Resp.Ok(Courses(CurriculaCourses(GroupsWhere(id, "teachers"))));
				case "unit_game_stats":
					return Resp.Ok(Data.Array(_data.All("game_stats").Where(s => Data.Int(s["profile"]) == id).Select(s => s.DeepClone())));
				case "unit_page_stats":
					return Resp.Ok(Data.Array(_data.All("page_stats").Where(s => Data.Int(s["profile"]) == id).Select(s => s.DeepClone())));
			}
		}
		if (sub == "oauth2_access_token" && (get || post))
		{
			if (!_data.All("groups").Any(g => Data.Ints(g["students"]).Contains(id) && ManagesGroup(meId, g)))
				return Resp.Error(403, "Only a teacher or administrator of the student's group can sign in for the student.");
			return Issue(id);
		}
		if (post && (sub == "unit_game_stats/update_score" || sub == "unit_page_stats/add_time"))
		{
			if (meId != id || (req.Field("profile") != null && req.Field("profile") != id.ToString()))
				return Resp.Error(403, "Stats can only be posted by their own profile.");
			return sub.StartsWith("unit_game_stats") ? UpdateScore(req, id) : AddPageTime(req, id);
		}
		return Resp.Error(404, "Not found.");
	}

	JsonObject Profile(JsonObject user)
	{
		int id = Data.Id(user);
		int[] asStudent = GroupsWhere(id, "students").Select(Data.Id).ToArray();
		int[] asTeacher = GroupsWhere(id, "teachers").Select(Data.Id).ToArray();
		JsonObject school = _data.All("schools").FirstOrDefault(s => Data.Int(s["administrator"]) == id);
		var adminGroups = school == null ? new List<JsonObject>() : _data.All("groups").Where(g => Data.Int(g["school"]) == Data.Id(school)).ToList();
		int[] courses = Data.Ints(user["courses"]).Concat(CurriculaCourses(GroupsWhere(id, "students"))).Concat(CurriculaCourses(GroupsWhere(id, "teachers"))).Distinct().ToArray();
		var curriculaUnits = new HashSet<int>(UnitsOf(CurriculaCourses(GroupsWhere(id, "students"))));
		var stats = _data.All("game_stats").Where(s => Data.Int(s["profile"]) == id).ToList();
		var curriculaStats = stats.Where(s => curriculaUnits.Contains(Data.Int(s["unit"]))).ToList();
		return new JsonObject
		{
			["id"] = id,
			["username"] = (string)user["username"],
			["email"] = (string)user["email"],
			["first_name"] = (string)user["first_name"],
			["last_name"] = (string)user["last_name"],
			["is_teacher"] = user["is_teacher"]?.GetValue<bool>() ?? false,
			["groups_as_student"] = Data.Array(asStudent),
			["groups_as_teacher"] = Data.Array(asTeacher),
			["courses"] = Data.Array(courses),
			["total_stars"] = MaxStars * GamesIn(UnitsOf(courses)),
			["total_curricula_stars"] = MaxStars * GamesIn(curriculaUnits),
			["earned_stars"] = stats.Sum(s => Data.Int(s["stars"])),
			["curricula_earned_stars"] = curriculaStats.Sum(s => Data.Int(s["stars"])),
			["curricula_activities_played"] = curriculaStats.Count,
			["activities_played"] = stats.Count,
			["administrator_of"] = school == null ? null : new JsonObject { ["id"] = Data.Id(school), ["title"] = (string)school["title"] },
			["groups_as_administrator"] = Data.Array(adminGroups.Select(Data.Id)),
			["administratorGroupsData"] = school == null ? null : Data.Array(adminGroups.Select(g => (JsonNode)Group(g))),
			["has_license"] = false,
			["client_configuration"] = Config["client_configuration"]?.DeepClone()
		};
	}

	IEnumerable<JsonObject> StudentsOf(int id)
	{
		return _data.All("groups").Where(g => ManagesGroup(id, g))
			.SelectMany(g => Data.Ints(g["students"])).Distinct()
			.Select(s => _data.Find("users", s)).Where(u => u != null);
	}

	#endregion

	#region Groups and access

	IEnumerable<JsonObject> GroupsWhere(int profile, string role) => _data.All("groups").Where(g => Data.Ints(g[role]).Contains(profile));

	bool InGroup(int profile, JsonObject g) => Data.Ints(g["students"]).Contains(profile) || Data.Ints(g["teachers"]).Contains(profile);

	bool ManagesGroup(int profile, JsonObject g)
	{
		JsonObject school = _data.Find("schools", Data.Int(g["school"]));
		return Data.Ints(g["teachers"]).Contains(profile) || (school != null && Data.Int(school["administrator"]) == profile);
	}

	bool CanSee(int viewer, int profile)
	{
		return viewer == profile || _data.All("groups").Any(g => InGroup(profile, g) && ManagesGroup(viewer, g));
	}

	JsonObject Group(JsonObject g)
	{
		var o = (JsonObject)g.DeepClone();
		o["grade"] = _data.Find("grades", Data.Int(g["grade"]))?.DeepClone();
		o["curricula"] = _data.Find("curriculas", Data.Int(g["curricula"]))?.DeepClone();
		if (o["selected_units"] == null)
			o["selected_units"] = new JsonArray();
		return o;
	}

	Resp SelectUnits(Req req, int meId, JsonObject g)
	{
		if (!ManagesGroup(meId, g))
			return Resp.Error(403, "Only the group's teacher or school administrator can select its units.");
		JsonNode list = (req.Body as JsonObject)?["units"] ?? (req.Body as JsonObject)?["selected_units"] ?? (req.Body as JsonArray);
		int[] units;
		if (list is JsonArray)
			units = Data.Ints(list);
		else
		{
			string text = req.Field("units") ?? req.Field("selected_units");
			if (text == null)
				return Resp.Error(400, "units is required.");
			units = text.Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => int.TryParse(s, out int v) ? v : -1).ToArray();
		}
		if (units.Any(u => _data.Find("units", u) == null))
			return Resp.Error(400, "Unknown unit.");
		g["selected_units"] = Data.Array(units.Distinct());
		return Resp.Ok(Group(g));
	}

	#endregion

	#region Courses

	IEnumerable<int> CurriculaCourses(IEnumerable<JsonObject> groups)
	{
		return groups.Select(g => _data.Find("curriculas", Data.Int(g["curricula"]))).Where(c => c != null).SelectMany(c => Data.Ints(c["courses"]));
	}

	JsonArray Courses(IEnumerable<int> ids)
	{
		return Data.Array(ids.Distinct().Select(i => _data.Find("courses", i)).Where(c => c != null).Select(c => c.DeepClone()));
	}

	IEnumerable<int> UnitsOf(IEnumerable<int> courses)
	{
		return courses.Distinct().Select(i => _data.Find("courses", i)).Where(c => c != null).SelectMany(c => Data.Ints(c["units"])).Distinct();
	}

	int GamesIn(IEnumerable<int> units) => units.Sum(u => Data.Ints(_data.Find("units", u)?["games"]).Length);

	#endregion

	#region Stats

	bool ReadInts(Req req, out Dictionary<string, int> values, params string[] names)
	{
		values = new Dictionary<string, int>();
		foreach (string name in names)
		{
			if (!int.TryParse(req.Field(name), out int v) || v < 0)
				return false;
			values[name] = v;
		}
		return true;
	}

	Resp UpdateScore(Req req, int profile)
	{
		if (!ReadInts(req, out var v, "unit", "game", "stars", "score"))
			return Resp.Error(400, "unit, game, stars and score must be whole numbers.");
		if (!Data.Ints(_data.Find("units", v["unit"])?["games"]).Contains(v["game"]))
			return Resp.Error(400, "That game is not in that unit.");
		int.TryParse(req.Field("time_spent"), out int time);
		JsonObject s = _data.All("game_stats").FirstOrDefault(o => Data.Int(o["profile"]) == profile && Data.Int(o["unit"]) == v["unit"] && Data.Int(o["game"]) == v["game"]);
		if (s == null)
		{
			s = new JsonObject { ["id"] = _data.NextId("game_stats"), ["profile"] = profile, ["unit"] = v["unit"], ["game"] = v["game"], ["stars"] = 0, ["score"] = 0, ["time_spent"] = 0 };
			_data.List("game_stats").Add(s);
		}
		s["stars"] = Math.Max(Data.Int(s["stars"]), Math.Min(v["stars"], MaxStars));
		s["score"] = Math.Max(Data.Int(s["score"]), v["score"]);
		s["time_spent"] = Data.Int(s["time_spent"]) + Math.Max(time, 0);
		s["date"] = DateTime.UtcNow.ToString("o");
		return Resp.Ok(s.DeepClone());
	}

	Resp AddPageTime(Req req, int profile)
	{
		if (!ReadInts(req, out var v, "unit", "page", "time_spent"))
			return Resp.Error(400, "unit, page and time_spent must be whole numbers.");
		if (!Data.Ints(_data.Find("units", v["unit"])?["pages"]).Contains(v["page"]))
			return Resp.Error(400, "That page is not in that unit.");
		JsonObject s = _data.All("page_stats").FirstOrDefault(o => Data.Int(o["profile"]) == profile && Data.Int(o["unit"]) == v["unit"] && Data.Int(o["page"]) == v["page"]);
		if (s == null)
		{
			s = new JsonObject { ["id"] = _data.NextId("page_stats"), ["profile"] = profile, ["unit"] = v["unit"], ["page"] = v["page"], ["time_spent"] = 0, ["visits"] = 0 };
			_data.List("page_stats").Add(s);
		}
		s["time_spent"] = Data.Int(s["time_spent"]) + v["time_spent"];
		s["visits"] = Data.Int(s["visits"]) + 1;
		s["extra"] = req.Field("extra") ?? "";
		s["date"] = DateTime.UtcNow.ToString("o");
		return Resp.Ok(s.DeepClone());
	}

	Resp AddLoginStats(Req req, int meId)
	{
		int[] profiles;
		if (req.Body is JsonArray arr)
			profiles = Data.Ints(arr);
		else if ((req.Body as JsonObject)?["profiles"] is JsonArray list)
			profiles = Data.Ints(list);
		else
		{
			string text = req.Field("profile") ?? req.Field("profiles");
			if (text == null)
				return Resp.Error(400, "profile is required.");
			profiles = text.Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => int.TryParse(s, out int p) ? p : -1).ToArray();
		}
		if (profiles.Length == 0 || profiles.Any(p => _data.Find("users", p) == null))
			return Resp.Error(400, "Unknown profile.");
		if (profiles.Any(p => !CanSee(meId, p)))
			return Resp.Error(403, "You cannot log in for that profile.");
		var created = new JsonArray();
		foreach (int p in profiles)
		{
			var s = new JsonObject { ["id"] = _data.NextId("login_stats"), ["profile"] = p, ["date"] = DateTime.UtcNow.ToString("o") };
			_data.List("login_stats").Add(s);
			created.Add(s.DeepClone());
		}
		return Resp.Json(201, created);
	}

	Resp LoginStats(Req req, int meId)
	{
		int.TryParse(req.Raw.QueryString["profile"], out int only);
		return Resp.Ok(Data.Array(_data.All("login_stats")
			.Where(s => CanSee(meId, Data.Int(s["profile"])) && (only == 0 || Data.Int(s["profile"]) == only))
			.Select(s => s.DeepClone())));
	}

	#endregion
}
