/*
 * Builds a projected shadow for a group of renderers. An orthographic camera renders the caster
 * layers under parentTransform into a render texture, as flat gray on white. A Projector on the
 * same object multiplies that texture onto the receiver layers. OnEnable_Test builds the texture,
 * camera and projector, then GetAllRender gathers the casters. Each frame, LateUpdate refits the
 * camera and projector to the union bounds of those renderers and turns them to match lightTrans.
 * Awake keeps the component disabled until InitializeDynamicShadow runs, and OnDisable and
 * OnDestroy free what was built.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterShadowTest_ObveRex : MonoBehaviour
{
    public bool isUsedBlur = false;  //是否添加模糊效果

    /// <summary>
    /// Materials assigned in the inspector are used as they are; when left null, the properties
    /// below build them from the shader strings, and only those built ones are destroyed in
    /// OnDestroy.
    /// </summary>
    public Material m_ShadowMaterial;
    public Material m_ProjectorMaterial;
    public Material m_ProjectorNoFallOffMaterial;

    /// <summary>
    /// Gray level that casters are drawn with in the shadow map, clamped to 0..1 in LateUpdate;
    /// since the projector multiplies, 0 gives black shadows and 1 gives none.
    /// </summary>
    public float lightNess = 0.3f;

    public Transform lightTrans;
    /// <summary>
    /// Length of the projector's depth range beyond its near plane, in world units.
    /// </summary>
    public float castingDistance = 10.0f;
    public int textureSize = 512;

    public LayerMask shadowCasterLayer = 0;
    /// <summary>
    /// The default -1 selects every layer; OnEnable_Test removes the caster layers from it.
    /// </summary>
    public LayerMask shadowReceiverLayer = -1;

    /// <summary>
    /// When set, the falloff projector material is chosen and this texture fades the shadow along
    /// the projector's depth; when null, the material without falloff is used.
    /// </summary>
    public Texture falloffTex;

    /// <summary>
    /// Stays null until Awake runs, and InitializeDynamicShadow uses that to tell whether Awake has
    /// already happened.
    /// </summary>
    private List<Renderer> mRenderList;
    private List<Material> mCreatedMaterials = new List<Material>();
    /// <summary>
    /// Last gray value sent to the global shader property, so LateUpdate calls
    /// Shader.SetGlobalColor only when lightNess differs from it; it starts at 0.
    /// </summary>
    private float mLightNess = 0;
    private RenderTexture mShadowmap;
    public Camera mShadowCamera;
    public Projector mShowProjector;
    public Transform mShowProjectorTrans;
    public Transform parentTransform;
    public Shader mShowShader;

    /// <summary>
    /// Replacement shader for the shadow camera: every caster pixel is written in the flat
    /// _ShadowLightness color, with no culling and no depth writes.
    /// </summary>
    private static string shadowMatString =

@"Shader ""Hidden/ShadowMat"" {
			Properties {
				_ShadowLightness (""_ShadowLightness"", Color) = (0,0,0,0)
			}
			SubShader {
				Pass {
					Cull Off ZWrite Off
					Color [_ShadowLightness]
		
				}
			}
			Fallback off
		}";

    /// <summary>
    /// Multiplies receiver colors by the shadow map, then lerps toward white where the falloff
    /// texture's alpha is low, so the shadow fades; white fog keeps fog from tinting the multiply.
    /// </summary>
    private static string projectorMatString =

@"	Shader ""Hidden/ShadowProjectorMultiply"" { 
	Properties {
		_ShadowTex (""Cookie"", 2D) = ""white"" { TexGen ObjectLinear }
		_FalloffTex (""FallOff"", 2D) = ""white"" { TexGen ObjectLinear	}
	}
	Subshader {
		Pass {
			ZWrite off
			Offset -1, -1
			Fog { Color (1, 1, 1) }
			ColorMask RGB
			Blend DstColor Zero
			SetTexture [_ShadowTex] {
				combine texture, ONE - texture
				Matrix [_Projector]
			}
			SetTexture [_FalloffTex] {
				constantColor (1,1,1,0)
				combine previous lerp (texture) constant
				Matrix [_ProjectorClip]
			}
		}
	}
}";

    //没有衰减的的材质灯光
    private static string projectorMatNoFallOffString =

@"	Shader ""Hidden/ShadowProjectorMultiply"" { 
	Properties {
		_ShadowTex (""Cookie"", 2D) = ""white"" { TexGen ObjectLinear }
		_FalloffTex (""FallOff"", 2D) = ""white"" { TexGen ObjectLinear	}
	}
	Subshader {
		Pass {
			ZWrite off
			Offset -1, -1
			Fog { Color (1, 1, 1) }
			ColorMask RGB
			Blend DstColor Zero
			SetTexture [_ShadowTex] {
				combine texture, ONE - texture
				Matrix [_Projector]
			}
		}
	}
}";

    /// <summary>
    /// Built on first read from shadowMatString when no material was assigned, and recorded in
    /// mCreatedMaterials so OnDestroy frees it.
    /// </summary>
    Material shadowMaterial
    {
        get
        {
            if (m_ShadowMaterial == null)
            {
                m_ShadowMaterial = new Material(shadowMatString);
                mCreatedMaterials.Add(m_ShadowMaterial);
            }

            return m_ShadowMaterial;
        }
    }

    /// <summary>
    /// Same lazy build and tracking as shadowMaterial, from the falloff shader.
    /// </summary>
    Material projectorMaterial
    {
        get
        {
            if (m_ProjectorMaterial == null)
            {
                m_ProjectorMaterial = new Material(projectorMatString);
                mCreatedMaterials.Add(m_ProjectorMaterial);
            }

            return m_ProjectorMaterial;
        }
    }

    /// <summary>
    /// Same lazy build and tracking, from the shader without the falloff texture stage.
    /// </summary>
    Material projectorNoFallOffMaterial
    {
        get
        {
            if (m_ProjectorNoFallOffMaterial == null)
            {
                m_ProjectorNoFallOffMaterial = new Material(projectorMatNoFallOffString);
                mCreatedMaterials.Add(m_ProjectorNoFallOffMaterial);
            }

            return m_ProjectorNoFallOffMaterial;
        }
    }

    // ReSharper disable once UnusedMember.Global
    public bool IsDynamicShadowInitialized { get; private set; }

    // ReSharper disable once UnusedMember.Global
    public void InitializeDynamicShadow()
    {
        // Acts only in the Game scene and only once; every later call returns early.
        if (!SceneExtensions.IsCurrent(RRScene.Game))
        {
            return;
        }

        if (IsDynamicShadowInitialized)
        {
            return;
        }

        IsDynamicShadowInitialized = true;

        // The light is looked up by object name, replacing any inspector value.
        lightTrans = GameObject.Find("Light(For Shadow Projector)").transform;

        enabled = true;

        // A non-null mRenderList means Awake already ran, and a null mShadowmap means its setup
        // returned early, so setup is retried now that lightTrans is set; if Awake has not run
        // yet, its own call does the setup.
        if (mShadowmap == null && mRenderList != null)
        {
            OnEnable_Test();
        }
    }

    void Awake()
    {
        mRenderList = new List<Renderer>();

        if (parentTransform == null)
        {
            parentTransform = transform;
        }

        // The component stays disabled unless already initialized, yet setup below still runs when
        // lightTrans and a caster layer are already present.
        enabled &= IsDynamicShadowInitialized;

        OnEnable_Test();

    }

    // ReSharper disable once UnusedMember.Local
    // ReSharper disable once RedundantIfElseBlock
    void OnEnable_Test()
    {
        // A light and at least one caster layer are required; without them the component is
        // disabled and nothing is built.
        if (lightTrans == null || shadowCasterLayer == 0)
        {
            Debug.Log("No shadow caster layer assigned! Disabling CharacterShadow script");
            enabled = false;
            return;
        }

        // Casters leave the receiver mask so the projector does not darken them. Example: casters
        // on layer 8 with receivers -1 leave every layer except 8.
        shadowReceiverLayer &= ~shadowCasterLayer;

        //shadow map
        mShadowmap = new RenderTexture(textureSize, textureSize, 0);
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555))
        {
            mShadowmap.format = RenderTextureFormat.ARGB1555;
        }
        mShadowmap.name = " _Shadowmap";
        mShadowmap.useMipMap = false;

        GameObject obj = new GameObject("_ShadowProjector");
        mShowProjectorTrans = obj.transform;
        // Rotating 90 degrees about X points the forward axis straight down; LateUpdate replaces
        // this with the light's rotation whenever lightTrans is set.
        mShowProjectorTrans.localRotation = Quaternion.AngleAxis(90, Vector3.right);


        mShowShader = shadowMaterial.shader;
        mShadowCamera = obj.AddComponent<Camera>();
        mShadowCamera.clearFlags = CameraClearFlags.SolidColor;
        // Texels with no caster stay white, which leaves receivers unchanged under the multiply
        // blend.
        mShadowCamera.backgroundColor = Color.white;
        mShadowCamera.cullingMask = shadowCasterLayer;
        mShadowCamera.orthographic = true;
        mShadowCamera.aspect = 1;

        mShadowCamera.renderingPath = RenderingPath.VertexLit;

        mShadowCamera.targetTexture = mShadowmap;

        if (isUsedBlur == true)
        {
            mShadowCamera.gameObject.AddComponent<ShadowBlur>();
        }

        // Casters are drawn with the flat shadow shader in place of their own, so the map holds
        // only their silhouette.
        mShadowCamera.SetReplacementShader(mShowShader, null);

        var m = falloffTex == null ? projectorNoFallOffMaterial : projectorMaterial;
        m.SetTexture("_ShadowTex", mShadowmap);

        if (falloffTex != null)
        {
            m.SetTexture("_FalloffTex", falloffTex);
        }

        mShowProjector = obj.AddComponent<Projector>();
        mShowProjector.orthographic = true;

        mShowProjector.ignoreLayers = ~shadowReceiverLayer;

        mShowProjector.material = m;

        // Casters are gathered only here; renderers added under parentTransform later are tracked
        // only after another call to GetAllRender.
        GetAllRender();

    }

    public void GetAllRender()
    {
        mRenderList.Clear();

        var arr = parentTransform.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < arr.Length; ++i)
        {
            if (arr[i] != null)
            {
                var gameObject = arr[i].gameObject;
                // Example: a renderer on layer 8 gives bit 256, and it is kept only if that bit is
                // set in shadowCasterLayer.
                if (((1 << gameObject.layer) & shadowCasterLayer.value) != 0)
                {
                    mRenderList.Add(arr[i]);
                }
            }
        }

    }

    /// <summary>
    /// Returns the center of the union box of all live caster bounds, and in extents its full size
    /// per axis rather than a half size. Example: boxes centered at x 0 and x 4, each with extent
    /// 1, give center x 2 and extents x 6. With no live renderer it returns false and the outputs
    /// mean nothing.
    /// </summary>
    bool GetAllRendereBounds(out Vector3 center, out Vector3 extents)
    {
        int icount = mRenderList.Count;
        bool gotData = false;

        Vector3 vmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for (int i = 0; i < icount; ++i)
        {
            var r = mRenderList[i];

            if (r != null)
            {
                Bounds aabb = r.bounds;
                Vector3 ve = aabb.center;
                Vector3 vex = aabb.extents;

                float fTemp = ve.x - vex.x; if (fTemp < vmin.x) { vmin.x = fTemp; }
                fTemp = ve.x + vex.x;       if (fTemp > vmax.x) { vmax.x = fTemp; }

                fTemp = ve.y - vex.y; if (fTemp < vmin.y) { vmin.y = fTemp; }
                fTemp = ve.y + vex.y; if (fTemp > vmax.y) { vmax.y = fTemp; }

                fTemp = ve.z + vex.z; if (fTemp > vmax.z) { vmax.z = fTemp; }
                fTemp = ve.z - vex.z; if (fTemp < vmin.z) { vmin.z = fTemp; }

                gotData = true;
            }

        }

        center.x = 0.5f * (vmax.x + vmin.x);
        center.y = 0.5f * (vmax.y + vmin.y);
        center.z = 0.5f * (vmax.z + vmin.z);
        extents.x = 1.0f * (vmax.x - vmin.x);
        extents.y = 1.0f * (vmax.y - vmin.y);
        extents.z = 1.0f * (vmax.z - vmin.z);

        return gotData;
    }


    void LateUpdate()
    {
        Vector3 center, extents;
        if (GetAllRendereBounds(out center, out extents))
        {
            // Using the largest full size for both views keeps the whole union box inside them
            // from any light direction, since its half diagonal is under maxExtent.
            float maxExtent = extents.x;
            if (extents.y > maxExtent) { maxExtent = extents.y; }
            if (extents.z > maxExtent) { maxExtent = extents.z; }

            mShowProjectorTrans.position = center;

            if (lightTrans != null)
            {
                mShowProjectorTrans.rotation = lightTrans.rotation;
            }

            mShadowCamera.orthographicSize = maxExtent;
            // Depth runs from -maxExtent to maxExtent around the center, so casters on both sides
            // are captured.
            mShadowCamera.nearClipPlane = -maxExtent;
            mShadowCamera.farClipPlane = maxExtent;

            mShowProjector.orthoGraphicSize = maxExtent;
            // Example: maxExtent 2 and castingDistance 10 give a near plane of -0.4 and a far
            // plane of 9.6.
            mShowProjector.nearClipPlane = -maxExtent * 0.2f;
            mShowProjector.farClipPlane = mShowProjector.nearClipPlane + castingDistance;

            lightNess = Mathf.Clamp01(lightNess);
            if (lightNess != mLightNess)
            {
                mLightNess = lightNess;
                // This global value sets the _ShadowLightness color that the replacement shader
                // draws casters with.
                Shader.SetGlobalColor("_ShadowLightness", new Color(mLightNess, mLightNess, mLightNess, 0));
            }
        }
    }

    void OnDestroy()
    {
        // The projector object and the render texture go first, then each material this component
        // built; inspector-assigned materials are left alone.
        OnDisable();
        for (int i = 0; i < mCreatedMaterials.Count; ++i)
        {
            if (mCreatedMaterials[i] != null)
            {
                DestroyImmediate(mCreatedMaterials[i]);
            }
        }
        mCreatedMaterials.Clear();
    }

    /// <summary>
    /// Destroys the projector object and the render texture. Setup only runs from Awake or
    /// InitializeDynamicShadow, so re-enabling does not rebuild them.
    /// </summary>
    void OnDisable()
    {
        mRenderList.Clear();
        if (mShowProjectorTrans != null)
        {
            mShowProjectorTrans.parent = null;
            DestroyImmediate(mShowProjectorTrans.gameObject);
        }

        mShowProjectorTrans = null;
        mShadowCamera = null;
        mShowProjector = null;


        if (mShadowmap != null)
        {
            DestroyImmediate(mShadowmap);
        }

        mShadowmap = null;

    }
}
