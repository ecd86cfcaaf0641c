using UnityEngine;
using SGF;

/// <summary>
/// kinda cool the way we average out framerate. Instead of keeping an array of frame times
/// and summing/dividing them to calculate the framerate averages (which is heavy), we instead keep a
/// fixed size array where our last added index-value is replaced with the oldest index-value after we hit
/// our fixed size. This keeps us from having to resize our arry (which is heavy) and also reduces
/// how much new memory we're allocating (since the frametime will already be pre-allocated as empty space
/// for new index values, instead of an entirely new array being created every time).
/// </summary>
public class PerformanceTracker : Manager<PerformanceTracker>
{
    const int NumAveragedFrames = 30;
    /// <summary>
    /// The buffer holds 31 slots, but the modulo only uses 30 of them, so the last slot is never
    /// written.
    /// </summary>
    static readonly float[] frameTimeCircleBuffer = new float[NumAveragedFrames + 1];
    const float framerateUpdateFrequency = 8;
    const float frameRateUpdateDelay= 0.125f;
    static int frameIndex = 0;
    static float timeOfNextFramerateUpdate = 0;
    public static float AverageFramerate { get; private set; }
    public static string AverageFramerateDisplayString { get; private set; }

    protected override bool Awake()
    {
        if( !base.Awake() ) { return false; }
        return true;
    }

    void Update()
    {
        frameTimeCircleBuffer[frameIndex] = Time.realtimeSinceStartup;
        int nextFrame = ( frameIndex + 1 ) % NumAveragedFrames;
        // Thirty frames divided by the time since the oldest sample. For example, 0.5 seconds
        // across the window gives 60 FPS. Early frames compare against zeroed slots and read low.
        AverageFramerate = NumAveragedFrames / ( frameTimeCircleBuffer[frameIndex] - frameTimeCircleBuffer[nextFrame] );
        frameIndex = nextFrame;

        if( Time.realtimeSinceStartup > timeOfNextFramerateUpdate )
        {
            // The display string refreshes at most every 0.125 seconds; the loop skips any missed
            // intervals after a stall.
            while( timeOfNextFramerateUpdate <= Time.realtimeSinceStartup )
            {
                timeOfNextFramerateUpdate += frameRateUpdateDelay;
            }
            
            AverageFramerateDisplayString = AverageFramerate.ToString("N1");
        }
    }
}
