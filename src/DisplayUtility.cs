using System.Collections.Generic;
using UnityEngine;
using SGF;

public static class DisplayUtility
{
	/// <summary>
	/// Subdivisions of one display, indexed by players on it minus one, in normalized coordinates
	/// with the origin at the bottom left. For example, with 3 players the first takes the top half
	/// and the other two share the bottom half. No row exists beyond 4 players per display.
	/// </summary>
	private readonly static Rect[][] singleDisplayViewportRects = new Rect[][] {
		new Rect[] { new Rect (0.0f, 0.0f, 1.0f, 1.0f) },
		new Rect[] { new Rect (0.0f, 0.5f, 1.0f, 0.5f), new Rect (0.0f, 0.0f, 1.0f, 0.5f) },
		new Rect[] { new Rect (0.0f, 0.5f, 1.0f, 0.5f), new Rect (0.0f, 0.0f, 0.5f, 0.5f), new Rect (0.5f, 0.0f, 0.5f, 0.5f) },
		new Rect[] { new Rect (0.0f, 0.5f, 0.5f, 0.5f), new Rect (0.5f, 0.5f, 0.5f, 0.5f), new Rect (0.0f, 0.0f, 0.5f, 0.5f), new Rect (0.5f, 0.0f, 0.5f, 0.5f) }
	};

	public static event System.Action DisplayConfigurationChanged;

	/// <summary>
	/// MonoBehaviourProxy.onUpdate polls the screen size every frame. The handler runs once at
	/// startup and afterwards only when width or height changes.
	/// </summary>
	static DisplayUtility ()
	{
		MonoBehaviourProxy.onUpdate += () => {
			var screenWidth = Screen.width;
			var screenHeight = Screen.height;
			var sizeChanged = screenWidth != lastScreenWidth || screenHeight != lastScreenHeight;
			if (sizeChanged) {
				lastScreenWidth = screenWidth;
				lastScreenHeight = screenHeight;
				ScreenResizeHandler ();
			}
		};

		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		ScreenResizeHandler ();
	}

	private static int lastScreenWidth;
	private static int lastScreenHeight;

	/// <summary>
	/// Every resize resets the counts to one display. Listeners are notified after anchors refresh
	/// and the counts are set.
	/// </summary>
	private static void ScreenResizeHandler ()
	{
		UIRoot.Broadcast ("RefreshAnchors");

		DisplayCountHorizontal = 1;
		DisplayCountVertical = 1;

		if (DisplayConfigurationChanged != null) {
			DisplayConfigurationChanged ();
		}
	}

	public static int DisplayCountHorizontal { get; private set; }

	public static int DisplayCountVertical { get; private set; }

	public static bool AllowEvenDisplayCountSpanning { get; private set; }

	/// <summary>
	/// Displays are laid out as equal columns in a single row.
	/// </summary>
	public static Rect[] CalculatePlayerViewports (int numPlayers)
	{
		int totalDisplays = DisplayCountHorizontal * DisplayCountVertical;

		float horizontalSize = 1.0f / totalDisplays;

		// Generate the rects for the individual displays
		List<Rect> displayRects = new List<Rect> (totalDisplays);
		for (int d = 0; d < totalDisplays; d++) {
			displayRects.Add (new Rect () {
				xMin = d * horizontalSize,
				xMax = (d + 1) * horizontalSize,
				yMin = 0,
				yMax = 1
			});
		}

		// Assign the viewports to the players
		Rect[] playerViewports = new Rect[numPlayers];

		// The base share goes to every display, and the extra players go one each to the
		// right-most displays, because filling starts at the last display. Example: 5 players on 2
		// displays puts 2 on display 0 and 3 on display 1. No display may end up with more than 4
		// players.
		if (numPlayers >= totalDisplays) {
			int playersPerDisplay = numPlayers / totalDisplays;
			int playersRemainder = numPlayers % totalDisplays;

			int playerIndex = numPlayers - 1;

			// Start at the end and work each player backwards so that we always split the remainder players on the left-most display
			for (int displayIndex = totalDisplays - 1; displayIndex >= 0; displayIndex--) {
				int playersOnThisDisplay = playersPerDisplay;
				if (playersRemainder > 0) {
					playersOnThisDisplay += 1;
					playersRemainder--;
				}

				var rectSubdivisions = singleDisplayViewportRects [playersOnThisDisplay - 1];

				// Filling subdivisions in reverse keeps player order matching table order on each
				// display.
				for (int subdivisionIndex = playersOnThisDisplay - 1; subdivisionIndex >= 0; subdivisionIndex--) {
					var subRect = CalculateSubRect (displayRects [displayIndex], rectSubdivisions [subdivisionIndex]);

					playerViewports [playerIndex] = subRect;
					playerIndex--;
				}
			}
		} else {
			// Fewer players than displays means each player spans adjacent columns. Example: 3
			// displays and 2 players gives spans of 2 and 1. numPlayers must be positive, or this
			// divides by zero.
			int displaysPerPlayer = totalDisplays / numPlayers;
			int displaysRemainder = totalDisplays % numPlayers;
			var displayIndex = 0;

			for (int playerIndex = 0; playerIndex < numPlayers; playerIndex++) {
				int displaysForThisPlayer = displaysPerPlayer;
				if (displaysRemainder > 0) {
					displaysForThisPlayer += 1;
					displaysRemainder--;
				}

				// When even spans are disallowed, an even span gives up one display to the players
				// after it.
				if (!AllowEvenDisplayCountSpanning && displaysForThisPlayer % 2 == 0) {
					displaysForThisPlayer -= 1;
					displaysRemainder += 1;
				}

				var displayRect = displayRects [displayIndex];

				for (int spanningDisplayIndex = 1; spanningDisplayIndex < displaysForThisPlayer; spanningDisplayIndex++) {
					displayIndex++;
					displayRect = CombineRects (displayRect, displayRects [displayIndex]);
				}

				playerViewports [playerIndex] = displayRect;
				displayIndex++;
			}
		}

		return playerViewports;
	}

	/// <summary>
	/// Maps a normalized rect into sourceRect. Example: source xMin 0.5 and width 0.5 with sub xMin
	/// 0.5 gives xMin 0.75.
	/// </summary>
	private static Rect CalculateSubRect (Rect sourceRect, Rect relativeSubRect)
	{
		var result = sourceRect;

		result.xMin = sourceRect.xMin + relativeSubRect.xMin * sourceRect.width;
		result.xMax = sourceRect.xMin + relativeSubRect.xMax * sourceRect.width;
		result.yMin = sourceRect.yMin + relativeSubRect.yMin * sourceRect.height;
		result.yMax = sourceRect.yMin + relativeSubRect.yMax * sourceRect.height;

		return result;
	}

	/// <summary>
	/// Smallest rect that covers both inputs.
	/// </summary>
	private static Rect CombineRects (Rect a, Rect b)
	{
		return new Rect () {
			xMin = Mathf.Min (a.xMin, b.xMin),
			xMax = Mathf.Max (a.xMax, b.xMax),
			yMin = Mathf.Min (a.yMin, b.yMin),
			yMax = Mathf.Max (a.yMax, b.yMax)
		};
	}

	/// <summary>
	/// Offset for GUI content so that a 1280-unit space fills the viewport under the perspective
	/// GUI camera.
	/// </summary>
	public static Vector3 CalculateGUIOffset ()
	{
		// The following calculations are tuned to work with a transformation that is being rendered on a 2D viewport (TARGET_RESOLUTION) and then a 3D perspective transformation using the GUI camera's field of view.
		int TARGET_RESOLUTION = 1280;

		Vector3 guiOffset = Vector3.zero;

		// By default, the transform will be rendered with its centre at the centre of the the screen.
		// We need to shift it to offset the coordinate space by half of our target resolution, 
		// in a way that is relative to the aspect ratio of the viewport (which might be split-screen)

		float viewportWidth = Screen.width / DisplayCountHorizontal;
		float viewportHeight = Screen.height / DisplayCountVertical;
		// Example: 1920 by 1080 on one display gives 1.7778.
		float viewportAspectRatio = viewportWidth / viewportHeight;

		// For an even number of horizontal displays, again we need to shift the viewports by half of what the viewport _would_ be to snap it to the middle of the screen
		if (DisplayCountHorizontal % 2 == 0) {
			// Example: aspect 1.7778 gives -0.5 × 1280 × 1.7778 = -1137.8, rounded to -1138.
			guiOffset.x = Mathf.Round (-0.5f * TARGET_RESOLUTION * viewportAspectRatio);
		}

		// For an even number of vertical displays, again we need to shift the viewports by half of what the viewport _would_ be to snap it to the middle of the screen
		if (DisplayCountVertical % 2 == 0) {
			guiOffset.y = Mathf.Round (0.5f * TARGET_RESOLUTION);
		}

		// Next we calculate the z-distance the coordinate space needs to be moved to emulate the filling of the viewport with a coordinate space of TARGET_RESOLUTION.
		// The reason it needs to be moved at all is the perspective distortion.
		// We need to aim to fill the whole screen with TARGET_RESOLUTION so we calculate the distance which, when rendered, is TARGET_RESOLUTION wide.

		// The distance is calculated by taking the half resolution and dividing by the tangent of half the camera's field of view.
		// Since Mathf.Tan takes radians as an argument, half the field of view is converted from degrees to radians.

		float FOV_HALF_RADIANS = 0.008726646f * GUIManager.GUICamera.Camera.fieldOfView;
		float halfResolution = TARGET_RESOLUTION * 0.5f;

		// Example: a field of view of 60 gives tan 30° = 0.5774, and 640 / 0.5774 = 1108.5,
		// floored to 1108.
		guiOffset.z = Mathf.FloorToInt (halfResolution / Mathf.Tan (FOV_HALF_RADIANS));

		// Finally, the point of all this is to position z-backed GUI elements in such a way that a z-value of 0, 0, 0 renders a GUI element at the top left of the screen.
		// With the new offset in place, the GUI positioning should be relatively unchanged but the viewports now emulate the TARGET_RESOLUTION.

		// But, because a z-value of 0 maps to the camera's position rather than it's frustrum, we need to apply a small correction to get the top-left alignment.
		// -0.5 on the x, 0.5 on the y accounts for this alignment point of 0.5, 0.5.
		// -1.0 on the z offsets by this 1.0 to push the coordinates out of the camera position and into the visible area.

		return guiOffset + new Vector3 (-0.5f, 0.5f, -1.0f);
	}
}
