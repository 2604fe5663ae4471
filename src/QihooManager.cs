/*
 * Persistent MonoBehaviour, reachable through inst once Start runs, that forwards a login result
 * string to Login.instObj. "0" marks the Qihoo login and calls DoLogin, "-1" cancels, and any
 * other value or a missing Login is ignored. The level, pay, buy and use methods have empty
 * bodies.
 */
using UnityEngine;

public class QihooManager : MonoBehaviour {
	public static QihooManager inst;

	// Use this for initialization
	void Start () {
		inst = this;
		DontDestroyOnLoad (gameObject);
	}

	public void DoLogin () {
	}

	public void OnQihooLogin (string result) {
		if (Login.instObj == null) {
			return;
		}
		if (result == "0") {
			Login.instObj.isQihooLogin = true;
			Login.instObj.DoLogin();
		} else if (result == "-1") {
			Login.instObj.CancelQihooLogin();
		}
	}

	public void startLevel(int level) {
	}

	public void finishLevel(int level) {
	}
	
	public void failLevel(int level) { 
	}

	public void pay(int cash, string cashType, int number, string props, int source) {
	}

	public void buy(string name, string type, int number, string coinType, int coin) { 	
	}

	public void use(string name, int number, int coin) { 
	}

	// Update is called once per frame
	void Update () {
	
	}
}
