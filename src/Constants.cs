/*
 * Shared game-wide types: serializable data structs for animator states, player state and ragdoll
 * bones, enums for scenes, UI windows, road pieces and bonuses, interfaces for UI state and
 * achievements, and event delegates. None of it holds logic; each type only fixes names, numbers
 * and signatures.
 */
using System;
using Object = System.Object;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save this pair and show it in the Inspector; nameHash is stored next to
/// the name, not computed here.
/// </summary>
[Serializable]
public struct AnimatorStateReference
{
	public string name;
	public int nameHash;	
}

public enum BonusType
{
	Gold,
	Weapon,
	Level
}

public interface IGUIStateful
{
	void GoToState(GUIState state);	
}

public enum GUIState
{
	Normal,
	Selected,
	Pressed,
	Disabled
}

public enum HorizontalAlignment
{
	Left,
	Center,
	Right
}

public interface IAchievementUXHandler
{
	bool AchievementCompleted(RRAchievement achievement);
	void AchievementProgressing(RRAchievement achievement, float progress);
}

public interface IUnlockable
{
	LockCondition LockCondition { get;}
	SpriteReference Sprite { get;	}
	string ItemName { get; }
}
public interface IUnlockableNew
{
	bool IsLocked { get;}
	SpriteReference Sprite { get;	}
	string ItemName { get; }
}

public enum InputSource
{
	Writeable,
	MouseAndKeyboard,
	AcceleromaterAndButton
}

public enum MissionTypeProxy
{
	Race,
	Kill,
	Boss
}

public interface OnButtonClickListener
{
	void OnButtonClick(String buttonName, int buttonId);
}

public delegate void OnFullSCreenExitClosedListener();

public delegate void OnPurcasePackageSuccess(string skuId);

public enum OnSaleSubProductType
{
	Bike,
	Rider,
	Weapon
}

/// <summary>
/// Copying this struct copies the numbers, but weaponIndices is an array reference, so both copies
/// share one array.
/// </summary>
[Serializable]
public struct PlayerState
{
	public float playerHealth;
	public float playerMaxHealth;
	public float playerNitro;
	public int playerCash;
	public int playerXP;
	public int[] weaponIndices;
}

public enum RRGang
{
	None,
	SIGMA,
	REAPER,
	PHANTOM,
	JACKAL
}

public enum RRScene
{	
    /// <summary>
    /// Unknown at -1 means no matching scene; from Empty on, each member is tied to a build index
    /// per its note, so this order must match the build settings.
    /// </summary>
    Unknown = -1,
	Empty = 0,///< this is buildindex 0
	MainMenu, ///< this is buildindex 1
	Garage,   ///< this is buildindex 2
	Game,    ///< buildindex 3
    OpeningSplash, //buildindex 4
}

[Serializable]
public struct RagdollBones
{
	public Transform parent;
	public Transform head;
    public Transform spine1;

	public Transform leftArm;
	public Transform leftForeArm;

	public Transform rightArm;
	public Transform rightForeArm;

	public Transform hips;

	public Transform leftUpLeg;
	public Transform leftLeg;

	public Transform rightUpLeg;
	public Transform rightLeg;

}

public enum RandomSpawnerShape
{
	Box,
	Sphere
}

public enum RoadLightType
{
	Day,
	Night
}

[Serializable]
public enum RoadMapType
{
	Desert,
	Urban,
	/// <summary>
	/// None is pinned at 20 instead of following Urban at 2, so adding map types after Urban never
	/// changes its number.
	/// </summary>
	None = 20
}

public enum SegmentPoolType
{
	Stragith200m,
	Stragith500m,
	StragithSpecial200m,
	StragithSpecial500m,
	StragithBridge,
	StragithSpecialEnter,
	Other
}

public delegate void StateChangeListener(Doodle.UIWindowBase currentState);

public enum UIWindowColliderMode
{
	None,
	Normal,
	WithBg
}

public enum UIWindowShowMode
{	
	DoNothing,
	HideOtherWindow,
	DestoryOtherWindow
}

public enum UIWindowType
{
	Normal,
	Fixed,
	Dialog
}

public enum WindowID
{
	/// <summary>
	/// Every value is explicit, so reordering members keeps each ID's number; 0 is both the invalid
	/// ID and the enum's default value.
	/// </summary>
	WindowID_Invaild = 0,
	WindowID_MainMenu = 1,
	WindowID_Shop = 2,
	WindowID_Gaming = 3,
	WindowID_GameOver = 4,
	Dialog_Settings = 5,
	Dialog_Pause = 6,
	Dialog_DailyBonus = 7,
	Dialog_Rating = 8,
	Dialog_Exit = 9
}

public delegate void XEventListener(string name, int id);
