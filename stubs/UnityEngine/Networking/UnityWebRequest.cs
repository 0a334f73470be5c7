// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest, its async operation and download handler:
// real HTTP through WebTransport; isDone turns true on a later frame, errors and codes as Unity reports them.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private byte[] m_Body;
		private WebTransport m_Transport;

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public static UnityWebRequest Head(string uri)
		{
			return new UnityWebRequest(uri, "HEAD");
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandlerBuffer() };
			r.m_Body = Encoding.UTF8.GetBytes(bodyData);
			return r;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
			r.m_Body = formData.data;
			foreach (KeyValuePair<string, string> h in formData.headers)
				r.SetRequestHeader(h.Key, h.Value);
			return r;
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> f in formFields)
				form.AddField(f.Key, f.Value);
			return Post(uri, form);
		}

		public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

		public string GetRequestHeader(string name)
		{
			string v;
			return m_Headers.TryGetValue(name, out v) ? v : null;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Transport != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent");
			m_Transport = new WebTransport();
			m_Transport.Start(url, method, m_Headers, m_Body, timeout);
			return new UnityWebRequestAsyncOperation(this);
		}

		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		public bool isDone
		{
			get
			{
				if (m_Transport == null || !m_Transport.done)
					return false;
				if (downloadHandler != null && downloadHandler.m_Data == null)
					downloadHandler.m_Data = m_Transport.data ?? new byte[0];
				return true;
			}
		}

		public long responseCode { get { return isDone ? m_Transport.responseCode : 0; } }
		public string error { get { return isDone ? m_Transport.error : null; } }
		public bool isNetworkError { get { return isDone && m_Transport.networkError; } }
		public bool isHttpError { get { return isDone && !m_Transport.networkError && m_Transport.responseCode >= 400; } }

		/// <summary>
		/// Empty here; Unity's Dispose aborts a request still running and frees its native memory,
		/// while here the background task runs on.
		/// </summary>
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		private readonly UnityWebRequest m_Request;

		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_Request = request; }

		protected override bool IsDoneNow() { return m_Request.isDone; }
		/// <summary>
		/// Only 0 or 1 here; Unity reports a fraction as the download proceeds.
		/// </summary>
		protected override float ProgressNow() { return m_Request.isDone ? 1f : 0f; }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;

		public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

		public void Dispose() { }
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
