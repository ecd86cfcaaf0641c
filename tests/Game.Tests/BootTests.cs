using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the host plays it: the MainMenu scene's placeholder brings in the Overseer, which
/// loads the save, initializes the application and the scene, and the main menu comes up. The
/// game's other starts: the opening splash, and the Game scene opened directly in a debug game mode.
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

	[Fact]
	public void TheOpeningSplashShowsItsSplashesThenTheMainMenuComesUp()
	{
		Engine.ResetWorld();
		try
		{
			Boot.Setup(RRScene.OpeningSplash);
			Boot.Run(1.5f);
			Assert.Equal(1f, Loader.Get<UIWidget[]>(GUIManager.SplashScreenControl, "openingSplashes")[0].alpha);
			Assert.False(GUIManager.MainMenu.IsShowing);

			Boot.Run(8f);
			Assert.True(RRScene.MainMenu.IsCurrent());
			Assert.True(GUIManager.MainMenu.IsShowing);
		}
		finally
		{
			Engine.ResetWorld();
		}
	}

	[Fact]
	public void TheGameSceneOpenedInTheDebugModeStartsAMissionAndRestartsOnceItIsWon()
	{
		Engine.ResetWorld();
		GameMode.Type defaultGameType = RRDebug.DefaultGameType;
		int starts = 0;
		Action onStart = () => starts++;
		Mission.MissionStartingAction += onStart;
		try
		{
			RRDebug.DefaultGameType = GameMode.Type.Debug;
			Boot.Setup(RRScene.Game);
			Boot.Run(1f);
			Assert.IsType<GameMode_Debug>(GameMode.Current);
			Assert.True(GameMode.Current.CurrentMission.IsActuated);
			Assert.Equal(1, starts);

			GameMode.Current.CurrentMission.DEBUG_ForceMissionWin();
			Assert.True(Boot.Run(30f, () => starts == 2, null));
			// Once, and at full speed.
			Boot.Run(2f);
			Assert.Equal(2, starts);
			Assert.Equal(1f, Time.timeScale);
		}
		finally
		{
			Mission.MissionStartingAction -= onStart;
			RRDebug.DefaultGameType = defaultGameType;
			Engine.ResetWorld();
		}
	}
}
