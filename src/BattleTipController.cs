using UnityEngine;

public class BattleTipController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Meant to be called at the end of the tip's animation; removes the tip from the scene.
	/// </summary>
	public void OnFinish(){
		DestroyObject (gameObject);
	}
}
