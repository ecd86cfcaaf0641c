using System;
using System.Collections.Generic;

/// <summary>
/// A full-screen menu. The menus on screen are kept in the order they were shown; CurrentMenu is
/// the latest one still up, so hiding a menu gives the menu under it back its place.
/// </summary>
public abstract class GUIMenu : GUIPopup
{
	private static readonly List<GUIMenu> shownMenus = new List<GUIMenu>();

	public static GUIMenu CurrentMenu
	{
		get
		{
			// A menu destroyed with its scene never hid; it is dropped here.
			shownMenus.RemoveAll(menu => menu == null);
			return shownMenus.Count > 0 ? shownMenus[shownMenus.Count - 1] : null;
		}
	}

	protected override void ShowInternal(Action onHide, bool[] allowInputForPlayerIndex, bool fast)
	{
		base.ShowInternal(onHide, allowInputForPlayerIndex, fast);

		shownMenus.Remove(this);
		shownMenus.Add(this);
	}

	public override void HideGUIPopup(bool fast = false)
	{
		shownMenus.Remove(this);
		base.HideGUIPopup(fast);
	}

	/// <summary>
	/// Leaves the menu for the one it was shown over, running the hide callback.
	/// </summary>
	protected virtual void BackClicked()
	{
		HideGUIPopup();
	}

	protected virtual void DoneClicked()
	{
		HideGUIPopup();
	}

	/// <summary>
	/// Hides without the hide callback and plays the current mission again.
	/// </summary>
	protected virtual void RetryClicked()
	{
		onHideCallback = null;
		HideGUIPopup();
		if (GameMode.Current != null)
		{
			GameMode.Current.RestartMission();
		}
	}

	protected override void OnDestroy()
	{
		shownMenus.Remove(this);
		base.OnDestroy();
	}
}
