// Stand-in for the engine's WWW and WWWForm (UnityEngine): real HTTP requests, done synchronously when the constructor returns.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		// Where every request goes instead of the host named in the URL (e.g. "http://127.0.0.1:8642"); null: the URL as it is.
		public static string server = Environment.GetEnvironmentVariable("WWW_SERVER");
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		readonly byte[] bytes = new byte[0];
		public string error;
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? client.GetAsync(Target(url)).GetAwaiter().GetResult()
					: client.PostAsync(Target(url), new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
				bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timed out" : e.Message;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		// The URL that is really asked: the server's scheme and authority with the path and query of the named URL.
		public static string Target(string url)
		{
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
			return server.TrimEnd('/') + u.PathAndQuery;
		}
	}
}
