using UnityEngine;

/// <summary>
/// Animator stays off until the first PlayAnimation so the rank does not animate on load.
/// </summary>
public class BattleScoreRank : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<Animator>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayAnimation(){
		gameObject.GetComponent<Animator>().enabled = true;
		gameObject.GetComponent<Animator>().Play("changetarget");
	}

	/// <summary>
	/// Meant to be called when the first clip finishes, to chain into the second clip.
	/// </summary>
	public void PlayAnimationComplete(){
		gameObject.GetComponent<Animator>().Play("changetarget2");
	}
}
