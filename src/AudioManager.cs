using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SGF;
using BradaNo.Tools;
using System.Linq.Expressions;

public class AudioManager : SessionManagerBase<AudioManager>
{
    /// <summary>
    /// At 0.33 per second a full-volume song reaches zero in about three seconds, and a half-volume
    /// song in about 1.5 seconds.
    /// </summary>
    const float VolumeSubtractionPerSecondOnSongFadeout = 0.33f; //1.5 sec long fade out
    const float PitchSubtractionPerSecond = 0.05f; //on death
    const float MinPitchAfterDeath = 0.1f; //on death
    const float MinVolumePercentAfterDeath = 0.3f; //on death
    const float VolumeSubtractionPerSecondOnDeath = 0.03f; //on death
    /// <summary>
    /// A list of song file names. The file paths aren't needed because everything is in the Resources
    /// folder.
    /// </summary>
    ///
    [Tooltip("A list of song file names. The file paths aren't needed because everything is in the Resources folder.")]
    [SerializeField] private string[] MusicList;
    
    /// <summary>
    /// A list of song file names for halloween mode. The file paths aren't needed because everything is in the Resources
    /// folder.
    /// </summary>
    ///
    [Tooltip("A list of song file names for halloween mode. The file paths aren't needed because everything is in the Resources folder.")]
    [SerializeField] private string[] MusicList_Halloweeen;

    [SerializeField]
    [Tooltip("All of our audio clips will be slotted into this audio source. They'll be loaded in from the resources folder.")]
    private AudioSource musicPlayerAudioSource;
    [Tooltip("The music for the main menu.")]
    [SerializeField] private AudioClip mainMenuMusicClip;
    [SerializeField] private AudioClip desertDaySceneMusicClip;
    [SerializeField] private AudioClip urbanDaySceneMusicClip;
    [SerializeField] private AudioClip urbanNightSceneMusicClip;
    
    /// <summary>
    /// a list of ints that represent indexes in the MusicList array. When our game scene loads, 
    /// we'll add all the indexes of our MusicList - then we'll pick from that list and remove the chosen song
    /// from this list of indexes. Then, when our song has finished, we'll pick from the remaining ints in the
    /// list and remove thoe ones once played. When the list is empty, we'll again fill it with all the possible
    /// indexes.
    /// So - all this is to make it so that new songs are played, and the previous song is never repeated immediately.
    /// It would be simplier to just record what song was played last, but this way we can insure we've heard
    /// a song before it's repeated.
    /// </summary>
    ///
    private List<int> musicIndexesThatHaveNotBeenPlayedYet = new List<int>();

    public float DesiredMusicVolume { get; private set; }
    public float DesiredSoundFxVolume { get; private set; }
    public float DesiredVoiceOverVolume { get; private set; }
    
    private float initMusicPlayerPitch;
    private bool lowerCurrentSongsPitch;
    private bool fadeOutCurrentSong;
    private bool currentSongAllTheWayFadedOut;
    private AudioClip currentPlayingAudioClip;
    public static string DEBUGnameOfCurrentSong;
    
    /// <summary>
    /// Stays disabled until initialized for the application, so Update never touches the audio
    /// source before its pitch is cached.
    /// </summary>
    protected override bool Awake()
    {
        if( !base.Awake() ) { return false; }
        base.enabled &= IsInitializedForApplication;
        return true;
    }
    
    private void Update()
    {
        // Fading runs first so a song that reaches zero this frame is swapped in the same Update.
        ManageCurrentSongFadingOut();

        if( currentSongAllTheWayFadedOut )
        {
            StopCurrentSongAndPlayNewOne();
        }

        if( lowerCurrentSongsPitch )
        {
            GraduallyLowerPitchAndVolumeOfCurrentSong();
        }
    }


    protected override bool AttemptToInitializeForApplication()
    {
        if( !base.AttemptToInitializeForApplication() ) { return false; }
        initMusicPlayerPitch = musicPlayerAudioSource.pitch;
        
        base.enabled = true;
        return true;
    }

    protected override bool AttemptToInitializeForScene()
    {
        // Main menu and garage share one clip; it is only re-faded when a different clip is
        // current, so moving between them does not restart the music.
        if( RRScene.MainMenu.IsCurrent() || RRScene.Garage.IsCurrent() )
        {
            if( currentPlayingAudioClip != mainMenuMusicClip )
            {
                FadeOutCurrentSongToSwitchToNewOne( mainMenuMusicClip ); 
            }
        }
        else if( !RRScene.Empty.IsCurrent() )
        {
            // Gameplay scenes pick music from the mission's road type; a desert road ignores light
            // type, and a road type other than desert or urban keeps the current song.
            var missionRoadSequenceReference = GameMode.Current.CurrentMission.roadSequenceReference;
            if( missionRoadSequenceReference.roadMapType == RoadMapType.Desert )
            {
                FadeOutCurrentSongToSwitchToNewOne( desertDaySceneMusicClip );
            }
            else if( missionRoadSequenceReference.roadMapType == RoadMapType.Urban )
            {
                if( missionRoadSequenceReference.lightType == RoadLightType.Day )
                {
                    FadeOutCurrentSongToSwitchToNewOne( urbanDaySceneMusicClip );
                }
                else
                {
                    FadeOutCurrentSongToSwitchToNewOne( urbanNightSceneMusicClip );
                }
            }
        }
        
        return true;
    }

    protected override bool AttemptToTeardownForScene()
    {
        if( Manager<SceneSpecificMusicPlayer>.Instance != null )
        {
            Manager<SceneSpecificMusicPlayer>.Instance.TeardownForScene();
        }
        
        return true;
    }
    
    public void SetMusicVolume( float volume )
    {
        Debug.Log( "todo audio manager set music volume" );
        DesiredMusicVolume = volume;
    }
    public void SetSoundFxVolume( float volume )
    {
        Debug.Log( "todo audio set sound fx volume" );
        DesiredSoundFxVolume = volume;
    }
    public void SetVoiceOverVolume( float volume )
    {
        Debug.Log( "todo set voice over volume" );
        DesiredVoiceOverVolume = volume;
    }
    
    /// <summary>
    /// Maps a 0 to 1 volume onto decibels: 1 gives 0 dB, 0.5 gives -20 dB, and exactly 0 jumps to
    /// -80 dB instead of the -40 dB the formula would give.
    /// </summary>
    float CalculateAudioMixerVolume( float volume )
    {
        if( volume == 0 )
        {
            return -80;
        }
        
        return ( 1 - volume ) * -40;
    }

    #region Music
    public void GraduallyLowerCurrentSongPitch()
    {
        if( RRDebug.DisableMusic )
        {
            Debuger.LogWarning( "Disabling music due to debug setting" );
            base.enabled = false;
        }
        else
        {
            lowerCurrentSongsPitch = true;
            base.enabled = true;
        }
    }

    public void ClearSongListAtEndOfPlayThrough()
    {
        musicIndexesThatHaveNotBeenPlayedYet.Clear();
    }

    /// <summary>
    /// With no clip passed, the next song is drawn from the shuffled list; the new clip is only
    /// chosen here and starts playing once the old one has faded out.
    /// </summary>
    void FadeOutCurrentSongToSwitchToNewOne( AudioClip clip = null )
    {
        if( RRDebug.DisableMusic )
        {
            Debug.LogWarning( "Disabling music due to debug setting", gameObject );
            base.enabled = false;
        }
        else
        {
            fadeOutCurrentSong = true;
            base.enabled = true;
            PickNextSongToPlayAndLoadIt( clip );
        }
    }

    void SetVolumeForSceneSpecificMusicPlayerIfOneExists( float volume )
    {
        if( Manager<SceneSpecificMusicPlayer>.Instance != null )
        {
            var sceneSpecMusicPlayerAudioSource = Manager<SceneSpecificMusicPlayer>.Instance.AudioSource;
            if( sceneSpecMusicPlayerAudioSource != null )
            {
                sceneSpecMusicPlayerAudioSource.volume = volume;
            }
        }
    }

    /// <summary>
    /// Indices are taken from the Halloween list in Halloween campaign mode, so
    /// PickNextSongToPlayAndLoadIt must index the same list it was built from.
    /// </summary>
    void BuildSongIndicesList()
    {
        musicIndexesThatHaveNotBeenPlayedYet.Clear();

        string[] musicList;
        if( GameMode.Current != null && GameMode.Current.GameType == GameMode.Type.Campaign_Halloween )
        {
            musicList = MusicList_Halloweeen;
        }
        else
        {
            musicList = MusicList;
        }

        for( int i = 0; i < musicList.Length; ++i )
        {
            musicIndexesThatHaveNotBeenPlayedYet.Add( i );
        }
    }

    void ManageCurrentSongFadingOut()
    {
        // Frames longer than one second, such as a scene load hitch, are skipped so the fade
        // cannot jump straight to silence.
        if( fadeOutCurrentSong && Time.unscaledDeltaTime < 1 )
        {
            // With no current clip, the fade counts as finished at once.
            if( musicPlayerAudioSource.volume > 0 && currentPlayingAudioClip != null )
            {
                musicPlayerAudioSource.volume -= VolumeSubtractionPerSecondOnSongFadeout * Time.unscaledDeltaTime;
            }
            else
            {
                currentSongAllTheWayFadedOut = true;
            }
        }
    }
    void GraduallyLowerPitchAndVolumeOfCurrentSong()
    {
        // Pitch and volume are lowered until the floors are reached; each may overshoot its floor
        // by at most one frame's step, and uses scaled time so it follows time scale.
        if( musicPlayerAudioSource.pitch > MinPitchAfterDeath )
        {
            musicPlayerAudioSource.pitch -= PitchSubtractionPerSecond * Time.deltaTime;
        }

        // The volume floor is 30% of the desired music volume; with a desired volume of 0, the
        // floor is 0.
        if( musicPlayerAudioSource.volume > MinVolumePercentAfterDeath * DesiredMusicVolume )
        {
            musicPlayerAudioSource.volume -= VolumeSubtractionPerSecondOnDeath * Time.deltaTime;
        }
    }
    
    /// <summary>
    /// Both fade flags are cleared before PlayNextSong, so the next Update does not start another
    /// swap.
    /// </summary>
    void StopCurrentSongAndPlayNewOne()
    {
        musicPlayerAudioSource.Stop();
        musicPlayerAudioSource.clip = null;
        fadeOutCurrentSong = false;
        currentSongAllTheWayFadedOut = false;
        PlayNextSong();
    }

    public void StopCurrentSong()
    {
        musicPlayerAudioSource.Stop();
    }
    
    public void PlayCurrntSong()
    {
        // Only starts a song when nothing is playing, so a song already playing is never cut off.
        if( musicPlayerAudioSource.isPlaying ) { return; }
        StopCurrentSongAndPlayNewOne();
    }

    /// <summary>
    /// Create a list index for each song we have in our music list array.
    /// Pick a random song. Then remove the song from the list of indexes.
    /// Then we load the song.
    /// AudioManager will play the song when it's loaded (via coroutine).
    /// </summary>
    ///
    void PickNextSongToPlayAndLoadIt( AudioClip clip = null )
    {
        
        // An explicit scene clip bypasses the shuffle list and leaves it untouched.
        if( clip )
        {
            currentPlayingAudioClip = clip;
            return;
        }

        // Once every song has played, the list is refilled, so each song plays once per cycle
        // before any repeats.
        if( musicIndexesThatHaveNotBeenPlayedYet.Count == 0 )
        {
            BuildSongIndicesList();
        }

        // After a refill, the count is still zero only when the active music list itself is empty.
        if( musicIndexesThatHaveNotBeenPlayedYet.Count > 0 )
        {
            var randomlyPickedMusicListIndex = musicIndexesThatHaveNotBeenPlayedYet.Random();
            string pickedSongName;

            if( GameMode.Current != null && GameMode.Current.GameType == GameMode.Type.Campaign_Halloween )
            {
                pickedSongName = MusicList_Halloweeen[randomlyPickedMusicListIndex];
                currentPlayingAudioClip = Resources.Load<AudioClip>( MusicList_Halloweeen[randomlyPickedMusicListIndex] );
            }
            else
            {
                pickedSongName = MusicList[randomlyPickedMusicListIndex];
                currentPlayingAudioClip = Resources.Load<AudioClip>( MusicList[randomlyPickedMusicListIndex] );
                DEBUGnameOfCurrentSong = MusicList[randomlyPickedMusicListIndex];
            }
            
            if( currentPlayingAudioClip == null )
            {
                Debuger.LogWarning( "Audio clip is null. You probably have a song in your list that isn't named properly. Song name in array is " + pickedSongName );
            }

            //now remove the song we loaded from the index, so it doesn't get chosen again
            musicIndexesThatHaveNotBeenPlayedYet.Remove( randomlyPickedMusicListIndex );
        }
        else
        {
            Debuger.Log( "No song will be played because the list of songs that haven't been played, for the current game mode, seems to be empty" );
        }
    }

    /// <summary>
    /// The clip is assigned even with music switched off, so a later PlayCurrntSong can find it.
    /// </summary>
    void PlayNextSong()
    {
        musicPlayerAudioSource.clip = currentPlayingAudioClip;

        if( !SavedDataManager.Settings.musicON ) { return; }

        if( musicPlayerAudioSource.clip != null )
        {
            StartCoroutine( StartPlayingNextSong() );
        }
        else
        {
            Debuger.LogWarning( "Null song in the music player." );
        }
    }

    IEnumerator StartPlayingNextSong()
    {
        // Polls every half second until the clip is ready to play.
        while ( !musicPlayerAudioSource.clip.isReadyToPlay )
        {
            yield return new WaitForSeconds( 0.5f );
        }

        // Gameplay plays at half volume and the main menu at full volume; pitch is reset here to
        // undo the death slowdown.
        float targetVolume = 0.5f;
        
        if( RRScene.MainMenu.IsCurrent() )
        {
            targetVolume = 1;
        }

        musicPlayerAudioSource.volume = targetVolume;
        musicPlayerAudioSource.dopplerLevel = 0;
        
        musicPlayerAudioSource.pitch = initMusicPlayerPitch;

        musicPlayerAudioSource.Play();
        
        //start playing our sound, and stop checking the status of our player
        enabled = false;
    }
    #endregion

}
