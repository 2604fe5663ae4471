using UnityEngine;

public class BigLoading : MonoBehaviour {

	public GameObject title;
	
	// Use this for initialization
	void Start () {
		// Without AppParams on this object, the title keeps its prefab text.
		if (gameObject.GetComponent<AppParams>() == null) {
			return ;
		}
		string app  = gameObject.GetComponent<AppParams>().param.ToString();
		title.GetComponent<UILabel>().text = app;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
