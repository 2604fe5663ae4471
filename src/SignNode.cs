/*
 * Draws one of the sign calendar's day nodes in a given state, using that day's rewards from
 * SignConfig.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignNode : MonoBehaviour
{
    public GameObject btn_signed;
    public GameObject btn_bg;
    public GameObject btn_item;
    public GameObject lab_count;

    void Start()
    {

    }

    void Awake()
    {

    }

    public void SetSignStatus(int index, int status)
    {
        // Nodes are numbered from 0 but reward days from 1, so node 0 reads day 1.
        List<RewardData> list = SignConfig.getData(index + 1);
        if (status == (int)SignStatus.None)
        {
            btn_bg.SetActive(false);
            btn_signed.SetActive(false);
            // Plain states show the first reward's count and icon, so the day's list needs at
            // least one entry.
            lab_count.GetComponent<UILabel>().text = list[0].num + string.Empty;

            btn_item.GetComponent<UISprite>().spriteName = ItemDataManager.getData(list[0].type).png;

            // The nosigned sprite is set only in the unsigned states; signed states leave it as it
            // was.
            transform.Find("nosigned").GetComponent<UISprite>().spriteName = "point03";
        }
        else if (status == (int)SignStatus.Signed)
        {
            btn_bg.SetActive(true);
            btn_signed.SetActive(true);
            lab_count.GetComponent<UILabel>().text = list[0].num + string.Empty;

            btn_item.GetComponent<UISprite>().spriteName = ItemDataManager.getData(list[0].type).png;
        }
        else if (status == (int)SignStatus.Special)
        {
            btn_bg.SetActive(false);
            btn_signed.SetActive(false);
            lab_count.GetComponent<UILabel>().text = string.Empty;

            // Node 27 uses the item box sprite; every other special node uses the money box.
            if (index == 27)
            {
                btn_item.GetComponent<UISprite>().spriteName = "itembox";
            }
            else
            {
                btn_item.GetComponent<UISprite>().spriteName = "moneybox";
            }

            transform.Find("nosigned").GetComponent<UISprite>().spriteName = "point04";
        }
        else if (status == (int)SignStatus.SpecialSigned)
        {
            btn_bg.SetActive(true);
            btn_signed.SetActive(true);
            lab_count.GetComponent<UILabel>().text = string.Empty;

            if (index == 27)
            {
                btn_item.GetComponent<UISprite>().spriteName = "itembox2";
            }
            else
            {
                btn_item.GetComponent<UISprite>().spriteName = "moneybox2";
            }
        }

        // Resizes the item sprite to the native size of the sprite just chosen; a status matching
        // no branch changes only this.
        btn_item.GetComponent<UISprite>().MakePixelPerfect();
    }

	void Update () 
    {
	
	}
}
