/*
 * Runs the battle-lost panel. On start it plays the lose sound and sets the title by goal type,
 * with a separate message when an order, step or boss goal is of type 61. Closing loads the main
 * level. Restarting destroys the panel and opens "close" through CacheGUI. A BATTLE_RESTART event
 * also destroys the panel.
 */
using UnityEngine;

public class BattleLose : MonoBehaviour
{
    private const int TYPE_ICE = 61;

    public GameObject txt_title;

    public GameObject battLose;

    void Start()
    {
        MusicManager.instObj.PlaySound("sound/battleLose", true);
        GOALTYPE type = MainController.goalType;
        // Goal types not listed here, such as activity, keep the prefab's title.
        if (type == GOALTYPE.G_TYPE_ORDERS || type == GOALTYPE.G_TYPE_STEP || type == GOALTYPE.G_TYPE_BOSS)
        {
            bool haveIce = false;
            for (int i = 0; i < MainController.goalList.Count; i++)
            {
                if (MainController.goalList[i].type == TYPE_ICE)
                {
                    haveIce = true;
                    break;
                }
            }
            if (haveIce)
            {
                txt_title.GetComponent<UILabel>().text = "还有冰块没有消除啊！";
            }
            else
            {
                txt_title.GetComponent<UILabel>().text = "还有目标没有消除啊！";
            }
        }
        else if (type == GOALTYPE.G_TYPE_CONVEY)
        {
            txt_title.GetComponent<UILabel>().text = "您获得的冰棍数量不够啊！";
        }
        else if (type == GOALTYPE.G_TYPE_TIME)
        {
            txt_title.GetComponent<UILabel>().text = "您获得的分数不够啊";
        }
        EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);
    }

    void OnDestroy()
    {
        // Removes the listener added in Start so the dispatcher does not call a destroyed panel.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_RESTART, OnClosePanel);
    }

    void Update()
    {

    }

    public void OnCloseClick()
    {
        ResourceManager.inst.LoadLevel("main");
    }
    public void RestartGame()
    {
        DestroyObject(battLose);
        CacheGUI.inst.OpenLevel("close");
    }


    public void OnClosePanel(EventBase eb)
    {
        DestroyObject(battLose);
    }
}
