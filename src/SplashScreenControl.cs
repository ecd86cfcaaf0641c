using System.Collections;
using UnityEngine;

/// <summary>
/// The splash screens. In the Opening Splash scene the logos fade in and out one after another,
/// then the MainMenu scene is loaded with the control still up; there GUIManager fades to black and
/// asks for the title splash, which leads into the main menu.
/// </summary>
public class SplashScreenControl : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Logos shown one after another in the Opening Splash scene")]
	private UIWidget[] openingSplashes;

	[SerializeField]
	[Tooltip("Title splash shown before the main menu")]
	private UIWidget mainMenuSplash;

	[SerializeField]
	[Tooltip("Seconds each splash stays fully shown")]
	private float splashDuration = 2f;

	[SerializeField]
	[Tooltip("Seconds a splash takes to fade in or out")]
	private float splashFadeDuration = 0.5f;

	public void Initialize()
	{
		for (int i = 0; i < openingSplashes.Length; i++)
		{
			openingSplashes[i].alpha = 0f;
		}
		mainMenuSplash.alpha = 0f;
	}

	public void DisplayOpeningSplash()
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(OpeningSplashSequence());
	}

	public void BeginSplashDisplayMainMenu()
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(MainMenuSplashSequence());
	}

	private IEnumerator OpeningSplashSequence()
	{
		for (int i = 0; i < openingSplashes.Length; i++)
		{
			yield return Fade(openingSplashes[i], 0f, 1f);
			yield return Wait(splashDuration);
			yield return Fade(openingSplashes[i], 1f, 0f);
		}
		// The control stays active, so the MainMenu scene shows the title splash next.
		Manager<Overseer>.Instance.GoToSceneSync(RRScene.MainMenu, LoadingScreen.HintType.NoLoadingScreen);
	}

	/// <summary>
	/// Runs behind the black obfuscator that GUIManager faded in: the title comes up, stays, and the
	/// screen fades to black again before the main menu replaces it.
	/// </summary>
	private IEnumerator MainMenuSplashSequence()
	{
		mainMenuSplash.alpha = 1f;
		GUIManager.FadeIn(splashFadeDuration);
		yield return Wait(splashFadeDuration + splashDuration);

		GUIManager.FadeOut(splashFadeDuration, delegate
		{
			mainMenuSplash.alpha = 0f;
			gameObject.SetActive(false);
			GUIManager.MainMenu.Show(false);
			GUIManager.FadeIn(splashFadeDuration);
		});
	}

	private static IEnumerator Wait(float seconds)
	{
		float timer = 0f;
		while (timer < seconds)
		{
			timer += RealTime.deltaTime;
			yield return null;
		}
	}

	private IEnumerator Fade(UIWidget widget, float from, float to)
	{
		float timer = 0f;
		while (timer < splashFadeDuration)
		{
			timer += RealTime.deltaTime;
			widget.alpha = Mathf.Lerp(from, to, timer / splashFadeDuration);
			yield return null;
		}
		widget.alpha = to;
	}
}
