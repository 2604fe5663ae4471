// Codes the game casts to int. Each value is the literal that twin code passes for the same thing,
// so that user_info_log, item_log and the string table stay consistent. "free" marks a value that
// no code tells: the next number not yet in use for that column, in order of first use.

// user_info_log sources (SqliteManager.InsertUserInfoLogData), spent at battle start.
public enum ChurrencyType { ITEM_COST_USE = 19, ACTIVITY_CONSUME = 33 /* free */, BATTLE_COST_ENERGY = 7 }
// ItemManager.BuyItem: its twin PayManager.buyItem passes these literals.
public enum MoneyAction { MoneyAction_Item_Buy = 18 }
public enum RmbAction { RmbAction_Item_Buy = 12, RmbAction_Item_Get = 10 }
public enum EnergyAction { EnergyAction_Item_Buy = 20 }
public enum Item_Source { Item_Source_Buy = 1, Item_Source_Shop = 6, Item_Source_Shop_Random = 13 /* free */ }
public enum ItemID { ItemID_Money = 21, ItemID_Rmb = 22, ItemID_Energy = 23 }
// String-table ids (data/strings.txt).
public enum Notice { Notice_Buy = 5, Notice_Buy_Success = 6 }
public enum NoticeType { NOT_WORK = 9 }
public enum Tipsbig { Tipsbig_Money2 = 2, Tipsbig_Error2 = 3 /* free */ }
// TipsbigController.type: 0 shows "use failed", 1 "buy failed".
public enum TipsbigCallback { TipsbigCallback_None = 0, TipsbigCallback_Pay = 1 }
// A store top-up in the shop, as TipsbigController.OnPayResult logs it: pay log type 4, rmb source 10.
public static class PropData { public enum TYPE { RMB = 4, DIAMOND = 10 } }
// Sign-in: CMD 103 operate (0 query, 1 sign, 2 make-up) and status (2 signed today).
public enum SignContant { QUERY = 0, END = 2 }
public enum SignType { signToday = 1, makeup = 2 }
public enum SignStatus { None, Signed, Special, SpecialSigned }
// Reward types: the item ids of money, rmb and energy (NewGift, StarsAwardController).
public enum ItemType { UserMoney = 21, UserRmb = 22, UserEnergy = 23 }
// Sign-in sources: item_log 4, rmb use 13, rmb gain 8, energy gain 6, money gain 15.
public enum ItemChangeType { WinNewLevel = 4 }
public enum PointType { StudyStoneConsume = 13, StudyStoneSingleReward = 8 }
public enum UserChangeEnergyType { SingleReward = 6 }
public enum UserMoneyType { WinLevelRreward = 15 }

// Store payments are logged with type 4 and useType 2 (BattleUI, TipsbigController, SuperNewGift).
public partial class UserModel { public enum MONEY_SOURCE_TYPE { ITEM = 24 } }
public partial class UserInfoLog
{
	public enum UserInfoLogType { CURRENCY = 4 }
	public enum UserInfoType { RMB_USETYPE_ADD = 2 }
	public enum SourceType { SHOPPAY = 23 }
}
public partial class GameController
{
	public enum InfoType { DIAMOND = 4 }
	public enum UseType { USE = 2 }
	public enum DiamondSource { PAY = 34 /* free */ }
}
// item_log type, as user_info_log's useType: 1 gain, 2 use.
public partial class ItemLog { public const int type_get = 1, type_use = 2; }
