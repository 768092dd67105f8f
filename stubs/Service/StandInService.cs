// Stand-in for the app's web server (a remote service, not reachable here): a small HTTP/1.1 server on
// 127.0.0.1 that answers every request from a folder by its URL path (also when asked as an http proxy,
// "GET http://host/path HTTP/1.1"), gives ETag and Content-Length (HEAD too), and keeps the fields each
// request sent (POST body or GET query), per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
	/// <summary>
	/// Start must be called first: it binds a free loopback port, which Url then reports, and
	/// starts Accept, which hands each connection to its own background thread running Serve until
	/// Dispose stops the listener and the pending accept fails. Serve reads one request, records
	/// its fields through Keep under a lock on posted, answers once and closes the connection.
	/// </summary>
	public sealed class StandInService : IDisposable
	{
		readonly string folder;
		readonly Dictionary<string, List<Dictionary<string, string>>> posted = new Dictionary<string, List<Dictionary<string, string>>>();
		TcpListener listener;
		bool proxySet;
		IWebProxy oldProxy;
		string oldProxyEnv;

		public StandInService(string folder)
		{
			this.folder = Path.GetFullPath(folder);
		}

		// The data shipped with the service (stubs/Service/www, copied beside the build output).
		public static string DefaultFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "www"); }
		}

		int Port { get; set; }

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		// Fields sent to each path ("/services/SaveScore.php"), one dictionary per request, oldest first.
		public Dictionary<string, List<Dictionary<string, string>>> Posted
		{
			get
			{
				lock (posted)
					return posted.ToDictionary(p => p.Key, p => p.Value.ToList());
			}
		}

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(Accept);
		}

		// Points the http_proxy setting (environment and HttpClient.DefaultProxy) at this service until Dispose.
		public void UseAsProxy()
		{
			// Only the first call saves the earlier settings, so Dispose puts those back rather
			// than this service's own address.
			if (!proxySet)
			{
				oldProxy = HttpClient.DefaultProxy;
				oldProxyEnv = Environment.GetEnvironmentVariable("http_proxy");
				proxySet = true;
			}
			Environment.SetEnvironmentVariable("http_proxy", Url);
			HttpClient.DefaultProxy = new WebProxy(Url);
		}

		public void Dispose()
		{
			if (listener != null)
				listener.Stop();
			if (proxySet)
			{
				HttpClient.DefaultProxy = oldProxy;
				Environment.SetEnvironmentVariable("http_proxy", oldProxyEnv);
				proxySet = false;
			}
		}

		async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string[] request = ReadLine(stream).Split(' ');
					int length = 0;
					for (string header = ReadLine(stream); header.Length > 0; header = ReadLine(stream))
						if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
							length = int.Parse(header.Substring(15).Trim());
					byte[] body = new byte[length];
					for (int read = 0; read < length; )
					{
						int n = stream.Read(body, read, length - read);
						if (n == 0)
							return;
						read += n;
					}

					string method = request[0];
					Uri uri = new Uri(new Uri("http://localhost/"), request[1]);
					string path = Uri.UnescapeDataString(uri.AbsolutePath);
					string fields = method == "POST" ? Encoding.UTF8.GetString(body) : uri.Query.TrimStart('?');
					if (fields.Length > 0)
						Keep(path, fields);

					string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
					if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
					{
						Answer(stream, "404 Not Found", Encoding.UTF8.GetBytes("Not found: " + path), method != "HEAD");
						return;
					}
					Answer(stream, "200 OK", File.ReadAllBytes(file), method != "HEAD");
				}
				catch (IOException) { }
			}
		}

		void Keep(string path, string fields)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string pair in fields.Split('&'))
			{
				string[] kv = pair.Split('=', 2);
				values[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : string.Empty;
			}
			lock (posted)
			{
				if (!posted.ContainsKey(path))
					posted[path] = new List<Dictionary<string, string>>();
				posted[path].Add(values);
			}
		}

		static string Decode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static void Answer(Stream stream, string status, byte[] data, bool withBody)
		{
			string etag = "\"" + Convert.ToHexString(SHA1.HashData(data)).Substring(0, 16).ToLowerInvariant() + "\"";
			string head = "HTTP/1.1 " + status + "\r\nContent-Length: " + data.Length + "\r\nETag: " + etag
				+ "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);
			if (withBody)
				stream.Write(data, 0, data.Length);
		}

		static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
				if (b != '\r')
					line.Append((char)b);
			return line.ToString();
		}
	}
}
