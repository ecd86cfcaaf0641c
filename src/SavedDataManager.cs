using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using Debuger = SGF.Debuger;

/// <summary>
/// Contains classes that deal with converting game date to persistent data and behaviour for serializing and deserializing persistent data.
/// The game systems collect and organize application data during play or while in the app. Saved data manager will translate and save that
/// data for saving to file. File access is abstracted behind a platform specific file handler.
/// </summary>
public static partial class SavedDataManager
{
    #region Constants

    /// <summary>
    /// Easily identifiable name for the game settings.
    /// </summary>
    private const string gameSettingsName = "GameSettings";

    /// <summary>
    /// File name containing the settings for the game.
    /// </summary>
    private const string gameSettingsFileName = "GameSettings.dat";

    /// <summary>
    /// File name containing player progress information.
    /// </summary>
    private const string playerSaveFileName = "PlayerData.save";

    #endregion

    #region Members

    /// <summary>
    /// Reference to the file handler being used on the current platform. Platform specific file handlers will be used but abstracted away
    /// behind this interface.
    /// </summary>
    private static FileHandler fileHandler;

    #endregion

    #region Properties

    /// <summary>
    /// Determines if verbose output is enabled. This occurs automatically when running editor or debug builds.
    /// </summary>
    public static bool VerboseLogging
    {
        // Evaluated on every access rather than cached.
        get { return RRDebug.IsEditorOrDebugBuild; }
    }

    /// <summary>
    /// Represents the player's settings.
    /// </summary>
    public static GameSettings Settings { get; private set; }

    /// <summary>
    /// Determines whether or not the settings have been loaded.
    /// </summary>
    public static bool AreSettingsLoaded { get; private set; }
    
    /// <summary>
    /// Determines whether or not the player save has been loaded.
    /// </summary>
    public static bool ArePlayerSaveLoaded { get; private set; }

    /// <summary>
    /// The currently loaded player save data.
    /// </summary>
    public static PlayerSave playerSave { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the file handler.
    /// </summary>
    static SavedDataManager()
    {
        // Make sure an instance of the file handler exists.
        fileHandler = FileHandler.GetFileHandler();
        // A static constructor runs once, before first use of any member. If the handler lookup or
        // Initialize throws, every later access fails with TypeInitializationException.
        fileHandler.Initialize();
    }

    #region Settings

    /// <summary>
    /// Loads the settings of the game from a persistent settings file.
    /// </summary>
    /// <returns>Coroutine control. The coroutine will last the duration of the load.</returns>
    public static IEnumerator LoadSettings()
    {
        if (SavedDataManager.VerboseLogging)
        {
            Debuger.Log("Loading persistent settings from file: " + SavedDataManager.gameSettingsFileName);
        }

        // Attempt to load the save file.
        bool isOperationComplete = false;
        MemoryStream memoryStream = null;
        // The handler reports back through the callback, possibly frames later. A null stream
        // means the file could not be read. If the callback never fires, this coroutine never
        // ends.
        SavedDataManager.fileHandler.ReadFileToStream(
            SavedDataManager.gameSettingsFileName,
            delegate(MemoryStream ms)
            {
                isOperationComplete = true;
                memoryStream = ms;
            });
        while (isOperationComplete == false)
        {
            yield return null;
        }

        // A using block accepts a null resource and simply skips disposal, so a missing file needs
        // no separate branch.
        using (memoryStream)
        {
            // Create the settings. If the stream is null, reading the player's game settings was unsuccessful. Create a new settings object
            // and save it.
            var fileExists = memoryStream != null;
            if (fileExists == false)
            {
                Debuger.Log("Persistent settings not found.");
            }

            // Attempt to deserialize the settings from the file.
            Settings = SavedDataManager.DeserializeObject_Plaintext<SavedDataManager.GameSettings>(memoryStream);

            // Issue a verbose operation complete statement.
            if (SavedDataManager.VerboseLogging)
            {
                Debuger.Log("Loaded persistent settings.");
            }

            // The settings were not found but were created, save them.
            if (fileExists == false)
            {
                // Save.
                yield return MonoBehaviourProxy.Execute(SaveSettings());
            }
        }

        // Set init values.
        Settings.SetInitValues();

        // Set state flag to denote that the settings have been loaded.
        SavedDataManager.AreSettingsLoaded = true;

        yield break;
    }

    /// <summary>
    /// Saves the current settings to file.
    /// </summary>
    /// <returns>Coroutine control. The coroutine will last the duration of the save.</returns>
    public static IEnumerator SaveSettings()
    {
        if (SavedDataManager.VerboseLogging)
        {
            // The full path is resolved only for this log line; the write uses the bare file name.
            Debuger.Log("Saving persistent settings file to: " + SavedDataManager.fileHandler.GetFullPath(SavedDataManager.gameSettingsFileName));
        }

        // Do not proceed if the settings are null.
        if (SavedDataManager.Settings == null)
        {
            Debuger.LogWarning("Attempting to save null settings to the persistent settings file. Request ignored.");
            yield break;
        }

        // The stream stays open until the handler reports completion, because the write may still
        // be reading it.
        using (var memoryStream = new MemoryStream())
        {
            // Serialize and write the object to the stream.
            SavedDataManager.SerializeObject_Plaintext(SavedDataManager.Settings, memoryStream);

            // Write the memory stream to file.
            bool isOperationComplete = false;
            fileHandler.WriteStreamToFile(
                memoryStream,
                SavedDataManager.gameSettingsFileName,
                delegate(bool success)
                    {
                        // Set on failure as well, so the coroutine ends either way; a failed write
                        // is not logged.
                        isOperationComplete = true;
                        if (success && SavedDataManager.VerboseLogging)
                        {
                            Debuger.Log("Saved persistent settings file.");
                        }
                    }
                    );

            // Wait for the operation to complete.
            while (isOperationComplete == false)
            {
                yield return null;
            }
        }

        yield break;
    }

    /// <summary>
    /// Fire-and-forget: the caller cannot wait for the write or learn whether it worked.
    /// </summary>
    public static void SaveSettingsAsync()
    {
        MonoBehaviourProxy.Execute( SavedDataManager.SaveSettings() );
    }

    #endregion

    /// <summary>
    /// Loads the player data of the game from a persistent player data file.
    /// </summary>
    /// <returns>Coroutine control. The coroutine will last the duration of the load.</returns>
    public static IEnumerator LoadPlayerData()
    {
        if (SavedDataManager.VerboseLogging)
        {
            Debug.Log("Loading persistent player save from file: " + SavedDataManager.playerSaveFileName);
        }

        // Attempt to load the save file.
        bool isOperationComplete = false;
        MemoryStream memoryStream = null;
        SavedDataManager.fileHandler.ReadFileToStream(
            SavedDataManager.playerSaveFileName,
            delegate(MemoryStream ms)
            {
                isOperationComplete = true;
                memoryStream = ms;
            });
        while (isOperationComplete == false)
        {
            yield return null;
        }

        using (memoryStream)
        {
            // Create the save. If the stream is null, reading the player's save was unsuccessful. Create a new save object and save it.
            var fileExists = memoryStream != null;
            if (fileExists == false)
            {
                Debuger.Log("Persistent player save not found.");
            }

            // Attempt to deserialize the player data file from file.
            playerSave = SavedDataManager.DeserializeObject_Plaintext<SavedDataManager.PlayerSave>(memoryStream);

            // Issue a verbose operation complete statement.
            if (SavedDataManager.VerboseLogging)
            {
                Debuger.Log("Loaded persistent player save.");
            }

            // The save file did not exist and was created, save it.
            if (fileExists == false)
            {
                // Save.
                yield return MonoBehaviourProxy.Execute(SavedDataManager.SavePlayerSave());
            }
        }

        // Set state flag to denote that the save has been loaded.
        SavedDataManager.ArePlayerSaveLoaded = true;

        yield break;
    }

    /// <summary>
    /// Saves the current player save to file.
    /// </summary>
    /// <returns>Coroutine control. The coroutine will last the duration of the save.</returns>
    private static IEnumerator SavePlayerSave()
    {
        if (SavedDataManager.VerboseLogging)
        {
            Debuger.Log("Saving persistent player data file to: " + SavedDataManager.fileHandler.GetFullPath(SavedDataManager.playerSaveFileName));
        }

        // Do not proceed if the player data is null.
        if (SavedDataManager.playerSave == null)
        {
            Debuger.LogWarning("Attempting to save null player data to the persistent player data file. Request ignored.");
            yield break;
        }

        using (var memoryStream = new MemoryStream())
        {
            // Serialize and write the object to the stream.
			SavedDataManager.SerializeObject_Plaintext(SavedDataManager.playerSave, memoryStream);

            // Write the memory stream to file.
            bool isOperationComplete = false;
            SavedDataManager.fileHandler.WriteStreamToFile(
                memoryStream,
                SavedDataManager.playerSaveFileName,
                delegate(bool success)
                    {
                        isOperationComplete = true;
                        if (success && SavedDataManager.VerboseLogging)
                        {
                            Debuger.Log("Saved persistent player data file.");
                        }
                    }
                );

            // Wait for the operation to complete.
            while (isOperationComplete == false)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Call to request that the player data file be saved. Anything involved in being saved should be applied before calling this method.
    /// </summary>
    public static void SavePlayerDataAsync()
    {
        MonoBehaviourProxy.Execute(SavedDataManager.SavePlayerSave());
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Serializes an object to binary and formats it using plaintext.
    /// Serialization errors are not logged when running on Xbox One.
    /// </summary>
    /// <typeparam name="T">The type of object to serialize.</typeparam>
    /// <param name="objectToSerialize">The existing object to serialize.</param>
    /// <param name="stream">The stream to serialize the object to.</param>
    private static void SerializeObject_Plaintext<T>(T objectToSerialize, Stream stream)
        where T : class, IPlaintextSerializable, new()
    {
        // Do not proceed if the stream is null.
        if (stream == null)
        {
            Debuger.LogWarning("Cannot serialize a null stream.");
            return;
        }

        try
        {
            // Runs before Serialize so any proxy fields are filled when the formatter reads them.
            objectToSerialize.OnBeforeSerialize();
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(stream, objectToSerialize);
        }
        catch (Exception e)
        {
            // The exception never leaves this method on any platform; only the log is skipped on
            // Xbox One. The caller then writes whatever reached the stream.
            if (Application.platform != RuntimePlatform.XboxOne)
            {
                Debuger.LogError("Failed to plaintext serialize object of type: " + typeof(T) + "\n\n" + e);
            }
        }
    }

    /// <summary>
    /// Deserializes a file containing plain text into a binary formatted object.
    /// </summary>
    /// <typeparam name="T">The type of object to serialize.</typeparam>
    /// <param name="stream">The file stream to derive the object from.</param>
    /// <returns>The deserialized object. A new object is returned if the deserialization failed.</returns>
    private static T DeserializeObject_Plaintext<T>(Stream stream)
        where T : class, IPlaintextSerializable, new()
    {
        T deserializedObject = null;
        if (stream != null)
        {
            try
            {
                var binaryFormatter = new BinaryFormatter();
                deserializedObject = binaryFormatter.Deserialize(stream) as T;
                // If the stream holds another type, "as" gives null and this call throws. The
                // catch logs it, and a new T is built below, so a wrong-type file acts like a
                // missing one.
                deserializedObject.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                Debuger.LogWarning("Unable to deserialize a plain text stream of type: " + typeof(T) + ". A new one will be created.\n\n" + e);
            }
        }

        if (deserializedObject == null)
        {
            // Covers a null stream, a failed read and a wrong type. For PlayerSave this runs the
            // constructor and therefore Initialize with its new-save defaults.
            deserializedObject = new T();
        }
        return deserializedObject;
    }

    /// <summary>
    /// Serializes an object to binary.
    /// </summary>
    /// <typeparam name="T">The type of object to serialize.</typeparam>
    /// <param name="objectToSerialize">The existing object to serialize.</param>
    /// <param name="stream">The stream to serialize the object to.</param>
    private static void SerializeObject_Binary<T>(T objectToSerialize, Stream stream)
        where T : class, IBinarySerializable, new()
    {
        // Do not proceed if the stream is null.
        if (stream == null)
        {
            Debuger.LogWarning("Cannot serialize a null stream.");
            return;
        }

        try
        {
            var binaryFormatter = new BinaryFormatter();
            objectToSerialize.OnBeforeSerialize();
            binaryFormatter.Serialize(stream, objectToSerialize);
        }
        catch (Exception e)
        {
            Debuger.LogError("Failed to binary serialize object of type: " + typeof(T) + "\n\n" + e);
        }
    }

    /// <summary>
    /// Deserializes a binary stream into an object.
    /// </summary>
    /// <typeparam name="T">The type of object to serialize.</typeparam>
    /// <param name="stream">The file stream to derive the object from.</param>
    /// <returns>The deserialized object. A new object is returned if the deserialization failed.</returns>
    private static T DeserializeObject_Binary<T>(Stream stream)
        where T : class, IBinarySerializable, new()
    {
        T deserializedObject = null;
        if (stream != null)
        {
            try
            {
                var binaryFormatter = new BinaryFormatter();
                deserializedObject = binaryFormatter.Deserialize(stream) as T;
                deserializedObject.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                Debuger.LogWarning("Unable to deserialize a binary stream of type: " + typeof(T) + ". A new one will be created.\n\n" + e);
            }
        }

        if (deserializedObject == null)
        {
            deserializedObject = new T();
        }
        return deserializedObject;
    }

    #endregion

    #region Classes

    /// <summary>
    /// Represents game settings that are important to the player and need to be saved between sessions.
    /// </summary>
    [Serializable]
	public class GameSettings : ISerializationCallbackReceiver, IPlaintextSerializable
	{
		#region Graphics
		public int qualityLevelMacro=4;//1 low, 2 medium, 3 high, 4 ultra
		public float fieldOfView=60;
		public int shadowDistance = 190;

		public int antialiasing;
		public bool vsync;
		public int textureQuality;
		public int shadowDetail;
		#endregion

		#region Audio
		public float masterVolume=1;
		public bool musicON = true;
		public bool sfxON = true;
		public float voiceOverVolume=1;
		#endregion

		#region Controls
		public bool resetBindings3=true;
		#endregion

		/// <summary>
		/// Field initializers above apply only here; a deserialized object keeps the values stored
		/// in the file.
		/// </summary>
		public GameSettings()
		{
			
		}

		#region ISerializationCallbackReceiver

		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			
		}

		#endregion


        /// <summary>
        /// Called after every load, whether the settings were read or newly made.
        /// </summary>
        public void SetInitValues()
        {

        }
    }

	[Serializable]
	public class BikeUpgrade
	{
		public int speedRank;
		public int accelerationRank;
		public int nitroRank;

		public BikeUpgrade(){}
		public BikeUpgrade(int speedRank,int accelerationRank,int nitroRank)
		{
			this.speedRank = speedRank;
			this.accelerationRank = accelerationRank;
			this.nitroRank = nitroRank;
		}
	}

	[Serializable]
	public class RiderUpgrade
	{
		public int damageRank;
		public int healthRank;
		public RiderUpgrade(){}
		public RiderUpgrade(int damageRank,int healthRank){
			this.damageRank = damageRank;
			this.healthRank = healthRank;
		}
	}
	/// <summary>
    /// Represents data associated with the player's save game file. Typically would be written after the player completes missions, earns money, etc.
    /// </summary>
    [Serializable]
	public class PlayerSave : ISerializationCallbackReceiver
                                    , IPlaintextSerializable
    {
        public const int CurrentVersionNumber = 1;

		#region Informer
        /**
     * These are used to communicate which achievements have been done.
     * 
     * */


        public bool hasBeatenCampaign = false;

        public bool hasSeenStory = false;
        public bool hasSeenToBeContinued= false;

        // Set of story segments that have been encountered.
        [NonSerialized]
        public HashSet<string> storySegmentsEncountered;
		#endregion
        /// <summary>
        /// Each proxy array is the serialized copy of the NonSerialized collection above it. It is
        /// filled in OnBeforeSerialize and read back in OnAfterDeserialize. A new collection needs
        /// both steps, or it is lost between sessions.
        /// </summary>
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public string[] storySegmentsEncounteredProxy;

        #region Missions & Scrappers
        [NonSerialized]
        public HashSet<int> missionsPlayed = null;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public int[] missionsPlayedProxy = null;

        [NonSerialized]
        public Dictionary<Mission.TypeOfMission, int> missionsPlayedSinceType = null;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public KeyValuePair<Mission.TypeOfMission, int>[] missionsPlayedSinceTypeProxy;

        #endregion

        #region Quick Races
        [NonSerialized]
        public Dictionary<int, RaceResult> quickRaceResults;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public KeyValuePair<int, RaceResultProxy>[] quickRaceResultsProxy;

        [Serializable]
        public struct RaceResultProxy
        {
            public int finishPosition;
            public float finishTime;

            public RaceResultProxy(int finishPosition, float finishTime)
            {
                this.finishPosition = finishPosition;
                this.finishTime = finishTime;
            }
        }
        #endregion

        #region Profiles
        [NonSerialized]
		public Dictionary<int,int> missionProgress;// missionID and the rank of there difficulty progress.			
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public KeyValuePair<int, int>[] missionProgressProxy;

        [NonSerialized]
		public Dictionary<string,RiderUpgrade> riderDictionary;//name, health rank, damage rank
		public string usedRider;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public KeyValuePair<string, RiderUpgrade>[] riderDictionaryProxy;


        [NonSerialized]
		public Dictionary<string,BikeUpgrade> bikeDictionary;//name, speed rank, ackle rank, nitro rank.
		public string usedBike;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public KeyValuePair<string, BikeUpgrade>[] bikeDictionaryProxy;


        [NonSerialized]
		public List<string> weaponList;//weapon name
		public string usedWeapon;
        [Obsolete("This should not be used in code. It only exists to aid in serialization.")]
        public string[] weaponListProxy;

        #endregion
        #region Specials

        public int currentOnSaleItemIndex;
        public long onSaleItemStartTime;
        #endregion
        #region Rider Skills(starting items)

        //-----------------------Health's Food Lower Level Mission
        public int maxHealthUpRank;
        public int baseArmorUpRank;
        public int baseDamageUpRank;
        //-----------------------Nitro's Gas Station Lower Level Mission
        public int maxNitroUpRank;
        public int bikeOneUpgradeRank;
        public int bikeTwoUpgradeRank;
        public int bikeThreeUpgradeRank;
        public int bikeFourUpgradeRank;
        public int bikeFiveUpgradeRank;
        //------------------------Orion's Gun Store Lower Level Mission
        public int startWithMeleeWeaponRank;
        public int startwithC4Rank;
        public bool startWithSword;
        public bool startWithBasicWeapon;
        public bool startWithGun;
        //--------------------------Galileo's Boosts Best Friend Lower Level Mission.
        public int nitroGainUpRank;
        public int chanceOfDisarmingUpRank;
        public int critChanceUpRank;
        public int critDamageUpRank;
        public int critChargeRateRank;
        public int hitStunDownRank;
        //----------------------- Wu's Dojo of Healing Lower Level Mission
        public int healthGainUpRank;
        public bool hasDefyDeath;
        public bool has2xHealthMultiplier;
        public bool convertsNitroToHealth;
        //----------------------- Executions First Upgrades Lower Level Mission
        public int increasedWeaponDurabilityRank;
        public int increasedAmmoRank;
        public bool skipLevelOne;
        public bool skipLevelTwo;
        public bool skipLevelThree;
        #endregion
        #region Story Skills
        //--------------------------story
        public int xpGainUpRank;
        public int keepXPWhenRestartingRank;
        public int moneyGainUpRank;
        public int superMoneyGainUpRank;
        public int storeCostDownRank;
        //-------------------------premium items.
        public int hasAdditionalStoreItems;
        public int mrMoneyMultiplierRank;
        public int mrNitroMultiplierRank;
        public int mrHealthMultiplierRank;
        public bool hasTwoShotItem;
        //-------------------------armor
        public int bluntWeaponArmor;
        public int swordWeaponArmor;
        public int bulletWeaponArmor;
        public int crashArmor;
        public int combatArmor;
        public int alliesHaveIncreasedHealth;
        #endregion
        #region Try And Help

        public int missionCompletedMoneyGainUpRank;
        public int amountOfXPAtDeath;
        public int allyAttackUpRank;
        public int startWithJumpJetRank;
        

        public bool storeFoodHealsMore;
        public bool unlockTwoStarGuns;
        public bool fullNitroAtStart;
        public CampaignState crashRestoreState;

        public bool unlockAllRidersAndBikes;
        public bool hasGottenToRooftops = false;
        public bool hasDied = false;
        public bool hasGottenToRuinedCity = false;
        #endregion
        #region Declaration Statistics
        //-------------------------------Born Again
        public int MeleeKills;


        public int moneyAcquired;
        [NonSerialized]
        public Action<int> moneyChangeEvent = null;
        //-------------------------------This Has Only Begun
        public int NumberOfWins;	

        //-------------------------------Ultra Hardcore
        public int NumberOfCampaignPlusWins;
        /// <summary>
        /// Stored as plain lists without a proxy; Initialize creates them when null.
        /// </summary>
        public List<string> ridersUsedToBeatCampaign;
        public List<string> ridersUsedToBeatCampaignPlus;
        #endregion


        //Tutorial
        public bool tutorialDeflectViewed;
        public bool tutorialNitroViewed;
        public bool tutorialWeaponSelectViewed;
        public bool tutorialDropWeaponViewed;
        public bool tutorialHandbrakeViewed;
        public bool tutorialAimAndFireGunViewed;
        public bool tutorialGrabViewed;
        public bool tutorialSwordOnHelmetViewed;
        public bool tutorialBluntOnPowershieldViewed;
        public bool tutorialGrapplingHookViewed;
        public bool tutorialLuckSystemViewed;
        public bool tutorialJumpJetsViewed;
        public bool tutorialLogTrucksViewed;
        public bool tutorialCritalStrikeViewed;
        public bool tutorialShootGunViewed;
        
        //Warning
        public bool hasTattieBogleWarningBeenDisplayed;
        public bool has32bitOSWarningBeenDisplayed;

        //LevelSkip mission
        public int levelSkipTargetMission;

        //first open tutorial
        public bool tutorialHUDViewed;
        public bool tutorialStoreViewed;
        public bool tutorialLevelViewed;

        //first open open rate
        public bool firstTimeOpen;
        public bool isRateViewed;
            
        public bool isMoreGamesButtonClick;// more games button click
        public bool isDailyBonusFirstRoundFinish;// daily bonus first finish button click


        #region Misc
        /// <summary>
        /// -1 means unset; only the two-argument constructor assigns the indexes.
        /// </summary>
        public int profileIndex = -1;
        public int saveIndex = -1;
        public int version = -1;

        /// <summary>
        /// BinaryFormatter does not run constructors or field initializers when it deserializes.
        /// This constructor and the defaults above apply only to new saves, which is why
        /// OnAfterDeserialize calls Initialize itself.
        /// </summary>
        public PlayerSave()
        {        
            Initialize();
        }
        public PlayerSave(int profileIndex, int saveIndex)
        {
            this.profileIndex = profileIndex;
            this.saveIndex = saveIndex;

            Initialize();
        }

        #region ISerializationCallbackReceiver

        /// <summary>
        /// Every collection must be non-null here or this throws. Initialize creates them all after
        /// construction and after load, so a collection set to null before a save makes
        /// serialization fail. The error is caught and logged by SerializeObject_Plaintext.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Copy collections that cannot be serialized natively.
            this.storySegmentsEncounteredProxy = this.storySegmentsEncountered.ToArray();

            this.missionsPlayedProxy = this.missionsPlayed.ToArray();

            this.missionsPlayedSinceTypeProxy = this.missionsPlayedSinceType.ToArray();

            // Each RaceResult is reduced to position and time, since only the struct is
            // serialized.
            this.quickRaceResultsProxy = new KeyValuePair<int, RaceResultProxy>[this.quickRaceResults.Count];
            int index = 0;
            foreach (var kvp in this.quickRaceResults)
            {
                this.quickRaceResultsProxy[index++] = new KeyValuePair<int, RaceResultProxy>(kvp.Key, new RaceResultProxy(kvp.Value.finishPosition, kvp.Value.finishTime));
            }

            // Copied pairwise into an array, because the formatter only writes the proxy fields.
            this.missionProgressProxy = new KeyValuePair<int, int>[this.missionProgress.Count];
            index = 0;
            foreach (var kvp in this.missionProgress)
            {
                this.missionProgressProxy[index++] = new KeyValuePair<int, int>(kvp.Key, kvp.Value);
            }

            this.riderDictionaryProxy = new KeyValuePair<string, RiderUpgrade>[this.riderDictionary.Count];
            index = 0;
            foreach (var kvp in this.riderDictionary)
            {
                this.riderDictionaryProxy[index++] = new KeyValuePair<string, RiderUpgrade>(kvp.Key, kvp.Value);
            }
            
            this.bikeDictionaryProxy = new KeyValuePair<string, BikeUpgrade>[this.bikeDictionary.Count];
            index = 0;
            foreach (var kvp in this.bikeDictionary)
            {
                this.bikeDictionaryProxy[index++] = new KeyValuePair<string, BikeUpgrade>(kvp.Key, kvp.Value);
            }

            // Names are stored in list order and rebuilt in the same order.
            this.weaponListProxy = this.weaponList.ToArray();
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Initialize collections that could not be serialized using native types.
            if (this.storySegmentsEncounteredProxy != null)
            {
                this.storySegmentsEncountered = new HashSet<string>(this.storySegmentsEncounteredProxy);
            }

            if (this.missionsPlayedProxy != null)
            {
                this.missionsPlayed = new HashSet<int>(this.missionsPlayedProxy);
            }

            if (this.missionsPlayedSinceTypeProxy != null)
            {
                this.missionsPlayedSinceType = new Dictionary<Mission.TypeOfMission, int>(this.missionsPlayedSinceTypeProxy.Length);
                for (int i = 0; i < this.missionsPlayedSinceTypeProxy.Length; i++)
                {
                    // Indexer assignment keeps the last value for a duplicate key instead of
                    // throwing, as Add would.
                    this.missionsPlayedSinceType[this.missionsPlayedSinceTypeProxy[i].Key] = this.missionsPlayedSinceTypeProxy[i].Value;
                }
            }
            
            if (this.quickRaceResultsProxy != null)
            {
                this.quickRaceResults = new Dictionary<int, RaceResult>(this.quickRaceResultsProxy.Length);
                for (int i = 0; i < this.quickRaceResultsProxy.Length; i++)
                {
                    // Only position and time are stored, so the first RaceResult argument always
                    // comes back null after a load.
                    this.quickRaceResults[this.quickRaceResultsProxy[i].Key] = new RaceResult(null, this.quickRaceResultsProxy[i].Value.finishPosition, this.quickRaceResultsProxy[i].Value.finishTime);
                }
            }

            if (this.missionProgressProxy != null)
            {
                this.missionProgress = new Dictionary<int, int>(this.missionProgressProxy.Length);
                for (int i = 0; i < this.missionProgressProxy.Length; i++)
                {
                    this.missionProgress[this.missionProgressProxy[i].Key] = this.missionProgressProxy[i].Value;
                }
            }

            if (this.riderDictionaryProxy != null)
            {
                this.riderDictionary = new Dictionary<string, RiderUpgrade>(this.riderDictionaryProxy.Length);
                for (int i = 0; i < this.riderDictionaryProxy.Length; i++)
                {
                    this.riderDictionary[this.riderDictionaryProxy[i].Key] = this.riderDictionaryProxy[i].Value;
                }
            }

            if (this.bikeDictionaryProxy != null)
            {
                this.bikeDictionary = new Dictionary<string, BikeUpgrade>(this.bikeDictionaryProxy.Length);
                for (int i = 0; i < this.bikeDictionaryProxy.Length; i++)
                {
                    this.bikeDictionary[this.bikeDictionaryProxy[i].Key] = this.bikeDictionaryProxy[i].Value;
                }
            }

            if (this.weaponListProxy != null)
            {
                this.weaponList = new List<string>(this.weaponListProxy);
            }

            // Initialize defaults as needed.
            Initialize();
        }

        #endregion

        /// <summary>
        /// Every set raises moneyChangeEvent, even with an unchanged value. Writing moneyAcquired
        /// directly skips the event.
        /// </summary>
        public int MoneyAcquired
        {
            get { return this.moneyAcquired; }
            set
            {
                this.moneyAcquired = value;
                if (this.moneyChangeEvent != null)
                {
                    this.moneyChangeEvent(value);
                }
            }
        }

        /// <summary>
        /// Counts the set flags, 0 to 3. For example, One and Three set gives 2, whichever levels
        /// they are.
        /// </summary>
        public int levelSkipRank
        {
            get {
                int result = 0; 
                if (skipLevelOne) result ++;
                if (skipLevelTwo) result ++;
                if (skipLevelThree) result ++;
               return result;
            }
        }
        /// <summary>
        /// Creates missing collections and fills in the defaults of a new save.
        /// </summary>
        private void Initialize()
        {
            if (this.storySegmentsEncountered == null)
            {
                this.storySegmentsEncountered = new HashSet<string>();
            }

            if (this.missionsPlayed == null)
            {
                this.missionsPlayed = new HashSet<int>();
            }

            if (this.missionsPlayedSinceType == null)
            {
                this.missionsPlayedSinceType = new Dictionary<Mission.TypeOfMission, int>();
            }

            // Make sure every type of mission has a count.
            foreach (var enumValue in System.Enum.GetValues(typeof(Mission.TypeOfMission)))
            {
                var typeOfMission = (Mission.TypeOfMission)enumValue;
                if (this.missionsPlayedSinceType.ContainsKey(typeOfMission) == false)
                {
                    this.missionsPlayedSinceType[typeOfMission] = 0;
                }
            }

			if (this.quickRaceResults == null)
			{
				this.quickRaceResults = new Dictionary<int, RaceResult>();
			}
		
            if (this.ridersUsedToBeatCampaign == null)
            {
                this.ridersUsedToBeatCampaign = new List<string>();
            }

            if (this.ridersUsedToBeatCampaignPlus == null)
            {
                this.ridersUsedToBeatCampaignPlus = new List<string>();
            }

            // Reset on every construction and every load, so this value never survives a reload.
            this.levelSkipTargetMission = 0;

            if (this.missionProgress == null)
            {
                this.missionProgress = new Dictionary<int, int>();
                // A new save needs the manager instance and a non-empty quick-race list at
                // construction time, including new T() in DeserializeObject_Plaintext. An empty
                // list throws here. The first quick-race mission starts unlocked at progress 0.
                var missions = Manager<Overseer>.Instance.GeneralData.QuickRaceMissions;
                this.missionProgress.Add(missions[0].MissionID, 0);
            }

            if (this.riderDictionary == null)
            {
                this.riderDictionary = new Dictionary<string, SavedDataManager.RiderUpgrade>();
                // usedRider is set only when the dictionary is created, so a loaded save keeps its
                // own choice.
                this.riderDictionary.Add("Tom", new RiderUpgrade(0,0));
                this.usedRider = "Tom";
            }

            if (this.bikeDictionary == null)
            {
                this.bikeDictionary = new Dictionary<string,BikeUpgrade>();
				// Same rule as riders: usedBike is set only together with a new dictionary.
				this.bikeDictionary.Add("Death Moto", new BikeUpgrade(0,0,0));
                this.usedBike = "Death Moto";
            }
            
            // A null weaponList marks a new save. Money, sale item, tutorial flags, notifications
            // and firstTimeOpen are set only here. A loaded save with no weapon list data also
            // lands here and has its money reset to 450.
            if (this.weaponList == null)
            {
                this.weaponList = new List<string>();
                this.weaponList.Add("Axe");
			    //lump sum of money
			    this.MoneyAcquired = 450;
                this.usedWeapon = "Axe";
                this.currentOnSaleItemIndex = 0;
                // Local time in 100-nanosecond ticks.
                this.onSaleItemStartTime = DateTime.Now.Ticks;
                //tutorial
                this.tutorialHUDViewed = false;
                this.tutorialStoreViewed = false;
                this.tutorialLevelViewed = false;
                Platform.SetNotificationStatus(true);
                //new install
                this.firstTimeOpen = true;
            }
        }

		/// <summary>
		/// Gets the mission difficulty from the mission progress.
		/// </summary>
		/// <returns>The mission difficulty.</returns>
		/// <param name="id">Mission ID.</param>
		public Mission.MissionDifficulty GetMissionDifficultyByMissionName(int id)
		{
			// Progress 2 or 3 gives Hard, 1 gives Normal, 0 gives Easy. A missing ID or any other
			// value, such as 4 or -1, also gives Easy.
			if (this.missionProgress.ContainsKey(id)) {
				int progress = this.missionProgress[id];
				//if it is two or three it should be 3 stars.
				if (progress == 2  || progress == 3 ) {
					return Mission.MissionDifficulty.Hard;
				}
				//if it is one then it should be two star mission.
				else if (progress == 1) {
					return Mission.MissionDifficulty.Normal;
				}
				else if (progress == 0) {
					return Mission.MissionDifficulty.Easy;
				}
			}
			return Mission.MissionDifficulty.Easy;
		}


		public int GetMissionProgressByID(int id){
			if (missionProgress.ContainsKey(id)) {
				return missionProgress[id];
			}
			// Unknown IDs return -1 rather than throwing, so callers must check for it.
			Debug.LogError("mission " + id + " donesn't exit!");
			return -1;
		}

		/// <summary>
		/// Returns the highest key, not the highest progress: keys {3, 7} give 7. An empty map, or
		/// only keys of 0 or less, gives 0.
		/// </summary>
		public int GetMaxUnlockedMissionID(){
			int result = 0;
			foreach (KeyValuePair<int, int> kv in missionProgress) {
				if (kv.Key > result) {
					result = kv.Key;
				}
			}
			return result;
		}

		#endregion
	}
	#endregion
}
