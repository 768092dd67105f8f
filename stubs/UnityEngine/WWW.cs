// Stand-in for Unity's WWW and WWWForm (Unity engine, not available here): http(s) GET, or POST of the
// form's fields, through HttpClient (which honours the http_proxy setting); file:// read from disk. The
// transfer runs in the background and its result lands on the frame loop (Host.Post): only then isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public sealed class WWW : YieldInstruction
	{
		// Results of transfers started before Host.Reset are dropped.
		static int generation;
		static WWW() { Host.Resetting += () => generation++; }

		volatile float received;
		AssetBundle bundle;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			int gen = generation;
			Task.Run(async () =>
			{
				byte[] data = new byte[0];
				string err = null;
				try { (data, err) = await Fetch(form); }
				catch (Exception e) { err = e.GetBaseException().Message; }
				Host.Post(() =>
				{
					// A transfer started before Host.Reset posts nothing here, so its WWW never
					// becomes done and keepWaiting stays true.
					if (gen != generation)
						return;
					bytes = data;
					error = err;
					received = 1f;
					isDone = true;
				});
			});
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public float progress { get { return received; } }

		public string text
		{
			get { return isDone ? Encoding.UTF8.GetString(bytes) : string.Empty; }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && error == null)
					bundle = AssetBundle.CreateFromMemoryImmediate(bytes);
				return bundle;
			}
		}

		protected internal override bool keepWaiting { get { return !isDone; } }

		async Task<(byte[], string)> Fetch(WWWForm form)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
				return (File.ReadAllBytes(uri.LocalPath), null);

			using (HttpClient client = new HttpClient())
			using (HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri))
			{
				if (form != null)
					request.Content = new FormUrlEncodedContent(form.fields);
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
				using (Stream stream = await response.Content.ReadAsStreamAsync())
				{
					long total = response.Content.Headers.ContentLength ?? -1;
					MemoryStream data = new MemoryStream();
					byte[] buffer = new byte[16384];
					for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0; )
					{
						data.Write(buffer, 0, n);
						if (total > 0)
							received = Math.Min(0.99f, (float)data.Length / total);
					}
					string err = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
					return (data.ToArray(), err);
				}
			}
		}
	}
}
