/*
 * Runs a tabbed shop screen built on NGUI with four pages (tools, featured, diamond top-up and
 * coins) and defines the ShopItemData record the pages are built from. Start calls Init, which
 * reads the balances, fills any empty page grid from ShopItemDataManager and picks the opening
 * tab; tab toggles then go through tabChange and updatePanel, which reload shopItemData for the
 * selected page and rebuild its grid. Drags on the background or on any card are sent to the
 * horizontal page scroller or the vertical list, depending on the dominant axis, and isDrag holds
 * that choice until scrolling stops. Clicks on tool, featured and coin cards open the buy panel
 * with a quantity stepper. Clicks on top-up cards start a PayManager payment that OnPayResult
 * settles. The click handlers store indices into shopItemData, so the list must still hold the
 * same page's data when a handler fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Tab indices used for tabs, contents and ShopItemDataManager.GetData alike; updatePanel's
    /// switch maps 0 to 3 onto the four page builders in this order.
    /// </summary>
    public static int SHOP_TAB_NORMAL = 0;
    public static int SHOP_TAB_HOT = 1;
    public static int SHOP_TAB_RMB = 2;
    public static int SHOP_TAB_MONEY = 3;

    /// <summary>
    /// Cards per row on the tools page; initTool looks up children named item0 up to item2, so this
    /// must match the ShopProp prefab.
    /// </summary>
    private const int ITEM_NUM = 3;

    public GameObject pagePanel;
    public GameObject pageGrid;
    public GameObject scrollView;
    public GameObject rmbLabel;
    public GameObject moneyLabel;
    public GameObject liaoliBg;
    public GameObject shopBg;

    public GameObject buyPanel;
    public GameObject buyItemName;
    public GameObject buyItemShop;
    public GameObject buyItemIcon;
    public GameObject buyItemLimit;
    public GameObject buyOldPrice;
    public GameObject buyItemSale;
    public GameObject buyItemPrice;
    public GameObject buyItemSub;
    public GameObject buyItemAdd;
    public GameObject buyItemNum;
    public GameObject buyMask;

    private int nowRmb;
    private int nowMoney;
    /// <summary>
    /// True once a drag has been assigned to one scroller; while it is set, onDragSrollView stops
    /// picking a new direction.
    /// </summary>
    private bool isDrag;

    /// <summary>
    /// Position of the shown page in tabs and contents, or -1 after tabChange finds no toggle on.
    /// </summary>
    private int selectedIndex;
    public GameObject[] tabs;
    public GameObject[] contents;

    private int buyItemCount;
    private ShopItemData selectBuyItem;
    private List<int> types;

    private List<ShopItemData> shopItemData;
    private GameObject selectRmbItem;

    /// <summary>
    /// Static request flag; when it is set and the tools page is shown, delayUpdatePanel opens the
    /// buy panel for the item whose id is 5, then clears the flag.
    /// </summary>
    public static bool isBuyPbb = false;

    private void Start()
    {
        Init();

        // Clicks on the background or on the empty scroll area close an open buy panel.
        UIEventListener.Get(shopBg).onClick = delegate(GameObject button)
       {
           buyPanel.SetActive(false);
       };

        UIEventListener.Get(scrollView).onClick = delegate(GameObject button)
        {
            buyPanel.SetActive(false);
        };

        UIEventListener.Get(scrollView).onDrag = delegate(GameObject button, Vector2 delta)
        {
            onDragSrollView(delta);
        };

        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);

        // Momentum and stop callbacks on the page scroller keep the selected tab in step with the
        // page that the user has swiped to.
        pagePanel.GetComponent<UIScrollView>().onMomentumMove = moveScrollView;
        pagePanel.GetComponent<UIScrollView>().onStoppedMoving = stopScrollView;

        for (int i = 0; i < contents.Length; i++)
        {
            contents[i].GetComponent<UIScrollView>().onStoppedMoving = stopContentScrollView;
        }
    }

    /// <summary>
    /// Decides, on each drag delta, which scroller receives the drag, then presses that scroller so
    /// it takes over the gesture already under way.
    /// </summary>
    private void onDragSrollView(Vector2 delta)
    {
        UIScrollView _scrollView = scrollView.GetComponent<UIDragScrollView>().scrollView;
        // If the current target reports it should not move, or it is no longer being dragged, the
        // lock is released so that this delta can choose again.
        if (_scrollView != null && !_scrollView.getShouldMove())
        {

            isDrag = false;
        }

        if (isDrag && !_scrollView.isDragging)
        {
            isDrag = false;
        }

        if (!isDrag)
        {
            // The larger component wins, for example delta (12, -3) goes to the horizontal pager
            // and (2, 9) to the vertical list; a tie counts as vertical.
            if (Math.Abs(delta.x) > Math.Abs(delta.y))
            {
                changeScorllView("horizontal");
            }
            else
            {
                changeScorllView("vertical");
            }
        }

        // Pressing the newly assigned scroller starts its drag mid-gesture, because it never got
        // the original press.
        if (!scrollView.GetComponent<UIDragScrollView>().scrollView.isPress)
        {
            scrollView.GetComponent<UIDragScrollView>().scrollView.Press(true);
        }

    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
        // PAY_RESULT is only registered during a payment, so it is also removed here in case the
        // shop closes before a result arrives.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
    }

    private void playerChange(EventBase eb)
    {
        updateInfo();
        updatePanel();
    }

    /// <summary>
    /// Called while the pager coasts. If the selected page's sprite has left the visible panel, the
    /// first page whose sprite is visible becomes the selection and the panel is rebuilt.
    /// </summary>
    public void moveScrollView()
    {
        UISprite buttonSprite = pageGrid.transform.GetChild(selectedIndex).Find("Sprite").GetComponent<UISprite>();
        if (!pagePanel.GetComponent<UIPanel>().IsVisible(buttonSprite))
        {
            for (int i = 0; i < pageGrid.transform.childCount; i++)
            {
                buttonSprite = pageGrid.transform.GetChild(i).Find("Sprite").GetComponent<UISprite>();
                if (pagePanel.GetComponent<UIPanel>().IsVisible(buttonSprite))
                {
                    // The toggle is set true only for a tab that is active in the hierarchy, so
                    // hidden tabs are never checked.
                    if (tabs[i].activeInHierarchy)
                    {
                        tabs[i].GetComponent<UIToggle>().value = true;
                    }
                    else
                    {
                        tabs[i].GetComponent<UIToggle>().value = false;
                    }
                    selectedIndex = i;
                    updatePanel();
                    break;
                }
            }
        }
    }

    private void stopScrollView()
    {
        isDrag = false;
        moveScrollView();
    }

    private void stopContentScrollView()
    {
        isDrag = false;
    }

    /// <summary>
    /// Balances are cached before updateInfo runs, so the first counter animation runs from the
    /// value to itself rather than counting up from zero.
    /// </summary>
    private void Init()
    {
        nowRmb = (int)UserModel.rmb;
        nowMoney = (int)UserModel.money;
        updateInfo();
        initContent();

        OnAnchorMask();

        pageGrid.GetComponent<UIGrid>().Reposition();

        // AppParams.param picks the opening tab; -1 or an inactive tab falls back to types[0] - 1,
        // so types[0] holds a one-based tab number. For example, types [2, 3] opens tab 1.
        int index = (int)GetComponent<AppParams>().param;
        if (index != -1 && tabs[index].activeSelf)
            tabs[index].GetComponent<UIToggle>().value = true;
        else
            tabs[types[0] - 1].GetComponent<UIToggle>().value = true;
    }

    public void OnCloseBuy()
    {
        buyPanel.SetActive(false);
    }

    /// <summary>
    /// Animates both balance labels from the cached value to the current one. A rise waits one
    /// second before counting, while a drop or no change animates at once. The cache is only
    /// updated when the animation starts, so a second call within that second counts again from the
    /// old value.
    /// </summary>
    private void updateInfo()
    {
        if ((int)UserModel.rmb > nowRmb)
        {
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate ()
            {
                rmbLabel.GetComponent<LabelRun>().StartRun(nowRmb, (int)UserModel.rmb, 1f);
                nowRmb = (int)UserModel.rmb;

            }, 1f));
        }
        else
        {
            rmbLabel.GetComponent<LabelRun>().StartRun(nowRmb, (int)UserModel.rmb, 1f);
            nowRmb = (int)UserModel.rmb;
        }

        if ((int)UserModel.money > nowMoney)
        {
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate ()
            {
                moneyLabel.GetComponent<LabelRun>().StartRun(nowMoney, (int)UserModel.money, 1f);
                nowMoney = (int)UserModel.money;

            }, 1f));
        }
        else
        {
            moneyLabel.GetComponent<LabelRun>().StartRun(nowMoney, (int)UserModel.money, 1f);
            nowMoney = (int)UserModel.money;
        }
    }

    /// <summary>
    /// The last checked toggle among the first types.Count tabs wins. The rebuild is deferred to
    /// delayUpdatePanel.
    /// </summary>
    public void tabChange()
    {
        selectedIndex = -1;
        for (int i = 0; i < types.Count; i++)
        {
            if (tabs[i].GetComponent<UIToggle>().value)
            {
                selectedIndex = i;
                continue;
            }
        }
        if (selectedIndex != -1) StartCoroutine(delayUpdatePanel());
    }

    IEnumerator delayUpdatePanel()
    {
        // Waiting for the end of the frame lets the toggle group settle before the page is
        // rebuilt.
        yield return new WaitForEndOfFrame();
        updatePanel();

        if (selectedIndex == SHOP_TAB_NORMAL)
        {
            if (isBuyPbb)
            {
                isBuyPbb = false;

                // Every entry with id 5 gets shopItemClick in turn, so the panel ends up showing
                // the last such entry.
                for (int i = 0; i < shopItemData.Count; i++)
                {
                    if (shopItemData[i].id == 5)
                        shopItemClick(i);
                }

            }
        }
        else
        {
            buyPanel.SetActive(false);
        }

    }

    private void updatePanel()
    {
        // Each list is moved by the negative of its own local y so that every page shows its top
        // again after a tab switch.
        for (int i = 0; i < types.Count; i++)
        {
            Vector3 _position = contents[i].transform.localPosition;
            contents[i].GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -_position.y, 0));
        }

        // Replaces shopItemData with the selected page's items; card indices captured by later
        // clicks point into this list.
        shopItemData = ShopItemDataManager.GetData(selectedIndex);

        pageGrid.GetComponent<UICenterOnChild>().CenterOn(contents[selectedIndex].transform);

        switch (selectedIndex)
        {
            case 0:
                updateToolPanel();
                break;
            case 1:
                updateHotPanel();
                break;
            case 2:
                updateRmbPanel();
                break;
            case 3:
                updateMoneyPanel();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Cards of each page, kept so that changeScorllView can retarget their UIDragScrollView
    /// components; each builder clears and refills its own list.
    /// </summary>
    private List<GameObject> hotButtons = new List<GameObject>();
    private List<GameObject> toolButtons = new List<GameObject>();
    private List<GameObject> moneyButtons = new List<GameObject>();
    private List<GameObject> rmbButtons = new List<GameObject>();

    /// <summary>
    /// Points the background and every card on every page at one scroller, so that the rest of the
    /// gesture moves only that scroller. It also sets the lock flag.
    /// </summary>
    private void changeScorllView(string direction)
    {
        isDrag = true;

        UIScrollView buttonScrollView = null;

        if (direction == "horizontal")
        {
            buttonScrollView = pagePanel.GetComponent<UIScrollView>();
        }
        else if (direction == "vertical")
        {
            buttonScrollView = contents[selectedIndex].GetComponent<UIScrollView>();
        }

        scrollView.GetComponent<UIDragScrollView>().scrollView = buttonScrollView;

        for (int i = 0; i < hotButtons.Count; i++)
        {
            hotButtons[i].GetComponent<UIDragScrollView>().scrollView = buttonScrollView;
        }

        for (int i = 0; i < toolButtons.Count; i++)
        {
            toolButtons[i].GetComponent<UIDragScrollView>().scrollView = buttonScrollView;
        }

        for (int i = 0; i < moneyButtons.Count; i++)
        {
            moneyButtons[i].GetComponent<UIDragScrollView>().scrollView = buttonScrollView;
        }

        for (int i = 0; i < rmbButtons.Count; i++)
        {
            rmbButtons[i].GetComponent<UIDragScrollView>().scrollView = buttonScrollView;
        }

    }

    /// <summary>
    /// Builds only the pages whose grid has no children yet. Afterwards shopItemData holds the data
    /// of the last page it loaded, until updatePanel replaces it.
    /// </summary>
    private void initContent()
    {

        types = ShopItemDataManager.GetTypes();

        for (int i = 0; i < types.Count; i++)
        {
            if (contents[i].transform.Find("grid").childCount > 0)
            {
                continue;
            }

            shopItemData = ShopItemDataManager.GetData(i);

            switch (i)
            {
                case 0:
                    updateToolPanel();
                    break;
                case 1:
                    updateHotPanel();
                    break;
                case 2:
                    updateRmbPanel();
                    break;
                case 3:
                    updateMoneyPanel();
                    break;
                default:
                    break;
            }
        }
    }

    // hot
    private void updateHotPanel()
    {
        initHot();
    }

    /// <summary>
    /// Rebuilds the featured page and skips items whose stop time has passed. Each card captures
    /// its data index, so after a skipped item the card positions and data indices differ.
    /// </summary>
    private void initHot()
    {
        Transform grid = contents[SHOP_TAB_HOT].transform.Find("grid");

        int childCount = grid.childCount;
        // DestroyImmediate detaches the child at once, so index 0 is the next child on each pass;
        // deferred Destroy would return the same child every time.
        for (int i = 0; i < childCount; ++i)
        {
            DestroyImmediate(grid.GetChild(0).gameObject);
        }

        hotButtons.Clear();

        for (int i = 0; i < shopItemData.Count; i++)
        {
            DateTime resultDateTime;
            // An empty or unparseable stop time keeps the item; only a parsed time earlier than
            // now hides it.
            if (shopItemData[i].stopbuytime != string.Empty && DateTime.TryParse(shopItemData[i].stopbuytime, out resultDateTime))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[i].stopbuytime);
                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

            GameObject button = ResourceManager.inst.InstantiatePrefab("gui/ShopGift", grid);

            Texture icon = ResourceManager.inst.LoadTexture("Textures/" + shopItemData[i].icon);
            button.transform.Find("back").GetComponent<UITexture>().mainTexture = icon;

            hotButtons.Add(button);
            // A copy is taken because the for variable is shared by all iterations, and a lambda
            // capturing i would see its final value.
            int index = i;
            UIEventListener.Get(button).onClick = delegate (GameObject _button)
           {
               shopItemClick(index);
           };
            UIEventListener.Get(button).onDrag = delegate (GameObject _button, Vector2 delta)
            {
                onDragSrollView(delta);
            };
        }

        contents[ShopController.SHOP_TAB_HOT].transform.Find("grid").gameObject.GetComponent<UIGrid>().Reposition();
    }

    //工具
    private void updateToolPanel()
    {
        initTool();
    }

    /// <summary>
    /// Lays out tool items ITEM_NUM to a row, with m carrying the first item not yet placed from
    /// one row to the next.
    /// </summary>
    private void initTool()
    {
        Transform grid = contents[SHOP_TAB_NORMAL].transform.Find("grid");

        int childCount = grid.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            DestroyImmediate(grid.GetChild(0).gameObject);
        }

        int m = 0;
        toolButtons.Clear();

        // Rows are rounded up. For example, 7 items give ceil(7 / 3.0) = 3 rows.
        int showNum = (int)Math.Ceiling(shopItemData.Count / Convert.ToDouble(ITEM_NUM));
        for (int i = 0; i < showNum; i++)
        {
            GameObject button = ResourceManager.inst.InstantiatePrefab("gui/ShopProp", grid);

            // All slots are hidden first, so a short last row shows only the items it holds.
            for (int j = 0; j < ITEM_NUM; j++)
            {
                button.transform.Find("item" + j).gameObject.SetActive(false);
            }

            int index = 0;
            // The loop ends at the fourth slot lookup, because item3 does not exist, leaving m on
            // the item that was not placed. With 7 items, row 0 takes 0 to 2 and stops at m = 3,
            // row 1 takes 3 to 5, and row 2 takes 6.
            for (int j = m; j < shopItemData.Count; j++)
            {
                m = j;
                Transform item = button.transform.Find("item" + index);
                if (item == null)
                {
                    break;
                }

                ShopItemData data = shopItemData[j];

                item.gameObject.SetActive(true);

                item.Find("icon").GetComponent<UISprite>().spriteName = data.icon;

                item.Find("hight").GetComponent<UILabel>().text = data.price.ToString();

                item.Find("limit").gameObject.SetActive(data.stopbuycount != 0);

                // Shows the discount as tenths; a discount of 0.5 is shown as 5.
                item.Find("salenum").GetComponent<UILabel>().text = data.discount * 10 + string.Empty;

                // A pack of one shows no count; a pack of 5 shows x5.
                item.Find("count").GetComponent<UILabel>().text = data.num == 1 ? string.Empty : "x" + data.num;

                // The sale price is price times discount converted to an unsigned integer. For
                // example, 100 at 0.5 gives 50.
                item.Find("cheap").GetComponent<UILabel>().text = (Convert.ToUInt32((data.price * data.discount))) + string.Empty;

                // At full price the struck-out old price and sale badge are hidden, and the price
                // is shifted to fill the gap.
                if (data.discount == 1)
                {
                    item.Find("line").gameObject.SetActive(false);
                    item.Find("hight").gameObject.SetActive(false);
                    item.Find("sale").gameObject.SetActive(false);
                    item.Find("salenum").gameObject.SetActive(false);
                    item.Find("berg").localPosition = new Vector3(-40, -90, 0);
                    item.Find("cheap").localPosition = new Vector3(10, -91, 0);
                }
                else
                {
                    item.Find("line").gameObject.SetActive(true);
                    item.Find("hight").gameObject.SetActive(true);
                    item.Find("sale").gameObject.SetActive(true);
                    item.Find("salenum").gameObject.SetActive(true);
                    item.Find("berg").localPosition = new Vector3(-65, -90, 0);
                    item.Find("cheap").localPosition = new Vector3(32, -91, 0);
                }

                toolButtons.Add(item.gameObject);

                int itemIndex = j;
                UIEventListener.Get(item.gameObject).onClick = delegate (GameObject _button)
                {
                    shopItemClick(itemIndex);
                };
                UIEventListener.Get(item.gameObject).onDrag = delegate (GameObject _button, Vector2 delta)
                {
                    onDragSrollView(delta);
                };
                index++;
            }
        }

        contents[ShopController.SHOP_TAB_NORMAL].transform.Find("grid").gameObject.GetComponent<UIGrid>().Reposition();
    }

    // 充值
    private void updateRmbPanel()
    {
        initRmb();
    }

    /// <summary>
    /// Rebuilds the top-up page. Each card's buy button keeps both its data index and its card
    /// root, because OnPayResult may remove the card.
    /// </summary>
    private void initRmb()
    {
        Transform grid = contents[SHOP_TAB_RMB].transform.Find("grid");

        int childCount = grid.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            DestroyImmediate(grid.GetChild(0).gameObject);
        }

        rmbButtons.Clear();

        for (int i = 0; i < shopItemData.Count; i++)
        {
            DateTime resultDateTime;
            if (shopItemData[i].stopbuytime != string.Empty && DateTime.TryParse(shopItemData[i].stopbuytime, out resultDateTime))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[i].stopbuytime);

                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

            string payID = string.Empty;
            // Only the first three data positions are linked to a first-purchase pay product; any
            // later card gets an empty payID.
            if (i == 0) payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST);
            else if (i == 1) payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO_FIRST);
            else if (i == 2) payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE_FIRST);
            GameObject rmb = ResourceManager.inst.InstantiatePrefab("gui/ShopRmb", grid);

            // The fanbei marker is shown while isForeverRmbPay is false for that card's
            // first-purchase product.
            rmb.transform.Find("gameobject").Find("fanbei").gameObject.SetActive(!UserModel.isForeverRmbPay(payID));
            rmb.transform.Find("gameobject").Find("icon").GetComponent<UISprite>().spriteName = shopItemData[i].icon;
            rmb.transform.Find("gameobject").Find("money").GetComponent<UILabel>().text = shopItemData[i].num + string.Empty;
            rmb.transform.Find("gameobject").Find("extrapanel").gameObject.SetActive(shopItemData[i].extra != 0);
            // Bonuses of at least 10000 are shown in units of 10000 with 万, using integer
            // division. For example, 25000 shows as 2万 and 800 stays 800.
            string extraCount = shopItemData[i].extra >= 10000 ? (shopItemData[i].extra / 10000) + "万" : shopItemData[i].extra + string.Empty;
            rmb.transform.Find("gameobject").Find("extrapanel").Find("extra").GetComponent<UILabel>().text = extraCount;
            GameObject button = rmb.transform.Find("gameobject").Find("buy").gameObject;
            button.transform.Find("berg").GetComponent<UILabel>().text = shopItemData[i].price + string.Empty;
            rmbButtons.Add(button);
            int index = i;
            UIEventListener.Get(button).onClick = delegate (GameObject _button)
           {
               selectRmbItem = rmb;
               PayRmbClick(index);
           };
            UIEventListener.Get(button).onDrag = delegate (GameObject _button, Vector2 delta)
            {
                onDragSrollView(delta);
            };
        }

        contents[ShopController.SHOP_TAB_RMB].transform.Find("grid").gameObject.GetComponent<UIGrid>().Reposition();
    }
    /// <summary>
    /// 充值点击事件，根据index判断玩家购买哪种额度
    /// </summary>
    /// <param name="index"></param>
    private void PayRmbClick(int index)
    {
        if (index < shopItemData.Count)
        {
            EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);

            selectBuyItem = shopItemData[index];

            string payID = string.Empty;
            if (index == 0)
            {
                payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST);

                if (UserModel.isForeverRmbPay(payID))
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_ONE, string.Empty);
                }
                else
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_ONE_FIRST, string.Empty);
                }
            }
            else if (index == 1)
            {
                payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO_FIRST);

                if (UserModel.isForeverRmbPay(payID))
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_TWO, string.Empty);
                }
                else
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_TWO_FIRST, string.Empty);
                }
            }
            else if (index == 2)
            {
                payID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE_FIRST);

                if (UserModel.isForeverRmbPay(payID))
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_THREE, string.Empty);
                }
                else
                {
                    PayManager.inst.pay(PayManager.PAY_DIAMOND_THREE_FIRST, string.Empty);
                }
            }
        }
    }
    /// <summary>
    /// 支付过程中的反馈
    /// </summary>
    /// <param name="e"></param>
    void OnPayResult(EventBase e)
    {
        // The listener removes itself first, so each payment gets exactly one handled result.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);

        PayResult result = (PayResult)e.eventValue;

        //如果购买成功之后
        if (result.type == PayResult.PAY_SUCCESS)
        {
            // 统计玩家购买钻石
            UM.Event("shop_buyrmb", PayTable.inst.lookupDes(result.id));
            // Default diamond grant for the paid product, which is replaced below on a first
            // purchase.
            int changeRmbCount = PayTable.inst.lookupCount(result.id);    // 改变玩家钻石数量

            //以下为向玩家记录表中添加该 ID 内容
            if (!UserModel.isForeverRmbPay(result.id))
            {
                // A missing record string is replaced with an empty JSON object before the product
                // id is added, so the id is stored as bought and later purchases take the regular
                // branch.
                JSONNode rmbPayData = JSONNode.Parse(UserModel.rmbPay);
                if (rmbPayData == null)
                {
                    rmbPayData = JSONNode.Parse("{}");
                }

                rmbPayData.Add(result.id, "1");

                SqliteManager.Instance.UpdateRmbPayInfo(rmbPayData.ToString());

                // A first purchase grants twice the card's amount plus its bonus. For example, num
                // 60 and extra 6 give 126.
                changeRmbCount = selectBuyItem.num * 2 + selectBuyItem.extra;
            }

            /********************** 以下为将获得钻石信息记录到日志**********************/
            UserInfoLog userInfoLog = new UserInfoLog();
            userInfoLog.type = (int)PropData.TYPE.RMB;                               // 获得钻石类型
            userInfoLog.useType = (int)UserInfoLog.UserInfoType.RMB_USETYPE_ADD;    // 使用类型，0消耗，1获得，2充值
            // The log's count comes from the product price, not from the diamonds granted.
            userInfoLog.count = PayTable.inst.lookupPrice(result.id);  // 数量
            userInfoLog.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));           // 时间
            userInfoLog.source = (int)UserInfoLog.SourceType.SHOPPAY;    // 来源
            userInfoLog.sourceID = result.id; // 来源ID（SourceType.PAY:id SourceType.LEVEL:关卡ID SourceType.DRAWCARD:暂缺）
            SqliteManager.Instance.InsertUserInfoLogData(userInfoLog);
            /********************** 以上为向日志中记录获得钻石信息**********************/

            // 记录完日志信息后，将所添加的钻石数量添加给玩家
            SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + changeRmbCount, (int)PropData.TYPE.DIAMOND, result.id);

            // A card limited to one purchase is removed and the page is rebuilt from shopItemData.
            if (selectBuyItem.stopbuycount == 1)
            {
                Destroy(selectRmbItem);
                initRmb();
            }
        }

    }

    // 金钱
    private void updateMoneyPanel()
    {
        initMoney();
    }

    /// <summary>
    /// Rebuilds the coin page in the same way as the featured page, with the same stop-time filter
    /// and bonus formatting. Clicks open the quantity panel instead of a payment.
    /// </summary>
    private void initMoney()
    {
        Transform grid = contents[SHOP_TAB_MONEY].transform.Find("grid");

        int childCount = grid.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            DestroyImmediate(grid.GetChild(0).gameObject);
        }

        moneyButtons.Clear();

        for (int i = 0; i < shopItemData.Count; i++)
        {
            DateTime resultDateTime;
            if (shopItemData[i].stopbuytime != string.Empty && DateTime.TryParse(shopItemData[i].stopbuytime, out resultDateTime))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[i].stopbuytime);
                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

            GameObject money = ResourceManager.inst.InstantiatePrefab("gui/ShopMoney", grid);

            money.transform.Find("gameobject").Find("icon").GetComponent<UISprite>().spriteName = shopItemData[i].icon;
            money.transform.Find("gameobject").Find("money").GetComponent<UILabel>().text = shopItemData[i].num + string.Empty;
            money.transform.Find("gameobject").Find("extrapanel").gameObject.SetActive(shopItemData[i].extra != 0);
            string extraCount = shopItemData[i].extra >= 10000 ? (shopItemData[i].extra / 10000) + "万" : shopItemData[i].extra + string.Empty;
            money.transform.Find("gameobject").Find("extrapanel").Find("extra").GetComponent<UILabel>().text = extraCount;

            int index = i;
            GameObject button = money.transform.Find("gameobject").Find("buy").gameObject;
            moneyButtons.Add(button);
            button.transform.Find("berg").GetComponent<UILabel>().text = shopItemData[i].price + string.Empty;
            UIEventListener.Get(button).onClick = delegate (GameObject _button)
           {
               shopItemClick(index);
           };
            UIEventListener.Get(button).onDrag = delegate (GameObject _button, Vector2 delta)
            {
                onDragSrollView(delta);
            };
        }

        contents[ShopController.SHOP_TAB_MONEY].transform.Find("grid").gameObject.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Opens the buy panel for one item. Setting the count to 0 and stepping up once leaves it at 1
    /// and refreshes the buttons, total and name through onChangBuy.
    /// </summary>
    private void shopItemClick(int index)
    {
        if (index < shopItemData.Count)
        {
            selectBuyItem = shopItemData[index];
            //选择 Item 的时候将购买量置为 0
            buyItemCount = 0;

            onChangBuy(1);

            buyPanel.SetActive(true);
            // Re-enabling and rewinding the tween replays the open animation each time, even when
            // the panel is already visible.
            buyPanel.GetComponent<UITweener>().enabled = true;
            buyPanel.GetComponent<UITweener>().ResetToBeginning();
            buyPanel.GetComponent<UITweener>().PlayForward();

            // The tools page shows the small icon sprite; the other pages show the large png
            // sprite.
            if (selectedIndex == SHOP_TAB_NORMAL)
            {
                buyItemShop.SetActive(false);
                buyItemIcon.SetActive(true);
                buyItemIcon.GetComponent<UISprite>().spriteName = selectBuyItem.icon;
            }
            else
            {
                buyItemIcon.SetActive(false);
                buyItemShop.SetActive(true);
                buyItemShop.GetComponent<UISprite>().spriteName = selectBuyItem.png;
            }

            int count = 0;
            ShopLog shopLog = ShopLogManager.GetShopLogByID(selectBuyItem.id);
            if (shopLog != null)
            {
                count = shopLog.count;
            }

            // Shows how many remain under the limit. For example, limit 3 with 1 already logged
            // shows 限购 2个, and a limit of 0 shows nothing.
            buyItemLimit.GetComponent<UILabel>().text = selectBuyItem.stopbuycount == 0 ? string.Empty : "限购 " + (selectBuyItem.stopbuycount - count) + "个";

            buyItemSale.GetComponent<UILabel>().text = selectBuyItem.price + string.Empty;
            // The old price row appears only for discounted items.
            buyOldPrice.SetActive(selectBuyItem.discount != 1);
        }
    }

    public void OnAnchorMask()
    {
        // Keeps the buy panel's mask as wide as the shop background.
        buyMask.GetComponent<UISprite>().width = shopBg.GetComponent<UITexture>().width;
    }

    public void OnClickAddRmb()
    {
        // The tab is switched only if it is active; tabChange is then called directly rather than
        // relying on the toggle callback.
        if (tabs[SHOP_TAB_RMB].activeSelf)
        {
            tabs[SHOP_TAB_RMB].GetComponent<UIToggle>().value = true;
            tabChange();
        }
    }

    public void OnClickAddMoney()
    {
        if (tabs[SHOP_TAB_MONEY].activeSelf)
        {
            tabs[SHOP_TAB_MONEY].GetComponent<UIToggle>().value = true;
            tabChange();
        }
    }

    public void OnBuyItemClick()
    {
        // 购买道具统计
        ShopItemData shopItemData = ShopItemDataManager.GetShopItemData(selectBuyItem.id);
        // If the id no longer resolves, nothing is bought and the panel stays open.
        if (shopItemData == null)
        {
            return;
        }

        // The analytics event is sent only when BuyItem reports success, but the panel closes in
        // either case.
        if (ItemManager.BuyItem(this.transform, selectBuyItem.id, buyItemCount))
        {
            UM.Event("shop_buyitem", shopItemData.name);
        }

        buyPanel.SetActive(false);
    }

    public void OnSubClick()
    {
        onChangBuy(0);
    }

    public void OnAddClick()
    {
        onChangBuy(1);
    }

    /// <summary>
    /// Type 0 steps down and any other value steps up. The count is then kept at 1 or more, and at
    /// most stopbuycount when a limit is set.
    /// </summary>
    private void onChangBuy(int type)
    {
        if (type == 0)
        {
            buyItemCount--;
        }
        else
        {
            buyItemCount++;
        }

        if (buyItemCount < 1)
        {
            buyItemCount = 1;
        }

        if (selectBuyItem.stopbuycount > 0 && buyItemCount > selectBuyItem.stopbuycount)
        {
            buyItemCount = selectBuyItem.stopbuycount;
        }

        int count = 0;
        ShopLog shopLog = ShopLogManager.GetShopLogByID(selectBuyItem.id);
        if (shopLog != null)
        {
            count = shopLog.count;
        }

        //根据项目的数量启动或者禁用按钮
        buyItemSub.GetComponent<UIButton>().isEnabled = buyItemCount > 1;
        // With a limit, adding stays enabled only below the remaining allowance. For example,
        // limit 5 with 2 logged disables it once the count reaches 3.
        buyItemAdd.GetComponent<UIButton>().isEnabled = selectBuyItem.stopbuycount == 0 ? true : buyItemCount < selectBuyItem.stopbuycount - count;

        //根据数量更改购买数量，价格信息
        buyItemNum.GetComponent<UILabel>().text = buyItemCount + string.Empty;
        // The total is not rounded. For example, price 100, discount 0.5 and count 3 show 150.
        buyItemPrice.GetComponent<UILabel>().text = (selectBuyItem.price * selectBuyItem.discount * buyItemCount) + string.Empty;
        // The coin page names the item times the count; other pages multiply by the pack size, so
        // pack 5 with count 3 shows x15.
        if (selectedIndex == SHOP_TAB_MONEY)
        {
            buyItemName.GetComponent<UILabel>().text = selectBuyItem.name + "x" + buyItemCount;
        }
        else
        {
            buyItemName.GetComponent<UILabel>().text = selectBuyItem.name + "x" + selectBuyItem.num * buyItemCount;
        }
    }

    public void OnClickClose()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        // Destroys the whole shop object, which also runs OnDestroy and drops its listeners.
        DestroyObject(gameObject);

        if (Application.loadedLevelName == "battle")
        {
            CacheGUI.inst.OpenLevel("close");
        }
    }

    void Update()
    {
    }
}

/// <summary>
/// Holds one shop entry as loaded by ShopItemDataManager, plus a per-entry map filled by
/// SetItemList in which the first value stored for a key is kept and later calls with the same key
/// are ignored.
/// </summary>
public class ShopItemData
{
    public int id;                          // 道具id
    public int type;                        // 道具类型
    public int itemID;                      // itemID
    public string name;                     // 道具名字
    public string icon;                     // 道具图片
    public string png;                      // 道具大图
    public string description;              // 道具描述
    public int num;                         // 道具数量
    public int payment;                     // 真实货币
    public int price;                       // 价格
    /// <summary>
    /// A factor on price; exactly 1 means full price and hides the sale markings.
    /// </summary>
    public float discount;                  // 折扣
    public int extra;                       // 额外赠送
    /// <summary>
    /// 0 means unlimited; 1 makes a top-up card disappear after a successful purchase.
    /// </summary>
    public int stopbuycount;                // 购买次数上限
    /// <summary>
    /// An empty or unparseable value never hides the item.
    /// </summary>
    public string stopbuytime;              // 停止购买时间

    public Dictionary<int, int> itemList = new Dictionary<int, int>();     // 商店列表

    /// <summary>
    /// Copies every argument into the matching field as given, with no checks.
    /// </summary>
    public ShopItemData(int _id, int _type, int _itemID, string _name, string _icon, string _png, string _description, int _num, int _payment, int _price,
        float _discount, int _extra, int _stopbuycount, string _stopbuytime)
    {
        this.id = _id;
        this.type = _type;
        this.itemID = _itemID;
        this.name = _name;
        this.icon = _icon;
        this.png = _png;
        this.description = _description;
        this.num = _num;
        this.payment = _payment;
        this.price = _price;
        this.discount = _discount;
        this.extra = _extra;
        this.stopbuycount = _stopbuycount;
        this.stopbuytime = _stopbuytime;
    }

    public void SetItemList(int type, int num)
    {
        if (!itemList.ContainsKey(type))
        {
            itemList.Add(type, num);
        }
    }
}
