// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient (which honours the
// standard http_proxy setting); a form is posted url-encoded.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW
	{
		/// <summary>
		/// Each request here gives up after twenty seconds, and the exception's message becomes
		/// error. Unity's WWW has no such timeout.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(20) };
		readonly Task task;
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone => task.IsCompleted;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) { task = Fetch(url, form); }

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using HttpResponseMessage r = form == null ? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await r.Content.ReadAsStringAsync();
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (System.Exception e) { error = e.Message; }
		}
	}
}
