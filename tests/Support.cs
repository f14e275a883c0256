using System;
using System.IO;
using System.Linq;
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

	/// How many lines of the output are exactly this.
	protected int Times(string line) { return Output.Split('\n').Count(l => l.TrimEnd() == line); }

	/// How many scene objects have this name.
	protected static int Count(string name) { return EngineHost.SceneObjects().Count(o => o.name == name); }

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

/// A game as the example starts and plays it, driven by the example's commands.
public abstract class GameTest : EngineTest
{
	protected Game game;

	protected GameTest(string name) { game = Game.Start(name); }

	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
			game.Run(command);
	}
}
