/*
 * Maps RRScene values to Unity scene names and groups them into menu, gameplay and known sets.
 * Each set is built on first access and cached in a static field as a read-only collection.
 * GetCurrent and IsCurrent compare Application.loadedLevelName with GetName, so each string
 * returned by GetName must match its scene's name exactly.
 */
using SGF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public static class SceneExtensions
{
	#region Properties

	public static ReadOnlyCollection<RRScene> MenuScenes
	{
		get
		{
			if (menuScenes == null)
			{
				List<RRScene> scenes = new List<RRScene>();

				// Listed explicitly, so a new enum member never becomes a menu scene unless it is
				// added here.
				scenes.Add(RRScene.Empty);
				scenes.Add(RRScene.MainMenu);
				scenes.Add(RRScene.Garage);
				scenes.Add(RRScene.OpeningSplash);

				menuScenes = new ReadOnlyCollection<RRScene>(scenes);
			}

			return menuScenes;
		}
	}

	public static ReadOnlyCollection<RRScene> GameplayScenes
	{
		get
		{
			if (gameplayScenes == null)
			{
				Array scenes = Enum.GetValues(typeof(RRScene));
				// This local shadows the static cache, which is why the assignment below qualifies
				// the field with SceneExtensions. The return after the block reads the static
				// field.
				List<RRScene> gameplayScenes = new List<RRScene>();

				for (int index = 0; index < scenes.Length; ++index)
				{
					// Skips Unknown, the member with value 0, Garage and MainMenu. Every other
					// member counts as gameplay, including Empty and OpeningSplash unless one of
					// them is the 0 member.
					if ((RRScene)scenes.GetValue(index) == RRScene.Unknown || (int)scenes.GetValue(index) == 0 || (RRScene)scenes.GetValue(index) == RRScene.Garage || (RRScene)scenes.GetValue(index) == RRScene.MainMenu)
						continue;

					gameplayScenes.Add((RRScene)scenes.GetValue(index));
				}

				SceneExtensions.gameplayScenes = new ReadOnlyCollection<RRScene>(gameplayScenes);
			}

			return gameplayScenes;
		}
	}

	public static ReadOnlyCollection<RRScene> KnownScenes
	{
		get
		{
			if (knownScenes == null)
			{
				Array scenes = Enum.GetValues(typeof(RRScene));
				List<RRScene> knownScenes = new List<RRScene>();

				for (int index = 0; index < scenes.Length; ++index)
				{
					// Every member except Unknown, so GetCurrent never asks GetName about Unknown.
					if ((RRScene)scenes.GetValue(index) == RRScene.Unknown)
						continue;

					knownScenes.Add((RRScene)scenes.GetValue(index));
				}

				SceneExtensions.knownScenes = new ReadOnlyCollection<RRScene>(knownScenes);
			}

			return knownScenes;
		}
	}

	#endregion

	#region Methods

	private static ReadOnlyCollection<RRScene> menuScenes;

	private static ReadOnlyCollection<RRScene> gameplayScenes;

	private static ReadOnlyCollection<RRScene> knownScenes;

	public static string GetCurrentName()
	{
		return Application.loadedLevelName;
	}

	public static RRScene GetCurrent()
	{
		// Linear scan: the first known scene whose name equals the loaded level's name is
		// returned, and Unknown if none matches.
		for (int knownSceneIndex = 0; knownSceneIndex < KnownScenes.Count; ++knownSceneIndex)
		{
			RRScene knownScene = KnownScenes[knownSceneIndex];
			string sceneName = GetCurrentName();

			if (knownScene.GetName() == sceneName)
				return knownScene;
		}

		return RRScene.Unknown;
	}

	public static bool IsCurrent(this RRScene scene)
	{
		return Application.loadedLevelName == scene.GetName();
	}

	public static bool IsMenu(this RRScene scene)
	{
		for (int menuSceneIndex = 0; menuSceneIndex < MenuScenes.Count; ++menuSceneIndex)
		{
			if (MenuScenes[menuSceneIndex] == scene)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns null, after logging, for Unknown and for any member not listed. Name comparisons
	/// therefore find no match for those members.
	/// </summary>
	public static string GetName(this RRScene scene)
	{
		switch (scene)
		{
			case RRScene.Unknown:
				Debuger.LogWarning("Attempting to get the name of an unknow scene. This probably indicates a bug.");
				return null;

			case RRScene.Empty:
				return "Empty";

			case RRScene.MainMenu:
				return "MainMenu";

			case RRScene.Garage:
				return "Garage";

			case RRScene.Game:
				return "Game";

			case RRScene.OpeningSplash:
				return "Opening Splash";

			default:
				Debuger.LogError($"Unimplemented {scene.GetType()}: {scene}");
				return null;
		}
	}

	#endregion
}
