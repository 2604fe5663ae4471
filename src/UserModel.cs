/*
 * Holds the player's profile as static properties, most wrapped in ObscuredInt or ObscuredLong,
 * along with purchase and sale records kept as JSON strings that are checked by id. It also works
 * out the per-stage energy cap from a medal level. WorldMapDataManager and MapPointDataManager
 * read level, OpenWorldID and currentWorldMap to locate the player.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public partial class UserModel : MonoBehaviour {

	public static ObscuredInt MAX_STAGE_NUM;
	
	public static string UNLOCK_MAP="unlock";
	public static string BUY_ENERGY_FREE="energy_diamond";
	public static string SUPER_GIFT="supergift";
	public static string BUY_STEP="14";
	/// <summary>
	/// BUY_ENERGY and BUY_ENERGY_FREE hold the same string, so comparing against one also matches
	/// the other.
	/// </summary>
	public static string BUY_ENERGY="energy_diamond";
	public static string BUY_START_ITEM="item_gold";
	
	void Start()
	{
	}
	// Update is called once per frame
	void Update () {
		
	}
	
	public static ObscuredLong myId{get;set;}
	public static string nickName{get;set;}
	public static string head{get;set;}
	public static ObscuredInt level{get;set;}
	public static ObscuredInt signStatus{get;set;}
	public static ObscuredInt signIndex{get;set;}
	public static ObscuredInt signRemainCnt{get;set;}
	public static ObscuredInt signCnt{get;set;}
	public static ObscuredInt signRemainDay{get;set;}
	public static ObscuredInt energy{get;set;}
	public static ObscuredInt rmb{get;set;}
	public static ObscuredInt money{get;set;}
	public static ObscuredInt replayEnergyTime{get;set;}
	public static ObscuredInt createTime{get;set;}
	public static ObscuredInt lastClearTime{get;set;}
	public static ObscuredInt get_new_gift{get;set;}
	/// <summary>
	/// CanUnlock(OpenWorldID + 1) tests the next world against this value, and GetCurrentWorldMap
	/// then counts one level back.
	/// </summary>
	public static ObscuredInt OpenWorldID{get;set;}
	public static ObscuredInt currentWorldMap{get;set;}
	public static string starAward{get;set;}
	public static string firstSale{get;set;}
	public static string rmbPay{get;set;}
	
	//开始的勋章
	public static ObscuredInt medal{get;set;}
	//最后获取到的勋章
	public static ObscuredInt lastMedal{get;set;}
	//每个勋章累计的数量
	public static ObscuredInt medalCount{get;set;}
	//勋章的累计数量
	public static ObscuredInt lastMedalCount{get;set;}
	public static ObscuredInt medalAward{get;set;}
	public static ObscuredInt lastMedalAward{get;set;}
	
	public static bool isForeverRmbPay(string payID)
	{
		bool isbuy=false;
		// A purchase counts when rmbPay parses and the entry for payID renders as a non-empty
		// string.
		JSONNode rmbs = JSONNode.Parse(rmbPay);
		if(rmbs!=null&&rmbs[payID].ToString()!=string.Empty)
			isbuy=true;
		return isbuy;
	}
	
	public static bool isEverydaySale(string saleID)
	{
		// Same test as isForeverRmbPay, applied to the firstSale record.
		JSONNode sales = JSONNode.Parse (firstSale);
		if (sales != null && sales[saleID].ToString () != string.Empty)
						return true;
		return false;
	}
	
	
	//每关体力限制
	public static ObscuredInt getMaxEnergy()
	{
		// The base cap is 30 plus 5 per level of medal 7, so medal level 2 gives 40.
		ObscuredInt maxenergy=30;
		maxenergy=maxenergy+MedalModel.getMedalLevel(7)*5;
		return maxenergy;
	}
	
	
	
}
