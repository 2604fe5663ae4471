/*
 * Runs the settings panel. It shows the player's id, name and head, the sound and music toggles,
 * and either an add-friend or a more button depending on the platform. Name edits are checked when
 * the masks are tapped and are saved through SqliteManager only if they pass. Head changes go
 * through a picker panel whose slots are refilled each time it opens. A PLAYER_CHANGE listener
 * refreshes the head icon until OnDestroy removes it.
 */
using UnityEngine;

public class MainSetController : MonoBehaviour {

    public GameObject mask;
    public GameObject headIcon;
    public GameObject roleName;
    public GameObject roleID;
    public GameObject soundButton;
    public GameObject musicButton;
    public GameObject changeHead;
    public GameObject musicTip;

    public GameObject headPanel;
    public GameObject headMask;
    public GameObject nameMask;
    public GameObject[] selectHeads;

    public GameObject btn_add;
    public GameObject btn_more;

    void Start() {
        // The integrate platform shows btn_add and hides btn_more; every other platform gets the
        // reverse.
        if (PayTable.inst.platform == PayTable.PLATFORM_INTEGRATE)
        {
            btn_add.SetActive(true);
            btn_more.SetActive(false);
        }
        else
        {
            btn_add.SetActive(false);
            btn_more.SetActive(true);
        }

        musicTip.GetComponent<UITweener>().enabled = false;
        soundButton.GetComponent<UIToggle>().value = MusicManager.instObj.isOpenSound;
        musicButton.GetComponent<UIToggle>().value = MusicManager.instObj.isOpenMusic;
        roleID.GetComponent<UILabel>().text = UserModel.myId + "";

        roleName.GetComponent<UIInput>().value = UserModel.nickName;

        // Tapping mask or nameMask submits the name. Tapping the input shows nameMask, so leaving
        // the field by tapping elsewhere triggers the check.
        UIEventListener.Get(mask).onClick = OnInputSubmit;
        UIEventListener.Get(headMask).onClick = OnHeadMask;
        UIEventListener.Get(roleName).onClick = OnInputClick;
        UIEventListener.Get(nameMask).onClick = OnNameMask;
        // Slot 0 shows the current head; later slots take head01, head02 and so on, skipping the
        // current one. With head02 and four slots the result is head02, head01, then head03 (id 2
        // matches and is skipped), then head04.
        int id = 1;
        for (int i = 0; i < selectHeads.Length; i++)
        {
            if (i == 0)
            {
                selectHeads[i].GetComponent<UISprite>().spriteName = UserModel.head;
            }
            else
            {
                if ("head0" + id == UserModel.head)
                {
                    id += 1;
                }
                selectHeads[i].GetComponent<UISprite>().spriteName = "head0" + id ;
                id += 1;
            }
            
            // Each handler reads the sprite name at click time, so it stays correct after
            // OnChangeHead refills the slots. Picking the current head only closes the panel.
            UIEventListener.Get(selectHeads[i]).onClick = delegate(GameObject head)
            {
                headPanel.SetActive(false);
                string headName = head.GetComponent<UISprite>().spriteName;
                if (headName != UserModel.head)
                {
                    SqliteManager.Instance.UpdateUserHead(headName);
                }
            };            
        }
        headIcon.GetComponent<UISprite>().spriteName = UserModel.head;

        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);
    }

    void OnInputClick(GameObject input)
    {
        nameMask.SetActive(true);
    }

    void OnNameMask(GameObject mask)
    {
        OnInputSubmit(null);
    }

	// Update is called once per frame
	void Update () {
	}

    void onPlayerChange(EventBase e) {
        headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
    }

    void OnDestroy() {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);
    }

    public void OnHeadMask(GameObject mask)
    {
        if (headPanel.activeSelf)
        {
            headPanel.SetActive(false);
        }
    }

    public void OnInputSubmit(GameObject mask = null)
    {
        // An unchanged name skips every check and just hides nameMask.
        if (UserModel.nickName != roleName.GetComponent<UIInput>().value)
        {
            int noticeId = 0;
            string nickname = roleName.GetComponent<UIInput>().value;
            // The checks run in order and the first failure picks the notice: empty, contains a
            // space, dirty word, then any character outside 0x4e00 to 0x9fbb that is neither a
            // letter nor a digit. On failure the input is reselected and nameMask stays up.
            if (nickname == System.String.Empty)
            {
                noticeId = 14;
            }
            else if (nickname.IndexOf(" ") != -1)
            {
                noticeId = 16;
            }
            else if(XmlManager.GetDirtyWord(nickname))
            {
                noticeId = 18;
            }
            else
            {
                for (int i = 0; i < nickname.Length; i++)
                {
                    if (nickname[i] < 0x4e00 || nickname[i] > 0x9fbb)
                    {
                        if (!char.IsLetter(nickname[i]) && !char.IsNumber(nickname[i]))
                        {
                            noticeId = 17;
                            break;
                        }
                    }
                }
            }
            if (noticeId > 0)
            {
                PopManager.showNotice(noticeId);
                roleName.GetComponent<UIInput>().isSelected = true;
                return;
            }
            SqliteManager.Instance.UpdateUserName(roleName.GetComponent<UIInput>().value);
        }
        
        nameMask.SetActive(false);
    }

    public void OnAboutClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "about";
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
    }

    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Destroys the whole panel object, which runs OnDestroy and drops the PLAYER_CHANGE
        // listener.
        DestroyObject(gameObject);
    }

    public void OnAddFriendClick()
    {
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "Friend";
        eb.param = 1;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
        // The Friend panel is opened before this panel closes itself.
        OnCloseClick();
    }

    public void OnMoreClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Calls the Java method more on the current Unity activity through AndroidJavaClass, so
        // this only works in an Android build.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("more");
    }

    public void OnChangeHead()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        headPanel.SetActive(true);
        // Uses the same slot filling as Start, redone because the head may have changed since
        // then.
        int id = 1;
        for (int i = 0; i < selectHeads.Length; i++)
        {
            if (i == 0)
            {
                selectHeads[i].GetComponent<UISprite>().spriteName = UserModel.head;
            }
            else
            {
                if ("head0" + id == UserModel.head)
                {
                    id += 1;
                }
                selectHeads[i].GetComponent<UISprite>().spriteName = "head0" + id;
                id += 1;
            }
        }
    }

    public void OnSoundClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Copies the toggle's value into MusicManager, then shows one of two notices depending on
        // whether sound is now on or off.
        MusicManager.instObj.isOpenSound = soundButton.GetComponent<UIToggle>().value;
        if (soundButton.GetComponent<UIToggle>().value)
        {
            PopManager.showNotice(25);
        }
        else
        {
            PopManager.showNotice(26);
        }
    }

    public void OnMusicClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Works the same way as OnSoundClick, for music.
        MusicManager.instObj.isOpenMusic = musicButton.GetComponent<UIToggle>().value;
        if (musicButton.GetComponent<UIToggle>().value)
        {
            PopManager.showNotice(23);
        }
        else
        {
            PopManager.showNotice(24);
        }
    }

}
