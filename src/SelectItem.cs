using UnityEngine;

/// <summary>
/// One bag cell. index is assigned by BagController.updatePage, and clicks and presses are
/// forwarded to it.
/// </summary>
public class SelectItem : MonoBehaviour {
	
	public int index;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnClick()
	{
		// The bag may not exist or may not have started yet.
		if (BagController.instObj == null) {
			return;
		}
		BagController.instObj.OnItemClick (index);
	}
	
	void OnPress()
	{
		if (BagController.instObj == null) {
			return;
		}
		BagController.instObj.OnItemPress ();
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
}
