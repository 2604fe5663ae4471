using UnityEngine;

public class PopNotice : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	public void OnTweenComplete()
	{
		// Destroys the parent, the root of the spawned notice, once its tween finishes.
		Destroy(transform.parent.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
