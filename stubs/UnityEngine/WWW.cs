// Stand-in for the Unity engine: WWW does real HTTP (GET, or POST with a body and headers) and reads
// file:// URLs; the request runs in the background and the game polls isDone once a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly Task task;
		byte[] body;
		string failure;
		Dictionary<string, string> headers;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			this.url = url;
			task = Fetch(url, postData, requestHeaders);
		}

		public string url { get; private set; }

		async Task Fetch(string address, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					// Unity reads "file:////path" (a root path after "file:///") as that path, not as a share.
					string local = address.StartsWith("file:///") ? "/" + address.Substring(8).TrimStart('/') : uri.LocalPath;
					body = await File.ReadAllBytesAsync(local).ConfigureAwait(false);
					headers = new Dictionary<string, string>();
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (requestHeaders != null)
				{
					foreach (KeyValuePair<string, string> h in requestHeaders)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					got["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						got[h.Key] = string.Join(",", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						got[h.Key] = string.Join(",", h.Value);
					headers = got;
					body = data;
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				body = new byte[0];
				failure = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
			}
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		/// <summary>
		/// Progress here is only ever 0 or 1. Unity's WWW reports the fraction downloaded so far
		/// while the request runs.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? failure : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? body : new byte[0]; }
		}

		public string text
		{
			get { return isDone && body != null ? System.Text.Encoding.UTF8.GetString(body) : ""; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? headers : null; }
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		/// <summary>
		/// Dispose does nothing in this stub, so a running request goes on to the end. In Unity,
		/// Dispose aborts a running request and frees it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
