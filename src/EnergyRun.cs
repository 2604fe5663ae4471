using UnityEngine;

public class EnergyRun : MonoBehaviour {
	
	private int runStep = 1;
	private float stepTime = 1;
	
	private int _from;
	private int _to;
	
	private int currentNum;
	
	public void StartRun(int runFrom,int runTo,float runTime)
	{
		_from = runFrom;
		_to = runTo;
		currentNum = runFrom;
		// Ten steps over runTime: runTime 2 ticks every 0.2 s. A gap above ten takes steps of a
		// tenth of it, rounded up: 28 steps by 3.
		stepTime = runTime/10;
		runStep = Mathf.Max(1, (runTo - runFrom + 9) / 10);
		this.GetComponent<UILabel>().text = currentNum + "";
		Invoke("InvokeRun",stepTime);
	}
	
	private void InvokeRun()
	{
		// Counts upward only; if runTo is not above runFrom the first tick jumps straight to
		// runTo.
		if(currentNum + runStep >= _to)
		{
			currentNum = _to;
		}
		else{
			Invoke("InvokeRun",stepTime);
			currentNum += runStep;
		}
		this.GetComponent<UILabel>().text = currentNum + "";
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
