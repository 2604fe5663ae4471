/*
 * Static store of shop items and the set of shop types, filled by Init calls and queried by id, by
 * type tab or by item. Items whose stop-buy time has already passed are dropped at load, so
 * queries never return them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShopItemDataManager
{
	private static List<int> _shopType = new List<int>();
	/// <summary>
	/// 商品信息
	/// </summary>
	private static List<ShopItemData> _shopItemData = new List<ShopItemData>();
	
	public static void Init(int id, int type, int itemid, string name, string icon, string png, string description, int num, int payment, int price, float discount, int extra, int stopbuycount, string stopbuytime)
	{
		// An empty stopbuytime means no deadline; otherwise the item is skipped when that time is
		// earlier than now.
		if (stopbuytime != string.Empty) {
			DateTime time = DateTime.Parse(stopbuytime);
			if (DateTimeUtil.GetUnixTimeDetail(time) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now)) {
				return;
			}
		}
		
		if (!_shopType.Contains(type)) {
			_shopType.Add(type);
		}
		
		ShopItemData data = new ShopItemData(id, type, itemid, name, icon, png, description, num, payment, price, discount, extra, stopbuycount, stopbuytime);
		_shopItemData.Add(data);
	}
	
	public static void InitList(int id, int type, int num)
	{
		// Attaches the entry to the first item with this id; ids with no loaded item are ignored.
		foreach (ShopItemData ds in _shopItemData) {
			if (ds.id == id) {
				ds.SetItemList(type, num);
				break;
			}
		}
	}
	
	public static List<int> GetTypes()
	{
		// Sorts the shared list ascending in place and returns that same list, not a copy.
		_shopType.Sort(onSort);
		return _shopType;
	}
	private static int onSort(int left, int right)
	{
		return left - right;
	}
	
	public static List<ShopItemData> GetData(int type)
	{
		List<ShopItemData> datas = new List<ShopItemData>();
		foreach (ShopItemData ds in _shopItemData) {
			// Stored types are one above the tab index, so tab 0 selects items of type 1.
			if (ds.type == type + 1) {
				datas.Add(ds);
			}
		}
		
		if (type == ShopController.SHOP_TAB_NORMAL) {
			datas.Sort(onBackSort);
		}
		
		return datas;
	}
	
	private static int onBackSort(ShopItemData left, ShopItemData right)
	{
		return right.id  - left.id;
	}
	
	public static ShopItemData GetShopItemData(int id)
	{
		ShopItemData data = null;
		foreach (ShopItemData ds in _shopItemData) {
			if (ds.id == id) {
				data = ds;
				break;
			}
		}
		return data;
	}
	
	public static ShopItemData GetShopTypeNormalData(int itemID)
	{
		ShopItemData data = null;
		foreach (ShopItemData ds in _shopItemData) {
			// Takes the first entry for this item with discount 1, stopbuycount 0 and no stop-buy
			// time.
			if (ds.itemID == itemID  && ds.discount == 1 && ds.stopbuycount == 0 && ds.stopbuytime == string.Empty) {
				data = ds;
				break;
			}
		}
		return data;
	}
}
