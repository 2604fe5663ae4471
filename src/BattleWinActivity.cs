/*
 * Shows the gold and medal totals after an event battle and credits the gold. SetInfo parses
 * rewardsStr as a single integer, counts both labels up from zero and adds the gold to the
 * player's money. Closing returns to the main scene.
 */
using UnityEngine;

public class BattleWinActivity : MonoBehaviour {

	public GameObject gold;
	public GameObject medal;
	int goldnum;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetInfo(string rewardsStr){
		goldnum = int.Parse(rewardsStr);
		gold.GetComponent<LabelRun>().StartRun(0, goldnum, 1);
		medal.GetComponent<LabelRun>().StartRun(0, BattleUI.instObj.currentMedal, 1);

		SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + goldnum, 32);
	}

	public void OnCloseClick(){
		ResourceManager.inst.LoadLevel("main");
	}
}
