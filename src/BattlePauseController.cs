/*
 * Runs the in-battle pause panel. On Start it registers itself as the static instance and freezes
 * the game. It also disables replay for activity goals and copies MusicManager's sound and music
 * flags into the two toggles. OnDestroy clears the instance and unfreezes, so Freeze and UnFreeze
 * stay paired with the panel's lifetime. Replay and quit both report analytics through UM before
 * leaving: replay reopens the level and destroys the panel, while quit loads the "main" level
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePauseController:MonoBehaviour
{
	public static BattlePauseController instObj;
	public GameObject replayButton;
	public GameObject soundButton;
	public GameObject musicButton;
	public GameObject musicTip;
	void Start ()
	{
		instObj = this;
		// The replay button is disabled only for the activity goal type and enabled for every
		// other type.
		if(MainController.goalType==GOALTYPE.G_TYPE_ACTIVITY){
			replayButton.GetComponent<UIButton>().isEnabled=false;
		}else{
			replayButton.GetComponent<UIButton>().isEnabled=true;
		}

		// This freeze is undone only in OnDestroy, so the game stays frozen for as long as this
		// panel object exists.
		GameController.instObj.Freeze();

		musicTip.GetComponent<UITweener>().enabled=false;

		soundButton.GetComponent<UIToggle>().value=MusicManager.instObj.isOpenSound;
		musicButton.GetComponent<UIToggle>().value=MusicManager.instObj.isOpenMusic;
	}
	void Update ()
	{
		
	}
	void OnDestroy ()
	{
		instObj=null;
		// This also runs when OnReplayClick ends with OnCloseClick, because that call destroys the
		// panel too.
		GameController.instObj.UnFreeze();
	}
	public void OnCloseClick(){
		MusicManager.instObj.PlaySound("sound/button",true);
		GameObject.DestroyObject(this.gameObject);
	}

	public void OnReplayClick(){
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_RESTART,null);
		UM.RestartLevel();
		UM.Event("level_restart", GameController.GetCurLevel());
		UM.Event("battle", "restart");
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("result", "restart");
		// The dictionary is passed by ref so GetBattleAttributes can add battle fields next to
		// "result" before the per-level event is sent.
		GameController.instObj.GetBattleAttributes(ref attributes);
		UM.Event(GameController.GetCurLevel(), attributes);

		MusicManager.instObj.PlaySound("sound/button",true);
		
		CacheGUI.inst.OpenLevel(null);
		// Closing comes last: destroying the panel triggers OnDestroy, which clears the instance
		// and unfreezes after the level has been reopened.
		OnCloseClick();

	}

	public void OnQuitClick(){
		UM.QuitLevel();
		UM.Event("level_quit", GameController.GetCurLevel());
		UM.Event("battle", "quit");
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("result", "quit");
		GameController.instObj.GetBattleAttributes(ref attributes);
		UM.Event(GameController.GetCurLevel(), attributes);
		MusicManager.instObj.PlaySound("sound/button",true);
		ResourceManager.inst.LoadLevel("main");
	}

	public void OnSoundClick(){
		MusicManager.instObj.PlaySound("sound/button",true);
		// The flag takes the toggle's current value, and the same value decides which of the two
		// notices is shown.
		MusicManager.instObj.isOpenSound=soundButton.GetComponent<UIToggle>().value;
		if(soundButton.GetComponent<UIToggle>().value){
			PopManager.showPopNotice(gameObject.transform.parent,ErrorManager.getErrorNotice.ERROR_25);
		}else{
			PopManager.showPopNotice(gameObject.transform.parent,ErrorManager.getErrorNotice.ERROR_26);
		}
	}

	public void OnMusicClick(){
		MusicManager.instObj.PlaySound("sound/button",true);
		MusicManager.instObj.isOpenMusic=musicButton.GetComponent<UIToggle>().value;

		if(musicButton.GetComponent<UIToggle>().value){
			PopManager.showPopNotice(gameObject.transform.parent,ErrorManager.getErrorNotice.ERROR_23);
		}else{
			PopManager.showPopNotice(gameObject.transform.parent,ErrorManager.getErrorNotice.ERROR_24);
		}

	}
}
