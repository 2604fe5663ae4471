/*
 * Flies a number of resource icons from a start point to a per-type target: the template icon
 * serves as the first, clones under this object make up the rest, each is animated after a
 * staggered delay and destroyed, and this object destroys itself once they are gone. The
 * two-argument getResource also places the group in the row shared with GetItemEffect; the
 * three-argument one takes the given start and skips the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetResourceEffect : MonoBehaviour
{
	public static GetResourceEffect instObj;
	public GameObject resource;
	private int _type;
	private int _count;
	private Vector3 _startVec;
	private Vector3 _endVec;
	/// <summary>
	/// Written on each join to the list and not lowered when entries leave it.
	/// </summary>
	public static int effectCount;
	public static int space = 100;
	private int effectIndex;
	public static List<GameObject> resourceEffects = new List<GameObject>();

	void Awake ()
	{
		instObj = this;
	}

	void Start () {
	
	}

	public void getResource(int type,int count){
		_type = type;
		_count = count;

		effectIndex = resourceEffects.Count;
		resourceEffects.Add(gameObject);
		effectCount = resourceEffects.Count;
		
		StartCoroutine(delayUpdatePanel());
	}

	IEnumerator delayUpdatePanel()
	{
		yield return new WaitForEndOfFrame();
		
		_startVec = new Vector3(10,100,0);
        if (Application.loadedLevelName == "battle") {
            transform.localPosition = new Vector3(108, -5);
        }

		// Targets depend on whether the gui/Shop prefab is instantiated; for a type other than 1
		// or 2, _endVec keeps its earlier value, which is zero on a fresh object.
		if(ResourceManager.inst.IsInstantiate("gui/Shop")){
			if(_type == 1){
				_endVec = new Vector3(-256,-570,0);
			}else if(_type == 2){
				_endVec = new Vector3(55,-570,0);
			}
		}else{
			if(_type == 1){
				_endVec = new Vector3(-74,592,0);
			}else if(_type == 2){
				_endVec = new Vector3(160,597,0);
			}
		}
		// Same centred layout as GetItemEffect, shifted right by 10: with three effects, index 0
		// lands at x = -90.
		Vector3 v = new Vector3((float)-(effectCount/2-effectIndex)*space,100,0);
		
		v.x = v.x + 10;
		if(effectCount%2 == 0)
		{
			v.x = space/2+v.x;
		}
		TweenPosition tween=TweenPosition.Begin(resource,0.3f,v);
		tween.method = UITweener.Method.EaseIn;
		
		resourceEffects.Remove(gameObject);

		cloneResource();
	}

	public void getResource(int type,int count,Vector3 vec){
		_type = type;
		_count = count;
		_startVec = vec;
		if(type == 1){	//能量
			_endVec = new Vector3(-74,592,0);
		}else if(type == 2){	//特殊道具
			_endVec = new Vector3(160,597,0);
		}else if(type == 3){	//普通道具
			_endVec = new Vector3(-318,598,0);
		}
		cloneResource();
	}

	void cloneResource(){
		resource.transform.localPosition = _startVec;
		resource.transform.Find("energy").gameObject.GetComponent<UISprite>().spriteName = "getresource0"+_type;
		startEffect(resource,1);

		// The template itself animates as icon 1, so a _count of 0 or 1 still shows one icon; each
		// clone gets the next index.
		for(int i = 1;i<_count;i++){
			GameObject co = (GameObject)GameObject.Instantiate(resource);
			co.transform.Find("energy").gameObject.GetComponent<UISprite>().spriteName = "getresource0"+_type;
			co.transform.parent = gameObject.transform;
			
			co.transform.localPosition = _startVec;
			co.transform.localScale = Vector3.one;
			
			startEffect(co,i+1);
		}
	}

	void startEffect(GameObject obj,int index){

		// Delays given per icon: index*0.2+0.2 before the first clip, 0.8 before the tween, a 0.4
		// tween, and 0.2 before removal, so icon 1 ends after 0.4+0.8+0.4+0.2 = 1.8 and each later
		// icon 0.2 after that. _endVec is read only when the tween starts.
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(
			() =>{
				obj.GetComponent<Animator>().Play("getresourcestap1");
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(
				() =>{
					obj.GetComponent<Animator>().Play("getresourcestap2");
					TweenPosition tweenPos=TweenPosition.Begin(obj,0.4f,_endVec);
					tweenPos.method = UITweener.Method.Linear;
					
					EventDelegate.Add(tweenPos.onFinished,() => {
						obj.GetComponent<Animator>().Play("getresourcestap3");
						
						StartCoroutine(DelayToInvoke.DelayToInvokeDo(
							() =>{
								DestroyImmediate(obj);
								// The container is destroyed once its children are gone; the icon
								// goes at once, so it is no longer counted here.
								if(transform.childCount == 0){
									DestroyObject(gameObject);
								}
							},0.2f));
					});
					
				},0.8f));
			},index*0.2f+0.2f));
	}
	
	void Update ()
	{
	}
}
