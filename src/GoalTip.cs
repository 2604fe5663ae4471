/*
 * Shows a short level-goal popup that pauses the game while it is open. On enable it rebuilds one
 * sprite per entry of MainController.goalList, picked from the entry's type, and lays them out in
 * a centered row. For the time goal type it also shows MainController.oneStarScore in a label; for
 * boss and activity types it hides the sprite row. The popup closes itself after 2.5 seconds or
 * when the mask is clicked. Closing unfreezes the GameController instance and destroys the popup.
 */
using UnityEngine;

public class GoalTip : MonoBehaviour
{
    public GameObject mask;           //黑幕
    public GameObject objectGoal;           //元素结构
    public GameObject labelTime;
    public UIAtlas atlas;
    /// <summary>
    /// Freezes the game for as long as the popup lives and wires the background mask so a click
    /// closes it through OnClose.
    /// </summary>
    void Start()
    {
        GameController.instObj.Freeze();

        UIEventListener.Get(mask).onClick = OnClose;
    }

    /// <summary>
    /// Schedules the automatic close 2.5 seconds later, then fills the goal row at once so the
    /// popup shows the current goals.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(()=>
          {
              OnClose(null);
          }, 2.5f));
        updateMap();
    }

    public void updateMap()
    {
        //destroy
        int childCount = objectGoal.transform.childCount;
        // The child count is read once before the loop, and DestroyObject does not remove children
        // right away, so every old sprite is still reached by index.
        for (int i = 0; i < childCount; i++)
        {
            DestroyObject(objectGoal.transform.GetChild(i).gameObject);
        }
        objectGoal.SetActive(true);
        labelTime.SetActive(false);

        UISprite sprite;
        string roleSpriteName = string.Empty;

        // The row is made visible and the label hidden first, so each case only changes what
        // differs from that default.
        switch (MainController.goalType)
        {
            case GOALTYPE.G_TYPE_TIME:
                labelTime.SetActive(true);
                labelTime.GetComponent<UILabel>().text = MainController.oneStarScore.ToString();
                break;
            case GOALTYPE.G_TYPE_BOSS:
            case GOALTYPE.G_TYPE_ACTIVITY:
                objectGoal.SetActive(false);
                break;
            default:
                break;
        }

        for (int i = 0; i < MainController.goalList.Count; i++)
        {
            if (MainController.goalList[i].type == 61)
            {
                roleSpriteName = "role09";
            }
            else if (MainController.goalList[i].type == 13)
            {
                roleSpriteName = "role07";
            }
            else if (MainController.goalList[i].type == 11)
            {
                roleSpriteName = "role08";
            }
            else if (MainController.goalList[i].type == 16)
            {
                roleSpriteName = "role40";
            }
            else if (MainController.goalList[i].type == 52)
            {
                roleSpriteName = "role30";
            }
            else if (MainController.goalList[i].type == 1)
            {
                // The sprite name is the zero-padded role plus one: role 3 gives "role04", and
                // role 9 gives "role10" with no padding.
                roleSpriteName = "role" + (MainController.goalList[i].role < 9 ? "0" : "") + (MainController.goalList[i].role + 1);
            }
            else if (MainController.goalList[i].type == 14)
            {
                roleSpriteName = "role37";
            }
            else if (MainController.goalList[i].type == 62)
            {
                roleSpriteName = "role42";
            }

            sprite = NGUITools.AddSprite(objectGoal, atlas, roleSpriteName);
            sprite.depth = 10;
            sprite.transform.localScale = Vector3.one;
            // Goals sit 100 units apart along x, all at the same height inside the container.
            sprite.transform.localPosition = new Vector3(i * 100, 185, 0);
            sprite.MakePixelPerfect();
        }
        // Shifts the container to center the row: with 3 goals the sprites sit at 0, 100 and 200,
        // the container moves to -20, and the row's middle ends up at 80.
        objectGoal.transform.localPosition = new Vector3(-50 * (MainController.goalList.Count - 1) + 80, 35, 0);
    }

    /// <summary>
    /// The parameter lets this method serve as the mask's click handler; the timer calls it with
    /// null.
    /// </summary>
    public void OnClose(GameObject mask = null)
    {
        GameController.instObj.UnFreeze();

        DestroyObject(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
