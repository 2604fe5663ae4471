/*
 * Offers the starting item stored at slot 2 of MainController.mUsedItem before play resumes, at
 * half price when the daily sale for BUY_START_ITEM has not been used yet. Skipping resumes the
 * game through GameController.onGameReady. Buying takes the money if the user has enough, records
 * the sale as used, and sets the flags that mark the item as chosen. Buying then resumes the game
 * the same way and closes the panel.
 */
using UnityEngine;
using LitJson;
public class HelpUsePanel : MonoBehaviour
{
    /// <summary>
    /// Reset to false each time the panel starts; set to true only when the start button is
    /// clicked.
    /// </summary>
    public static bool isUseAddStep;
    public GameObject itemContainer;    		//装着的道具元素
    public GameObject num;						//装着的道具元素
    public GameObject btn_next;
    public GameObject btn_start;
    public GameObject salePanel;                //优惠标记 

    // Use this for initialization
    void Start()
    {
        isUseAddStep = false;

        // The sale badge appears only while today's sale is still unused, which is also the case
        // in which the price is halved.
        salePanel.SetActive(!UserModel.isEverydaySale(UserModel.BUY_START_ITEM));

        ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[2]);

        itemContainer.transform.Find("tool").GetComponent<UISprite>().spriteName = itemData.png;
        // Integer division rounds the sale price down, so a price of 15 shows as 7.
        num.transform.GetComponent<UILabel>().text = (!UserModel.isEverydaySale(UserModel.BUY_START_ITEM)) ? (itemData.price / 2) + "" : itemData.price + "";

        UIEventListener.Get(btn_next).onClick = OnNextClick;
        UIEventListener.Get(btn_start).onClick = OnStartClick;
    }

    private void OnNextClick(GameObject btn)
    {
        // Destroy takes effect after the current frame, so the resume code below still runs.
        Destroy(this.gameObject);
        if (GameController.instObj != null)
        {
            //重新计时
            GameController.instObj.isActive = true;
            GameController.onGameReady.Call();
        }
    }

    private void OnStartClick(GameObject btn)
    {
        ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[2]);
        int price = (!UserModel.isEverydaySale(UserModel.BUY_START_ITEM)) ? (itemData.price / 2) : itemData.price;
        // Money is reduced only when the price fits the current balance.
        if (price <= (int)UserModel.money)
        {
            SqliteManager.Instance.UpdateUserMoney((int)UserModel.money - price, 21);
        }

        if (!UserModel.isEverydaySale(UserModel.BUY_START_ITEM))
        {
            //三元组
            JSONNode node = JSONNode.Parse(UserModel.firstSale);
            if (node == null)
                node = JSONNode.Parse("{}");

            node.Add(UserModel.BUY_START_ITEM, "1");
            SqliteManager.Instance.UpdateUserEverydaySale(node.ToString());
        }

        isUseAddStep = true;
        // Slot 2 is the same slot whose item was priced above.
        StartBattleController.mSelectItem[2] = true;

        if (GameController.instObj != null)
        {
            //重新计时
            GameController.instObj.isActive = true;
            GameController.onGameReady.Call();
        }
        GameController.loseCnt = 0;
        GameController.lastSceneid = 0;
        Destroy(this.gameObject);

    }

    // Update is called once per frame
    void Update()
    {
    }
}
