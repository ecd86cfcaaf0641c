// Stand-in for NGUI: UISprite, a widget that shows a named sprite from an atlas.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>Puts the sprite on whole pixels: local position rounded, local scale made 1 (sign kept). The
	/// atlases carry no pixel data here, so the size stays as set.</summary>
	public void MakePixelPerfect()
	{
		Vector3 position = transform.localPosition;
		position.x = Mathf.Round(position.x);
		position.y = Mathf.Round(position.y);
		position.z = Mathf.Round(position.z);
		transform.localPosition = position;

		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x < 0f ? -1f : 1f, scale.y < 0f ? -1f : 1f, 1f);
	}
}
