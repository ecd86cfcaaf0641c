using UnityEngine;

/// <summary>
/// Makes one part of a fire effect grow in after it is lit: Fire calls the Increase method of each
/// property whose vary flag is set, every frame, and each one rises at its own rate until it reaches
/// its target (the particles' alpha, their emission rate, and the fire light's intensity and range).
/// </summary>
public class ParticleHelper : MonoBehaviour
{
	[Header("Alpha")]
	[Tooltip("Fade the particles' material in.")]
	public bool varyAlpha;
	[SerializeField]
	[Tooltip("The renderer whose material colour is faded in.")]
	private Renderer particleRenderer;
	[SerializeField]
	private float alphaIncreasePerSecond = 0.5f;
	[SerializeField]
	[Range(0f, 1f)]
	private float maxAlpha = 1f;

	[Header("Emission")]
	[Tooltip("Raise the number of particles emitted.")]
	public bool varyEmission;
	[SerializeField]
	private ParticleSystem particles;
	[SerializeField]
	private float emissionIncreasePerSecond = 10f;
	[SerializeField]
	private float maxEmissionRate = 50f;

	[Header("Light")]
	[Tooltip("Brighten the fire light.")]
	public bool varyIntensity;
	[Tooltip("Widen the fire light's reach.")]
	public bool varyRange;
	[SerializeField]
	private Light fireLight;
	[SerializeField]
	private float intensityIncreasePerSecond = 0.5f;
	[SerializeField]
	private float maxIntensity = 2f;
	[SerializeField]
	private float rangeIncreasePerSecond = 2f;
	[SerializeField]
	private float maxRange = 15f;

	public void IncreaseAlpha()
	{
		if (particleRenderer == null) { return; }
		Color color = particleRenderer.material.color;
		color.a = Mathf.Min(maxAlpha, color.a + alphaIncreasePerSecond * Time.deltaTime);
		particleRenderer.material.color = color;
	}

	public void IncreaseEmission()
	{
		if (particles == null) { return; }
		particles.emissionRate = Mathf.Min(maxEmissionRate, particles.emissionRate + emissionIncreasePerSecond * Time.deltaTime);
	}

	public void IncreaseIntensity()
	{
		if (fireLight == null) { return; }
		fireLight.intensity = Mathf.Min(maxIntensity, fireLight.intensity + intensityIncreasePerSecond * Time.deltaTime);
	}

	public void IncreaseRange()
	{
		if (fireLight == null) { return; }
		fireLight.range = Mathf.Min(maxRange, fireLight.range + rangeIncreasePerSecond * Time.deltaTime);
	}
}
