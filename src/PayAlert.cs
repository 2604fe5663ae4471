/*
 * Confirmation dialog for one purchase. PayManager.pay instantiates it and calls SetPayID, and the
 * OK or Cancel button ends it by paying or cancelling and then destroying the dialog. The static
 * paying flag marks a native payment in progress and is cleared by PayManager's callbacks.
 */
using UnityEngine;
using System.Security.Cryptography;
using LitJson;

public class PayAlert : MonoBehaviour {
    public static bool paying=false;
    public GameObject txt_title;
    public GameObject txt_game_name;
    public GameObject txt_name;
    public GameObject txt_price;
    public string id;
    private string payID;
    private bool isUsePay;
    private string des;

	// Use this for initialization
	void Start () {
	
	}

    public void SetPayID(string _payID,bool _isUsePay,string _des) {
        payID = _payID;
        isUsePay = _isUsePay;
        des=_des;
        // An empty description is replaced with the table's description for this pay ID; des is
        // what the native Pay call receives.
        if (des==string.Empty) {
            des=PayTable.inst.lookupDes(payID);
        }
        
        int money=PayTable.inst.lookupPrice(payID);
        txt_title.GetComponent<UILabel>().text = PayTable.inst.gamename;
        txt_game_name.GetComponent<UILabel>().text = "游戏名称："+PayTable.inst.gamename;
        txt_name.GetComponent<UILabel>().text = PayTable.inst.lookupDes(payID);
        txt_price.GetComponent<UILabel>().text = money + " 元";
    }
	public void OnOkClick()
	{
        int costrmb=0;
        if (PlayerPrefs.HasKey("costrmb")) {
            costrmb=PlayerPrefs.GetInt("costrmb");
        }else {
            PlayerPrefs.SetInt("costrmb",0);
        }

        // Once the stored total of paid prices reaches 60, notice 32 is shown and the dialog stays
        // open.
        if (costrmb>=60) {
           PopManager.showNotice(32);
           return;
        }
        
        Console.print("pay item:"+payID);
        if(isUsePay) {
            
		    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		    jo.Call("Pay",new object[]{payID,des,PayTable.inst.lookupPrice(payID)});
            // Set after the native Pay call so PayManager.OnApplicationPause can unfreeze the game
            // on resume.
            paying=true;
        }else {
            PayManager.inst.OnPaySuccess(payID);
        }
        
        Destroy(gameObject);
	}

	public void OnCancelClick()
	{
        PayManager.inst.OnPayCancel(payID);
		Destroy(gameObject);
        // Clears PayManager's staged purchase so a later success cannot apply it.
        PayManager.ItemID=0;
        PayManager.ItemNum=0;
        PayManager.addEnergy=false;
        PayManager.startLevel=false;
	}
	

	
	// Update is called once per frame
	void Update () {

	}
}
