/*
 * Holds the player's item stacks in memory, keyed by unique stack id, with queries and use, buy
 * and add operations. The three Init overloads replace all stacks, insert or replace one stack, or
 * remove one, and each dispatches ITEM_CHANGE so listeners such as the bag rebuild. UseItem,
 * BuyItem and addItem save their changes through SqliteManager and log each use or gain; apart
 * from changing counts on existing Item objects, they leave the dictionary alone. One stack holds
 * at most 99.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemManager {
	/// <summary>
	/// Max count per stack; addItem fills existing stacks up to this and splits the rest into new
	/// stacks.
	/// </summary>
	private const int ITME_LIMIT = 99;
	private static Dictionary<ulong, Item> items = new Dictionary<ulong, Item>();
	
	public static void Init(List<Item> list) {
		// Clearing first makes this a full replace; a repeated id in the list makes Add throw.
		items.Clear ();
		foreach(Item item in list) {
			items.Add(item.id, item);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.ITEM_CHANGE, null);
	}
	
	public static void Init(Item item) {
		if (items.ContainsKey (item.id) == true) {
			items[item.id] = item;
		} else {
			items.Add (item.id, item);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.ITEM_CHANGE, null);
	}
	
	public static void Init(ulong id) {
		if (items.ContainsKey(id) == true) {
			items.Remove(id);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.ITEM_CHANGE, null);
	}
	
	public static Item GetItemByID(ulong id) {
		Item _item;
		items.TryGetValue (id, out _item);
		return _item;
	}
	
	public static List<Item> GetItemsByItemID(int itemID) {
		List<Item> itemList = new List<Item> ();
		foreach (KeyValuePair<ulong, Item> item in items) {
			if ((int)item.Value.itemID == itemID) {
				itemList.Add (item.Value);
			}
		}
		return itemList;
	}
	
	public static int GetCountByItemID(int itemID) {
		int count = 0;
		List<Item> itemList = GetItemsByItemID (itemID);
		foreach (Item item in itemList) {
			count += (int)item.count;
		}
		return count;
	}
	
	public static List<Item> GetItems() {
		List<Item> itemList = new List<Item> ();
		foreach (KeyValuePair<ulong, Item> item in items) {
			itemList.Add (item.Value);	
		}
		// Sorts by item type ascending, then fuller stacks first. Example: (5,3), (2,10), (5,99)
		// becomes (2,10), (5,99), (5,3).
		itemList.Sort (onSort);
		return itemList;
	}
	
	private static int onSort(Item left, Item right)
	{
		if ((int)left.itemID != (int)right.itemID) {
			return (int)left.itemID - (int)right.itemID;
		}
		return (int)right.count - (int)left.count;
	}
	
	public static void UseItem(Transform praent, int itemID, int SceneID = 0, int num = 1) {
		// Only the first matching stack is used; if num exceeds its count, an error tip is shown
		// and nothing changes.
		List<Item> itemList = GetItemsByItemID (itemID);
		if (itemList.Count > 0) {
			Item item = itemList[0];
			if(num > (int)item.count) {
				TipsbigController.rmb = 250;
				PopManager.showtipsbig(praent, (int)Tipsbig.Tipsbig_Error2, (int)TipsbigCallback.TipsbigCallback_None);
				return;
			}
			// A partial use lowers the count and saves it, and an equal amount deletes the stack's
			// row.
			if(num < (int)item.count) {
				item.count -= num;
				SqliteManager.Instance.UpdateItemData (item);
			} else if (num == (int)item.count) {
				SqliteManager.Instance.DeleteItemData (item.id);
			}
			ItemLog itemLog = new ItemLog ();
			itemLog.id = item.id;
			itemLog.itemID = (int)item.itemID;
			itemLog.count = num;
			itemLog.type = ItemLog.type_use;
			itemLog.time = Convert.ToInt32(DateTimeUtil.GetUnixTime (DateTime.Now));
			itemLog.sourceID = SceneID;
			SqliteManager.Instance.InsertItemLogData(itemLog);
			QihooManager.inst.use (item.itemData.name, (int)item.count, item.itemData.price);
		}
	}
	
	public static bool BuyItem(Transform praent, int id, int num) {
		ShopItemData shopItemData = ShopItemDataManager.GetShopItemData (id);
		ShopLog shopLog = ShopLogManager.GetShopLogByID (id);
		// Purchase limit: with an earlier log and a nonzero stopbuycount, the buy is refused when
		// it would pass the limit. Example: limit 5, bought 4, num 2 gives 6 > 5, so a notice is
		// shown and false returned.
		if (shopLog != null && shopItemData.stopbuycount != 0 && shopLog.count + num > shopItemData.stopbuycount) {
			PopManager.showNotice((int)Notice.Notice_Buy, new object[] {shopItemData.stopbuycount});
			return false;
		}
		// A float total compared with the rmb balance and truncated when debited. Example: price
		// 100, discount 0.8, num 3 gives 240.
		float price = shopItemData.price * shopItemData.discount * num;
		if (price <= (int)UserModel.rmb) {
			SqliteManager.Instance.UpdateUserRmb ((int)UserModel.rmb - (int)price, (int)RmbAction.RmbAction_Item_Buy);
			UM.Buy(shopItemData.name, price);
			// A nonzero itemID adds that type directly. The source is Shop when the entry has a
			// limit, else Buy, which later sets shopCount in the log.
			if(shopItemData.itemID != 0)
			{
				addItem(shopItemData.itemID, num * shopItemData.num, shopItemData.stopbuycount == 0 ? (int)Item_Source.Item_Source_Buy : (int)Item_Source.Item_Source_Shop, id);
				QihooManager.inst.buy(shopItemData.name, shopItemData.itemID.ToString(), num * shopItemData.num, "钻石", (int)price);
			}
			else if(shopItemData.itemList.Count > 0)
			{
			 	// Bundle keys for money, rmb and energy change balances directly, and other keys
			 	// are added as items only if a definition exists.
			 	foreach(KeyValuePair<int, int> item in shopItemData.itemList)
				{
					if (item.Key == (int)ItemID.ItemID_Money) {
						SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + item.Value * num * shopItemData.num, (int)MoneyAction.MoneyAction_Item_Buy);
					} else if (item.Key == (int)ItemID.ItemID_Rmb) {
						SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + item.Value * num * shopItemData.num, (int)RmbAction.RmbAction_Item_Get);
					} else if (item.Key == (int)ItemID.ItemID_Energy) {
						SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + item.Value * num * shopItemData.num, (int)EnergyAction.EnergyAction_Item_Buy);
					} else if (ItemDataManager.getData(item.Key) != null){
						addItem(item.Key, item.Value * num * shopItemData.num, (int)Item_Source.Item_Source_Buy, id);
					}
				}
				QihooManager.inst.buy(shopItemData.name, shopItemData.itemID.ToString(), num * shopItemData.num, "钻石", (int)price);
			}
			else if(shopItemData.type - 1 == ShopController.SHOP_TAB_MONEY)
			{
				// Money-tab entries grant (num + extra) money for each unit bought.
				SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + (shopItemData.num + shopItemData.extra) * num, (int) MoneyAction.MoneyAction_Item_Buy);
				QihooManager.inst.buy(shopItemData.name, shopItemData.itemID.ToString(), (shopItemData.num + shopItemData.extra) * num, "钻石", (int)price);
			}
			// Any affordable purchase reports success and returns true, even one matching none of
			// the branches above.
			PopManager.showNotice((int)Notice.Notice_Buy_Success);
			return true;
		} else {
			// The shop id and quantity are kept for the payment flow, and the tip shows the
			// shortfall. Example: cost 240 with 200 rmb shows 40.
			PayManager.ItemID = id;
			PayManager.ItemNum = num;
			TipsbigController.rmb = (int)price - (int)UserModel.rmb;
			PopManager.showtipsbig(praent, (int)Tipsbig.Tipsbig_Money2, (int)TipsbigCallback.TipsbigCallback_Pay);
			return false;
		}
	}
	
	public static void addItem(int itemID, int num, int source, int sourceID = 0)
	{
		List<Item> itemList = GetItemsByItemID (itemID);
		Item item;
		int _num = num;
		for(int i = 0; i < itemList.Count; i ++)
		{
			if((int)itemList[i].count < ITME_LIMIT)
			{
				item = itemList[i];
				if((int)item.count + _num > ITME_LIMIT)
				{
					_num -= ITME_LIMIT - (int)item.count;
					item.count = ITME_LIMIT;
				}
				else
				{
					item.count += _num;
					_num = 0;
				}
				SqliteManager.Instance.UpdateItemData(item);
				if(_num <= 0)
					break;
			}
		}
		for(; _num > 0; _num -= ITME_LIMIT)
		{
			item = new Item ();
			item.itemID = itemID;
			if(_num > ITME_LIMIT)
			{
				item.count = ITME_LIMIT;
			}
			else
			{
				item.count = _num;
			}
			SqliteManager.Instance.InsertItemData(item);
		}
		// The list is read again after the inserts; the log takes the last stack's id and the full
		// num.
		itemList = GetItemsByItemID (itemID);
		ItemLog itemLog = new ItemLog ();
		itemLog.id = itemList[itemList.Count - 1].id;
		itemLog.itemID = itemID;
		itemLog.count = num;
		itemLog.type = ItemLog.type_get;
		itemLog.time = Convert.ToInt32(DateTimeUtil.GetUnixTime (DateTime.Now));
		itemLog.source = source;
		itemLog.sourceID = sourceID;
		// shopCount is 1 for random-shop gains. For limited shop gains it is count divided by the
		// entry's num, so buying 2 of a 10-pack logs 2.
		if (source == (int)Item_Source.Item_Source_Shop_Random) {
			itemLog.shopCount = 1;
		} else if (source == (int)Item_Source.Item_Source_Shop) {
			ShopItemData shopItemData = ShopItemDataManager.GetShopItemData(sourceID);
			if (shopItemData != null) {
				itemLog.shopCount = itemLog.count / shopItemData.num;
				itemLog.limit = shopItemData.stopbuycount;
			}
		}
		SqliteManager.Instance.InsertItemLogData(itemLog);
		
		// Spawns the pickup effect under the scene's UIRoot and tells GetItemEffect when one
		// exists.
		ResourceManager.inst.InstantiatePrefab ("effect/getitem", GameObject.FindObjectOfType<UIRoot>().transform);
		if (GetItemEffect.instObj != null) {
			GetItemEffect.instObj.getItem (itemID, num);
		}
	}
}
