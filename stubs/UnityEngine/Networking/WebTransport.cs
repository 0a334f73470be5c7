// Stand-in for the HTTP transport under Unity's UnityWebRequest and WWW: real requests with System.Net.Http
// (file:// URLs and rooted paths are read from disk), run on a background Task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal class WebTransport
	{
		/// <summary>
		/// Redirects are followed up to the handler's own limit. Start takes no redirect limit,
		/// whereas UnityWebRequest has a redirectLimit setting.
		/// </summary>
		private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		public long responseCode;
		public string statusLine;
		public string error;
		public bool networkError;
		public byte[] data;
		public readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private volatile bool m_Done;
		public bool done { get { return m_Done; } }

		public static string FilePath(string url)
		{
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				return Uri.UnescapeDataString(new Uri(url).LocalPath);
			return Path.IsPathRooted(url) && !url.Contains("://") ? url : null;
		}

		public void Start(string url, string method, Dictionary<string, string> headers, byte[] body, int timeoutSeconds)
		{
			Task.Run(() => Run(url, method, headers, body, timeoutSeconds));
		}

		private async Task Run(string url, string method, Dictionary<string, string> headers, byte[] body, int timeoutSeconds)
		{
			try
			{
				string path = FilePath(url);
				if (path != null)
				{
					if (File.Exists(path))
					{
						data = File.ReadAllBytes(path);
						responseCode = 200;
					}
					else
					{
						networkError = true;
						error = "Cannot connect to destination host";
					}
					return;
				}
				using (CancellationTokenSource cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource())
				using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url))
				{
					if (body != null)
						req.Content = new ByteArrayContent(body);
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage resp = await s_Client.SendAsync(req, cts.Token))
					{
						responseCode = (int)resp.StatusCode;
						statusLine = "HTTP/" + resp.Version.ToString(2) + " " + responseCode + " " + resp.ReasonPhrase;
						responseHeaders["STATUS"] = statusLine;
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
							responseHeaders[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
							responseHeaders[h.Key] = string.Join(", ", h.Value);
						data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
						if (responseCode >= 400)
							error = statusLine;
					}
				}
			}
			catch (OperationCanceledException)
			{
				networkError = true;
				error = "Request timeout";
			}
			catch (HttpRequestException e)
			{
				networkError = true;
				// Only a host that cannot be resolved gets its own message. Every other
				// HttpRequestException, TLS failures included, reads as a failed connection, while
				// Unity gives TLS failures messages of their own.
				error = e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
					? "Cannot resolve destination host" : "Cannot connect to destination host";
			}
			catch (Exception e)
			{
				networkError = true;
				error = e.Message;
			}
			finally
			{
				m_Done = true;
			}
		}
	}
}
