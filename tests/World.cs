using System;
using System.IO;
using StandIn;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a scene in the stand-in for one test, in a data folder of the tests' own.
/// </summary>
static class World
{
	/// <summary>The saved games' extension, as the game's type names it.</summary>
	public static readonly string SaveExtension = "." + NetworkController.gameType.Split('_')[0].ToLowerInvariant();

	static World()
	{
		Engine.DataFolder = Path.Combine(Path.GetTempPath(), "standin-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("HOME", Engine.DataFolder);
	}

	/// <summary>A new run of the start: no stored preferences, saves or hosted games.</summary>
	public static Host Start(out string output)
	{
		if (Directory.Exists(Engine.DataFolder)) Directory.Delete(Engine.DataFolder, true);
		Directory.CreateDirectory(Engine.DataFolder);
		var host = new Host();
		output = host.Begin();
		return host;
	}

	/// <summary>Runs the commands as a user types them, and returns what the host printed.</summary>
	public static string Run(this Host host, params string[] commands)
	{
		string output = string.Empty;
		foreach (var c in commands) output += host.Execute(c);
		return output;
	}

	/// <summary>A new single-player game with the wolf Luna, past the welcome tutorial.</summary>
	public static Host InGame()
	{
		var host = Start(out _);
		host.Run("click NEW SINGLE PLAYER", "set 1 Luna", "click Save Wolf & Play Game", "frames 3", "click OK", "click Close");
		return host;
	}

	/// <summary>The host command that puts the mouse over a world position.</summary>
	public static string MouseAt(Vector3 position)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(position);
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y);
	}

	/// <summary>An empty scene; objects made after it take part from the next frame.</summary>
	public static void Empty()
	{
		Engine.RegisterLevel(99, () => { });
		Engine.Start(99);
	}

	public static GameObject Agent(string name, Vector3 position, params Type[] parts)
	{
		var g = new GameObject(name);
		g.transform.position = position;
		g.AddComponent<BoidBase>();
		foreach (var t in parts) g.AddComponent(t);
		return g;
	}

	public static Transform Point(Vector3 position)
	{
		var g = new GameObject("point");
		g.transform.position = position;
		return g.transform;
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Xunit.Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
	}
}
