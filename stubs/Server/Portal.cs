// Stand-in for the school portal that TorbevanConnection calls: user authentication, a client-credentials token, user information.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public class Portal
{
	const int TokenSeconds = 3600;
	static readonly TimeSpan SignInWindow = TimeSpan.FromMinutes(10);

	readonly Data _data;
	readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
	readonly Dictionary<string, DateTime> _signedIn = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

	public Portal(Data data)
	{
		_data = data;
	}

	JsonObject Section => _data.Section("portal");

	IEnumerable<JsonObject> Users => Section["users"] is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

	public static string EncodePass(string pass) => Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes(pass)));

	static string Md5Hex(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

	public Resp Handle(Req req)
	{
		string path = req.Path.Substring("/portal".Length).TrimEnd('/');
		if (path == "/users/authentication" && req.Method == "GET")
			return Authenticate(req);
		if (path == "/oauth/token" && req.Method == "POST")
			return Token(req);
		if (path == "/api/user" && req.Method == "GET")
			return UserInfo(req);
		return Resp.Error(404, "Not found.");
	}

	static Resp Answer(int code, int status) => Resp.Ok(new JsonObject { ["code"] = code, ["message"] = new JsonObject { ["status"] = status } });

	// Headers: user, pass = base64(md5(password)), hash = md5hex(yyyyMMdd + user) for the caller's date.
	Resp Authenticate(Req req)
	{
		string user = req.Header("user");
		string pass = req.Header("pass");
		string hash = req.Header("hash");
		if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass) || string.IsNullOrEmpty(hash))
			return Answer(400, 0);
		bool dateOk = new[] { -1, 0, 1 }.Any(d => Md5Hex(DateTime.Today.AddDays(d).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + user) == hash.ToLowerInvariant());
		if (!dateOk)
			return Answer(403, 0);
		JsonObject u = Users.FirstOrDefault(x => string.Equals((string)x["user"], user, StringComparison.OrdinalIgnoreCase));
		req.User = user;
		if (u == null || !Passwords.Check(pass, (string)u["password"]))
			return Answer(401, 0);
		if (u["active"]?.GetValue<bool>() == false)
			return Answer(200, 0);
		_signedIn[user] = DateTime.UtcNow;
		return Answer(200, 1);
	}

	Resp Token(Req req)
	{
		string id = req.Field("client_id");
		string secret = req.Field("client_secret");
		if (req.Field("grant_type") != "client_credentials")
			return Resp.Json(400, new JsonObject { ["error"] = "unsupported_grant_type" });
		if (id != (string)Section["client_id"] || secret != (string)Section["client_secret"])
			return Resp.Json(401, new JsonObject { ["error"] = "invalid_client" });
		string token = Passwords.NewToken();
		_tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
		return Resp.Ok(new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = TokenSeconds, ["access_token"] = token });
	}

	// Teachers (rol_id 300) get "groups" as an array; students get it as an object keyed "0", last in the message, as the app expects.
	Resp UserInfo(Req req)
	{
		string token = req.Bearer();
		if (token == null || !_tokens.TryGetValue(token, out DateTime end) || end < DateTime.UtcNow)
			return Resp.Json(401, new JsonObject { ["code"] = 401, ["message"] = "Unauthenticated." });
		string user = req.Header("user");
		req.User = user;
		JsonObject u = Users.FirstOrDefault(x => string.Equals((string)x["user"], user, StringComparison.OrdinalIgnoreCase));
		if (u == null || !_signedIn.TryGetValue(user, out DateTime at) || DateTime.UtcNow - at > SignInWindow)
			return Resp.Ok(new JsonObject { ["code"] = 404, ["message"] = null });
		var m = new JsonObject();
		foreach (string key in new[] { "id", "personal_id", "first_name", "last_name", "rol_id", "rol_name" })
			m[key] = u[key]?.DeepClone();
		var groups = ((JsonArray)u["groups"] ?? new JsonArray()).OfType<JsonObject>().Select(g => (JsonObject)g.DeepClone()).ToList();
		foreach (JsonObject g in groups)
			g["students"] = Data.Array(Data.Ints(g["students"]).Select(s => Users.FirstOrDefault(x => Data.Id(x) == s)).Where(x => x != null).Select(x => (JsonNode)Person(x)));
		if (Data.Int(u["rol_id"]) == 300)
			m["groups"] = Data.Array(groups.Select(g => (JsonNode)g));
		else
		{
			JsonObject g = groups.FirstOrDefault() ?? new JsonObject();
			m["subject"] = g["subject"]?.DeepClone();
			m["students"] = g["students"]?.DeepClone() ?? new JsonArray();
			g.Remove("subject");
			g.Remove("students");
			m["groups"] = new JsonObject { ["0"] = g };
		}
		return Resp.Ok(new JsonObject { ["code"] = 200, ["message"] = m });
	}

	static JsonObject Person(JsonObject u)
	{
		return new JsonObject
		{
			["id"] = Data.Id(u),
			["personal_id"] = u["personal_id"]?.ToString(),
			["first_name"] = (string)u["first_name"],
			["last_name"] = (string)u["last_name"],
			["rol_id"] = Data.Int(u["rol_id"]),
			["rol_name"] = (string)u["rol_name"]
		};
	}
}
