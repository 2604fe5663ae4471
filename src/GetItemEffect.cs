/*
 * Shows one obtained item: getItem registers the object in the row shared with GetResourceEffect,
 * a coroutine places it and fills in the item's sprite and count, then an animation sequence flies
 * it into the bag and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

public class GetItemEffect : MonoBehaviour
{
	public static GetItemEffect instObj;
	public GameObject item;
	public GameObject bag;
	private int _count;
	private int _itemID;
	private int effectIndex;
	
	void Awake ()
	{
		instObj = this;
	}
	
	void Start () {
		
	}

	public void getItem(int itemID,int count){
		_itemID = itemID;
		_count = count;

		effectIndex = GetResourceEffect.resourceEffects.Count;
		GetResourceEffect.resourceEffects.Add(gameObject);
		GetResourceEffect.effectCount = GetResourceEffect.resourceEffects.Count;

		StartCoroutine(delayUpdatePanel());
	}

	IEnumerator delayUpdatePanel()
	{
		// Waiting to the end of the frame lets every effect started in the same frame join the
		// list first, so all of them use the same effectCount.
		yield return new WaitForEndOfFrame();
		
		// Centres the row: with 3 effects and space 100, indexes 0, 1 and 2 go to x = -100, 0 and
		// 100; with 2, the integer half is 1 and the even shift of 50 gives -50 and 50.
		Vector3 v = new Vector3((float)-(GetResourceEffect.effectCount/2-effectIndex)*GetResourceEffect.space,100,0);
		if(GetResourceEffect.effectCount%2 == 0)
		{
			v.x = GetResourceEffect.space/2+v.x;
		}
		TweenPosition tween=TweenPosition.Begin(item,0.3f,v);
		tween.method = UITweener.Method.Linear;
		
		GetResourceEffect.resourceEffects.Remove(gameObject);

		item.transform.localPosition = new Vector3(0,100,0);

		item.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = ItemDataManager.getData(_itemID).png;
		item.transform.Find("icon").Find("count").gameObject.GetComponent<UILabel>().text = _count>0?("x"+_count):"";

		startEffect(item);
	}
	
	void startEffect(GameObject obj){
		//1秒后消失
		obj.GetComponent<Animator>().Play("getitem");
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(
		() =>{
			bag.SetActive(true);
			obj.GetComponent<Animator>().Play("getitem2");
			TweenPosition tweenPos=TweenPosition.Begin(obj,0.5f,bag.transform.localPosition);
			EventDelegate.Add(tweenPos.onFinished,() => {
				obj.GetComponent<Animator>().Play("getitem3");
				
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(
					() =>{
						DestroyObject(gameObject);
					},0.5f));
			});
		},1));
	}
	
	void Update ()
	{
	}
}
