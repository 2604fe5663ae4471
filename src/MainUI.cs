/*
 * Controls the main screen's daily sign button. The button is shown from level 8 and opens the
 * Sign panel when tapped. At level 8, after a first win while connected, a guide step is pointed
 * at it.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.com.tortaren.app.guide;

public class MainUI : MonoBehaviour {
    public static MainUI instObj;

    public GameObject btn_sign;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(btn_sign).onClick = OnDaySignClick;
        if (UserModel.level == 8 && GameController.isFirstWin && ClientSocket.inst.Connected)
        {
            StartCoroutine(delayUpdatePositon());            
        }
        if (UserModel.level < 8)
        {
            btn_sign.SetActive(false);
        }
        else
        {
            btn_sign.SetActive(true);
        }
	}

    IEnumerator delayUpdatePositon() 
    {
        // Waiting for the end of the frame uses the button's laid-out position. The guide is drawn
        // over the button and its StagePanel collider is switched off. The guide's own button is
        // then moved onto the real one and wired to OnDaySign.
        yield return new WaitForEndOfFrame();
        Vector3 signpos = transform.root.InverseTransformPoint(btn_sign.transform.position);
        GuideController.ShowOtherGuideStep(8, 3, signpos, 120, 120);
        GameObject newGuide = GameObject.Find("gui/Newguide");
        GameObject stagePanel = newGuide.transform.Find("StagePanel").gameObject;
        stagePanel.GetComponent<BoxCollider>().enabled = false;
        GameObject btnSign = newGuide.transform.Find("StagePanel").transform.GetChild(0).transform.GetChild(0).gameObject;
        btnSign.transform.position = btn_sign.transform.position;
        UIEventListener.Get(btnSign).onClick = OnDaySign;
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    public void OnDaySignClick(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Opens Sign only if it is not already instantiated, so repeated taps make a single panel.
        if (!ResourceManager.inst.IsInstantiate("gui/Sign"))
        {
            ResourceManager.inst.InstantiatePrefab("gui/Sign", this.transform.parent,null);
        }
    }

    public void OnDaySign(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        if (!ResourceManager.inst.IsInstantiate("gui/Sign"))
        {
            ResourceManager.inst.InstantiatePrefab("gui/Sign", this.transform.parent, null);
        }
    }
}
