/*
 * One owned stack of an item type; itemData looks up its definition.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class Item {
	public ulong id;
	public ObscuredInt itemID;
	public ObscuredInt count;
	
	public ItemData itemData {
		get {
			return ItemDataManager.getData((int)itemID);
		}
	}
}
