using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and an empty save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	static GameTest()
	{
		Environment.SetEnvironmentVariable("SYLARIA_DATA", Path.Combine(Path.GetTempPath(), "sylaria-tests-" + Guid.NewGuid().ToString("N")));
	}

	protected GameTest()
	{
		Engine.Reset();
		Directory.CreateDirectory(Application.persistentDataPath);
		foreach (string file in Directory.GetFiles(Application.persistentDataPath))
			File.Delete(file);
		Memorizer.list.Clear();
		SaveDataCheckManager.oldData = false;
		SaveDataCheckManager.error = false;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
	}
}
