using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One trail sample: the weapon's base point and up direction, plus where the followed actor was at
/// that moment so the sample can be shifted along with the actor later.
/// </summary>
internal class TronTrailSection
{
    public Vector3 point;
    public Vector3 upDir;
    public Vector3 pointOfActorAtMomentSectionCreated;

    public float time;

    public TronTrailSection()
    {

    }

    public TronTrailSection(Vector3 p, float t)
    {
        point = p;
        time = t;
    }
}

[RequireComponent(typeof(MeshFilter))]
public class WeaponTrail : MonoBehaviour 
{
	float time = 2.0f; //How long should it take for trail-segments to disappear

	[Tooltip("How far the trail extends from the base of our weapon toward its tip")]
	public float weaponLength = 2.0f;
	List<TronTrailSection> sections = new List<TronTrailSection>();

	[Tooltip("Setting this value higher decreases the 'resolution' of our swipe effect. Higher than 0.15 seems to make the effect disappear. I think it's the distancebetween vertices of the swipe mesh")]
	const float MinDistanceBetweenSegments = 0.09f;

	[Tooltip("If this is true, we won't try to manually set the color of our material.")]
	public bool materialIsDistortionEffect = false;

	[Tooltip("The color of our effect, near the base of our weapon.")]
	public Color startColor = Color.white;

	[Tooltip("The color of our effect, near the tip of our weapon.")]
	public Color endColor = new Color(1f,1f,1f,0f); //Supposed to be transparent

	//This classes' internal variables.
	Vector3 position;
	float now;

	TronTrailSection currentSection;

	Matrix4x4 localSpaceTransform;
	Mesh mesh;
	Vector3[] verticesBeforeSmoothing;
	Vector3[] verticesAfterSmoothing;
	Vector3[] finalVerticesForMesh;
	Color[] colors;
	Vector2[] uv;
	Material originalMaterial;
	Material coloredMaterial;  
	
	
	void Awake() 
	{
		mesh = GetComponent<MeshFilter>().mesh;
	}

	public void Initialize()
	{
		Awake();
	}
	
	/** 
	Updates how much time it takes for our swipe segments to disappear.
	*/
	public void SetTrailSectionLifeTime(float trailTime)
	{
		time = trailTime;

		// A zero or negative lifetime clears the trail at once instead of letting sections expire.
		if(time <= 0)
		{
			ClearTrail();
		}
	}
	
	/**
	Creates an instance of our weapon's material, and changes its "tint" to a given color.
	*/
	public void SetTrailColor(Color color)
	{
		// The material is copied only on the first call; later calls retint that same copy and the
		// shared material is left as it is.
		if(coloredMaterial == null)
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

			originalMaterial = meshRenderer.sharedMaterial;
			coloredMaterial = new Material(originalMaterial);
			meshRenderer.material = coloredMaterial;
		}

		coloredMaterial.name = string.Format("{0} (r{1:0.00}, g{2:0.00}, b{3:0.00})", originalMaterial.name, color.r, color.g, color.b);
		coloredMaterial.SetColor("_TintColor", color);
	}
	
	/** 
	Saves a new trail segment at our current position,
	and saves the current "upDir" of our weapon
	*/
	public void Itterate(float itterateTime,Vector3 positionOfActorToFollow) 
	{
		position = transform.position;		
		
		now = itterateTime;
		
		// New sections go in at index 0, so sections[0] is always the newest; one is added only
		// after the weapon moves more than 0.09 units from it (compared squared to avoid a square
		// root).
		if (sections.Count == 0 || (sections[0].point - position).sqrMagnitude > MinDistanceBetweenSegments * MinDistanceBetweenSegments) 
		{
			TronTrailSection section = new TronTrailSection();
			section.point = position;
			section.pointOfActorAtMomentSectionCreated = positionOfActorToFollow;
			section.upDir = transform.up;
			section.time = now;
			sections.Insert(0, section);
		} 
	}
	
	/** 
	Iterates through our sections and updates our mesh.
	*/
	public void UpdateTrailMesh(float currentTime,Vector3 currentPositionOfActorToFollow)
	{
		mesh.Clear ();

		//Get rid of old sections of our weapon trail
		while (sections.Count > 0 && currentTime > sections[sections.Count - 1].time + time) {
			sections.RemoveAt(sections.Count - 1);
		}
		
		// A strip needs at least two sections; with fewer the mesh stays cleared.
		if (sections.Count < 2) 
		{
			return;
		}
		
		verticesBeforeSmoothing = new Vector3[sections.Count];
		
		for (int i = 0; i < sections.Count; i++) {	
			// Each point moves by how far the actor travelled since it was sampled, so the trail
			// rides along with the actor instead of being left behind in world space.
			verticesBeforeSmoothing[i] = sections[i].point + (currentPositionOfActorToFollow - sections[i].pointOfActorAtMomentSectionCreated);
		}

		// No smoothing is applied; both names refer to the same array.
		verticesAfterSmoothing = verticesBeforeSmoothing;
		
		finalVerticesForMesh = new Vector3[verticesAfterSmoothing.Length * 2];
		colors = new Color[verticesAfterSmoothing.Length * 2];
		uv = new Vector2[verticesAfterSmoothing.Length * 2];

		for (int i = 0; i < verticesAfterSmoothing.Length; i++) 
		{
			int index = i;
			float v = 0;

			// The newest vertex gets v 0 (start color); others get age over lifetime, clamped. Age
			// 0.07 with lifetime 0.14 gives v 0.5, halfway to endColor.
			if(i != 0) //First iteration?
			{
				v = Mathf.Clamp01((currentTime - sections[index].time) / time);
			}
			
			//Now we translate the sections locations into that of our weapons' locations, with accounted for rotations.
			finalVerticesForMesh[i * 2 + 0] = transform.InverseTransformPoint(verticesAfterSmoothing[i]);
			// Each section gives a base vertex and a tip vertex weaponLength along its saved up
			// direction, converted to local space because the mesh is drawn with this transform.
			finalVerticesForMesh[i * 2 + 1] = transform.InverseTransformPoint(verticesAfterSmoothing[i] + sections[index].upDir * weaponLength);
			
			uv[i * 2 + 0] = new Vector2(v,0.0f);
			uv[i * 2 + 1] = new Vector2(v,1.0f);

			if(!materialIsDistortionEffect)
			{
				Color color = Color.Lerp(startColor, endColor, v);
				colors[i * 2 + 0] = color;
				colors[i * 2 + 1] = color;
			}
		}
		
		// Two triangles per pair of neighbouring sections: n sections need (n-1)*6 indices, so 4
		// sections give 18.
		int[] tris = new int[(verticesAfterSmoothing.Length- 1) * 2 * 3];

		for (int i = 0; i < tris.Length / 6; i++) 
		{
			tris[i * 6 + 0] = i * 2;
			tris[i * 6 + 1] = i * 2 + 1;
			tris[i * 6 + 2] = i * 2 + 2;
			
			tris[i * 6 + 3] = i * 2 + 2;
			tris[i * 6 + 4] = i * 2 + 1;
			tris[i * 6 + 5] = i * 2 + 3;
		}
		
		mesh.vertices = finalVerticesForMesh;

		if(!materialIsDistortionEffect)
		{
			mesh.colors = colors;
		}

		mesh.uv = uv;
		mesh.triangles = tris;
	}

	/**
	Uses our given array and interpolates new positions for each vertex, creating new vertices between our old ones.
	*/
	private List<Vector3> points;
	private List<Vector3> curvedPoints;
	/// <summary>
	/// Evaluates one Bezier curve through all input points by repeated interpolation. 3 points with
	/// smoothness 2 give 6 output points at t = 0, 0.2 … 1. Smoothness below 1 counts as 1.
	/// </summary>
	private Vector3[] SmoothCurve(Vector3[] arrayToMakeIntoACurve, float smoothness)
	{
		if (smoothness < 1) 
		{
			smoothness = 1;
		}

		int pointsLength = arrayToMakeIntoACurve.Length;
		int curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) -1;

		curvedPoints = new List<Vector3>(curvedLength);

		for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++){					
			float t = Mathf.InverseLerp(0, curvedLength,pointInTimeOnCurve);	
			
			points = new List<Vector3>(arrayToMakeIntoACurve);
			
			for (int j = pointsLength - 1; j > 0; j--) {
				
				for (int i = 0; i < j; i++) {
					points[i] = (1-t) * points[i] + t * points[i+1];
				}
			}
			
			curvedPoints.Add( points[0] );
		}

		return curvedPoints.ToArray();
	}
	
	/**
	Clears our meshes and sections.
	*/
	public void ClearTrail()
	{
		// The lifetime is zeroed as well, so sections added afterwards are dropped on the next
		// frame's trim until a new lifetime is set.
		time = 0.0f;

		if(mesh != null)
		{
			mesh.Clear();
			sections.Clear();
		}
	}
	
}
