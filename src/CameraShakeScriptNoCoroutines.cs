using UnityEngine;

/// <summary>
/// Shakes a camera without coroutines: DoShakeSimple starts a shake and Update advances it on
/// unscaled time, so hit pauses don't freeze it. The offset is applied to this transform's local
/// position around where it rested when the shake began, unless an RRCamera on the same object
/// applies it while following the player.
/// </summary>
public class CameraShakeScriptNoCoroutines : MonoBehaviour
{
	/// <summary>
	/// The offset of the current shake, in this transform's local axes; zero when still.
	/// </summary>
	public Vector3 CurrentOffset { get; private set; }

	private bool IsShaking { get; set; }

	private Vector3 shakeAxes;
	private float shakeAmplitude;
	private float shakeSpeed;
	private float shakeDecay;
	private float phase;
	private float endPhase;
	private Vector3 restLocalPosition;
	private bool appliesOwnOffset;

	void Awake()
	{
		appliesOwnOffset = GetComponent<RRCamera>() == null;
	}

	/// <summary>
	/// Shakes numberOfShakes times along the given axes. The first swing is shakeAmount long, each
	/// following one decay times the one before; shakeSpeed is in radians per second, so one shake
	/// lasts 2π / shakeSpeed seconds. A stronger shake still running is not cut short by a weaker one.
	/// </summary>
	public void DoShakeSimple(int numberOfShakes, Vector3 axes, float shakeAmount, float speed, float decay)
	{
		if (numberOfShakes <= 0 || speed <= 0f)
		{
			return;
		}
		if (IsShaking && CurrentAmplitude() > shakeAmount)
		{
			return;
		}

		if (!IsShaking)
		{
			restLocalPosition = transform.localPosition;
		}
		shakeAxes = axes;
		shakeAmplitude = shakeAmount;
		shakeSpeed = speed;
		shakeDecay = Mathf.Clamp01(decay);
		phase = 0f;
		endPhase = numberOfShakes * 2f * Mathf.PI;
		IsShaking = true;
	}

	void Update()
	{
		if (!IsShaking)
		{
			return;
		}

		phase += shakeSpeed * Time.unscaledDeltaTime;
		if (phase >= endPhase)
		{
			IsShaking = false;
			CurrentOffset = Vector3.zero;
			if (appliesOwnOffset)
			{
				transform.localPosition = restLocalPosition;
			}
			return;
		}

		float amplitude = CurrentAmplitude();
		Vector3 swing = new Vector3(Mathf.Sin(phase), Mathf.Sin(phase * 1.3f + 1f), Mathf.Sin(phase * 0.7f + 2f));
		CurrentOffset = Vector3.Scale(shakeAxes, swing) * amplitude;
		if (appliesOwnOffset)
		{
			transform.localPosition = restLocalPosition + CurrentOffset;
		}
	}

	private float CurrentAmplitude()
	{
		return shakeAmplitude * Mathf.Pow(shakeDecay, phase / (2f * Mathf.PI));
	}
}
