/*
 * Keeps item definitions keyed by item id. Init registers one definition and getData reads one
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataManager {
	private static Dictionary<int, ItemData> _itemData = new Dictionary<int, ItemData>();
	
	public static void Init(int _itemID, string _name, string _icon, string _png, string _description, string _func, int _price)
	{
		ItemData item = new ItemData (_itemID, _name,  _icon, _png, _description, _func, _price);
		// Add throws on a repeated id, so each id can be registered only once.
		_itemData.Add (_itemID, item);
	}
	
	public static ItemData getData(int itemID)
	{
		ItemData item;
		// Unknown ids return null; BuyItem relies on this to skip bundle entries that have no
		// definition.
		_itemData.TryGetValue (itemID, out item);
		return item;
	}
}
