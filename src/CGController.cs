/*
 * Shows the opening story screen under the UI root with its music, and a click on the background
 * loads scene 1 through GameStart.loadScene.
 */
using UnityEngine;

public class CGController : MonoBehaviour {

	bool IsClickNext = false ;
	
	GameObject CG;

	GameObject clickNext ;

	GameObject bg ;

	// Use this for initialization
	void Start () {
		MusicManager.instObj.PlayBackground("sound/music_main.ogg");
		UIRoot root = FindObjectOfType<UIRoot>();
		CG = ResourceManager.inst.InstantiatePrefab ("gui/cg", root.transform);

		bg = CG.transform.Find ("bg").gameObject;

		clickNext = CG.transform.Find("page3").transform.Find("Label").gameObject;
		
	}
	
	public void ClickNext()
	{
		MainController.SceneID = 1;
		GameStart.loadScene.Call(MainController.SceneID);
	}

	// Update is called once per frame
	void Update () {
		// Assigning onClick replaces any earlier handler, so setting it every frame still gives
		// one ClickNext call per click.
		UIEventListener.Get(bg).onClick = delegate(GameObject button){
			ClickNext();
		};
	}
}
