/*
 * A Unity panel that offers three ways to unlock the next world: enough stars, at least three
 * helping friends, or a payment. Start measures star progress against the open world's unlockstar
 * and sizes the progress bar. Init then makes either the free or the paid unlock button clickable
 * by adding or destroying its BoxCollider, and fills the friend slots. Start also requests the
 * helping friends for the next world, and Init runs again when the GET_HELP_FRIENDS event arrives.
 * Each unlock path writes the next OpenWorldID and destroys the panel, and OnDestroy removes both
 * dispatcher listeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WorldUnlock : MonoBehaviour
{
	public GameObject hand;

	public GameObject btn_close;

	public GameObject btn_unlock;

	public GameObject btn_getMoreStar;

	public GameObject btn_moneyUnlock;

	public GameObject[] heads;

	public GameObject txt_needStar;

	public GameObject txt_star;

	public GameObject star_bar;

	/// <summary>
	/// Static, so the scene id outlives this panel, which OnGetStarClick destroys right after
	/// setting it.
	/// </summary>
	public static int GetMoreSceneID = 0;

	/// <summary>
	/// Share of the required stars already earned, clamped to at most 1; Init reads it on every
	/// refresh.
	/// </summary>
	private float _starPer;
	// Use this for initialization
	void Start ()
	{
        WorldMapData openWorld = WorldMapDataManager.GetData(UserModel.OpenWorldID);

        int starNow = WorldMapDataManager.GetAllGetStar();
        int starAll = openWorld.unlockstar;
        // Three stars for each level before the current one; for example, level 5 gives 12.
        int maxStars = (UserModel.level - 1) * 3;

        txt_needStar.GetComponent<UILabel>().text = "获得" + starAll + "颗星星";

        txt_star.GetComponent<UILabel>().text = starNow + "/" + starAll;

        float barWidth = star_bar.GetComponent<UISprite>().width;

        // If starAll is 0 and starNow is positive, the float division gives infinity, which the
        // next line clamps to 1.
        _starPer = (float)starNow / (float)starAll;
        _starPer = _starPer > 1 ? 1 : _starPer;

        // Slides the bar left by its unfilled part: with width 200 and a share of 0.25, x is 50 -
        // 200 = -150, and a full bar sits at 0.
        Vector3 v = new Vector3(barWidth * _starPer - barWidth, star_bar.transform.localPosition.y, 0);

        star_bar.transform.localPosition = v;

        // Once every reachable star is earned, the get-more-stars button shows the big5 sprite and
        // loses its collider, so NGUI no longer delivers its clicks.
        if (starNow >= maxStars)
        {
            btn_getMoreStar.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            UnityEngine.Object.Destroy(btn_getMoreStar.GetComponent<BoxCollider>());
        }

        Init();

        // The price text follows the same flag that OnMoneyUnlockClick uses to choose between
        // PAY_UNLOCK_FIRST and PAY_UNLOCK.
        if (!UserModel.isForeverRmbPay(UserModel.UNLOCK_MAP))
        {
            btn_moneyUnlock.transform.Find("Label 1").GetComponent<UILabel>().text = "1￥";
        }
        else
        {
            btn_moneyUnlock.transform.Find("Label 1").GetComponent<UILabel>().text = "6￥";  
        }

		UIEventListener.Get (btn_close).onClick = OnCloseClick;
		UIEventListener.Get (btn_unlock).onClick = OnUnlockClick;

		UIEventListener.Get (btn_getMoreStar).onClick = OnGetStarClick;

		UIEventListener.Get (btn_moneyUnlock).onClick = OnMoneyUnlockClick;

		EventDispatcher.Instance ().addEventListener (ModuleEvent.GET_HELP_FRIENDS, OnHelpFriendsReciever);

		// The reply arrives as GET_HELP_FRIENDS, and OnHelpFriendsReciever then refreshes the
		// buttons and heads.
		WorldUnlockModel.GetHelpFriends (UserModel.OpenWorldID+1);
	}

	void OnHelpFriendsReciever(EventBase e)
	{
		Init ();
	}

	/// <summary>
	/// Either a full star bar or three friends enables the free unlock, with the hand pointer and
	/// animation, and disables the paid one; otherwise the roles swap. Collider sizes are copied
	/// from the b2 sprite because a new BoxCollider does not match the button's size.
	/// </summary>
	void Init()
	{
        if( _starPer >=1 || WorldUnlockModel.friends.Count >= 3)
        {
        	hand.SetActive (true);
            btn_unlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big4";
            BoxCollider c = btn_unlock.AddComponent<BoxCollider>();
            c.size = btn_unlock.transform.Find("b2").GetComponent<UISprite>().localSize;

            btn_unlock.GetComponent<Animator>().enabled = true;

            btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            BoxCollider f = btn_moneyUnlock.GetComponent<BoxCollider>();
            UnityEngine.Object.Destroy(f);
        }
        else
        {
            hand.SetActive(false);
            btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big4";
            BoxCollider e = btn_moneyUnlock.AddComponent<BoxCollider>();
            e.size = btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().localSize;

            btn_unlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            btn_unlock.GetComponent<Animator>().enabled = false;
            BoxCollider d = btn_unlock.GetComponent<BoxCollider>();
            UnityEngine.Object.Destroy(d);
        }

		InitHeads ();
	}

	/// <summary>
	/// Slots take friends in list order. Filled slots ignore clicks, and empty slots open a help
	/// request through onHeadClick.
	/// </summary>
	void InitHeads()
	{
		for (int i = 0; i < heads.Length; ++i) {
			if (i < WorldUnlockModel.friends.Count) {
				heads [i].transform.Find ("headIcon").gameObject.SetActive (true);
				heads [i].transform.Find ("headIcon").GetComponent<UISprite> ().spriteName = WorldUnlockModel.friends[i].head;
				heads [i].transform.Find ("txt_name").GetComponent<UILabel> ().text = WorldUnlockModel.friends[i].nickname;
				UIEventListener.Get (heads [i]).onClick = null;
			} else {
				heads [i].transform.Find ("headIcon").gameObject.SetActive (false);
				heads [i].transform.Find ("txt_name").GetComponent<UILabel> ().text = string.Empty;

				UIEventListener.Get (heads [i]).onClick = onHeadClick;
			}
		}
	}


	/// <summary>
	/// If some friends have not helped yet, the helpunlock prefab opens and this panel stays;
	/// otherwise requestHelp opens and this panel closes.
	/// </summary>
	void onHeadClick(GameObject btn)
	{
		UIRoot uiRoot = (UIRoot)GameObject.FindObjectOfType(typeof(UIRoot)); 

		List<Friend> fs = FriendManager.GetNotHelpFriends ();
        if (fs.Count > 0)
        {
		    ResourceManager.inst.InstantiatePrefab ("gui/helpunlock", uiRoot.transform, null); 
        }
        else
        {
            ResourceManager.inst.InstantiatePrefab( "gui/requestHelp", uiRoot.transform, null);
		    GameObject.Destroy (base.gameObject);
        }
	}


	/// <summary>
	/// Picks the unlocked world with the fewest stars; the strict comparison keeps the earliest
	/// world on ties. For example, worlds with 9, 4 and 4 stars give world 2.
	/// </summary>
	void OnGetStarClick(GameObject btn)
	{
		int starMin = 1000;
		for (int i = 1; i <= UserModel.OpenWorldID; ++i) {

			int star = WorldMapDataManager.GetStarByWorldMap(i);

			if( star < starMin)
			{
				starMin = star;
				UserModel.currentWorldMap = i;
			}
		}

            GetMoreSceneID = WorldMapDataManager.GetLessStarLevel(UserModel.currentWorldMap);
		GameController.SceneID = GetMoreSceneID;
		// Opened from main_logic's own unlock button, main_logic is shown: hidden here, it is enabled anew below and
		// its nodes see GetMoreSceneID.
		LogicController.instObj.gameObject.SetActive(false);
		OpenPanelEvent e = new OpenPanelEvent();
        e.eventName = ModuleEvent.OPEN_PANEL;
        e.path = "main_logic";
        e.isChche = true;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(e);

        GameObject.Destroy (base.gameObject);
	}

	void OnMoneyUnlockClick(GameObject btn)
	{
		// The listener is added on each click and removed by OnPayResult as soon as a result
		// arrives.
		EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT,OnPayResult);

        if (!UserModel.isForeverRmbPay(UserModel.UNLOCK_MAP))
        {
            PayManager.inst.pay(PayManager.PAY_UNLOCK_FIRST, PayTable.inst.lookupDes(PayTable.inst.lookupID(PayManager.PAY_UNLOCK_FIRST)));
        }
        else
        {
            PayManager.inst.pay(PayManager.PAY_UNLOCK, PayTable.inst.lookupDes(PayTable.inst.lookupID(PayManager.PAY_UNLOCK)));
        }
	}

	/// <summary>
	/// On success, the unlock is written with type 3, a usage log entry records the pay item's
	/// price, and the first payment sets the UNLOCK_MAP flag in rmbPay so later prices use
	/// PAY_UNLOCK. On failure the panel stays open.
	/// </summary>
	void OnPayResult(EventBase e)
	{
		EventDispatcher.Instance().removeEventListener (ModuleEvent.PAY_RESULT, OnPayResult);

		PayResult pr = (PayResult)e.eventValue;
        if (pr.type == PayResult.PAY_SUCCESS)
        {
            SqliteManager.Instance.UpdateOpenWorldID(UserModel.OpenWorldID + 1, 3);

            UserInfoLog info = new UserInfoLog();
            info.type = (int)GameController.InfoType.DIAMOND;
            info.useType = (int)GameController.UseType.USE;
            info.count = PayTable.inst.lookupPrice(pr.id);
            info.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
            info.source = (int)GameController.DiamondSource.PAY;
            info.sourceID = pr.id;

            SqliteManager.Instance.InsertUserInfoLogData(info);

            if (!UserModel.isForeverRmbPay(UserModel.UNLOCK_MAP))
            {
                LitJson.JSONNode jsonNode = LitJson.JSONNode.Parse(UserModel.rmbPay);

                // An empty or unparsable rmbPay string starts from an empty object.
                if (jsonNode == null)
                {
                    jsonNode = LitJson.JSONNode.Parse("{}");
                }

                jsonNode.Add(UserModel.UNLOCK_MAP, "1");
                SqliteManager.Instance.UpdateRmbPayInfo(jsonNode.ToString());

            }

            GameObject.Destroy(base.gameObject);
        }
	}

	/// <summary>
	/// Reachable only after Init has enabled this button. The friends check runs first, so when
	/// stars and friends both qualify, the unlock is recorded as type 1.
	/// </summary>
	void OnUnlockClick(GameObject btn)
	{
		int type;
		if (WorldUnlockModel.friends.Count >= 3) {
			type = 1;
		} else {
			type = 2;
		}
        SqliteManager.Instance.UpdateOpenWorldID(UserModel.OpenWorldID + 1, type);

		GameObject.Destroy (base.gameObject);
	}

	void OnCloseClick(GameObject btn)
	{
		GameObject.Destroy (base.gameObject);
	}


	/// <summary>
	/// The dispatcher outlives this panel, so both handlers are removed here, including PAY_RESULT
	/// in case the panel closes before a payment answer arrives.
	/// </summary>
	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener (ModuleEvent.GET_HELP_FRIENDS, OnHelpFriendsReciever);
		EventDispatcher.Instance().removeEventListener (ModuleEvent.PAY_RESULT, OnPayResult);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
