// Stand-in for NGUI: UILabel, a text widget that keeps its text and style settings.
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>
	/// Only None is defined here; NGUI's label also offers shadow and outline effects.
	/// </summary>
	public enum Effect
	{
		None,
	}

	public enum Overflow
	{
		ShrinkContent,
	}

	public enum Crispness
	{
		Never,
	}

	[SerializeField] private string mText = "";
	[SerializeField] private UIFont mFont;
	[SerializeField] private int mFontSize = 16;
	[SerializeField] private int mSpacingX;
	[SerializeField] private int mSpacingY;
	[SerializeField] private int mMaxLineCount;
	[SerializeField] private bool mApplyGradient;
	[SerializeField] private Color mGradientTop = Color.white;
	[SerializeField] private Color mGradientBottom = Color.white;
	[SerializeField] private Effect mEffectStyle = Effect.None;
	[SerializeField] private Color mEffectColor = Color.black;
	[SerializeField] private Vector2 mEffectDistance = Vector2.one;
	[SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] private Crispness mKeepCrisp = Crispness.Never;

	public string text
	{
		get { return mText; }
		// The value is stored as given, so null stays null, where NGUI keeps an empty string, and
		// no text is rebuilt.
		set { mText = value; }
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set { mSpacingX = value; }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = value; }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set { mApplyGradient = value; }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { mGradientTop = value; }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { mGradientBottom = value; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}

	public Crispness keepCrispWhenShrunk
	{
		get { return mKeepCrisp; }
		set { mKeepCrisp = value; }
	}

	/// <summary>No text geometry is built here, so the settings already in force are all there is to update.</summary>
	public void MarkAsChanged()
	{
	}
}
