using UnityEngine;

/// <summary>
/// Covers a scene change. Overseer shows it before tearing the old scene down and hides it once the
/// new one is up; a MissionStats screen keeps the load waiting (isLoading) while it is read, and can
/// then wait for the player to press continue (IsWaitingForUserInput).
/// </summary>
public class LoadingScreen : GUIMenu
{
	public enum HintType
	{
		Random,
		NoLoadingScreen,
		MissionStats,
		FadeToBlack
	}

	[SerializeField]
	[Tooltip("Shows one of the hints below while loading")]
	private UILabel hintLabel;

	[SerializeField]
	[Tooltip("Hints picked at random for HintType.Random")]
	private string[] hints;

	[SerializeField]
	[Tooltip("Mission stats shown for HintType.MissionStats")]
	private GameObject missionStatsRoot;

	[SerializeField]
	[Tooltip("Seconds (unscaled) the mission stats stay up before the load goes on")]
	private float missionStatsDuration = 3f;

	[SerializeField]
	[Tooltip("When set, mission stats stay up after loading until this is pressed")]
	private GUIInteractable continueButton;

	private HintType currentHint;
	private float statsTimer;

	public bool isLoading { get; private set; }

	public bool IsWaitingForUserInput { get; private set; }

	protected override void AttemptInitializeGUIPopup()
	{
		base.AttemptInitializeGUIPopup();

		if (continueButton != null)
		{
			continueButton.onClick = ContinueClicked;
			continueButton.gameObject.SetActive(false);
		}
	}

	public void Show(HintType hintType, float fadeTime)
	{
		if (hintType == HintType.NoLoadingScreen)
		{
			return;
		}

		currentHint = hintType;
		// Only mission stats hold the load back; the other screens just cover it.
		isLoading = hintType == HintType.MissionStats;
		statsTimer = 0f;
		IsWaitingForUserInput = false;

		bool showHint = hintType == HintType.Random && hints != null && hints.Length > 0;
		hintLabel.gameObject.SetActive(showHint);
		if (showHint)
		{
			hintLabel.text = hints[Random.Range(0, hints.Length)];
		}
		if (missionStatsRoot != null)
		{
			missionStatsRoot.SetActive(hintType == HintType.MissionStats);
		}

		fadeDuration = fadeTime;
		ShowInternal(null, SystemInputOnly, fadeTime <= 0f);
	}

	public void Hide(float fadeTime)
	{
		if (!IsShowing)
		{
			return;
		}
		isLoading = false;
		fadeDuration = fadeTime;

		if (currentHint == HintType.MissionStats && continueButton != null)
		{
			IsWaitingForUserInput = true;
			continueButton.gameObject.SetActive(true);
			return;
		}
		HideGUIPopup(fadeTime <= 0f);
	}

	protected override void Update()
	{
		base.Update();

		if (!isLoading)
		{
			return;
		}
		statsTimer += RealTime.deltaTime;
		if (statsTimer >= missionStatsDuration)
		{
			isLoading = false;
		}
	}

	private void ContinueClicked()
	{
		IsWaitingForUserInput = false;
		continueButton.gameObject.SetActive(false);
		HideGUIPopup(fadeDuration <= 0f);
	}
}
