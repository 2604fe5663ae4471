/*
 * Plays the dialogue between a boss and the cat before the listed scenes, then hands control to
 * the battle loader. Static tables hold, for each of the five world maps, a boss name, four
 * dialogues and the four scene IDs they belong to, plus boss prefab names picked by the map's
 * bossIndex. Start places the boss and tweenComplete starts the talk. Update types the current
 * line one character at a time, alternating between boss and cat. OnClose slides both figures out
 * and, when the cat's tween ends, starts the battle and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BossTalkController : MonoBehaviour {
	
	public GameObject bossUI;
	public GameObject catUI;
	public GameObject bossName;
	public GameObject bossTalk;
	public GameObject catTalk;
	public GameObject closeBtn;
	public GameObject goonBtn;

	private static List<String> bossNames;
	private static List<String> bossText;

	/// <summary>
	/// Each boss has four dialogues in the same order as its scene list, and the lines alternate
	/// speaker, starting with the boss.
	/// </summary>
	private static List<List<String>> oneTalks;
	private static List<List<String>> twoTalks;
	private static List<List<String>> threeTalks;
	private static List<List<String>> fourTalks;
	private static List<List<String>> fiveTalks;
	private static List<List<List<String>>> talks;
	
	private static List<int> oneScene;
	private static List<int> twoScene;
	private static List<int> threeScene;
	private static List<int> fourScene;
	private static List<int> fiveScene;
	/// <summary>
	/// Scene IDs per world map. A scene's position in its list picks the dialogue: map 2, scene 35
	/// is position 2, so it plays the second boss's third dialogue.
	/// </summary>
	private static List<List<int>> scenes ;

	/// <summary>
	/// Index of the line being typed within the current dialogue.
	/// </summary>
	int talkIndex = 0 ;
	bool isTalking = false;
	/// <summary>
	/// Number of characters of the current line shown so far.
	/// </summary>
	int labelIndex = 0 ;
	/// <summary>
	/// Seconds since the last character; it is set negative to add a pause between lines.
	/// </summary>
	double delayTime = 0.0;
	
	static BossTalkController(){
		bossNames = new List<String>() ;
		bossNames.Add ("哼哼猪");
		bossNames.Add ("小幺鸡");
		bossNames.Add ("萌萌兔");
		bossNames.Add ("羊驼驼");
		bossNames.Add ("猩老大");

		bossText = new List<String>() ;
		bossText.Add ("bosszhu");
		bossText.Add ("bossji");
		bossText.Add ("bosstuzi");
		bossText.Add ("bossyang");
		bossText.Add ("bosshouzi");

		List<List<String>> boss1 = new List<List<String>>();
		List<String> talk1 = new List<String>();

		talk1.Add ("我的切菜技术天下第一！");
		talk1.Add ("请教我切菜吧~");
		talk1.Add ("那要先看看你的天赋如何了！");
		boss1.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("不错，你已经通过了最初的考验~");
		talk1.Add ("马马虎虎啦~");
		talk1.Add ("那我就收你为徒好了！");
		talk1.Add ("谢谢师父~");
		boss1.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("接下来教你我的16种刀法~");
		talk1.Add ("我会认真学的！");
		talk1.Add ("一定要整齐划一，干净利落！");
		boss1.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("你学的很快嘛~");
		talk1.Add ("师父教的好~");
		talk1.Add ("最后就要提高速度了~");
		talk1.Add ("我会跟上您的节奏的~");
		boss1.Add(talk1);

		oneTalks = boss1;
		
		List<List<String>> boss2 = new List<List<String>>();
		talk1 = new List<String>();
		talk1.Add ("我是制作三明治的大师！");
		talk1.Add ("可以教教我吗？O(∩_∩)O");
		talk1.Add ("那就跟上我的节奏！");
		boss2.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("不错不错，你很有天赋！");
		talk1.Add ("谢谢夸奖！");
		talk1.Add ("别得意哦！接下来会更难哦！");
		talk1.Add ("我准备好了！");
		boss2.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("你已经掌握了大半了，继续努力！");
		talk1.Add ("我会加油的！");
		talk1.Add ("张大眼睛仔细看！");
		boss2.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("最后就是三明治的终极奥义了！");
		talk1.Add ("期待已久了~");
		talk1.Add ("能不能领会就要看你的资质了！");
		talk1.Add ("come on！");
		boss2.Add(talk1);
		
		twoTalks = boss2;
		
		List<List<String>> boss3 = new List<List<String>>();
		talk1 = new List<String>();
		talk1.Add ("我掌握着上百种胡萝卜料理的制法！");
		talk1.Add ("可以传授给我吗~");
		talk1.Add ("那先帮我收集胡萝卜吧");
		talk1.Add ("好的好的~");
		boss3.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("远远不够！再去挑选！");
		talk1.Add ("到底需要多少…");
		talk1.Add ("优质的食材是一切的基础！");
		talk1.Add ("哦哦~");
		boss3.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("你你还没有找到最优质的胡萝卜！");
		talk1.Add ("到底要怎么找呢？");
		talk1.Add ("好胡萝卜一定要肉厚，心小，短只");
		boss3.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("嗯，很好，接下来我就把制作方法传授给你");
		talk1.Add ("太棒了~");
		talk1.Add ("跟着我一起学吧");
		talk1.Add ("好！");
		boss3.Add(talk1);
		
		threeTalks = boss3;
		
		List<List<String>> boss4 = new List<List<String>>();
		talk1 = new List<String>();
		talk1.Add ("我这里有世界上最好吃的玉米！");
		talk1.Add ("可以给我一些吗？");
		talk1.Add ("去我的田地里找吧，但是不要伤害我的瓢虫。");
		talk1.Add ("好~");
		boss4.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("我的瓢虫就是我的宝贝！");
		talk1.Add ("真是个瓢虫控啊…");
		talk1.Add ("瓢虫可是活农药啊！");
		boss4.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("我的玉米如何？");
		talk1.Add ("怎么这么好吃！");
		talk1.Add ("因为我用了特质金坷垃~");
		talk1.Add ("好厉害！");
		boss4.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("我这里还有传说中的黄金嫩玉米哦~");
		talk1.Add ("在哪里在哪里？");
		talk1.Add ("能不能找到就要看你的运气了~");
		boss4.Add(talk1);
		
		fourTalks = boss4;
		
		List<List<String>> boss5 = new List<List<String>>();
		talk1 = new List<String>();
		talk1.Add ("我要制作毛豆饼干！可是没有豆子了…");
		talk1.Add ("我可以跟您学习吗？");
		talk1.Add ("那就去给我找豆子来！");
		talk1.Add ("我这就去~");
		boss5.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("接下来我要制作墨西哥式豆子沙拉！");
		talk1.Add ("听起来很美味~");
		talk1.Add ("还愣着干嘛？快去拿豆子来！");
		talk1.Add ("好好好…");
		boss5.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("少年，想学萝卜干炒毛豆吗？");
		talk1.Add ("好啊好啊！");
		talk1.Add ("所以你懂的！");
		talk1.Add ("我去找豆子了…");
		boss5.Add(talk1);
		
		talk1 = new List<String>();
		talk1.Add ("我的看家本领是鸡榨豆子！");
		talk1.Add ("好想学！");
		talk1.Add ("快去给我找最好的豆子来！");
		boss5.Add(talk1);
		
		fiveTalks = boss5;
		
		talks = new List<List<List<String>>>();
		talks.Add(oneTalks);
		talks.Add(twoTalks);
		talks.Add(threeTalks);
		talks.Add(fourTalks);
		talks.Add(fiveTalks);
		
		oneScene = new List<int>();
		oneScene.Add(3);
		oneScene.Add(8);
		oneScene.Add(16);
		oneScene.Add(20);
		
		twoScene = new List<int>();
		twoScene.Add(25);
		twoScene.Add(30);
		twoScene.Add(35);
		twoScene.Add(40);
		
		threeScene = new List<int>();
		threeScene .Add(45);
		threeScene .Add(50);
		threeScene .Add(55);
		threeScene .Add(60);
		
		fourScene = new List<int>();
		fourScene.Add(65);
		fourScene.Add(70);
		fourScene.Add(75);
		fourScene.Add(80);
		
		fiveScene = new List<int>();
		fiveScene .Add(85);
		fiveScene .Add(90);
		fiveScene .Add(95);
		fiveScene .Add(100);

		scenes = new List<List<int>>();
		scenes.Add(oneScene);
		scenes.Add(twoScene);
		scenes.Add(threeScene);
		scenes.Add(fourScene);
		scenes.Add(fiveScene);
	}

	// Use this for initialization
	void Start () {
		// World maps are numbered from 1, so currentWorldMap 1 picks the first name.
		bossName.GetComponent<UILabel>().text = bossNames[(int)UserModel.currentWorldMap - 1];

		// The prefab comes from the map data's bossIndex, counted from 1, while the name above
		// uses the map number itself.
		string bossImgName = bossText[WorldMapDataManager.GetData((int)UserModel.currentWorldMap).bossIndex - 1];//通过worldmap获得boss的名字 然后找到对应的boss

		GameObject bossImg = ResourceManager.inst.InstantiatePrefab("gui/" + bossImgName, bossUI.transform);

		bossImg.transform.localPosition = new Vector3(10, -18, 0);

		// The close button skips the rest of the dialogue by going straight to OnClose.
		UIEventListener.Get(closeBtn).onClick = OnClose;
	}
	
	// Update is called once per frame
	void Update () {
		//猫走出去 boss走进来 此时开始对话

		//判断isTalking  
		//如果下一句是boss 对话加在bossTalk上(gameobject)
		//如果是猫 对话加在catTalk上(gameobject)
		if (isTalking) {
			// The current scene must be in the map's scene list. Once every line has been typed,
			// the talk closes and the battle starts.
			if (talkIndex >= talks[(int)UserModel.currentWorldMap -1][scenes[(int)UserModel.currentWorldMap - 1].IndexOf (MainController.SceneID)].Count) {//对话结束后进入游戏
				OnClose();
				return;
			}

			delayTime = delayTime + Time.deltaTime;
			// One character is added every 0.08 s. A 10-character line takes about 0.88 s, because
			// an eleventh tick moves on to the next line.
			if(delayTime < 0.08) return;
			delayTime = 0.0;

			GameObject talk;
			// Even line indexes belong to the boss and odd ones to the cat.
			if(talkIndex % 2 == 0) talk = bossTalk; else talk = catTalk;
			labelIndex++;
			string text = talks[(int)UserModel.currentWorldMap -1][scenes[(int)UserModel.currentWorldMap - 1].IndexOf (MainController.SceneID)][talkIndex];
			if(labelIndex > text.Length){
				talkIndex ++;
				labelIndex = 0;
				// After the boss's first line the typing stops and the cat's slide-in is enabled;
				// talking resumes only when tweenComplete sets isTalking again.
				if(talkIndex == 1){//猫进来
					isTalking = false;
					catUI.GetComponent<TweenPosition>().enabled = true;
				}else{
					// Later lines start after a pause: from -0.5 the counter needs 0.58 s to pass
					// 0.08.
					delayTime = -0.5;
				}
			}else{
				talk.GetComponent<UILabel>().text = text.Substring(0, labelIndex);
			}
		}
	}

	/// <summary>
	/// The optional parameter lets this method serve as the close button's click handler and also
	/// be called directly from Update.
	/// </summary>
	void OnClose(GameObject button = null){
				isTalking = false;
				TweenPosition tp = bossUI.GetComponent<TweenPosition> ();
				tp.PlayReverse ();
				TweenPosition ctp = catUI.GetComponent<TweenPosition> ();
				// The callback is attached before the cat's reverse tween starts, so it fires once
				// the cat has slid out; BattleLoader may be absent, hence the null check.
				EventDelegate.Add (ctp.onFinished, delegate() {
						//开始战斗
					if(BattleLoader.instObj != null)
					   BattleLoader.instObj.startBegin();
						GameObject.DestroyObject (gameObject);
				});
				ctp.PlayReverse ();
	}

	/// <summary>
	/// Sets the flag that Update checks; this is the only place where talking starts or resumes.
	/// </summary>
	public void tweenComplete(){
		isTalking = true;
		//boss出现之后开始对话
	}

}
