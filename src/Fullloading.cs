/*
 * A loading screen that shows either a random tip with the crab or one random picture, chosen
 * afresh only while the static isInit is set. Calling gotoAndPlay1 clears isInit, so any screen
 * created before gotoAndPlay3 restores it repeats the same choice; gotoAndPlay3 also destroys the
 * parent object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fullloading : MonoBehaviour {

	public GameObject crab;
	public GameObject loadLabel;
	public GameObject[] loadSprite;

	private static bool isInit=true;
	private static bool isText=false;
	private static int loadIndex=0;

	static					List<string> LOADING_TEXT = new List<string>{"分布消除模式要按顺序依次消除食材","特效组合能产生更厉害的消除效果","开局道具能助你更轻松地过关",
		"菜刀能消除一个食材或一层障碍","蓝色/金色魔法瓶能让普通食材拥有特效","重列道具能让所有的食材重新排列",
		"强制交换能互换2个相邻但不能交换的食材","大厨考验模式是游戏一大特色"};

	// Use this for initialization
	void Start () {
		if(Application.loadedLevelName!="battle")
		{
			gameObject.GetComponent<Animator>().Play("enterbattleloding");
		}else
		{
			gameObject.GetComponent<Animator>().Play("enterbattleloding3");
		}
		Init();
	}

	private void Init()
	{
		if(isInit)
		{
			// The upper bound is exclusive, so this is a coin flip between 0 and 1.
			isText=Random.Range(0,2)==1?true:false;
		}
		
		updatePanel();
	}

	private void updatePanel()
	{
		// Every picture is hidden first so that at most one stays visible.
		for(int i=0;i<loadSprite.Length;i++)
		{
			loadSprite[i].SetActive(false);
		}

		if(isText)
		{
			crab.SetActive(true);
			loadLabel.SetActive(true);
			if(isInit)
			{
				loadIndex=Random.Range(0,LOADING_TEXT.Count);
			}

			loadLabel.GetComponent<UILabel>().text=LOADING_TEXT[loadIndex];
		}else
		{
			crab.SetActive(false);
			loadLabel.SetActive(false);
			if(isInit)
			{
				// loadSprite must be non-empty here, or the indexing below fails.
				loadIndex=Random.Range(0,loadSprite.Length);
			}
			
			loadSprite[loadIndex].SetActive(true);
		}
	}
	
	public void gotoAndPlay1()
	{
		isInit=false;
		gameObject.GetComponent<Animator>().Play("enterbattleloding2");
	}
	
	public void gotoAndPlay2()
	{
	}
	
	public void gotoAndPlay3()
	{
		isInit = true;
		GameObject.DestroyObject (gameObject.transform.parent.gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
}
