/*
 * Post-processes its camera's image through a lazily made material. It disables itself where image
 * effects or the shader are unsupported, and copies the image unchanged when no material can be
 * built.
 */
using UnityEngine;

public class ShadowBlur : MonoBehaviour {

	Material curMaterial;
	public Shader shader;
	public Vector4 _BlurOffsets = new Vector4(4, 4, 0, 0);
	public Vector4 _MainTex_TexelSize = new Vector4(512, 512, 0, 0);
	
	public Material myMaterial 
	{
		get {
			if (curMaterial == null)
			{
				// A shader found by name takes priority over the inspector one; with neither, the
				// getter returns null and creates nothing.
				Shader found = Shader.Find("Hidden/Huse");
				if (found != null)
					shader = found;
				if (shader == null)
					return null;
				curMaterial = new Material(shader);
				curMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
		}
	}
	
	void Start ()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
		
		if (myMaterial != null && myMaterial.shader != null)
		{
			if (!myMaterial.shader.isSupported)
				enabled = false;
		}   
	}
	
	void OnRenderImage(RenderTexture sourceTexture,RenderTexture destTexture)
	{
		if(myMaterial!=null && myMaterial.shader!=null)
		{
			Graphics.Blit(sourceTexture,destTexture,myMaterial);
		}
		else
		{
			Graphics.Blit(sourceTexture,destTexture);
		}
	}
	
	void OnDisable ()
	{
		if (curMaterial != null)
			DestroyImmediate(curMaterial);
	}
}
