/*
 * Plain data records for shop items, monsters and levels, each with a ToString that formats a few
 * identifying fields into one line.
 */
using UnityEngine;

public class ShopData
{
	public string ID;
	public string ProductId;
	public int AddFree;
	public int Price = 10;

	

	/// <summary>
	/// Any nonzero AddFree counts as true, so 2 or -1 give true and only 0 gives false.
	/// </summary>
	public bool IsAddFree()
	{
		bool ret=false;
		
		if(AddFree!=0)
		ret=true;
		
		return ret;
	}



	public string ToString()
	{
		return string.Format("ID={0},ProductId={1}",ID,ProductId);
	}
	
}

public class MonsterData
{
	public string MapID;
    // the monster id
	public string ID;
	
	public string ToString()
	{
		return string.Format("MapID={0},ID={1}",MapID,ID);
	}
}

public class LevelData 
{
	public enum GAME_MODE { TIME_MODE = 0, KILL_MODE = 1 }
	
	// The order  
	public int Level;
	
    // level name
	public string Name;
	
    // the mode 0-time, 1-kill
	public GAME_MODE Mode;	
    
	// tips text
	public string TipsStr;

	/// <summary>
	/// Appends a fixed suffix to Name, so a level named Forest returns Forest_TEST.
	/// </summary>
	public string ProcessName()
	{
		return Name + "_TEST";
	}
	public string ToString()
	{
		return string.Format("Level={0},Name={1} GameMode={2}",Level,Name,Mode);
	}
}
