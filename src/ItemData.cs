/*
 * A fixed definition of an item type, set only by the constructor: display text, image names, a
 * func string and price.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class ItemData {	
	public int itemID;
	public string name;
	public string icon;
	public string png;
	public string description;
	public string func;
	public int price;
	
	public ItemData(int _itemID, string _name, string _icon, string _png, string _description, string _func, int _price) {
		itemID = _itemID;
		name = _name;
		icon = _icon;
		png = _png;
		description = _description;
		func = _func;
		price = _price;
	}
}
