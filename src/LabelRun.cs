using UnityEngine;

public class LabelRun : MonoBehaviour {
	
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
		stepTime = runTime/100;
		this.GetComponent<UILabel>().text = currentNum + "";
		runStep = 1;
		if(Mathf.Abs(runTo - runFrom) > 100)
		{
			// Large ranges use a bigger step so about 100 ticks cover them: 0 to 5000 steps by 50.
			runStep = Mathf.Abs(runTo - runFrom)/100;
		}
		// A count still running stops here, so only the new one advances the label.
		CancelInvoke();
		Invoke("InvokeRun",stepTime);
	}
	
	private void InvokeRun()
	{
		if(_to >= _from)
		{
			// The final value is clamped to _to so a step that overshoots still ends exactly on
			// target.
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
		else{
			if(currentNum - runStep <= _to)
			{
				currentNum = _to;
			}
			else{
				Invoke("InvokeRun",stepTime);
				currentNum -= runStep;
			}
			this.GetComponent<UILabel>().text = currentNum + "";
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
