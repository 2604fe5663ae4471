/*
 * Shows the medal panel. Start hides the tip, wires the close and background clicks, subscribes to
 * MEDAL_LIST and asks MedalModel for the list. When the list arrives, each item gets its level
 * from MedalModel and its click handler is attached. Clicking an item toggles a tip placed beside
 * it with the medal's name, level, description and progress. Clicking the background fades the tip
 * out. Update keeps every woodwen texture as wide as the background.
 */
using UnityEngine;


using Assets.Scripts.cmd;


public class Medal : MonoBehaviour
{
		public GameObject btn_close;
		public GameObject[] items;
		public GameObject tip;
		public GameObject tipsArrow;
		public GameObject bg_tips;
		public GameObject txt_name;
		public GameObject txt_level;
		public GameObject txt_des;
		public GameObject levelProgress;

		public GameObject background;
		public GameObject[] woodwens;

		void Start ()
		{
				// The tip's panel alpha doubles as its shown or hidden state, and onItemClick
				// reads it to decide whether to open or close.
				tip.GetComponent<UIPanel> ().alpha = 0f;
				UIEventListener.Get (btn_close).onClick = onCloseClick;
				UIEventListener.Get (this.gameObject).onClick = OnPanelClick;

				// The listener is attached before the request so that a list dispatched during
				// getMedalList is not missed.
				EventDispatcher.Instance ().addEventListener (ModuleEvent.MEDAL_LIST, OnMedalListReciever);
				MedalModel.getMedalList ();
		}

		void OnPanelClick (GameObject button)
		{
				TweenAlpha.Begin (tip, 0.3f, 0f);
		}

		private void OnMedalListReciever (EventBase e)
		{
				// The listener is one-shot: it is removed on the first reply, so later MEDAL_LIST
				// dispatches do not reset item levels.
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.MEDAL_LIST, OnMedalListReciever);
				for (int i = 0; i < items.Length; i++) {
						MedalItem item = items [i].GetComponent<MedalItem> ();
						// Array positions start at 0 while medal indices start at 1, so items[0]
						// shows medal 1.
						item.currentLevel = MedalModel.getMedalLevel (i + 1);
						UIEventListener.Get (items [i]).onClick = onItemClick;
				}
		}

		private void onItemClick (GameObject item)
		{
				// Only an alpha of exactly 1 counts as open. A tip caught mid-fade has some other
				// alpha, so it is repositioned and faded in again.
				if (tip.GetComponent<UIPanel> ().alpha == 1f) {
						TweenAlpha.Begin (tip, 0.3f, 0f);
				} else {
						// Items left of centre get the tip on their right with the arrow mirrored.
						// Other items get the tip on their left, shifted by the background width.
						if (item.transform.localPosition.x < 0f) {
								tipsArrow.transform.localPosition = new Vector3 (3f, -bg_tips.GetComponent<UISprite> ().height / 2, 0);
								tipsArrow.transform.localScale = new Vector3 (-1f, 1f, 1f);
								// For an item at x = -200, the tip's x is -200 + 115 - 28 = -113.
								// Its y is raised by half the background height, matching the
								// arrow placed at minus half the height.
								tip.transform.localPosition = new Vector3 (item.transform.localPosition.x + 115.0f - 28.0f, item.transform.localPosition.y + bg_tips.GetComponent<UISprite> ().height / 2, 0);
						} else {
								tipsArrow.transform.localPosition = new Vector3 (bg_tips.GetComponent<UISprite> ().width, -bg_tips.GetComponent<UISprite> ().height / 2, 0);
								tipsArrow.transform.localScale = new Vector3 (1f, 1f, 1f);
								tip.transform.localPosition = new Vector3 (item.transform.localPosition.x - bg_tips.GetComponent<UISprite> ().width, item.transform.localPosition.y + bg_tips.GetComponent<UISprite> ().height / 2, 0);
						}
			
						MedalItem mi = item.GetComponent<MedalItem> ();
						txt_name.GetComponent<UILabel> ().text = mi.info.name;
						// Level 0 means the medal is not active: a fixed message replaces the
						// description, the level text is cleared and the progress bar is hidden.
						if (mi.currentLevel > 0) {
								txt_des.GetComponent<UILabel> ().text = MedalConfig.getMedalDes (mi.index, mi.currentLevel);
								txt_level.GetComponent<UILabel> ().text = "Lv." + mi.currentLevel;
								levelProgress.GetComponent<ProgressBar> ().currentProgress = MedalModel.getMedalProgress (mi.index);
								levelProgress.SetActive (true);
						} else {
								txt_des.GetComponent<UILabel> ().text = "该神像暂未激活";
								txt_level.GetComponent<UILabel> ().text = string.Empty;
								levelProgress.SetActive (false);
						}
						// Starting at 0.5 makes the 0.3 second fade run from half opacity up to
						// full.
						tip.GetComponent<UIPanel> ().alpha = 0.5f;
						TweenAlpha.Begin (tip, 0.3f, 1f);
				}
		}

		void onCloseClick (GameObject button)
		{
				MusicManager.instObj.PlaySound ("sound/button", true);
				// The listener is removed again here in case the panel closes before the list
				// reply arrives.
				EventDispatcher.Instance ().removeEventListener (ModuleEvent.MEDAL_LIST, OnMedalListReciever);
				tip.GetComponent<UIPanel> ().alpha = 0f;
				GameObject.Destroy (this.gameObject);
		}

		void Update ()
		{
				// Widths are checked every frame but only written when they differ from the
				// background's.
				for (int i = 0; i < woodwens.Length; i++) {
						if (woodwens [i].GetComponent<UITexture> ().width != background.GetComponent<UITexture> ().width) {
								woodwens [i].GetComponent<UITexture> ().width = background.GetComponent<UITexture> ().width;
						}
				}
		}
}
