using System.Collections;
using UnityEngine;
using SGF;

/// <summary>
/// Kept by the Overseer. At start it shows each listed prefab once, for a frame, in front of its
/// camera, so the meshes and textures are uploaded to the GPU before gameplay first needs them (no
/// hitch the first time a bike explodes).
/// </summary>
public class AssetGPULoader : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The prefabs to warm up.")]
	private GameObject[] prefabsToPreload = new GameObject[0];
	[SerializeField]
	[Tooltip("The camera the prefabs are shown in front of. Without one they are shown at this object.")]
	private Camera preloadCamera;
	[SerializeField]
	[Tooltip("How far in front of the camera the prefabs are shown.")]
	private float distanceInFrontOfCamera = 10f;

	public bool IsPreloaded { get; private set; }

	private void Start()
	{
		StartCoroutine(PreloadAssets());
	}

	private IEnumerator PreloadAssets()
	{
		Transform viewpoint = preloadCamera != null ? preloadCamera.transform : transform;
		Vector3 showPosition = viewpoint.position + viewpoint.forward * distanceInFrontOfCamera;
		GameObject[] shown = new GameObject[prefabsToPreload.Length];
		for (int i = 0; i < prefabsToPreload.Length; i++)
		{
			if (prefabsToPreload[i] == null) { continue; }
			shown[i] = Instantiate(prefabsToPreload[i], showPosition, Quaternion.identity) as GameObject;
		}

		// One rendered frame is enough to upload them.
		yield return new WaitForEndOfFrame();

		for (int i = 0; i < shown.Length; i++)
		{
			if (shown[i] != null) { Destroy(shown[i]); }
		}
		IsPreloaded = true;
		Debuger.Log(string.Format("Preloaded {0} assets to the GPU.", prefabsToPreload.Length));
	}
}
