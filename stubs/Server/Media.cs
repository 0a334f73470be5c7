// Stand-in for the app's asset server: files from data/assets, and blank placeholders for the .png/.gif/.wav names the data refers to.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

public class Media
{
	class Asset
	{
		public byte[] Bytes;
		public string Type;
		public string ETag;
		public DateTime Uploaded;
	}

	const string Prefix = "/assets/";
	readonly Dictionary<string, Asset> _assets = new Dictionary<string, Asset>(StringComparer.Ordinal);

	public Media(Data data)
	{
		string dir = Path.Combine(data.Dir, "assets");
		if (Directory.Exists(dir))
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				Add(Path.GetRelativePath(dir, file).Replace('\\', '/'), File.ReadAllBytes(file), File.GetLastWriteTimeUtc(file));
		var names = new Regex("[A-Za-z0-9_./-]+\\.(png|gif|wav)\\b", RegexOptions.IgnoreCase);
		foreach (string text in data.Texts)
			foreach (Match m in names.Matches(text))
			{
				string name = Clean(m.Value);
				if (_assets.ContainsKey(name))
					continue;
				string ext = m.Groups[1].Value.ToLowerInvariant();
				Add(name, ext == "png" ? Png(16, 16) : ext == "gif" ? Gif() : Wav(0.25f), DateTime.UtcNow);
			}
	}

	static string Clean(string name)
	{
		name = name.Replace('\\', '/').TrimStart('/');
		while (name.StartsWith("assets/"))
			name = name.Substring(7);
		return name;
	}

	void Add(string name, byte[] bytes, DateTime uploaded)
	{
		string ext = Path.GetExtension(name).ToLowerInvariant();
		string type = ext == ".png" ? "image/png" : ext == ".gif" ? "image/gif" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg"
			: ext == ".wav" ? "audio/wav" : ext == ".ogg" ? "audio/ogg" : ext == ".mp3" ? "audio/mpeg" : "application/octet-stream";
		_assets[name] = new Asset { Bytes = bytes, Type = type, ETag = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(), Uploaded = uploaded };
	}

	public Resp Serve(Req req)
	{
		if (req.Method != "GET" && req.Method != "HEAD")
			return Resp.Error(405, "Method not allowed.");
		if (!_assets.TryGetValue(Clean(req.Path.Substring(Prefix.Length)), out Asset a))
			return Resp.Error(404, "No such asset.");
		var resp = new Resp { Bytes = a.Bytes, ContentType = a.Type };
		resp.Headers["ETag"] = "\"" + a.ETag + "\"";
		resp.Headers["Last-Modified"] = a.Uploaded.ToString("R");
		resp.Headers["x-amz-meta-date-uploaded"] = a.Uploaded.ToString("yyyy-MM-ddTHH:mm:ssZ");
		string match = req.Header("If-None-Match");
		if (match != null && match.Split(',').Select(t => t.Trim().Replace("W/", "").Trim('"')).Any(t => t == a.ETag || t == "*"))
		{
			resp.Status = 304;
			resp.Bytes = null;
		}
		return resp;
	}

	#region Placeholders

	static byte[] Png(int width, int height)
	{
		var raw = new MemoryStream();
		for (int y = 0; y < height; y++)
		{
			raw.WriteByte(0);
			for (int x = 0; x < width * 4; x++)
				raw.WriteByte(255);
		}
		var packed = new MemoryStream();
		using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			raw.WriteTo(z);
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		var header = new MemoryStream();
		WriteBig(header, width);
		WriteBig(header, height);
		header.Write(new byte[] { 8, 6, 0, 0, 0 });
		Chunk(png, "IHDR", header.ToArray());
		Chunk(png, "IDAT", packed.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		WriteBig(s, data.Length);
		byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		s.Write(body);
		uint crc = 0xFFFFFFFF;
		foreach (byte b in body)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		WriteBig(s, (int)~crc);
	}

	static void WriteBig(Stream s, int v)
	{
		s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
	}

	// One white 1x1 frame.
	static byte[] Gif()
	{
		return new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x80, 0, 0, 0xFF, 0xFF, 0xFF, 0, 0, 0,
			0x21, 0xF9, 4, 0, 10, 0, 0xFF, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0, 0x3B };
	}

	// Silence, 16-bit mono PCM at 22050 Hz.
	static byte[] Wav(float seconds)
	{
		int rate = 22050;
		int dataLength = (int)(rate * seconds) * 2;
		var s = new MemoryStream();
		var w = new BinaryWriter(s);
		w.Write(Encoding.ASCII.GetBytes("RIFF"));
		w.Write(36 + dataLength);
		w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		w.Write(16);
		w.Write((short)1);
		w.Write((short)1);
		w.Write(rate);
		w.Write(rate * 2);
		w.Write((short)2);
		w.Write((short)16);
		w.Write(Encoding.ASCII.GetBytes("data"));
		w.Write(dataLength);
		w.Write(new byte[dataLength]);
		w.Flush();
		return s.ToArray();
	}

	#endregion
}
