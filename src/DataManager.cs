/*
 * Holds static caches of game tables read through DataReader: shop rows keyed by ID, monster rows
 * grouped by map ID, and lists for levels, missions, daily bonuses and IAP items. LoadData fills
 * all of them once, guarded by initFlag. Each getter also reloads its own table by itself whenever
 * that cache is null or empty, whatever initFlag says.
 */
using System.Collections.Generic;

public class DataManager
{
    /// <summary>
    /// Set by LoadData after all tables load; later LoadData calls return at once, even if a table
    /// came back empty.
    /// </summary>
    public static bool initFlag = false;

    //定义数据结构
    private static Dictionary<string, ShopData> mShopDataDict = new Dictionary<string, ShopData>();

    //怪物对象数据
    private static Dictionary<string, List<MonsterData>> mMonsterDataDic = new Dictionary<string, List<MonsterData>>();

    //关卡数据
    public static List<LevelData> mLevelDataList = new List<LevelData>();

	//任务数据
	private static List<MissionData> mMissionDataList = new List<MissionData>();

    //每日签到数据
    private static List<DailyBonusData> mDailyBonusDataList = new List<DailyBonusData>();

    //IAP商品数据
    private static List<IAPItemData> mIAPItemDataList = new List<IAPItemData>();

    #region Common

    public static void LoadData()
    {
        if (initFlag) return;
        mShopDataDict = DataReader.LoadTable<string, ShopData>("ShopData", "ID");
        mMonsterDataDic = DataReader.LoadTableList<string, MonsterData>("MonsterData", "MapID"); ;
        mLevelDataList = DataReader.LoadImportData<LevelData>("LevelData");
        mMissionDataList = DataReader.LoadImportData<MissionData>("MissionData");
        mDailyBonusDataList = DataReader.LoadImportData<DailyBonusData>("DailyBonusData");
        mIAPItemDataList = DataReader.LoadImportData<IAPItemData>("IAPItemData");
        initFlag = true;
    }

    #endregion



    public static ShopData GetShopDataByID(string id)
    {
        // A table that loads empty is read again on every call, since this check tests only for
        // null or no entries.
        if (mShopDataDict == null || mShopDataDict.Count == 0)
        {
            mShopDataDict = DataReader.LoadTable<string, ShopData>("ShopData", "ID");
        }

        return DataReader.GetTableRow<string, ShopData>(mShopDataDict, id);
    }

    public static List<MonsterData> GetMonsterDataListByMapId(string mapId)
    {
        if (mMonsterDataDic == null || mMonsterDataDic.Count == 0)
        {
            mMonsterDataDic = DataReader.LoadTableList<string, MonsterData>("MonsterData", "MapID"); ;
        }
        // Returns every monster row sharing the given MapID, as grouped by LoadTableList.
        return DataReader.GetTableList<string, MonsterData>(mMonsterDataDic, mapId);
    }

    public static List<LevelData> GetLevelDataList()
    {
        // The lazy reload here also covers the case where the public list was replaced with an
        // empty one from outside.
        if (mLevelDataList == null || mLevelDataList.Count == 0)
        {
            mLevelDataList = DataReader.LoadImportData<LevelData>("LevelData");
        }
        return mLevelDataList;
    }

	public static List<MissionData> GetMissionDataList(){
        if (mMissionDataList==null || mMissionDataList.Count==0)
        {
            mMissionDataList = DataReader.LoadImportData<MissionData>("MissionData");
        }
		return mMissionDataList;
	}

    //通过ID获取任务数据
    public static MissionData GetMissionDataByMissionID(int ID)
    {
        // An empty or null list triggers LoadData, and LoadData returns at once if initFlag is already
        // set.
        if (mMissionDataList == null || mMissionDataList.Count == 0)
            LoadData();
        // ID is used as a list position, not matched against a field of MissionData; positions at
        // or past the end give null.
        if(ID >= mMissionDataList.Count)
            return null;
        return mMissionDataList[ID];
    }

    //获取每日签到的数据
    public static List<DailyBonusData> GetDailyBonusDataList()
    {
        if (mDailyBonusDataList == null || mDailyBonusDataList.Count == 0)
        {
            mDailyBonusDataList = DataReader.LoadImportData<DailyBonusData>("DailyBonusData");
        }
        return mDailyBonusDataList;
    }

    //获取IAP商品的数据
    public static List<IAPItemData> GetIAPItemDataList()
    {
        if (mIAPItemDataList == null || mIAPItemDataList.Count == 0)
        {
            mIAPItemDataList = DataReader.LoadImportData<IAPItemData>("IAPItemData");
        }
        return mIAPItemDataList;
    }
}
