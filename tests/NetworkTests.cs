/*
 * Runs the network, cache and storage components against a local HTTP service started in the
 * constructor, with each client steered there by the global proxy setting. Each test builds its
 * components with Make and then uses Wait to run frames until a condition holds, so asynchronous
 * transfers can finish without blocking the test. Served() points into the service's file root, so
 * a test can rewrite, delete or move a served file to change what the next request returns.
 * Posted() reads back the form fields the service recorded for a path. NoAnswer swaps the service
 * for a listener that never replies, and the fallback tests call StopServer; Dispose restores the
 * request timeout and stops that listener.
 */
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BestHTTP;
using StandIn;
using UnityEngine;
using Xunit;
using Servers = ApplicationServers.Servers;

// Network and storage jobs against the stand-in service on loopback, reached through the proxy setting.
public class NetworkTests : EngineTest
{
	/// <summary>
	/// Base address the tests request; with the proxy set, these requests reach the local service,
	/// and the path after it matches the file that Served(path) names.
	/// </summary>
	const string Site = "http://www.service.example/";
	public NetworkTests()
	{
		// xUnit creates a new instance of the class for each test method, so every test starts its
		// own service here.
		StartService();
	}

	/// <summary>
	/// Set only by NoAnswer and null otherwise, which Dispose checks before stopping it.
	/// </summary>
	TcpListener silent;

	// A server that takes each request and never answers: BestHTTP times out, with no response and no Exception.
	void NoAnswer()
	{
		// Port 0 lets the OS pick a free port, and LocalEndpoint then holds the real address.
		// Connections wait in the listener's backlog but are never accepted or read, so no reply
		// ever comes.
		silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// Routes HTTP traffic to the silent listener instead of the service; the 0.2 s timeout
		// lets the error paths end well inside Wait's 30 s limit.
		HttpClient.DefaultProxy = new WebProxy("http://" + silent.LocalEndpoint);
		HTTPManager.RequestTimeout = TimeSpan.FromSeconds(0.2);
	}

	public override void Dispose()
	{
		// HTTPManager.RequestTimeout is static, so the 60 s value is put back here to keep
		// NoAnswer's 0.2 s from reaching later tests.
		HTTPManager.RequestTimeout = TimeSpan.FromSeconds(60);
		if (silent != null) silent.Stop();
		base.Dispose();
	}

	string Served(string path) { return Path.Combine(www, path); }
	/// <summary>
	/// A path the service never received gives an empty list, so checks such as Count == 3 or
	/// Assert.Empty can run before any post arrives.
	/// </summary>
	List<Dictionary<string, string>> Posted(string path) { return service.Posted.TryGetValue(path, out var l) ? l : new List<Dictionary<string, string>>(); }
	static string Persistent(string path) { return Path.Combine(Application.persistentDataPath, path); }

	// Runs frames until condition holds, giving the transfers up to 30 s of real time.
	static void Wait(Func<bool> condition)
	{
		// The 1 ms sleep between frames gives the transfer threads time to run, and the assertion
		// fails the test after 30 s instead of letting it hang.
		Stopwatch clock = Stopwatch.StartNew();
		for (; !condition(); Thread.Sleep(1))
		{
			Assert.True(clock.ElapsedMilliseconds < 30000, "timed out");
			Host.Frame();
		}
	}

	// A GotoNextBehaviour enabling an inactive target: target.activeSelf tells that Next ran.
	static GotoNextBehaviour Goto(out GameObject target)
	{
		// The target starts inactive so that activeSelf turning true is the signal; the goto's
		// only command enables it.
		target = new GameObject("target");
		target.SetActive(false);
		GotoNextBehaviour g = new GameObject("goto").AddComponent<GotoNextBehaviour>();
		g.commands = new[] { new GotoNextItem { target = target, action = GotoNextItem.gotoAction.Enable } };
		return g;
	}

	static TextAsset Text(string s) { return new TextAsset(s); }
	static TelletiaDownloadManager Manager(int maxItems = 30)
	{
		// maxItemNumber is set in Make's callback, before the manager's first frame, and the extra
		// frame lets it start.
		TelletiaDownloadManager m = Make<TelletiaDownloadManager>(x => x.maxItemNumber = maxItems);
		Host.Frame();
		return m;
	}

	static TelletiaDownLoadItem Download(TelletiaDownloadManager m, string url)
	{
		TelletiaDownLoadItem d = m.download(url);
		// download only creates the item; ProcessDl starts the transfer, and Wait runs frames
		// until IsFinish.
		d.ProcessDl();
		Wait(() => d.IsFinish);
		return d;
	}

	/// <summary>
	/// Follows the cache through its life. The first fetch comes from the network and the second
	/// from cache with equal bytes. After the served file is rewritten to "[]", downloadInfo
	/// reports the entry as cached but no longer valid, with Size 2 (the two bytes of the new
	/// body), and the next download fetches it again. Clearing the cache leaves only the cache.dat
	/// index file in the cache folder.
	/// </summary>
	[Fact]
	public void DownloadManager_caches_by_etag_and_size_reports_info_and_clears()
	{
		string url = Site + "services/getNews.php";
		TelletiaDownloadManager m = Manager();
		TelletiaDownLoadItem first = Download(m, url);
		Assert.False(first.IsFromCache);
		Assert.Equal(File.ReadAllText(Served("services/getNews.php")), first.DataText);

		TelletiaDownLoadItem again = Download(m, url);
		Assert.True(again.IsFromCache);
		Assert.Equal(first.Data, again.Data);

		File.WriteAllText(Served("services/getNews.php"), "[]");
		TelletiaDownLoadItemInfo info = m.downloadInfo(url);
		info.ProcessDl();
		Wait(() => info.IsFinish);
		Assert.True(info.IsInCache);
		Assert.False(info.IsCacheValide);
		Assert.Equal(2, info.Size);

		TelletiaDownLoadItem changed = Download(m, url);
		Assert.False(changed.IsFromCache);
		Assert.Equal("[]", changed.DataText);

		m.clearAllCache();
		Assert.False(m.IsUrlCached(url));
		Assert.Equal(new[] { "cache.dat" }, Directory.GetFiles(Persistent("cache")).Select(Path.GetFileName));
	}

	/// <summary>
	/// With maxItemNumber 2, three downloads evict the oldest URL. The folder still holds three
	/// files: the two kept entries and, as the clearing test shows, cache.dat.
	/// </summary>
	[Fact]
	public void DownloadManager_keeps_only_the_most_recent_items()
	{
		TelletiaDownloadManager m = Manager(2);
		string[] urls = { Site + "services/getNews.php", Site + "services/getContents.php", Site + "services/getPlayer.php" };
		foreach (string url in urls)
			Download(m, url);
		Assert.Equal(new[] { false, true, true }, urls.Select(m.IsUrlCached));
		Assert.Equal(3, Directory.GetFiles(Persistent("cache")).Length);
	}

	/// <summary>
	/// After a first download is stored, StopServer makes the same URL fall back to the cache with
	/// no error, while an uncached URL fails with the manager's fallback message and no Data.
	/// </summary>
	[Fact]
	public void DownloadManager_falls_back_to_the_cache_when_the_server_is_gone()
	{
		TelletiaDownloadManager m = Manager();
		string text = Download(m, Site + "services/getNews.php").DataText;
		StopServer();

		TelletiaDownLoadItem cached = Download(m, Site + "services/getNews.php");
		Assert.False(cached.HasError);
		Assert.Equal(text, cached.DataText);

		TelletiaDownLoadItem missing = Download(m, Site + "services/getContents.php");
		Assert.True(missing.HasError);
		Assert.StartsWith("Server not responding and/or no cached file found", missing.ErrorMessage);
		Assert.Null(missing.Data);
	}

	/// <summary>
	/// A path the service does not serve counts as a failure for both download and downloadInfo,
	/// and nothing is added to the cache.
	/// </summary>
	[Fact]
	public void DownloadManager_reports_an_error_status_as_an_error_and_caches_nothing()
	{
		string url = Site + "services/missing.php";
		TelletiaDownloadManager m = Manager();
		Assert.True(Download(m, url).HasError);
		Assert.False(m.IsUrlCached(url));
		TelletiaDownLoadItemInfo info = m.downloadInfo(url);
		info.ProcessDl();
		Wait(() => info.IsFinish);
		Assert.True(info.HasError);
	}

	/// <summary>
	/// After NoAnswer every request hangs until the 0.2 s timeout. The score list, the score
	/// upload, the player check and a download each take their error path: the error label shows
	/// "no response", the ko target is enabled, and the download's message starts with the fallback
	/// text.
	/// </summary>
	[Fact]
	public void Requests_that_time_out_take_the_error_paths()
	{
		UIGrid grid;
		GameObject onError, ok, ko;
		ScoreBehaviour scores = Scores(out grid, out onError);
		TelletiaDownloadManager m = Manager();
		NoAnswer();
		scores.GetTopScoreList();
		Wait(() => onError.activeSelf);
		Assert.Equal("Probleme de connexion :\nno response", scores.uiErrorLabel.text);
		// Switched off so that the next Wait only passes if SendPlayerScoreRequest enables the
		// error target again.
		onError.SetActive(false);
		scores.SendPlayerScoreRequest(10);
		Wait(() => onError.activeSelf);

		CheckPlayer(out ok, out ko);
		Wait(() => ko.activeSelf);
		Assert.StartsWith("Server not responding", Download(m, Site + "services/getNews.php").ErrorMessage);
	}

	/// <summary>
	/// The first manager writes the index to disk. The second is created with AddComponent and
	/// asked for the URL before any frame has run, so it has to hold the request until it has
	/// loaded the index, and then serve the URL from cache.
	/// </summary>
	[Fact]
	public void DownloadManager_reloads_its_index_and_runs_downloads_asked_before_it_was_ready()
	{
		string url = Site + "services/getNews.php";
		TelletiaDownloadManager m = Manager();
		Download(m, url);
		m.gameObject.SetActive(false);

		TelletiaDownloadManager next = new GameObject("next").AddComponent<TelletiaDownloadManager>();
		TelletiaDownLoadItem d = next.download(url);
		d.ProcessDl();
		Wait(() => d.IsFinish);
		Assert.True(d.IsFromCache);
	}

	/// <summary>
	/// Seeds an on-disk index with entries last accessed 40 days and 1 day ago, each with its own
	/// file. At start the manager drops the 40-day entry and deletes its file, and keeps the 1-day
	/// one. IsInit is polled because no Host.Frame ran after Make.
	/// </summary>
	[Fact]
	public void DownloadManager_at_start_drops_entries_older_than_its_validity()
	{
		TelletiaCacheItemDataList index = new TelletiaCacheItemDataList();
		foreach (int days in new[] { 40, 1 })
		{
			// Site + days gives distinct URLs ending in 40 and 1, and the file names follow the
			// same pattern.
			index.caches.Add(new TelletiaCacheItem { urlAdress = Site + days, fileName = "f" + days, lastAccessDate = DateTime.Now.AddDays(-days) });
			Directory.CreateDirectory(Persistent("cache"));
			File.WriteAllText(Persistent("cache/f" + days), "cached");
		}
		File.WriteAllText(Persistent("cache/cache.dat"), ApplicationDataManager.serialize(index));

		TelletiaDownloadManager m = Make<TelletiaDownloadManager>();
		Wait(() => m.IsInit);
		Assert.False(m.IsUrlCached(Site + 40));
		Assert.False(File.Exists(Persistent("cache/f40")));
		Assert.True(m.IsUrlCached(Site + 1));
	}

	/// <summary>
	/// Both items start together. The 300 ms sleep between frames lets both transfers end before
	/// the next frame, so both completions are handled in one frame. Each URL must then map to a
	/// cache file holding its own body.
	/// </summary>
	[Fact]
	public void DownloadManager_gives_two_files_written_in_the_same_frame_their_own_cache_files()
	{
		TelletiaDownloadManager m = Manager();
		string[] paths = { "services/getNews.php", "services/getContents.php" };
		TelletiaDownLoadItem[] items = paths.Select(p => m.download(Site + p)).ToArray();
		foreach (TelletiaDownLoadItem d in items)
			d.ProcessDl();
		// Frames run only after both transfers have had time to end, so both answers land in the same frame.
		for (Stopwatch clock = Stopwatch.StartNew(); !items.All(d => d.IsFinish); Host.Frame())
		{
			Assert.True(clock.ElapsedMilliseconds < 30000, "timed out");
			Thread.Sleep(300);
		}
		foreach (string p in paths)
			Assert.Equal(File.ReadAllText(Served(p)), Encoding.UTF8.GetString(m.GetUrlCachedFile(Site + p)));
	}

	/// <summary>
	/// Setting the platform to IPhonePlayer takes the path that reads the archive straight from
	/// streamingAssets, and the Unzip Done log line marks completion. The second behaviour
	/// downloads the served archive through the manager. Wait needs the unpacked page and also the
	/// removal of data.zip from the persistent folder, and the loading UI must end at 100 % and
	/// disabled.
	/// </summary>
	[Fact]
	public void ZipBehaviour_unzips_a_local_archive_and_a_downloaded_one()
	{
		LocalZip();
		Application.platform = RuntimePlatform.IPhonePlayer;
		Make<TelletiaZipBehaviour>(z => { z.useOnlineVersion = false; z.uncompressToFolder = "local"; });
		Wait(() => Debug.History.Contains("Log: Unzip Done"));
		Assert.Contains("mod=RA", File.ReadAllText(Persistent("local/pages/home.html")));

		TelletiaDownloadManager m = Manager();
		LoadingGui loading = Loading();
		Make<TelletiaZipBehaviour>(z =>
		{
			z.baseOnlineAdress = Servers.ExportZip;
			z.uncompressToFolder = "online";
			z.dlManager = m;
			z.loadingUi = loading;
		});
		Wait(() => File.Exists(Persistent("online/pages/home.html")) && !File.Exists(Persistent("data.zip")));
		Assert.Equal(1f, loading.LoadingPercent);
		Assert.False(loading.enabled);
	}

	// The served archive copied where TelletiaZipBehaviour looks for its local one.
	void LocalZip()
	{
		// CreateDirectory does nothing if the folder already exists, but File.Copy without
		// overwrite throws if the archive is already there, so this runs once per test.
		string local = Path.Combine(Application.streamingAssetsPath, "data", "data.zip");
		Directory.CreateDirectory(Path.GetDirectoryName(local));
		File.Copy(Served("export/data.zip"), local);
	}

	/// <summary>
	/// The platform is left as the base class sets it, which the test name calls Android. That path
	/// fetches the archive as a file URL, so it gets a download manager and a loading UI, which the
	/// iOS path above ran without.
	/// </summary>
	[Fact]
	public void ZipBehaviour_on_Android_fetches_the_local_archive_as_a_file_url_and_unzips_it()
	{
		LocalZip();
		Make<TelletiaZipBehaviour>(z => { z.useOnlineVersion = false; z.uncompressToFolder = "local"; z.dlManager = Manager(); z.loadingUi = Loading(); });
		Wait(() => Debug.History.Contains("Log: Unzip Done"));
		Assert.Contains("mod=RA", File.ReadAllText(Persistent("local/pages/home.html")));
	}

	/// <summary>
	/// With the server stopped the download fails and window 123 opens with the given title and
	/// message. No pages folder appears under UnZippedDirectory, the folder used when
	/// uncompressToFolder is not set.
	/// </summary>
	[Fact]
	public void ZipBehaviour_shows_the_error_window_when_the_download_fails()
	{
		StopServer();
		TelletiaDownloadManager m = Manager();
		Make<TelletiaZipBehaviour>(z =>
		{
			z.baseOnlineAdress = Servers.ExportZip;
			z.dlManager = m;
			z.loadingUi = Loading();
			z.windowTilte = Text("Error");
			z.windowErrorMsg = Text("No data");
		});
		Wait(() => MyGuiWindowManager.instance.isWindowVisible(123));
		Assert.False(Directory.Exists(Persistent("UnZippedDirectory/pages")));
	}

	/// <summary>
	/// Builds an in-memory archive with a folder entry, two files and one entry whose name climbs
	/// above the destination. UnzipFile returns only the paths of written files, so neither the
	/// folder entry nor the escaping entry is listed, and nothing is written beside the
	/// destination. The second call passes false as the last argument. Both files already exist, so
	/// the result is empty and the edited a.txt keeps its text.
	/// </summary>
	[Fact]
	public void UnzipFile_writes_entries_inside_the_destination_only_and_keeps_files_unless_overwriting()
	{
		MemoryStream ms = new MemoryStream();
		// leaveOpen is true so ms stays readable after the archive is disposed; disposing writes
		// the zip's central directory, so ToArray must come after the using block.
		using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
		{
			zip.CreateEntry("sub/");
			foreach (string name in new[] { "a.txt", "sub/b.txt", "../escaped.txt" })
				using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open()))
					w.Write("new " + name);
		}
		string dest = Persistent("unzip");

		List<string> written = TelletiaZipBehaviour.UnzipFile(ms.ToArray(), dest);
		Assert.Equal(new[] { "a.txt", "sub/b.txt" }, written.Select(f => Path.GetRelativePath(dest, f).Replace('\\', '/')));
		Assert.False(File.Exists(Persistent("escaped.txt")));

		File.WriteAllText(Path.Combine(dest, "a.txt"), "mine");
		File.WriteAllBytes(Persistent("data.zip"), ms.ToArray());
		written = TelletiaZipBehaviour.UnzipFile(new FileStream(Persistent("data.zip"), FileMode.Open), dest, false);
		Assert.Empty(written);
		Assert.Equal("mine", File.ReadAllText(Path.Combine(dest, "a.txt")));
	}

	/// <summary>
	/// The archive has deep/inner.txt but no deep/ entry, so both UnzipFile and the local iOS path
	/// must create the folder before writing the file.
	/// </summary>
	[Fact]
	public void Zip_without_folder_entries_makes_the_folders_of_its_files()
	{
		MemoryStream ms = new MemoryStream();
		using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
		using (StreamWriter w = new StreamWriter(zip.CreateEntry("deep/inner.txt").Open()))
			w.Write("inner");
		Assert.Single(TelletiaZipBehaviour.UnzipFile(ms.ToArray(), Persistent("unzip")));
		Assert.Equal("inner", File.ReadAllText(Persistent("unzip/deep/inner.txt")));

		string local = Path.Combine(Application.streamingAssetsPath, "data", "data.zip");
		Directory.CreateDirectory(Path.GetDirectoryName(local));
		File.WriteAllBytes(local, ms.ToArray());
		Application.platform = RuntimePlatform.IPhonePlayer;
		Make<TelletiaZipBehaviour>(z => { z.useOnlineVersion = false; z.uncompressToFolder = "local"; });
		Wait(() => Debug.History.Contains("Log: Unzip Done"));
		Assert.Equal("inner", File.ReadAllText(Persistent("local/deep/inner.txt")));
	}

	/// <summary>
	/// Disabling and enabling the behaviour restarts it. Once the unzip is done, opening the local
	/// archive with FileShare.None fails if a handle from either run is still open. An online run
	/// then finishes, giving the second Unzip Done. Its cache is then cleared and the server
	/// stopped, so a restart fails and shows window 123. Three more frames let any leftover run
	/// end, and the loading UI must be disabled.
	/// </summary>
	[Fact]
	public void ZipBehaviour_started_again_closes_the_archive_of_its_last_run()
	{
		LocalZip();
		Application.platform = RuntimePlatform.IPhonePlayer;
		TelletiaZipBehaviour local = Make<TelletiaZipBehaviour>(z => { z.useOnlineVersion = false; z.uncompressToFolder = "local"; });
		local.gameObject.SetActive(false);
		local.gameObject.SetActive(true);
		Wait(() => Debug.History.Contains("Log: Unzip Done"));
		// Opened and closed at once; only the absence of an exception matters.
		new FileStream(Path.Combine(Application.streamingAssetsPath, "data", "data.zip"), FileMode.Open, FileAccess.Read, FileShare.None).Dispose();

		TelletiaDownloadManager m = Manager();
		LoadingGui loading = Loading();
		TelletiaZipBehaviour online = Make<TelletiaZipBehaviour>(z =>
		{
			z.baseOnlineAdress = Servers.ExportZip;
			z.dlManager = m;
			z.loadingUi = loading;
			z.windowTilte = Text("Error");
			z.windowErrorMsg = Text("No data");
		});
		Wait(() => Debug.History.Count(l => l == "Log: Unzip Done") == 2);
		m.clearAllCache();
		StopServer();
		online.gameObject.SetActive(false);
		online.gameObject.SetActive(true);
		Wait(() => MyGuiWindowManager.instance.isWindowVisible(123));
		Host.Run(3);
		Assert.False(loading.enabled);
	}

	/// <summary>
	/// Creates the cache folder that the json files are written to before the behaviour starts.
	/// </summary>
	static TelvoviaWebBehaviour WebContent()
	{
		Directory.CreateDirectory(Persistent("cache"));
		return Make<TelvoviaWebBehaviour>(w =>
		{
			w.mainWebServiceLink = Servers.WebNewsJson;
			w.contentWebServiceLink = Servers.WebContentJson;
		});
	}

	/// <summary>
	/// LoadAllContent posts once for contents and once for each news class, and each written file
	/// holds the served body. The extra frames after done check that onDownloadDone fires once and
	/// onDownloadFail never fires. Every post carries the device id as plateformid.
	/// </summary>
	[Fact]
	public void WebBehaviour_saves_content_and_each_news_list_then_reports_done_once()
	{
		TelvoviaWebBehaviour web = WebContent();
		int done = 0, failed = 0;
		web.onDownloadDone = () => done++;
		web.onDownloadFail = () => failed++;
		web.LoadAllContent();
		Wait(() => done > 0);
		Host.Run(5);

		Assert.Equal((1, 0), (done, failed));
		Assert.Equal(File.ReadAllText(Served("services/getContents.php")), File.ReadAllText(Persistent("cache/contents.json")));
		foreach (string file in new[] { "newslist.json", "partnerslist.json", "gameslist.json" })
			Assert.Equal(File.ReadAllText(Served("services/getNews.php")), File.ReadAllText(Persistent("cache/" + file)));
		Assert.Equal(new[] { "GameNews", "MusicNews", "PartnerNews" }, Posted("/services/getNews.php").Select(f => f["class"]).OrderBy(s => s));
		Assert.All(Posted("/services/getNews.php").Concat(Posted("/services/getContents.php")),
			f => Assert.Equal(SystemInfo.deviceUniqueIdentifier, f["plateformid"]));
	}

	/// <summary>
	/// Deleting the served contents file makes only that download fail. onDownloadFail fires once
	/// and contents.json is not written, while the news lists still are and done still fires.
	/// </summary>
	[Fact]
	public void WebBehaviour_reports_a_failed_download_and_still_finishes()
	{
		File.Delete(Served("services/getContents.php"));
		TelvoviaWebBehaviour web = WebContent();
		int done = 0, failed = 0;
		web.onDownloadDone = () => done++;
		web.onDownloadFail = () => failed++;
		web.LoadAllContent();
		Wait(() => done > 0);
		Assert.Equal(1, failed);
		Assert.False(File.Exists(Persistent("cache/contents.json")));
		Assert.True(File.Exists(Persistent("cache/newslist.json")));
	}

	/// <summary>
	/// Make alone queues the application start event, and the two SendStats calls follow. The three
	/// posts must arrive in call order, with the device id in plateform on the first.
	/// </summary>
	[Fact]
	public void StatsManager_posts_queued_events_in_order_starting_with_the_application_start()
	{
		TelvoviaStatsManager stats = Make<TelvoviaStatsManager>(s => s.server = Servers.Stats);
		stats.SendStats("PAGE", "home");
		stats.SendStats("GAME", "1");
		Wait(() => Posted("/services/SendStats.php").Count == 3);
		Assert.Equal(new[] { "APPLICATION START", "PAGE home", "GAME 1" }, Posted("/services/SendStats.php").Select(f => f["event"] + " " + f["value"]));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, Posted("/services/SendStats.php")[0]["plateform"]);
	}

	/// <summary>
	/// Two Goto targets let a test read which branch ran from ok.activeSelf and ko.activeSelf;
	/// login is optional and receives the player's name when given.
	/// </summary>
	CheckPlayerRegistrationBehaviour CheckPlayer(out GameObject ok, out GameObject ko, UILabel login = null)
	{
		GameObject okTarget, koTarget;
		GotoNextBehaviour gotoOk = Goto(out okTarget), gotoKo = Goto(out koTarget);
		ok = okTarget;
		ko = koTarget;
		return Make<CheckPlayerRegistrationBehaviour>(c =>
		{
			c.serverAdress = Servers.PlayerInfo;
			c.playerlogin = login;
			c.gotoPlayerOk = gotoOk;
			c.gotoPlayerKo = gotoKo;
		});
	}

	/// <summary>
	/// The served player answer fills the label and the static player record and enables the ok
	/// target; the request carries the device id.
	/// </summary>
	[Fact]
	public void CheckPlayerRegistration_shows_the_registered_player()
	{
		GameObject ok, ko;
		UILabel login = Label("login");
		CheckPlayer(out ok, out ko, login);
		Wait(() => ok.activeSelf || ko.activeSelf);
		Assert.True(ok.activeSelf);
		Assert.Equal("Sam L", login.text);
		Assert.Equal("sam@example.com", CheckPlayerRegistrationBehaviour.player.mail);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, Posted("/services/getPlayer.php")[0]["plateform"]);
	}

	/// <summary>
	/// Both a body that is not player data and a stopped server lead to the ko target.
	/// </summary>
	[Fact]
	public void CheckPlayerRegistration_goes_to_ko_for_an_unknown_device_or_a_dead_server()
	{
		GameObject ok, ko;
		File.WriteAllText(Served("services/getPlayer.php"), "unknown device");
		CheckPlayer(out ok, out ko);
		Wait(() => ok.activeSelf || ko.activeSelf);
		Assert.True(ko.activeSelf);

		StopServer();
		CheckPlayer(out ok, out ko);
		Wait(() => ok.activeSelf || ko.activeSelf);
		Assert.True(ko.activeSelf);
	}

	/// <summary>
	/// Builds the NGUI tree the score screen needs: a scroll view with a grid child, and a row
	/// prefab holding Name and Score labels and an inactive BG that Rows reads as the highlight
	/// mark.
	/// </summary>
	ScoreBehaviour Scores(out UIGrid grid, out GameObject onError)
	{
		GameObject scroll = new GameObject("scroll");
		scroll.AddComponent<UIPanel>();
		UIScrollView view = scroll.AddComponent<UIScrollView>();
		UIGrid g = new GameObject("grid").AddComponent<UIGrid>();
		g.transform.parent = scroll.transform;
		GameObject row = new GameObject("row");
		row.AddComponent<UIWidget>();
		foreach (string child in new[] { "Name", "Score" })
			Label(child).transform.parent = row.transform;
		GameObject bg = new GameObject("BG");
		bg.transform.parent = row.transform;
		bg.SetActive(false);
		GotoNextBehaviour gotoError = Goto(out onError);
		grid = g;
		return Make<ScoreBehaviour>(s =>
		{
			s.uiScrollView = view;
			s.uiGrid = g;
			s.uiErrorLabel = Label("error");
			s.uiRankingLabel = Label("ranking");
			s.uiSwitchRankingBtnLabel = Label("switch");
			s.playerScorePrefab = row;
			s.serverAdressBestScores = Servers.GameScoreBest;
			s.serverAdressSaveScores = Servers.GameScoreSave;
			s.gotoOnError = gotoError;
		});
	}

	/// <summary>
	/// Flattens each grid row to "name score", plus " *" when its BG is active, the form the score
	/// tests compare.
	/// </summary>
	static string[] Rows(UIGrid grid)
	{
		return grid.transform.Cast<Transform>().Select(r => r.FindChild("Name").GetComponent<UILabel>().text + " "
			+ r.FindChild("Score").GetComponent<UILabel>().text + (r.FindChild("BG").gameObject.activeSelf ? " *" : "")).ToArray();
	}

	/// <summary>
	/// The top list gives three rows, one highlighted, under the Top 20 title. ToggleScoreList
	/// sends a second request with offset -10 and 20 records and changes the title. Sending 950
	/// posts that score and must leave the error target off.
	/// </summary>
	[Fact]
	public void ScoreBehaviour_lists_top_and_user_scores_and_sends_the_players_score()
	{
		UIGrid grid;
		GameObject onError;
		ScoreBehaviour scores = Scores(out grid, out onError);
		scores.GetTopScoreList();
		Wait(() => Rows(grid).Length == 3);
		Assert.Equal(new[] { "1.Alex M 1200 points", "2.Sam L 950 points *", "3.Kim P 700 points" }, Rows(grid));
		Assert.Equal("Top 20", scores.uiRankingLabel.text);

		scores.ToggleScoreList();
		Wait(() => Posted("/services/getBestScores.php").Count == 2);
		Assert.Equal(new[] { "0", "-10" }, Posted("/services/getBestScores.php").Select(f => f["offset"]));
		Assert.Equal("20", Posted("/services/getBestScores.php")[1]["maxrecords"]);
		Assert.Equal("Ton Classement", scores.uiRankingLabel.text);

		scores.SendPlayerScoreRequest(950);
		Wait(() => Debug.History.Contains("Log: Sending player score success"));
		Assert.Equal("950", Posted("/services/SaveScore.php")[0]["score"]);
		Assert.False(onError.activeSelf);
	}

	/// <summary>
	/// A list body that is not score data and a save answer other than success both show in the
	/// error label after the connection prefix, and no rows are built.
	/// </summary>
	[Fact]
	public void ScoreBehaviour_shows_an_unparsable_list_or_a_refused_score_as_an_error()
	{
		UIGrid grid;
		GameObject onError;
		File.WriteAllText(Served("services/getBestScores.php"), "maintenance");
		File.WriteAllText(Served("services/SaveScore.php"), "DENIED");
		ScoreBehaviour scores = Scores(out grid, out onError);
		scores.GetTopScoreList();
		Wait(() => onError.activeSelf);
		Assert.Equal("Probleme de connexion :\nmaintenance", scores.uiErrorLabel.text);
		Assert.True(scores.uiErrorLabel.gameObject.activeSelf);

		scores.SendPlayerScoreRequest(10);
		Wait(() => scores.uiErrorLabel.text.EndsWith("DENIED"));
		Assert.Empty(Rows(grid));
	}

	/// <summary>
	/// Registration form with login and mail inputs, a share component and the target enabled on
	/// success; the dialog manager is returned for the error test.
	/// </summary>
	ScoreRegistrationBehaviour Registration(out GameObject registered, out NguiDialogManager dialogs)
	{
		dialogs = Dialogs();
		GotoNextBehaviour gotoOk = Goto(out registered);
		return Make<ScoreRegistrationBehaviour>(r =>
		{
			r.serverAdress = Servers.PlayerRegister;
			r.login = new GameObject("login").AddComponent<UIInput>();
			r.mail = new GameObject("mail").AddComponent<UIInput>();
			r.fbShare = new GameObject("fb").AddComponent<FaceBookShare>();
			r.gotoOnRegistrationOk = gotoOk;
		});
	}

	/// <summary>
	/// The served list is replaced while the first one is still being built. After the toggle, 20
	/// more frames must leave only the new row, so late rows from the first list would fail the
	/// test.
	/// </summary>
	[Fact]
	public void ScoreBehaviour_toggled_while_a_list_is_built_shows_only_the_new_list()
	{
		UIGrid grid;
		GameObject onError;
		ScoreBehaviour scores = Scores(out grid, out onError);
		scores.GetTopScoreList();
		Wait(() => Rows(grid).Length == 1);
		// The new body holds a single score element at position 9.
		File.WriteAllText(Served("services/getBestScores.php"), "<ScoresList><Score position=\"9\" player=\"Zed\" value=\"5\"/></ScoresList>");
		scores.ToggleScoreList();
		Wait(() => Rows(grid).Contains("9.Zed 5 points"));
		Host.Run(20);
		Assert.Equal(new[] { "9.Zed 5 points" }, Rows(grid));
	}

	/// <summary>
	/// The form post sends exactly Login, MailAddress and PlateformId. The profile post builds
	/// Login from the first name and the first letter of the last name, and sends the names and the
	/// birthday as separate fields.
	/// </summary>
	[Fact]
	public void ScoreRegistration_registers_from_the_form_and_from_the_facebook_profile()
	{
		GameObject registered;
		NguiDialogManager dialogs;
		ScoreRegistrationBehaviour reg = Registration(out registered, out dialogs);
		reg.login.value = "Sam";
		reg.mail.value = "sam@mail.example.info";
		reg.SubmitResgistration();
		Wait(() => registered.activeSelf);
		Dictionary<string, string> form = Posted("/services/SetPlayer.php")[0];
		Assert.Equal(new[] { "Login", "MailAddress", "PlateformId" }, form.Keys.OrderBy(k => k));
		Assert.Equal("Sam", form["Login"]);

		registered.SetActive(false);
		reg.RegisterWithFacebook();
		reg.fbShare.ReceiveUserInfo(new Dictionary<string, string> { { "first_name", "Sam" }, { "last_name", "Lee" }, { "email", "sam@example.com" }, { "birthday", "1990-04-12" } });
		Wait(() => registered.activeSelf);
		form = Posted("/services/SetPlayer.php")[1];
		Assert.Equal(("Sam L", "Lee", "Sam", "1990-04-12"), (form["Login"], form["FamilyName"], form["FirstName"], form["BirthDay"]));
	}

	/// <summary>
	/// An empty login and a mail that fails the check open one dialog listing both errors, and
	/// nothing is posted; the dialog's button closes it. A JSON error from the server is then shown
	/// as the dialog text, and the success target stays off.
	/// </summary>
	[Fact]
	public void ScoreRegistration_shows_input_errors_and_the_servers_error_in_a_dialog()
	{
		GameObject registered;
		NguiDialogManager dialogs;
		ScoreRegistrationBehaviour reg = Registration(out registered, out dialogs);
		reg.login.value = "";
		reg.mail.value = "sam@example";
		reg.SubmitResgistration();
		Host.Frame();
		Assert.Equal(("Erreur Inscription", "Login incorrect\nmail not valid"), (dialogs.title.text, dialogs.textContent.text));
		Assert.Empty(Posted("/services/SetPlayer.php"));
		dialogs.buttonGrid.GetComponentInChildren<UIButton>().SendMessage("OnClick");
		Host.Frame();

		File.WriteAllText(Served("services/SetPlayer.php"), "{\"error\":\"Login already used\"}");
		reg.login.value = "Sam";
		reg.mail.value = "sam@example.com";
		reg.SubmitResgistration();
		Wait(() => dialogs.textContent.text == "Login already used");
		Assert.False(registered.activeSelf);
	}

	/// <summary>
	/// API behaviour with a fixed login, password and key, from which the search token is built.
	/// The goto target fires once the consent question is answered.
	/// </summary>
	BrarilixAPI Api(BrarilixGps gps, out GameObject started)
	{
		GotoNextBehaviour gotoStart = Goto(out started);
		return Make<BrarilixAPI>(a =>
		{
			a.urlApi = Servers.BrarilixApi;
			a.login = "shop@example.com";
			a.password = "secret";
			a.apiKey = "key42";
			a.NotificationSubscribeTitle = Text("Offers");
			a.NotificationSubscribeText = Text("Receive offers near you?");
			a.brarilixGps = gps;
			a.gotoStart = gotoStart;
		});
	}

	/// <summary>
	/// One frame after start the consent alert appears with its title, text and two buttons.
	/// Accepting enables the GPS, fires gotoStart and stops further questions. The single search
	/// post is then checked. ts is a Unix time from the last minute. token is CryptographySHA1 of
	/// the salt, then ts, then the key, where the salt is the lowercase hex MD5 of the password
	/// followed by the key in braces.
	/// </summary>
	[Fact]
	public void BrarilixApi_asks_consent_then_searches_offers_with_its_token()
	{
		BrarilixGps gps = Make<BrarilixGps>(g => g.enabled = false);
		GameObject started;
		BrarilixAPI api = Api(gps, out started);
		Host.Frame();
		Assert.Equal(new[] { "Offers", "Receive offers near you?", "Accepter", "Refuser" }, Etcetera.Alerts.Single());
		EtceteraAndroidManager.RaiseAlertButtonClicked("Accepter");
		Assert.True(gps.enabled && started.activeSelf);
		Assert.False(api.ShouldAskForNotification());

		api.GetOfferByLocation(48.11f, -1.68f, 10);
		Wait(() => api.searchDone);
		Assert.Equal("-10%", api.res.data[0].zero.offer);
		Assert.Equal("Rennes", api.res.data[0].zero.shops[0].city.name);

		Dictionary<string, string> q = Posted("/api/v3/search").Single();
		Assert.Equal("shop@example.com", q["login"]);
		Assert.InRange(long.Parse(q["ts"]), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		string salt = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("secret{key42}"))).ToLowerInvariant();
		Assert.Equal(CryptographySHA1.EncryptStringToString(salt + q["ts"] + "key42"), q["token"]);
	}

	/// <summary>
	/// Refusing keeps the GPS off but still fires gotoStart. ShouldAskForNotification reads the
	/// date saved under LAST_NOTIFICATION_REQUEST, and the test expects a new question for a date
	/// eight days back but not for seven and a half.
	/// </summary>
	[Fact]
	public void BrarilixApi_asks_again_only_a_week_after_a_refusal()
	{
		BrarilixGps gps = Make<BrarilixGps>();
		GameObject started;
		BrarilixAPI api = Api(gps, out started);
		Host.Frame();
		EtceteraAndroidManager.RaiseAlertButtonClicked("Refuser");
		Assert.False(gps.enabled);
		Assert.True(started.activeSelf);
		Assert.False(api.ShouldAskForNotification());
		PlayerPrefs.SetString("LAST_NOTIFICATION_REQUEST", DateTime.Now.AddDays(-8).ToString());
		Assert.True(api.ShouldAskForNotification());
		PlayerPrefs.SetString("LAST_NOTIFICATION_REQUEST", DateTime.Now.AddDays(-7.5).ToString());
		Assert.False(api.ShouldAskForNotification());
	}

	/// <summary>
	/// The refusal date is saved while fi-FI is the current culture and read under en-US, and
	/// gotoStart must still fire. The finally block restores the culture before the assertion, so a
	/// failure cannot leave it changed for other tests.
	/// </summary>
	[Fact]
	public void BrarilixApi_reads_a_refusal_saved_under_another_culture()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		GameObject started;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
			Api(Make<BrarilixGps>(), out started);
			Host.Frame();
			EtceteraAndroidManager.RaiseAlertButtonClicked("Refuser");
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Api(Make<BrarilixGps>(), out started);
			Host.Frame();
		}
		finally { CultureInfo.CurrentCulture = before; }
		Assert.True(started.activeSelf);
	}

	/// <summary>
	/// Marks the notification question as answered, so no consent alert is raised, and builds a
	/// disabled auto-starting GPS and an API that each hold the other.
	/// </summary>
	BrarilixGps Gps()
	{
		PlayerPrefs.SetInt("USER_NOTIFICATION_RESPOSE", 1);
		GameObject started;
		BrarilixGps gps = Make<BrarilixGps>(g =>
		{
			g.enabled = false;
			g.autoStart = true;
			g.brarilixLoginWebsite = "http://offers.example/login";
			g.newOfferMessage = Text("New offers near you");
			g.windowErrorTitle = Text("GPS");
			g.serviceErrorMessage = Text("Location unavailable");
		});
		gps.brarilixApi = Api(gps, out started);
		return gps;
	}

	/// <summary>
	/// With a fix set before start, about 32 s of frames let the GPS start and search. One offers
	/// alert appears, and Ok opens the login site. A second fix makes a second search but raises no
	/// new alert.
	/// </summary>
	[Fact]
	public void BrarilixGps_searches_offers_at_a_new_fix_and_opens_the_site_on_ok()
	{
		Input.location.SetFix(48.11f, -1.68f, 0, 10, 10);
		BrarilixGps gps = Gps();
		Host.RunFor(32);
		Wait(() => Etcetera.Alerts.Count == 1);
		Assert.Equal(new[] { "Avantages", "New offers near you", "Ok", "Non Merci" }, Etcetera.Alerts[0]);
		iOSEtceteraManager.RaiseAlertButtonClicked("Ok");
		Assert.Equal("http://offers.example/login", Application.OpenedUrls.Last());

		Input.location.SetFix(48.2f, -1.7f, 0, 10, 10);
		Wait(() => Posted("/api/v3/search").Count == 2 && gps.brarilixApi.searchDone);
		Host.RunFor(2);
		Assert.Single(Etcetera.Alerts);
	}

	/// <summary>
	/// Location turned off by the user leads to window 100 and no search post.
	/// </summary>
	[Fact]
	public void BrarilixGps_shows_window_100_when_location_fails()
	{
		Input.location.isEnabledByUser = false;
		Gps();
		Host.RunFor(2);
		Assert.True(MyGuiWindowManager.instance.isWindowVisible(100));
		Assert.Empty(Posted("/api/v3/search"));
	}

	/// <summary>
	/// home is the URL of the home page, whose allowwininstant is 1 on first show and 0 after a
	/// pause and resume. Links loaded in the web view are parsed by mod. RA and a known game close
	/// the page and enable their targets. An unknown game id raises an alert. Share keeps a URL
	/// that ShareFacebook posts with the default text. ExternalLink records the URL in
	/// Application.OpenedUrls.
	/// </summary>
	[Fact]
	public void EtceteraWebPageManager_shows_pages_and_turns_links_into_actions()
	{
		GameObject ra, share, game;
		GotoNextBehaviour gotoRa = Goto(out ra), gotoShare = Goto(out share), gotoGame = Goto(out game);
		TelvoviaWebBehaviour content = WebContent();
		FaceBookShare fb = new GameObject("fb").AddComponent<FaceBookShare>();
		fb.defaultText = "Look at this";
		EtceteraWebPageManager pages = Make<EtceteraWebPageManager>(e =>
		{
			e.baseOnlineAdress = Servers.WebBase;
			e.appBehaviour = content;
			e.gotoRaMode = gotoRa;
			e.gotoShareMode = gotoShare;
			e.games.Add(new GotoGame { name = "Skate", gameId = 1, gotoObject = gotoGame });
			e.FbShare = fb;
		});
		Host.Frame();
		string home = Site + "home.html?plateformid=" + SystemInfo.deviceUniqueIdentifier + "&version=1.5&allowwininstant=";
		pages.ShowHomePage();
		Assert.Equal(home + "1", Etcetera.WebPageUrl);

		EtceteraAndroidManager.RaiseWebViewUrlLoading(Site + "home.html?mod=RA");
		Host.RunFor(0.2f);
		Assert.True(ra.activeSelf);
		Assert.Null(Etcetera.WebPageUrl);

		pages.ShowNewsPage();
		Assert.Equal(Site + "newslist.html", Etcetera.WebPageUrl);
		EtceteraAndroidManager.RaiseWebViewUrlLoading(Site + "x?mod=game&game=9");
		Assert.Equal("Le jeu #9 n'est pas défini", Etcetera.Alerts.Last()[1]);
		EtceteraAndroidManager.RaiseWebViewUrlLoading(Site + "x?mod=game&game=1");
		Host.RunFor(0.2f);
		Assert.True(game.activeSelf);
		Assert.Null(Etcetera.WebPageUrl);

		EtceteraAndroidManager.RaiseWebViewUrlLoading(Site + "x?mod=Share&url=http://partner.example/");
		pages.ShareFacebook();
		Host.RunFor(0.2f);
		Assert.True(share.activeSelf);
		Assert.Equal(new[] { "Look at this" }, fb.shared);

		pages.ShowNewsPage();
		EtceteraAndroidManager.RaiseWebViewUrlLoading(Site + "x?mod=ExternalLink&url=http://partner.example/");
		Assert.Equal("http://partner.example/", Application.OpenedUrls.Last());
		// Pausing and resuming reloads the home page and the content, so contents.json exists
		// afterwards.
		Host.ApplicationPause(true);
		Host.ApplicationPause(false);
		Wait(() => Etcetera.WebPageUrl == home + "0");
		Assert.True(File.Exists(Persistent("cache/contents.json")));
	}

	/// <summary>
	/// One frame after start the sender id is registered; the Registered event then posts the token
	/// with type G and the device id.
	/// </summary>
	[Fact]
	public void TelletiaGcm_registers_and_posts_the_registration_id()
	{
		Make<TelletiaGCM>(g =>
		{
			g.senderID = "1234";
			g.serverGcmAdress = Servers.PushNotification;
		});
		Host.Frame();
		Assert.Equal(new[] { "1234" }, GCM.SenderIds);
		GCM.RaiseRegistered("device-token");
		Wait(() => GCM.RegisteredOnServer);
		Dictionary<string, string> form = Posted("/services/RegisterNotificationDevice.php").Single();
		Assert.Equal(("G", "device-token", SystemInfo.deviceUniqueIdentifier), (form["type"], form["tocken"], form["plateformid"]));
	}

	/// <summary>
	/// Moving the served script away makes the first upload fail. Once it is back, a new instance
	/// sends the same token again without another Registered event.
	/// </summary>
	[Fact]
	public void TelletiaGcm_sends_the_id_again_at_the_next_start_after_a_failed_upload()
	{
		string php = Served("services/RegisterNotificationDevice.php");
		File.Move(php, php + ".off");
		TelletiaGCM gcm = Make<TelletiaGCM>(g => g.serverGcmAdress = Servers.PushNotification);
		Host.Frame();
		GCM.RaiseRegistered("device-token");
		Wait(() => Debug.History.Contains("Log: Error while registering to the server"));
		File.Move(php + ".off", php);
		UnityEngine.Object.Destroy(gcm.gameObject);
		Make<TelletiaGCM>(g => g.serverGcmAdress = Servers.PushNotification);
		Wait(() => GCM.RegisteredOnServer);
		Assert.Equal("device-token", Posted("/services/RegisterNotificationDevice.php").Last()["tocken"]);
	}
}
