/*
 * Casts a blob shadow around one target: a hidden object carries an orthographic camera that
 * renders caster layers in flat colour into a render texture, and a projector that multiplies that
 * texture onto receiver layers. The component waits, disabled, for InitializeDynamicShadow.
 * OnEnable then builds the camera, texture and projector, LateUpdate aims them along the light at
 * mainPlayer, and OnDisable destroys them. The materials are built lazily from the embedded shader
 * sources and survive enable cycles.
 */
using UnityEngine;  
  
public class CharacterShadowTest_ObviRia : MonoBehaviour {  
	/// <summary>
	/// When set, a ShadowBlur component on the shadow camera post-processes each capture before it
	/// reaches the shadowmap.
	/// </summary>
	public bool isUsedBlur;
	// shader to draw shadow  
	static string shadowMatString =  
"Shader \"Hidden/ShadowMat\" {\r\n" +
"\t\t\tProperties {\r\n" +
"\t\t\t\t_ShadowLightness (\"_ShadowLightness\", Color) = (0,0,0,0)\r\n" +
"\t\t\t}\r\n" +
"\t\t\tSubShader {\r\n" +
"\t\t\t\tPass {\r\n" +
"\t\t\t\t\tCull Off ZWrite Off\r\n" +
"\t\t\t\t\tColor [_ShadowLightness]\r\n" +
"\t\t\r\n" +
"\t\t\t\t}\r\n" +
"\t\t\t}\r\n" +
"\t\t\tFallback off\r\n" +
"\t\t}";
	// shader for projector  
	static string projectorMatString =  
"\tShader \"Hidden/ShadowProjectorMultiply\" { \r\n" +
"\tProperties {\r\n" +
"\t\t_ShadowTex (\"Cookie\", 2D) = \"white\" { TexGen ObjectLinear }\r\n" +
"\t\t_FalloffTex (\"FallOff\", 2D) = \"white\" { TexGen ObjectLinear\t}\r\n" +
"\t}\r\n" +
"\tSubshader {\r\n" +
"\t\tPass {\r\n" +
"\t\t\tZWrite off\r\n" +
"\t\t\tOffset -1, -1\r\n" +
"\t\t\tFog { Color (1, 1, 1) }\r\n" +
"\t\t\tColorMask RGB\r\n" +
"\t\t\tBlend DstColor Zero\r\n" +
"\t\t\tSetTexture [_ShadowTex] {\r\n" +
"\t\t\t\tcombine texture, ONE - texture\r\n" +
"\t\t\t\tMatrix [_Projector]\r\n" +
"\t\t\t}\r\n" +
"\t\t\tSetTexture [_FalloffTex] {\r\n" +
"\t\t\t\tconstantColor (1,1,1,0)\r\n" +
"\t\t\t\tcombine previous lerp (texture) constant\r\n" +
"\t\t\t\tMatrix [_ProjectorClip]\r\n" +
"\t\t\t}\r\n" +
"\t\t}\r\n" +
"\t}\r\n" +
"}";
/// <summary>
/// Projector pass without the stage that blends toward white through the falloff texture; OnEnable
/// picks it when falloffTex is null.
/// </summary>
static string projectorMatNoFallOffString =  
"\tShader \"Hidden/ShadowProjectorMultiply\" { \r\n" +
"\tProperties {\r\n" +
"\t\t_ShadowTex (\"Cookie\", 2D) = \"white\" { TexGen ObjectLinear }\r\n" +
"\t\t_FalloffTex (\"FallOff\", 2D) = \"white\" { TexGen ObjectLinear\t}\r\n" +
"\t}\r\n" +
"\tSubshader {\r\n" +
"\t\tPass {\r\n" +
"\t\t\tZWrite off\r\n" +
"\t\t\tOffset -1, -1\r\n" +
"\t\t\tFog { Color (1, 1, 1) }\r\n" +
"\t\t\tColorMask RGB\r\n" +
"\t\t\tBlend DstColor Zero\r\n" +
"\t\t\tSetTexture [_ShadowTex] {\r\n" +
"\t\t\t\tcombine texture, ONE - texture\r\n" +
"\t\t\t\tMatrix [_Projector]\r\n" +
"\t\t\t}\r\n" +
"\t\t}\r\n" +
"\t}\r\n" +
"}";

	public Material m_ShadowMaterial = null;  
	/// <summary>
	/// Created on first access, and its shader becomes the camera's replacement shader.
	/// HideAndDontSave keeps the material and shader out of the hierarchy and out of saved scenes.
	/// </summary>
	Material shadowMaterial  
	{  
		get  
		{  
			if (m_ShadowMaterial == null)  
			{  
				m_ShadowMaterial = new Material(shadowMatString);  
				m_ShadowMaterial.shader.hideFlags = HideFlags.HideAndDontSave;  
				m_ShadowMaterial.hideFlags = HideFlags.HideAndDontSave;  
			}  
			return m_ShadowMaterial;  
		}  
	}  

	public Material m_ProjectorMaterial = null;  
	Material projectorMaterial  
	{  
		get  
		{  
			if (m_ProjectorMaterial == null)  
			{  
				m_ProjectorMaterial = new Material(projectorMatString);  
				m_ProjectorMaterial.shader.hideFlags = HideFlags.HideAndDontSave;  
				m_ProjectorMaterial.hideFlags = HideFlags.HideAndDontSave;  
			}  
			return m_ProjectorMaterial;  
		}  
	}  

	public Material m_ProjectorNoFallOffMaterial = null;  
	Material projectorNoFallOffMaterial  
	{  
		get  
		{  
			if (m_ProjectorNoFallOffMaterial == null)  
			{  
				m_ProjectorNoFallOffMaterial = new Material(projectorMatNoFallOffString);  
				m_ProjectorNoFallOffMaterial.shader.hideFlags = HideFlags.HideAndDontSave;  
				m_ProjectorNoFallOffMaterial.hideFlags = HideFlags.HideAndDontSave;  
			}  
			return m_ProjectorNoFallOffMaterial;  
		}  
	}  
	public Transform lightTrans;  // from which light the direction should be used  
	public Texture falloffTex;  
	/// <summary>
	/// NonSerialized, so each instance starts at 0.7 whatever the inspector shows; LateUpdate
	/// clamps it to 0..1.
	/// </summary>
	[System.NonSerialized]  
	public float lightNess = 0.7f;  
	public float castingDistance = 10f;  
	public int textureSize = 512;  
	private float mLightNess;  
	private RenderTexture mShadowmap; // texture shadow scene into  
	public Camera mShadowCamera;  
	public Projector mShowProjector;  
	public Transform mShowProjectorTrans;  
	/// <summary>
	/// With no bit set, OnEnable logs and disables the component.
	/// </summary>
	public LayerMask shadowCasterLayer = (LayerMask) 0 ;  
	public LayerMask shadowReceiverLayer = (LayerMask)(-1) ;  
	/// <summary>
	/// Half the side of the captured and projected square, so 2.5 covers 5 by 5 units.
	/// </summary>
	private float shadowOrthographicSize = 2.5f;

	public Transform parentTransform;  
	public Shader mShowShader;  
	public Transform mainPlayer;  
	  
	void Awake()  
	{  
		if(parentTransform == null)  
		{  
			parentTransform = transform;  
		}  
		  
		// Keeps the component off until InitializeDynamicShadow runs, so OnEnable builds nothing
		// before a light exists.
		enabled &= IsDynamicShadowInitialized;  
	}

	public bool IsDynamicShadowInitialized { get; private set; }

	public void InitializeDynamicShadow()
	{
		if (IsDynamicShadowInitialized) {
			return;
		}

		IsDynamicShadowInitialized = true;
		// Needs a scene object named exactly "Directional light". lightTrans is set before enabled
		// turns true because OnEnable disables the component again when lightTrans is null.
		lightTrans =GameObject.Find("Directional light").transform;
		enabled = true;

	}

	void OnEnable()  
	{  
		// no caster assigned  
		if(lightTrans == null || shadowCasterLayer == 0  )  
		{  
			Debug.Log("No shadow caster layer assigned! Disabling CharacterShadow script");  
			enabled = false;  
			return;  
		}

		// casters never receive their own shadow
		shadowReceiverLayer = shadowReceiverLayer.value & ~shadowCasterLayer.value;

		// create offscreen camera  
		mShadowmap = new RenderTexture(textureSize, textureSize, 0 );  
		// The shadowmap is textureSize square without a depth buffer; the 16-bit ARGB1555 format
		// is used only where the platform supports it.
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555))  
			mShadowmap.format = RenderTextureFormat.ARGB1555;  
		mShadowmap.hideFlags = HideFlags.HideAndDontSave;  
		mShadowmap.name =" _Shadowmap";  
		mShadowmap.useMipMap = false;  

		// This local hides the component's gameObject property. The new object hosts both the
		// camera and the projector, so OnDisable destroying it removes both.
		GameObject gameObject = new GameObject("_ShadowProjector");  
		gameObject.hideFlags = HideFlags.HideAndDontSave;  
		mShowProjectorTrans =  gameObject.transform;  
		mShowProjectorTrans.localRotation = Quaternion.AngleAxis (90, Vector3.right);  

		mShowShader = shadowMaterial.shader;

		// setup shadow camera  
		mShadowCamera  = gameObject.AddComponent<Camera>();  
		// A white clear plus the flat-colour replacement gives a map that is white where nothing
		// casts and _ShadowLightness grey under casters. The multiplying projector therefore
		// leaves white areas unchanged and darkens only the shadowed ones.
		mShadowCamera.clearFlags = CameraClearFlags.SolidColor;  
		mShadowCamera.backgroundColor = Color.white;  
		mShadowCamera.cullingMask = shadowCasterLayer.value;  
		mShadowCamera.orthographic = true;  
		mShadowCamera.aspect = 1.0f;  
		mShadowCamera.renderingPath  = RenderingPath.VertexLit;  
		mShadowCamera.targetTexture = mShadowmap;
		if(isUsedBlur)
		{
			mShadowCamera.gameObject.AddComponent<ShadowBlur>();
		}
		// A null tag replaces every rendered object's shader, whatever its own material.
		mShadowCamera.SetReplacementShader(mShowShader,null);  
		  
		// setup projector  
		Material projectorMaterial = falloffTex == null ? projectorNoFallOffMaterial : this.projectorMaterial;
		projectorMaterial.shader.hideFlags = HideFlags.HideAndDontSave;  
		projectorMaterial.hideFlags = HideFlags.HideAndDontSave;  
		projectorMaterial.SetTexture("_ShadowTex", mShadowmap);  
		if (falloffTex != null)
			projectorMaterial.SetTexture("_FalloffTex", falloffTex);  
		mShowProjector = gameObject.AddComponent<Projector>();  
		mShowProjector.orthographic = true;  
		mShowProjector.ignoreLayers = ~shadowReceiverLayer.value;  
		mShowProjector.material = projectorMaterial;
	}  
	  
	void LateUpdate()  
	{
		if(mainPlayer == null)
		{
			return;
		}
		mShowProjectorTrans.position = mainPlayer.position;  
		if (lightTrans!=null)  
			mShowProjectorTrans.rotation = lightTrans.rotation;  
		  
		// setup orthographic size  
		mShadowCamera.orthographicSize = shadowOrthographicSize;  
		// The clip planes reach the ortho size in both directions, capturing casters within 2.5
		// units of the player along the light axis.
		mShadowCamera.nearClipPlane = -shadowOrthographicSize;  
		mShadowCamera.farClipPlane = shadowOrthographicSize;  


		mShowProjector.orthoGraphicSize = shadowOrthographicSize;  
		// With shadowOrthographicSize 2.5 and castingDistance 10 the projector reaches from -0.5 to 9.5 along the
		// light direction.
		mShowProjector.nearClipPlane = -shadowOrthographicSize *0.2f;  
		mShowProjector.farClipPlane = mShowProjector.nearClipPlane + castingDistance;  
		  
		// send shadow lightness to shadow shader  
		lightNess = Mathf.Clamp01(lightNess);  
		// mLightNess starts at 0, so the first frame pushes the default 0.7; after that the global
		// colour is set only when the value changes.
		if (lightNess != mLightNess)  
		{  
			mLightNess = lightNess;  
			Shader.SetGlobalColor("_ShadowLightness", new Color(mLightNess, mLightNess, mLightNess, 0));  
		}  
	}  
	  
	void OnDisable()  
	{  
		// clean up camera and temporary created game objects  
		if (mShowProjectorTrans != null)  
		{  
			mShowProjectorTrans.parent = null;  
			// Destroying the host removes the camera and projector; nulling the fields lets the
			// next OnEnable build fresh ones.
			DestroyImmediate(mShowProjectorTrans.gameObject);  
		}  
		mShowProjectorTrans = null;  
		mShadowCamera = null;  
		mShowProjector = null;  
		  
		// clean up shadowmap  
		if (mShadowmap != null)  
			DestroyImmediate(mShadowmap);  
		mShadowmap = null;  
	}  
}  
