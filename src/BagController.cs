/*
 * Shows the inventory as swipeable pages of nine slots each, with a row of page dots underneath.
 * Start loads the GUI atlas, wires the press, click and scroll callbacks, builds the pages, and
 * subscribes to ITEM_CHANGE so that every inventory change rebuilds pages, refills slots and moves
 * the highlight dot. Each slot holds a flat index into the sorted item list, which SelectItem
 * passes back to OnItemClick to show the tooltip; presses elsewhere hide it. OnDestroy unloads the
 * atlas and removes the listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class BagController : MonoBehaviour {
	/// <summary>
	/// Slots per page. Page count and slot indexing both use it, so each Page prefab's "grid" needs
	/// at least this many children.
	/// </summary>
	private const int ITEM_NUM = 9;

	/// <summary>
	/// Set in Start so slot scripts can reach the open bag; SelectItem checks it for null before
	/// each call.
	/// </summary>
	public static BagController instObj;
	public GameObject bagMask;
	public GameObject pagePanel;
	public GameObject scrollView;
	public GameObject closeButton;
	public GameObject itemTooltip;
	public GameObject pagebar;
	public GameObject pageGrid;
	public GameObject toolTipBg;
	public GameObject toolTipArrow;
	public GameObject toolTipName;
	public GameObject toolTipDescription;
	
	/// <summary>
	/// 1-based number of the page on screen, kept in range by onMomentumMove.
	/// </summary>
	private int currPage;
	private UISprite currPageIcon;
	private List<Item> items;
	private List<GameObject> itemGrids;
	private List<UISprite> pageIcons;
	
	private UIAtlas atlas;
	
	void Start() {
		instObj = this;
		// The atlas has to be loaded before Init, because updatePage uses it to create the dot
		// sprites.
		atlas = ResourceManager.inst.LoadAtlas ("atlas/gui");
		Init ();
		EventDispatcher.Instance().addEventListener (ModuleEvent.ITEM_CHANGE, updateItem);
	}
	
	void OnPress()
	{
		OnItemPress ();
	}
	
	void Init() {
		currPage = 1;
		itemGrids = new List<GameObject>();
		pageIcons = new List<UISprite> ();
		UIEventListener.Get (bagMask).onPress = OnBagPress;
		UIEventListener.Get (scrollView).onPress = OnBagPress;
		UIEventListener.Get (closeButton).onClick = OnCloseClick;
		// The page is recomputed both while momentum scrolling and when scrolling stops, so the
		// dot follows the swipe.
		pagePanel.GetComponent<UIScrollView>().onMomentumMove = onMomentumMove;
		pagePanel.GetComponent<UIScrollView>().onStoppedMoving = onMomentumMove;
		updateBagList ();
	}
	
	void OnDestroy(){
		ResourceManager.inst.UnloadComponent("atlas/gui");
		EventDispatcher.Instance().removeEventListener (ModuleEvent.ITEM_CHANGE, updateItem);
	}
	
	void updateItem(EventBase eb){
		updateBagList();
	}
	
	/// <summary>
	/// Order matters: updatePage takes a fresh item list and recreates the slots, updateData fills
	/// the slots from that list, and onMomentumMove needs the new dots.
	/// </summary>
	void updateBagList() {
		updatePage ();
		updateData ();
		onMomentumMove ();
	}
	
	void OnBagPress(GameObject button, bool isPressed) {
		OnItemPress();
	}
	
	void OnCloseClick(GameObject button) {
		MusicManager.instObj.PlaySound("sound/button", true);
		// Destroying the bag triggers OnDestroy, which releases the atlas and the event listener.
		DestroyObject (gameObject);
	}

	void onMomentumMove() {
		// updatePage always creates at least one page, so this clamp never drops to 0. Example: on
		// page 3, items shrink to 2 pages, so currPage becomes 2.
		if (currPage > pageGrid.transform.childCount) {
			currPage =  pageGrid.transform.childCount;
		}
		UISprite pageSprite =  pageGrid.transform.GetChild(currPage - 1).Find("bg").GetComponent<UISprite> ();
		// If that page's "bg" is off screen, the first visible page wins; if none is visible,
		// currPage keeps its value.
		if (!pagePanel.GetComponent<UIPanel> ().IsVisible (pageSprite)) {
			for (int i = 0; i < pageGrid.transform.childCount; i ++) {
				pageSprite =  pageGrid.transform.GetChild(i).Find("bg").GetComponent<UISprite> ();
				if (pagePanel.GetComponent<UIPanel> ().IsVisible (pageSprite)) {
					currPage = i + 1;
					break;
				}
			}
		}		
		currPageIcon.transform.localPosition = pageIcons[currPage - 1].transform.localPosition;
	}
	
	void updatePage() {		
		// A sorted snapshot; updateData and OnItemClick index into it by slot index.
		items = ItemManager.GetItems();
		// Always at least one page. For example, 0 items gives 1 page, 9 items gives 1 and 17
		// items gives 2.
		int pageCount = items.Count > 0 ? (items.Count + ITEM_NUM - 1) / ITEM_NUM : 1;
		itemGrids.Clear ();
		pageIcons.Clear ();
		int childCount = pageGrid.transform.childCount;
		// The count is read first and child 0 is taken each time, because DestroyImmediate removes
		// the child at once and shifts the rest down.
		for (int i = 0; i < childCount; i ++) {
			DestroyImmediate (pageGrid.transform.GetChild (0).gameObject);
		}
		for (int page = 0; page < pageCount; page ++) {
			GameObject instance = ResourceManager.inst.InstantiatePrefab("gui/Page", pageGrid.transform);
			for (int index = 0; index < ITEM_NUM; index ++) {			
				GameObject instanceIcon =  instance.transform.Find("grid").GetChild(index).gameObject;
				// Slot s of page p gets p*9+s, which matches its position in items.
				instanceIcon.GetComponent<SelectItem>().index = itemGrids.Count;
				itemGrids.Add(instanceIcon);
			}
		}
		pageGrid.GetComponent<UIGrid> ().Reposition ();
		childCount = pagebar.transform.childCount;
		for (int i = 0; i < childCount; i ++) {
			DestroyImmediate (pagebar.transform.GetChild (0).gameObject);
		}
		// Ends as the x of the last dot, (pageCount-1)*30, and is used to centre the bar.
		int postion = 0;
		for (int page = 0; page < pageCount; page ++) {
			postion = page * 30;
			pageIcons.Add (NGUITools.AddSprite (pagebar, atlas, "bag_dian1"));
			pageIcons[page].transform.localScale = Vector3.one;
			pageIcons[page].transform.localPosition = new Vector3(page * 30, 0, 0);
			pageIcons [page].MakePixelPerfect ();
		}
		// The highlight dot is added last, at the first dot's position; onMomentumMove moves it to
		// the current page.
		currPageIcon = NGUITools.AddSprite (pagebar, atlas, "bag_dian2");
		currPageIcon.transform.localScale = Vector3.one;
		currPageIcon.transform.localPosition = Vector3.zero;
		currPageIcon.MakePixelPerfect ();
		// Example: 3 pages give postion 60, so the bar sits at x -30 and the dots at 0, 30 and 60
		// are centred.
		pagebar.transform.localPosition = new Vector3 (-postion / 2, -390, 0);
	}
	
	void updateData () {
		for (int i = 0; i < itemGrids.Count; i ++) {
			if (i < items.Count) {
				updateItem(itemGrids[i], items[i]);
			} else {
				updateItem(itemGrids[i], null);
			}
		}
	}
	
	void updateItem(GameObject itemIcon, Item item) {
		Transform icon = itemIcon.transform.Find ("icon");
		Transform num = itemIcon.transform.Find ("num");
		if (item != null) {
			icon.gameObject.SetActive (true);
			num.gameObject.SetActive (true);
			icon.GetComponent<UISprite>().spriteName = item.itemData.png;
			// A count of 1 shows no number.
			num.GetComponent<UILabel>().text = (int)item.count == 1 ? string.Empty : item.count.ToString();
		} else {
			icon.gameObject.SetActive(false);		
			num.gameObject.SetActive (false);
		}		
	}
	
	public void OnItemClick(int index) {
		// Empty slots have indexes past the list, so clicking them leaves the tooltip unchanged.
		if (index < items.Count) {
			ItemData itemData = items[index].itemData;
			GameObject itemGrid = itemGrids[index];
			itemTooltip.SetActive(true);
			toolTipName.GetComponent<UILabel>().text = itemData.name;
			toolTipDescription.GetComponent<UILabel>().text = itemData.description;
			// The background grows with the description's height plus a fixed 105.
			toolTipBg.GetComponent<UISprite>().height = toolTipDescription.GetComponent<UILabel>().height + 105;
			toolTipArrow.transform.localPosition = new Vector3(0, toolTipBg.transform.localPosition.y - toolTipBg.GetComponent<UISprite>().height + 2, 0);
			// Since y is the slot's y minus the arrow's y plus 80, the arrow ends up 80 units
			// above the slot.
			itemTooltip.transform.localPosition = new Vector3(itemGrid.transform.localPosition.x, itemGrid.transform.localPosition.y - toolTipArrow.transform.localPosition.y + 80, 0);
		}
	}
	
	public void OnItemPress() {
		itemTooltip.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
