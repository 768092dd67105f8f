// Stand-in for BestHTTP's HTTPRequest (BestHTTP plug-in, not available here): GET, HEAD or POST of the
// added fields through HttpClient (which honours the http_proxy setting), basic credentials; a file:// URL is
// read from the disk; progress and the finished callback run on the frame loop (Host.Post). A transport
// failure or a missing file gives a null response and sets Exception; a request past
// HTTPManager.RequestTimeout gives a null response and no Exception, as the plug-in does on a timeout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BestHTTP.Authentication;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Head, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

	public static class HTTPManager
	{
		public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);
	}

	public sealed class HTTPRequest
	{
		// Callbacks of requests sent before Host.Reset are dropped.
		static int generation;
		static HTTPRequest() { Host.Resetting += () => generation++; }

		readonly Uri uri;
		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			method = methodType;
			this.callback = callback;
		}

		// No response cache is kept here, so this is only remembered.
		public bool DisableCache { get; set; }
		public Credentials Credentials { get; set; }
		public OnDownloadProgressDelegate OnProgress { get; set; }
		public Exception Exception { get; private set; }

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send()
		{
			int gen = generation;
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				Exception failure = null;
				try { response = await Fetch(gen); }
				catch (TaskCanceledException) { }
				catch (Exception e) { failure = e.GetBaseException(); }
				Host.Post(() =>
				{
					if (gen != generation)
						return;
					Exception = failure;
					if (callback != null)
						callback(this, response);
				});
			});
			return this;
		}

		async Task<HTTPResponse> Fetch(int gen)
		{
			if (uri.IsFile)
				return ReadFile(uri.LocalPath);
			HttpMethod verb = method == HTTPMethods.Head ? HttpMethod.Head : method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get;
			using (HttpClient client = new HttpClient { Timeout = HTTPManager.RequestTimeout })
			using (HttpRequestMessage request = new HttpRequestMessage(verb, uri))
			{
				if (method == HTTPMethods.Post)
					request.Content = new FormUrlEncodedContent(fields);
				if (Credentials != null)
					request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
						Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password)));

				using (HttpResponseMessage message = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
				using (Stream stream = await message.Content.ReadAsStreamAsync())
				{
					HTTPResponse response = new HTTPResponse { IsSuccess = message.IsSuccessStatusCode };
					foreach (KeyValuePair<string, IEnumerable<string>> h in message.Headers)
						response.headers[h.Key] = new List<string>(h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in message.Content.Headers)
						response.headers[h.Key] = new List<string>(h.Value);

					int total = (int)(message.Content.Headers.ContentLength ?? -1);
					MemoryStream data = new MemoryStream();
					byte[] buffer = new byte[16384];
					for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0; )
					{
						data.Write(buffer, 0, n);
						int downloaded = (int)data.Length;
						if (OnProgress != null)
							Host.Post(() => { if (gen == generation) OnProgress(this, downloaded, total); });
					}
					response.Data = data.ToArray();
					return response;
				}
			}
		}

		// A file:// URL is answered from the disk: HEAD gives the file's length, GET its bytes; a missing file throws.
		HTTPResponse ReadFile(string path)
		{
			HTTPResponse response = new HTTPResponse { IsSuccess = true };
			response.headers["Content-Length"] = new List<string> { new FileInfo(path).Length.ToString() };
			response.Data = method == HTTPMethods.Head ? new byte[0] : File.ReadAllBytes(path);
			return response;
		}
	}

	public sealed class HTTPResponse
	{
		internal readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public byte[] Data { get; internal set; }
		public bool IsSuccess { get; internal set; }

		public string DataAsText
		{
			get { return Encoding.UTF8.GetString(Data); }
		}

		public string GetFirstHeaderValue(string name)
		{
			List<string> values;
			return headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
		}
	}
}

namespace BestHTTP.Authentication
{
	public sealed class Credentials
	{
		public Credentials(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}

		public string UserName { get; private set; }
		public string Password { get; private set; }
	}
}
