/*
 * Runs the visible countdown of a dropped pipe bomb or stuck C4 copy. StartMyCountdownAndFuse,
 * called directly or through StartCountdownAndFuse, arms the timer from the parent weapon's
 * FuseTime and spawns the floating text, fuse audio and optional spark. Update then ticks the
 * timer, redraws the text and moves the spark each frame. When the timer runs out, the copy goes
 * to the owner's CountdownOver, picked by whether the owning actor is a player, and the text and
 * spark are destroyed.
 */
using UnityEngine;

public class PipebombAndC4CountDownAndFuse : MonoBehaviour 
{
	Transform transformForCountdownTextToFollow;

	public DroppableWeapon parentWeapon;
	
	bool countdownStarted = false;
	
	public float remainingTimeOnCountdown;

	public ExplosiveCountdownText countdown3dText;

	public Vector3 countdownTextPosOffset = new Vector3(0f, 1.1f, 0f);

	[Tooltip("If true, that means that this bomb has an actual visible fuse.  Really this only applies to pipe bombs.")]
	public bool burningFuseGraphics;
	private Transform fuseBurnGraphic;


	[Tooltip("Point of our fuse that's farthest pipe bomb itself. Our fuse spark will start here.")]
	public Transform fuseTop;
	
	[Tooltip("Point of our fuse that's closest to the pipe bomb itself. When the spark gets here, our shit is about to blow")]
	public Transform fuseBottom;



	void Update () 
	{
		if(countdownStarted)
		{
			// Leaving gameplay removes the armed copy outright, so no detonation happens after a
			// mode ends.
			if (GameMode.Current == null || !GameMode.Current.IsGameModeActuatedForGameplay)
			{
				Destroy(gameObject);
				return;
			}
			UpdateCountdown();
			UpdateCountdownText();

			if(burningFuseGraphics)
			{
				UpdateBurningFuseGraphic();
			}
		}
	}

	public void StartMyCountdownAndFuse(bool shouldResetCountdown = true)
	{
		countdownStarted = true;

		if(shouldResetCountdown)
		{
			// Passing false keeps a remaining time that is already set, so a countdown can resume
			// instead of restarting.
			remainingTimeOnCountdown = parentWeapon.FuseTime;
		}

		countdown3dText = Instantiate(parentWeapon.fuseTextCanvas) as ExplosiveCountdownText;

		if(!parentWeapon.associatedActor.IsPlayer)
		{
			//scale everything up....cause its hard to read :P
			countdown3dText.textElement.transform.localScale *= 2.5f;
			// For an AI owner, the default offset (0, 1.1, 0) becomes (0, 2.2, 0) and the text is
			// scaled by 2.5.
			countdownTextPosOffset *= 2.0f;

		}


		transformForCountdownTextToFollow = transform;

		// Spawn and parent audio
		if (parentWeapon.fuseAudio != null && SavedDataManager.Settings.sfxON)
		{
			AudioSource _fuseAudio = Instantiate(parentWeapon.fuseAudio, transform.position, Quaternion.identity) as AudioSource;
			_fuseAudio.transform.SetParent(transform);
			_fuseAudio.RRPlay();
		}

		if(burningFuseGraphics)
		{
			fuseBurnGraphic = (Instantiate(parentWeapon.fuseBurnEffect) as GameObject).transform;
		}
	}

	//purely for weapons that stick and have you run away, e.g. c4
	public void StartCountdownAndFuse(Transform transformAttachingTo)
	{
		if(transformAttachingTo.GetComponent<RRCarReferences>() != null)
		{
			BoxCollider _boxCol = transformAttachingTo.GetComponent<BoxCollider>();

			Vector3 _topOfCar = transformAttachingTo.position;
			// The reference point sits one collider height below the car's pivot. With the pivot
			// at y 0 and a 2 unit tall box it is at y -2, and a bomb straight above gives an
			// offset of (0, 1, 0), a unit step away from the car.
			_topOfCar.y -= _boxCol.bounds.size.y;
			Vector3 _downAndOutOfCar = Vector3.Normalize(transform.position - _topOfCar);

			countdownTextPosOffset = _downAndOutOfCar * 1.0f;
		}

		StartMyCountdownAndFuse(true);
	}

	void UpdateCountdown()
	{
		remainingTimeOnCountdown -= Time.deltaTime;
		
		if(remainingTimeOnCountdown <= 0f)
		{
			if(parentWeapon == null)
			{
				Destroy(gameObject);
				return;
			}

			if(parentWeapon.associatedActor == null)
			{
				Destroy(gameObject);
				return;
			}

			// The owner's controller is looked up on the parent weapon's own object, player or AI,
			// and its CountdownOver decides what happens to this copy.
			if(parentWeapon.associatedActor.IsPlayer)
			{
				parentWeapon.GetComponent<PlayerExpendablesCombatController>().CountdownOver(gameObject);
			}
			else
			{
				parentWeapon.GetComponent<AIPipeBombCombatController>().CountdownOver(gameObject);
			}

			Destroy(countdown3dText.gameObject);

			if(burningFuseGraphics && fuseBurnGraphic != null)
			{
				Destroy(fuseBurnGraphic.gameObject);
			}
		}
	}

	void UpdateCountdownText()
	{
		// Rounds to one decimal before formatting, so 2.46 seconds shows as 2.5.
		countdown3dText.textElement.text = System.Math.Round(remainingTimeOnCountdown, 1).ToString("f1");

		countdown3dText.transform.position = transformForCountdownTextToFollow.position + countdownTextPosOffset;

		//face every player (coop FUCKED UP)
		float closestPlayerDistanceHere = float.MaxValue;
		Transform closestPlayerHereForFacingCamtoward = null;
		if(GameMode.Current.Player != null)
		{
			RRPlayer player = GameMode.Current.Player;
			Vector3 counttxtPos = countdown3dText.transform.position;

			float sqrDist = (player.rrCamera.transform.position - counttxtPos).sqrMagnitude;
			if(sqrDist < closestPlayerDistanceHere)
			{
				closestPlayerDistanceHere = sqrDist;
				closestPlayerHereForFacingCamtoward = player.rrCamera.transform;
			}
		}
		else
		{
			closestPlayerHereForFacingCamtoward = Camera.main != null ? Camera.main.transform : null;
		}

		if(closestPlayerHereForFacingCamtoward != null)
		{
			// Copies the camera's forward direction instead of pointing at the camera, so the text
			// stays parallel to the camera's view plane.
			countdown3dText.transform.forward = closestPlayerHereForFacingCamtoward.forward;
		}


	}

	void UpdateBurningFuseGraphic()
	{
		// With FuseTime 4 and 1 second left the fraction is 0.25, so the spark sits a quarter of
		// the way from fuseTop toward fuseBottom.
		float _percent = remainingTimeOnCountdown / parentWeapon.FuseTime;

		if(fuseTop != null && fuseBottom != null)
		{
			fuseBurnGraphic.position = Vector3.Lerp(fuseTop.position, fuseBottom.position, _percent);
		}
	}

	/// <summary>
	/// Destroys both the countdown text and the fuse graphic, if applicable.  This does not, however, affect game play or explode the bomb/destroy the host object
	/// </summary>
	public void DestroyCountdownAndFuse()
	{
		Destroy(countdown3dText.gameObject);
		
		if(burningFuseGraphics && fuseBurnGraphic != null)
		{
			Destroy(fuseBurnGraphic.gameObject);
		}
	}
}
