using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps one world in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one save folder of the test run. The game fixes its save folder on first use, so it is set
/// once, before any test runs, to a fresh folder of this run (never the home folder).
/// </summary>
internal static class TestData
{
	public static string Folder { get; private set; }

	[ModuleInitializer]
	internal static void Choose()
	{
		Folder = Path.Combine(Path.GetTempPath(), "Game.Tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable(Host.Boot.DataPathVariable, Folder);
		AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
		{
			if (Directory.Exists(Folder))
			{
				Directory.Delete(Folder, true);
			}
		};
	}
}
