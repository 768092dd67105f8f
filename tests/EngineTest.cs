using System;
using System.IO;
using System.Net;
using System.Net.Http;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh scene and a fresh data folder for each test.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataRoot = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));

	readonly IWebProxy proxyBefore = HttpClient.DefaultProxy;
	protected StandInService service;
	protected string www;

	protected EngineTest()
	{
		Directory.CreateDirectory(DataRoot);
		Host.Reset();
		Application.DataRoot = DataRoot;
	}

	// Adds T on an inactive object, lets setup fill what the inspector would, then activates it.
	protected static T Make<T>(Action<T> setup = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (setup != null) setup(c);
		go.SetActive(active);
		return c;
	}

	protected static UILabel Label(string name) { return new GameObject(name).AddComponent<UILabel>(); }

	protected static LoadingGui Loading()
	{
		return Make<LoadingGui>(l =>
		{
			l.panelPage = new GameObject("panel").AddComponent<UIPanel>();
			l.wheelSprite = new GameObject("wheel").AddComponent<UISprite>();
			l.progressBar = new GameObject("bar").AddComponent<UIProgressBar>();
			l.loadInfoLabel = Label("info");
			l.displayPercentLabel = Label("percent");
		});
	}

	protected static NguiDialogManager Dialogs()
	{
		GameObject button = new GameObject("button");
		button.AddComponent<UIButton>();
		button.AddComponent<UILabel>();
		return Make<NguiDialogManager>(d =>
		{
			d.panel = new GameObject("dialog").AddComponent<UIPanel>();
			d.title = Label("title");
			d.textContent = Label("text");
			d.buttonGrid = new GameObject("grid").AddComponent<UIGrid>();
			d.buttonPrefabs = button;
		});
	}

	// Serves a copy of the stand-in service's folder on loopback and points the HTTP stand-ins at it.
	protected void StartService()
	{
		www = Path.Combine(DataRoot, "www");
		foreach (string f in Directory.GetFiles(StandInService.DefaultFolder, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(www, Path.GetRelativePath(StandInService.DefaultFolder, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		service = new StandInService(www);
		service.Start();
		service.UseAsProxy();
	}

	// The server goes away: the proxy still points at its closed port.
	protected void StopServer()
	{
		service.Dispose();
		HttpClient.DefaultProxy = new WebProxy(service.Url);
	}

	public virtual void Dispose()
	{
		if (service != null) service.Dispose();
		HttpClient.DefaultProxy = proxyBefore;
		Host.Reset();
		try { Directory.Delete(DataRoot, true); } catch (IOException) { }
	}
}
