using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh scene and a fresh data folder for each test.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataRoot = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Directory.CreateDirectory(DataRoot);
		Host.Reset();
		Application.DataRoot = DataRoot;
	}

	public virtual void Dispose()
	{
		Host.Reset();
		try { Directory.Delete(DataRoot, true); } catch (IOException) { }
	}
}
