// Stand-in for the app's web API, its asset server and the school portal: an HTTP server on 127.0.0.1 fed by data/*.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public static class Program
{
	static readonly object Gate = new object();

	public static int Main(string[] args)
	{
		if (args.Length == 2 && args[0] == "--hash")
		{
			Console.WriteLine("api:    " + Passwords.Hash(args[1]));
			Console.WriteLine("portal: " + Passwords.Hash(Portal.EncodePass(args[1])));
			return 0;
		}
		int port;
		if (args.Length < 1 || !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: Server PORT [DATA_DIR] | Server --hash PASSWORD");
			return 2;
		}
		var data = new Data(args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppContext.BaseDirectory, "data"));
		var api = new Api(data);
		var media = new Media(data);
		var portal = new Portal(data);
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + port + "/ (data: " + data.Dir + ")");
		while (true)
		{
			HttpListenerContext ctx = listener.GetContext();
			Task.Run(() => Serve(ctx, api, media, portal));
		}
	}

	static void Serve(HttpListenerContext ctx, Api api, Media media, Portal portal)
	{
		Resp resp;
		var req = new Req(ctx.Request);
		try
		{
			lock (Gate)
			{
				string p = req.Path;
				if (p.StartsWith("/assets/"))
					resp = media.Serve(req);
				else if (p.StartsWith("/portal/"))
					resp = portal.Handle(req);
				else if (p.TrimEnd('/') == Api.TokenPath)
					resp = api.Token(req);
				else if (p.StartsWith(Api.Root))
					resp = api.Handle(req);
				else
					resp = Resp.Error(404, "Not found.");
			}
		}
		catch (Exception e)
		{
			resp = Resp.Error(500, e.Message);
		}
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + req.Method + " " + ctx.Request.RawUrl + " -> " + resp.Status + (req.User != null ? " [" + req.User + "]" : ""));
		try
		{
			var r = ctx.Response;
			r.StatusCode = resp.Status;
			foreach (var h in resp.Headers)
				r.AddHeader(h.Key, h.Value);
			r.ContentType = resp.ContentType;
			byte[] body = resp.Bytes ?? new byte[0];
			r.ContentLength64 = body.Length;
			if (req.Method != "HEAD" && resp.Status != 304)
				r.OutputStream.Write(body, 0, body.Length);
			r.Close();
		}
		catch (Exception e)
		{
			Console.WriteLine("  write failed: " + e.Message);
		}
	}
}

// One request: path, headers, query, and the form fields from a url-encoded, multipart or JSON body.
public class Req
{
	public string Method;
	public string Path;
	public HttpListenerRequest Raw;
	public Dictionary<string, string> Form = new Dictionary<string, string>();
	public JsonNode Body;
	public string User;

	public Req(HttpListenerRequest raw)
	{
		Raw = raw;
		Method = raw.HttpMethod.ToUpperInvariant();
		Path = Uri.UnescapeDataString(raw.Url.AbsolutePath);
		if (!raw.HasEntityBody)
			return;
		byte[] bytes;
		using (var ms = new MemoryStream())
		{
			raw.InputStream.CopyTo(ms);
			bytes = ms.ToArray();
		}
		string type = raw.ContentType ?? "";
		string text = Encoding.UTF8.GetString(bytes);
		if (type.StartsWith("multipart/form-data"))
			ParseMultipart(text, type);
		else if (type.StartsWith("application/json") || text.TrimStart().StartsWith("{") || text.TrimStart().StartsWith("["))
			ParseJson(text);
		else
			ParseUrlEncoded(text);
	}

	void ParseUrlEncoded(string text)
	{
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq);
			string v = eq < 0 ? "" : pair.Substring(eq + 1);
			Form[Unescape(k)] = Unescape(v);
		}
	}

	static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

	void ParseMultipart(string text, string type)
	{
		int b = type.IndexOf("boundary=");
		if (b < 0)
			return;
		string boundary = "--" + type.Substring(b + 9).Trim('"');
		foreach (string part in text.Split(boundary))
		{
			int split = part.IndexOf("\r\n\r\n");
			if (split < 0)
				continue;
			string head = part.Substring(0, split);
			int n = head.IndexOf("name=\"");
			if (n < 0)
				continue;
			string name = head.Substring(n + 6, head.IndexOf('"', n + 6) - n - 6);
			string value = part.Substring(split + 4);
			if (value.EndsWith("\r\n"))
				value = value.Substring(0, value.Length - 2);
			Form[name] = value;
		}
	}

	void ParseJson(string text)
	{
		try
		{
			Body = JsonNode.Parse(text);
		}
		catch (JsonException)
		{
			return;
		}
		if (Body is JsonObject o)
			foreach (var kv in o)
				if (kv.Value is JsonValue)
					Form[kv.Key] = kv.Value.ToString();
	}

	public string Field(string name) => Form.TryGetValue(name, out string v) ? v : null;

	public string Header(string name) => Raw.Headers[name];

	// The app sends its Bearer token as a header.
	public string Bearer()
	{
		string auth = Header("Authorization");
		if (auth == null || !auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
			return null;
		string token = auth.Substring(7).Trim();
		return token.Length == 0 ? null : token;
	}
}

public class Resp
{
	public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public int Status = 200;
	public byte[] Bytes;
	public string ContentType = "application/json; charset=utf-8";
	public Dictionary<string, string> Headers = new Dictionary<string, string>();

	public static Resp Json(int status, JsonNode node)
	{
		return new Resp { Status = status, Bytes = Encoding.UTF8.GetBytes(node == null ? "null" : node.ToJsonString(Options)) };
	}

	public static Resp Ok(JsonNode node) => Json(200, node);

	public static Resp Error(int status, string detail) => Json(status, new JsonObject { ["detail"] = detail });
}

// Everything in data/*.json, merged: each file is an object of named collections (arrays of objects with an "id") or settings.
public class Data
{
	public readonly string Dir;
	public readonly JsonObject Root = new JsonObject();
	public readonly List<string> Texts = new List<string>();

	public Data(string dir)
	{
		Dir = dir;
		foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f))
		{
			string text = File.ReadAllText(file);
			Texts.Add(text);
			foreach (var kv in JsonNode.Parse(text).AsObject().ToList())
				Root[kv.Key] = kv.Value.DeepClone();
		}
	}

	public JsonObject Section(string name)
	{
		if (Root[name] is JsonObject o)
			return o;
		var created = new JsonObject();
		Root[name] = created;
		return created;
	}

	public JsonArray List(string name)
	{
		if (Root[name] is JsonArray a)
			return a;
		var created = new JsonArray();
		Root[name] = created;
		return created;
	}

	public IEnumerable<JsonObject> All(string name) => List(name).OfType<JsonObject>();

	public JsonObject Find(string name, int id) => All(name).FirstOrDefault(o => Id(o) == id);

	public static int Id(JsonNode o) => Int(o?["id"]);

	public static int Int(JsonNode n)
	{
		if (n is JsonValue v)
		{
			if (v.TryGetValue(out int i))
				return i;
			if (v.TryGetValue(out string s) && int.TryParse(s, out i))
				return i;
		}
		return 0;
	}

	public static int[] Ints(JsonNode n) => n is JsonArray a ? a.Select(Int).ToArray() : new int[0];

	public static JsonArray Array(IEnumerable<int> values) => new JsonArray(values.Select(v => (JsonNode)v).ToArray());

	public static JsonArray Array(IEnumerable<JsonNode> values) => new JsonArray(values.ToArray());

	public int NextId(string name) => All(name).Select(Id).DefaultIfEmpty(0).Max() + 1;
}

// PBKDF2-SHA256 hashes in the form pbkdf2_sha256$iterations$salt$hash (base64).
public static class Passwords
{
	const int Iterations = 60000;

	public static string Hash(string password)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(16);
		byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, 32);
		return "pbkdf2_sha256$" + Iterations + "$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(hash);
	}

	public static bool Check(string password, string stored)
	{
		if (password == null || stored == null)
			return false;
		string[] parts = stored.Split('$');
		if (parts.Length != 4 || parts[0] != "pbkdf2_sha256")
			return false;
		byte[] salt = Convert.FromBase64String(parts[2]);
		byte[] expected = Convert.FromBase64String(parts[3]);
		byte[] actual = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, int.Parse(parts[1]), HashAlgorithmName.SHA256, expected.Length);
		return CryptographicOperations.FixedTimeEquals(actual, expected);
	}

	public static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');
}
