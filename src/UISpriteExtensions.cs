/// <summary>
/// Points a UISprite at the atlas and sprite name a SpriteReference holds.
/// </summary>
public static class UISpriteExtensions
{
	public static void Set(this UISprite sprite, SpriteReference spriteReference)
	{
		sprite.atlas = spriteReference.atlas;
		sprite.spriteName = spriteReference.name;
	}
}
