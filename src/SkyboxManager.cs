/*
 * Sets the skybox material, its yaw and height, and the scene fog to match the selected road's map
 * type and time of day. Each frame it then keeps the skybox object at the player's x and z. Awake
 * leaves the component disabled until InitializeForGamePlay runs, and TeardownForGameplay disables
 * it again. Each of those two does nothing when called in the wrong state.
 */
using UnityEngine;

public class SkyboxManager : MonoBehaviour
{
    /// <summary>
    /// Settings for one look: the skybox material, the fixed world height the skybox object is kept
    /// at, and its yaw in degrees.
    /// </summary>
    [System.Serializable]
    public class SkyboxData
    {
        public Material material;
        public float height;
        public float angle;
    }

    [SerializeField] private SkyboxManager.SkyboxData skybox_Desert_Day;
    [SerializeField] private SkyboxManager.SkyboxData skybox_Urban_Day;
    [SerializeField] private SkyboxManager.SkyboxData skybox_Urban_Night;

    [SerializeField] private Color fogColor_Desert_Day;
    [SerializeField] private Color fogColor_Urban_Day;
    [SerializeField] private Color fogColor_Urban_Night;

    [SerializeField] private Transform skyboxObject;

    public bool IsInitializeForGameplay { get; set; }

    private Transform player;
    private float initHeight;

    // ReSharper disable once UnusedMember.Local
    public void InitializeForGamePlay()
    {
        if (IsInitializeForGameplay)
        {
            return;
        }

        enabled = true;

        // Update reads this transform every frame, so it has to stay valid while the component is
        // enabled.
        player = GameMode.Current.Player.actor.VehicleTransform;
        var roadSequence = Manager<SceneManager>.Instance.roadManager.currentSelectedRoadSequence;
        var skybox = (SkyboxManager.SkyboxData)null;

        RenderSettings.fog = true;

        // Only these three combinations choose a skybox, and the lines after the branches read it,
        // so the road sequence needs to match one of them.
        if (roadSequence.roadMapType == RoadMapType.Desert && roadSequence.lightType == RoadLightType.Day)
        {
            skybox = skybox_Desert_Day;
            RenderSettings.fogMode = FogMode.ExponentialSquared;
            RenderSettings.fogDensity = 0.001f;
            // Exponential squared fog is driven by fogDensity; the end distance takes effect only
            // in Linear mode.
            RenderSettings.fogEndDistance = 1100;
            RenderSettings.fogColor = fogColor_Desert_Day;
        }
        else if (roadSequence.roadMapType == RoadMapType.Urban && roadSequence.lightType == RoadLightType.Day)
        {
            skybox = skybox_Urban_Day;
            RenderSettings.fogMode = FogMode.ExponentialSquared;
            RenderSettings.fogDensity = 0.001f;
            RenderSettings.fogEndDistance = 1200;
            RenderSettings.fogColor = fogColor_Urban_Day;
        }
        else if (roadSequence.roadMapType == RoadMapType.Urban && roadSequence.lightType == RoadLightType.Night)
        {
            skybox = skybox_Urban_Night;
            // Linear fog uses start and end distance; the start distance is not set here and keeps
            // its current value.
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogEndDistance = 1300;
            RenderSettings.fogColor = fogColor_Urban_Night;
        }

        skyboxObject.GetComponent<Renderer>().material = skybox.material;
        skyboxObject.eulerAngles = new Vector3(0, skybox.angle, 0);

        initHeight = skybox.height;

        IsInitializeForGameplay = true;
    }

    // ReSharper disable once UnusedMember.Local
    public void TeardownForGameplay()
    {
        if (!IsInitializeForGameplay)
        {
            return;
        }

        enabled = false;
        IsInitializeForGameplay = false;
    }

    // ReSharper disable once UnusedMember.Local
    private void Awake()
    {
        // Starts disabled unless already initialized, so Update never runs before player and
        // initHeight are set.
        enabled &= IsInitializeForGameplay;
    }

    // ReSharper disable once UnusedMember.Local
    private void Update()
    {
        skyboxObject.transform.position = new Vector3(player.transform.position.x, initHeight, player.transform.position.z);
    }



}
