using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host plays it: the MainMenu scene's placeholder brings in the Overseer, which
/// loads the save, initializes the application and the scene, and the main menu comes up.
/// </summary>
public class BootTests
{
	[Fact]
	public void TheBootEndsOnTheMainMenuWithTheSaveWritten()
	{
		Engine.ResetWorld();
		DateTime start = DateTime.Now.AddSeconds(-1);
		try
		{
			Boot.Setup();
			Boot.Run(5f);

			Assert.True(GUIManager.MainMenu.IsShowing);
			FileInfo save = new FileInfo(Boot.SaveFilePath("PlayerData.save"));
			Assert.True(save.Exists && save.Length > 0 && save.LastWriteTime >= start);
		}
		finally
		{
			Engine.ResetWorld();
		}
	}
}
