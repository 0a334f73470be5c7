// Stand-in for Unity's legacy UnityEngine.WWW: a real download (HTTP or file) that coroutines wait on;
// texture, audio clip, bytes, response headers (with STATUS) and errors as Unity gives them.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly WebTransport m_Transport = new WebTransport();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Transport.Start(url, postData == null ? "GET" : "POST", headers ?? new Dictionary<string, string>(), postData, 0);
		}

		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone { get { return m_Transport.done; } }

		public string error
		{
			get
			{
				if (!isDone || m_Transport.error == null)
					return null;
				if (m_Transport.networkError && WebTransport.FilePath(url) != null)
					return "Couldn't open file " + WebTransport.FilePath(url);
				return m_Transport.networkError ? m_Transport.error : m_Transport.statusLine.Substring(m_Transport.statusLine.IndexOf(' ') + 1);
			}
		}

		public byte[] bytes { get { return isDone && m_Transport.data != null ? m_Transport.data : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_Transport.responseHeaders : new Dictionary<string, string>(); } }

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

		public AudioClip GetAudioClip() { return AudioClip.FromBytes(System.IO.Path.GetFileNameWithoutExtension(url), bytes); }

		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8); }

		/// <summary>
		/// Empty here, unlike Unity, whose Dispose aborts a download still in progress.
		/// </summary>
		public void Dispose() { }
	}
}
