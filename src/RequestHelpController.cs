/*
 * Panel whose add-friend action dispatches an OPEN_PANEL event for the Friend panel with param 1
 * and then closes. Closing plays the button sound and destroys the panel.
 */
using UnityEngine;

public class RequestHelpController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	void OnDestroy () {
	}
	
	public void OnAddFriend() {
		OpenPanelEvent evt = new OpenPanelEvent ();
		evt.eventName = ModuleEvent.OPEN_PANEL;
		evt.path = "Friend";
		evt.param = 1;
		EventDispatcher.Instance().DispatchEvent( evt );
		OnCloseClick();
	}

	public void OnCloseClick () {
		MusicManager.instObj.PlaySound ("sound/button");
		DestroyObject (gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
}
