using System;

/// <summary>
/// A sprite named within an atlas; UISpriteExtensions.Set applies it to a UISprite.
/// </summary>
[Serializable]
public class SpriteReference
{
	public UIAtlas atlas;
	public string name;
}
