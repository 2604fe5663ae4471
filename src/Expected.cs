using UnityEngine;

public class Expected : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void OnClose()
	{
		// Destroys the whole GameObject, not just this component.
		GameObject.DestroyObject(gameObject);
	}
}
