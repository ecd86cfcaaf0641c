/// <summary>
/// The tutorial steps reported to analytics when shown; each value is the step's place in
/// FlurryAnalysis's list of step labels.
/// </summary>
public enum TutorialStep
{
	STEER = 1,	// "2_enter scene": the HUD's first actuation
	ATTACK = 2	// "3_pick_pistol": the ranged attack button first appears
}

/// <summary>
/// The tutorial screens reported to analytics when shown, sent as their place in
/// FlurryAnalysis's list of step labels.
/// </summary>
public enum TutorialShowType
{
	TutorialStore = 4,	// "5_level_win": the first win, before the store tutorial
	TutorialEndMenu = 5	// "6_back_menu1": back to the menu from that first win
}
