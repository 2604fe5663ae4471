/*
 * Runs the in-battle tutorial overlay from static state. showMapGuide resets the step and
 * subscribes to BATTLE_ON_ROUND; each later round calls CheckNextMapGuide, which moves one step
 * further or closes the overlay once the step count from MapGuideConfig is passed. Boss levels
 * take a similar round-driven path through SetBossSkillGuide and BossSkillGuide, while
 * ShowOtherGuideStep and SetBossActivityGuide open a single highlighted step. Opening a guide
 * rewires the "jump" button to a skip handler, and each close path sets GameController's
 * _holeGrids to null.
 */
using UnityEngine;

namespace Assets.Scripts.com.tortaren.app.guide
{
		public class GuideController :MonoBehaviour{

		/// <summary>
		/// Level id captured by SetBossSkillGuide; BossSkillGuide and OnSkipBossGuide read it
		/// later.
		/// </summary>
		private static int _sceneid=0;
		/// <summary>
		/// Scene of the running map guide. The value 9999 marks the activity guide and is never
		/// used as an index into skipArr.
		/// </summary>
		private static int currentSceneID=0;
		private static int _currentStep=0;
		public static int currentStep{
			get { return _currentStep; }
			set{_currentStep=value;}
		}
		private static UIEventListener.VoidDelegate ga;
		public static bool IsShowBossGuide = false;
		/// <summary>
		/// One flag per stage, set when the player skips. Once set, ShowOtherGuideStep returns
		/// early for that stage while the process runs.
		/// </summary>
		public static bool[] skipArr = new bool[(int)UserModel.MAX_STAGE_NUM];
		public static bool isSkillGuide =false;

		/// <summary>
		/// No step is shown here. The first BATTLE_ON_ROUND moves _currentStep from 0 to 1 and
		/// shows step 1.
		/// </summary>
		public static void showMapGuide(int sceneID){
			currentSceneID = sceneID;
			InitGuidView();
			EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_ON_ROUND,OnBattleRound);
		}

		/// <summary>
		/// Clears StagePanel, points jump at OnSkipGuideClick and resets the step to 0. Callers
		/// that need a different skip handler must reassign it after this call.
		/// </summary>
		private static void InitGuidView(){
			CacheGUI.inst.OpenGuid();
			Transform contentT = CacheGUI.inst.guidView.transform.Find ("StagePanel");
			UIEventListener.Get(GameObject.Find("jump").gameObject).onClick = OnSkipGuideClick;

			int size=contentT.childCount;
			// Destroy is deferred to frame end, so each child is taken by its own index.
			for(int i=0;i<size;i++){
				Object.Destroy(contentT.GetChild(i).gameObject);
			}
				_currentStep=0;
		}

		/// <summary>
		/// Sets the boss skill guide.
		/// 设置Boss关说明。
		/// </summary>
		  public static void SetBossSkillGuide()
		{
			_sceneid=GameController.SceneID;
			// Scenes 25 and 8 only set isSkillGuide. Every other scene subscribes OnBossRound, so
			// BossSkillGuide runs on each round until a skip or click removes it.
			if(_sceneid != 25 && _sceneid != 8)
			{
				EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
			}
			else if(_sceneid == 25 || _sceneid == 8)
			{
				isSkillGuide = true;
			}
			else
			{
				BossSkillGuide();
			}
		}

		/// Boss skill guide.
		/// Boss关说明
		public static void BossSkillGuide()
		{
			int SceneID=_sceneid;
		  
			Battle battle=BattleManager.GetBattleByLevel(SceneID);
			// A level with no Battle record counts as 0 stars, that is, not yet cleared.
			int star=battle==null?0:(int)battle.star;
			// A level that already has stars unsubscribes at once, so the guide does not appear
			// again on a replay.
			if(star>0)
			{
				EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
				return;
			}
			else if(star==0)
			{
				// An empty array is set while the boss guide is shown; the close handlers reset it
				// to null.
				GameController.instObj._holeGrids=new Vector2[0];
				CacheGUI.inst.OpenGuid();
                Transform content = CacheGUI.inst.guidView.transform.Find("StagePanel");
                Transform backPanel = CacheGUI.inst.guidView.transform.Find("BackPanel");

                UIPanel panelTemp = content.GetComponent<UIPanel>();
                UIEventListener.Get(GameObject.Find("jump").gameObject).onClick = OnSkipBossGuide;

                int size = content.childCount;
                for (int i = 0; i < size; i++)
                {
                    Object.Destroy(content.GetChild(0).gameObject);
                }
                // The prefab path is built from the level id: level 12 loads "gui/guide/stage12"
                // under StagePanel.
                GameObject asset = ResourceManager.inst.InstantiatePrefab("gui/guide/stage" + SceneID, content, null);

                if (SceneID == 8)
                {
                    backPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
                }

                asset.SetActive(true);
                // Copies the back panel's bg width onto the prefab's bg so the two backgrounds
                // line up.
                int bgWidth = backPanel.transform.Find("bg").GetComponent<UISprite>().width;
                asset.transform.Find("bg").GetComponent<UISprite>().width = bgWidth;
                
                // A click anywhere on StagePanel closes the guide, the same as the jump button.
                UIEventListener.Get(panelTemp.gameObject).onClick = delegate(GameObject button) { GameController.instObj._holeGrids = null;
                                                                                 CacheGUI.inst.CloseGuid();
                                                                                if (SceneID != 25 && _sceneid != 8) {
                                                                                    EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
                                                                                }
                                                                                };
        
			   }
		    }

		private static void OnSkipBossGuide(GameObject btn){
			GameController.instObj._holeGrids=null;
			CacheGUI.inst.CloseGuid();
			if(_sceneid != 25 && _sceneid != 8)
			{
				EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND, OnBossRound);
			}
		}

		private static void OnSkipBossActivityGuide(GameObject btn)
		{
			GameController.instObj._holeGrids = null;
			CacheGUI.inst.CloseGuid();
			IsShowBossGuide = false;
		}

		private static void OnSkipGuideClick(GameObject btn){
			EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND,OnBattleRound);
			CacheGUI.inst.CloseGuid();
			if(GameController.instObj!=null){
				GameController.instObj._holeGrids=null;
			}
			// The 9999 activity guide has no slot in skipArr, which is sized by stage count.
			if(currentSceneID!=9999){
				skipArr[currentSceneID]=true;
			}
			IsShowBossGuide = false;
		}
		
		public static void OnBossRound(EventBase e)
		{
			BossSkillGuide();
		}
		
		public static void OnBattleRound(EventBase e)
		{
			CheckNextMapGuide();
		}

		/// <summary>
		/// show活动的引导图效果
		/// </summary>
		/// <param name="x">该位置对应的元素将被白色框框住</param>
		/// <param name="y">该位置对应的元素将被白色框框住</param>
		public static void SetBossActivityGuide(int x, int y)
		{
			// z is set to 1; only x and y come from the board position.
			Vector3 _position = new Vector3(GameController.GetPos(x, y).x, GameController.GetPos(x, y).y, 1);
			if(IsShowBossGuide)
			{
				GameController.instObj._holeGrids = new Vector2[0];
				// ShowOtherGuideStep runs InitGuidView, which sets jump to OnSkipGuideClick. That
				// is why the handler is replaced only after this call.
				ShowOtherGuideStep(9999, 4, _position, 60, 60);
				Transform content = CacheGUI.inst.guidView.transform.Find("StagePanel");
				Transform backPanel = CacheGUI.inst.guidView.transform.Find("BackPanel");
				
				UIPanel panelTemp = content.GetComponent<UIPanel>();
				UIEventListener.Get(GameObject.Find("jump").gameObject).onClick = OnSkipBossActivityGuide;
				UIEventListener.Get(panelTemp.gameObject).onClick = delegate(GameObject button) 
				{ 
					GameController.instObj._holeGrids = null;
					CacheGUI.inst.CloseGuid();
				};
				// The flag is cleared here, so each time it is set only one guide is shown.
				IsShowBossGuide = false;
			}
		}
		
		public static void CheckNextMapGuide(){
			MapGuideData mapGuideData=MapGuideConfig.getData(currentSceneID);
			
				// With num 3, step 2 advances to 3 (2+1 ≤ 3). On the next round 3+1 > 3, so the
				// else branch unsubscribes and closes.
				if(mapGuideData!=null && _currentStep+1<=mapGuideData.num && BattleUI.showNextGuide){
					// In scene 5 the first round moves the step from 0 to 1 through the last
					// branch. The next round jumps from 1 to 4, skipping steps 2 and 3.
					if(MainController.SceneID==5&&_currentStep==1)
					{
							_currentStep+=3;
							ShowMapGuideStep(currentSceneID,_currentStep);
					}
					else if(currentSceneID==9999){
						// For the 9999 guide, the last step is shown only if the 9x9 board holds
						// an element whose mTripletRole.type is 5. Otherwise the overlay closes,
						// but the round listener stays registered.
						if(_currentStep+1==mapGuideData.num){
							//检测蓝球
							for(int i=0;i<9;i++){
								for(int j=0;j<9;j++){
									Element element = GameController.instObj.GetElement(i, j);
									if(element.mTripletRole.type==5){
										_currentStep++;
										ShowMapGuideStep(currentSceneID,_currentStep);
										return;
									}
								}
							}
								CacheGUI.inst.CloseGuid();
								GameController.instObj._holeGrids=null;
						}else{
							_currentStep++;
							ShowMapGuideStep(currentSceneID,_currentStep);
						}
					}
					else{
						_currentStep++;
						ShowMapGuideStep(currentSceneID,_currentStep);
					}
				}else{
					EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND,OnBattleRound);
					CacheGUI.inst.CloseGuid();
					GameController.instObj._holeGrids=null;
				}
			// This runs after ShowMapGuideStep has re-enabled the collider, so these scene/step
			// pairs end up with it disabled.
			Transform panelTemp = CacheGUI.inst.guidView.transform.Find ("StagePanel");
			if(MainController.SceneID == 5 && _currentStep == 1) 
			{
				panelTemp.transform.GetComponent<BoxCollider> ().enabled = false;
			}
			if(MainController.SceneID == 7 && _currentStep == 5) 
			{
				panelTemp.transform.GetComponent<BoxCollider> ().enabled = false;
			}
			if (MainController.SceneID == 18 && _currentStep == 2) 
			{
				panelTemp.transform.GetComponent<BoxCollider> ().enabled = false;
			}
		}
		
		public static void ShowMapGuideStep(int tmpSceneID, int tmpCurrentStep){
			CacheGUI.inst.OpenGuid();
			Transform panelTemp = CacheGUI.inst.guidView.transform.Find ("StagePanel");
			// The collider is re-enabled on every step, so only the step that CheckNextMapGuide
			// then disables stays off.
			panelTemp.transform.GetComponent<BoxCollider> ().enabled = true;
			CacheGUI.inst.guidView.GetComponent<MapGuideView>().ShowMapGuide(tmpSceneID,tmpCurrentStep);
		}

		/// <summary>
		/// Shows the other guide step.
		/// 显示其他提示
		/// </summary>
		public static void ShowOtherGuideStep(int sceneID, int step, Vector3 _position, int _width, int _height)
		{
			// The 9999 guide bypasses the skip flags.
			if(sceneID != 9999 && skipArr[sceneID])
			{
				return;
			}
			currentSceneID = sceneID;
			InitGuidView ();
			if (CacheGUI.inst.guidView != null) {
				CacheGUI.inst.guidView.GetComponent<MapGuideView> ().ShowOtherGuide (sceneID, step, _position, _width, _height);
			}
		}
		
		/// <summary>
		/// With false, the overlay closes but OnBattleRound stays subscribed, so the next round can
		/// reopen it at the following step.
		/// </summary>
		public static void HideGuide(bool removeRoundEvent=true){
			if(removeRoundEvent){
				EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND,OnBattleRound);
			}
			CacheGUI.inst.CloseGuid();
			if(GameController.instObj!=null){
				GameController.instObj._holeGrids=null;
			}
		}
		
	}
}
