/*
 * Panel that lists friends with no pending request as selectable heads and sends energy requests
 * through FriendManager, either to the selected friends or to all of them. The list is rebuilt on
 * Start and whenever FRIEND_CHANGE fires, and OnDestroy removes that listener. canRequest and
 * friendHeads are filled in step, so index n in one matches index n in the other, and
 * OnSendRequest relies on that pairing. Closing destroys the panel and, when leaving an inactive
 * battle, loads the main scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class RequestEnergyController : MonoBehaviour {
	public GameObject friendGrid;
	public GameObject haveRequest;
	public GameObject noRequest;
	private List<Friend> canRequest;
	private List<GameObject> friendHeads;
	/// <summary>
	/// Holds the scene name recorded by OnAddFriend and is reset to empty on each Start.
	/// </summary>
	public static string loadedLevelName;

	// Use this for initialization
	void Start () {
		loadedLevelName = string.Empty;
		canRequest = new List<Friend> ();
		friendHeads = new List<GameObject> ();
		updateFriend ();
		EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
	}
	
	void OnDestroy () {
		EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_CHANGE, friendChange);
	}

	private void friendChange (EventBase eb) {
		updateFriend ();
	}

	private void updateFriend () {
		initFriend ();
	}

	private void initFriend() {
		List<Friend> fs = FriendManager.GetFriends ();
		int cnt = friendGrid.transform.childCount;
		// Always destroys child 0 with DestroyImmediate, so the child count drops at once and the
		// loop removes all cnt children.
		for (int m = 0; m < cnt; ++m) {
			DestroyImmediate( friendGrid.transform.GetChild(0).gameObject );
		}
		canRequest.Clear ();
		friendHeads.Clear ();
		for (int n = 0; n < fs.Count; ++n) {
			// Friends whose requestGift is nonzero are left out of both lists.
			if (fs[n].requestGift != 0) {
				continue;
			}
			GameObject friendHead = ResourceManager.inst.InstantiatePrefab("gui/friendHead",friendGrid.transform);

			// Names longer than three characters are cut to three plus "...", e.g. "abcdef"
			// becomes "abc...".
			friendHead.transform.Find("txt_name").GetComponent<UILabel>().text = fs[n].roleName.Length > 3 ? fs[n].roleName.Substring(0,3) + "..." : fs[n].roleName;
			friendHead.transform.Find("headIcon").GetComponent<UISprite>().spriteName = fs[n].roleResource;
			friendHeads.Add( friendHead );
			canRequest.Add( fs[n] );

			// Clicking a head toggles its select child, which OnSendRequest reads as the
			// selection.
			UIEventListener.Get( friendHead ).onClick = delegate (GameObject button) {
				button.transform.Find ("select").gameObject.SetActive(!button.transform.Find ("select").gameObject.activeSelf);
			};
		}
		friendGrid.GetComponent<UIGrid> ().Reposition ();
		if (friendHeads.Count > 0) {
			haveRequest.SetActive (true);
			noRequest.SetActive(false);
		} else {
			haveRequest.SetActive(false);
			noRequest.SetActive(true);
		}
	}

	public void OnSendRequest () {
		MusicManager.instObj.PlaySound ("sound/button");
		int send = 0;
		for (int n = 0; n < friendHeads.Count; ++n) {
			// A friend is sent a request only while its head is selected and its requestGift is
			// still 0.
			if (friendHeads[n].transform.Find ("select").gameObject.activeSelf && canRequest[n].requestGift == 0) {
				FriendManager.FriendSendEnergy ( canRequest[n].roleID );
				++send;
			}
		}
		// Notice 27 keeps the panel open when nothing was sent; otherwise notice 19 is shown and
		// the panel closes.
		if (send == 0) {
			PopManager.showNotice(27);
		} else {
			PopManager.showNotice(19);
			OnCloseClick ();
		}
	}

	public void OnSendAllRequest () {
		MusicManager.instObj.PlaySound ("sound/button");
		for (int n = 0; n < canRequest.Count; ++n) {
			if (canRequest[n].requestGift == 0) {
				FriendManager.FriendSendEnergy ( canRequest[n].roleID );
			}
		}
		PopManager.showNotice(19);
		OnCloseClick ();
	}

	public void OnAddFriend() {
		MusicManager.instObj.PlaySound ("sound/button");
		loadedLevelName = Application.loadedLevelName;
		// From the battle scene the main scene is loaded instead of opening the Friend panel, and
		// this branch does not close the panel.
		if (loadedLevelName == "battle") {
			ResourceManager.inst.LoadLevel ("main");
		} else {
			OpenPanelEvent evt = new OpenPanelEvent ();
			evt.eventName = ModuleEvent.OPEN_PANEL;
			evt.path = "Friend";
			evt.param = 1;
			EventDispatcher.Instance().DispatchEvent( evt );
			OnCloseClick();
		}
	}

	public void OnCloseClick () {
		// The main scene is loaded only in battle with an existing but inactive GameController;
		// the panel is destroyed in every case.
		if (Application.loadedLevelName == "battle" && GameController.instObj != null && !GameController.instObj.isActive) {
			ResourceManager.inst.LoadLevel("main");
		} 
		DestroyObject (gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
}
