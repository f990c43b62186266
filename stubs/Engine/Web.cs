// Stand-in for the engine's web requests (UnityEngine.WWW, WWWForm): real HTTP requests.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		/// <summary>
		/// Always a new empty dictionary here, while Unity's form gives its Content-Type header.
		/// </summary>
		public Dictionary<string, string> headers => new Dictionary<string, string>();
	}

	public class WWW
	{
		static readonly HttpClient oClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task oTask;
		public string text { get; private set; } = string.Empty;
		public string error { get; private set; }
		public bool isDone => oTask.IsCompleted;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage oRequest = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) oRequest.Content = new ByteArrayContent(postData);
			foreach (var h in headers ?? new Dictionary<string, string>())
				if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) oRequest.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				else oRequest.Headers.TryAddWithoutValidation(h.Key, h.Value);
			oTask = Send(oRequest);
		}

		async Task Send(HttpRequestMessage oRequest)
		{
			try
			{
				HttpResponseMessage r = await oClient.SendAsync(oRequest);
				text = await r.Content.ReadAsStringAsync();
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception ex) { error = ex.Message; }
		}

		internal void Wait() => oTask.Wait();

		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? string.Empty);
	}
}
