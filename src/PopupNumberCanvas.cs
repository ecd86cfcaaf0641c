/*
 * Shows world-space text popups that rise and fade, drawn from a shared static pool.
 * CreateNewPopup takes a free instance, sets its text, color, position and scale, starts an alpha
 * fade and parents it to an actor's camera pivot. Update then moves it upward each frame until the
 * fade time has passed and hands it back to the pool. Reset restores alpha and scale and parks the
 * instance out of view. Initialize must run before any CreateNewPopup, because objectPool stays
 * null until then.
 */
using SGF;
using BradaNo.Tools;
using UnityEngine;
using UnityEngine.UI;


public class PopupNumberCanvas : MonoBehaviour, BradaNo.Tools.IResetable
{
	[SerializeField]
	[Tooltip("The speed that the icon will slowly float up toward the sky.")]
	private float FloatUpwardSpeed = 0.1f;

	private const float DefaultPopupLocalScale = 3.33f;
	private const float FadeOutDuration = 2f;
	public static Color32 nitroPopupColor = new Color32(32, 211, 236, 255);

	[Tooltip("Our uGUI text object that displays the actual text of our popup")]
	[SerializeField]
	private Text UI_text;

	private float momentFadeOutStarted;
	private static BradaNo.Tools.GameObjectPool<PopupNumberCanvas> objectPool;

	private void Awake()
	{
		Overseer.TearingDownScene += SceneTeardownHandler;
	}

	private void Update()
	{
		// The popup lives exactly FadeOutDuration seconds: one started at time 10.0 is recycled on
		// the first frame after 12.0.
		if (Time.time > momentFadeOutStarted + FadeOutDuration)
		{
			Recycle(this);
		}
		else
		{
			// The step is per frame, not per second: at 0.1 and 60 frames a second it rises 6
			// local units a second.
			transform.localPosition += FloatUpwardSpeed * Vector3.up;
		}
	}

	private static void Recycle(PopupNumberCanvas popupNumberCanvas)
	{
		objectPool.Recycle(ref popupNumberCanvas);
	}

	private void OnDestroy()
	{
		Overseer.TearingDownScene -= SceneTeardownHandler;
	}

	//-------------------------------------------------------------------------
	//
	//	These are the publicly called functions for constructing popups
	//
	//-------------------------------------------------------------------------
	public static void CreateNewPopup(Vector3 popupCreationPoint, Actor actorToFollow, string textToDisplay, Color textColor, bool letTextMeshPersistLonger = false, float size = 0.0f)
	{
		if (RRDebug.DisableHUDElements)
		{
			return;
		}

		PopupNumberCanvas popupNumberCanvas = objectPool.GetFree();

		// With no free instance the popup is dropped silently.
		if (popupNumberCanvas == null)
		{
			return;
		}

		popupNumberCanvas.enabled = true;
		popupNumberCanvas.transform.position = popupCreationPoint;
		popupNumberCanvas.transform.rotation = Quaternion.identity;
		popupNumberCanvas.UI_text.text = textToDisplay;
		popupNumberCanvas.UI_text.color = textColor;
		// The fade ignores time scale and lasts as long as the lifetime Update checks, so the text
		// reaches zero alpha as it is recycled.
		popupNumberCanvas.UI_text.CrossFadeAlpha(0.0f, FadeOutDuration, true);
		popupNumberCanvas.momentFadeOutStarted = Time.time;
		popupNumberCanvas.GluePopupToPlayerCamera(actorToFollow);

		// A size of 0 means the default scale of 3.33.
		if (size != 0.0f)
		{
			popupNumberCanvas.transform.localScale = new Vector3(size, size, size);
		}
		else
		{
			popupNumberCanvas.transform.localScale = new Vector3(DefaultPopupLocalScale, DefaultPopupLocalScale, DefaultPopupLocalScale);
		}

		if (letTextMeshPersistLonger)
		{
			// Halves the rise speed from its serialized default of 0.1.
			popupNumberCanvas.FloatUpwardSpeed = 0.05f;
		}
	}

	public void GluePopupToPlayerCamera(Actor actor)
	{
        var cameraPivot = actor.UnchangingElements.myCameraPivot;
        if (cameraPivot != null)
        {
            var pivotTransform = cameraPivot.transform;
            transform.forward = pivotTransform.forward;
            // Once parented, the popup follows the camera pivot, and Update's localPosition steps
            // are relative to it.
            transform.SetParent(pivotTransform);
        }
        else
        {
            Debuger.LogWarning("Attempting to glue a 3d popup to an actor that doesn't have a camera pivot!");
        }
	}

	public void Reset()
	{
		// Restores full alpha at once, undoing the fade.
		UI_text.CrossFadeAlpha(1.0f, 0.0f, true);
		this.transform.localScale = Vector3.one;
		// Parks the idle instance 1000 units up, out of view.
		this.transform.position = Vector3.up * 1000f;
		this.enabled = false;
	}

	public static void Initialize()
	{
		GameObject popupNumberCanvasPoolObject = Manager<SceneManager>.Instance == null
			? new GameObject(@"PopupNumberCanvasPool")
			: Manager<SceneManager>.Instance.DynamicObjectContainer.AddNewChild(@"PopupNumberCanvasPool");
		// This copy is the pool's template and is kept under the pool object.
		PopupNumberCanvas prefabAccessOnly_popupNumberCanvas = Instantiate(Manager<Overseer>.Instance.GeneralData.PopupNumberPrefab) as PopupNumberCanvas;
		prefabAccessOnly_popupNumberCanvas.transform.SetParent(popupNumberCanvasPoolObject.transform);
		objectPool = new BradaNo.Tools.GameObjectPool<PopupNumberCanvas>(prefabAccessOnly_popupNumberCanvas, 5);
	}

	private void SceneTeardownHandler()
	{
		// Unity's overloaded null check skips objects that are already destroyed.
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
