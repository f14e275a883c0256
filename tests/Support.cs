using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts a fresh run of the stand-in player, with its own data folder, and reads what
/// the scripts and the stand-ins print.
public abstract class EngineTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();

	protected EngineTest()
	{
		EngineHost.Reset();
		EngineHost.dataPath = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));
		Console.SetOut(output);
	}

	protected string Output { get { return output.ToString(); } }

	/// Builds a scene the way a level loads: every object wakes once all are built.
	protected static void Scene(Action build)
	{
		EngineHost.RegisterLevel(0, build);
		EngineHost.LoadLevel(0);
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Step();
	}

	public virtual void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(EngineHost.dataPath))
			Directory.Delete(EngineHost.dataPath, true);
	}
}
