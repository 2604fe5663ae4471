/*
 * Lower-layer cell built on ElementBase. It never moves, reports each cascade through
 * GameController.onBottomCascade and hides its object once dead. For HEATER2 roles, DoUpdate
 * toggles the heater effect depending on the upper element at the same cell.
 */
using UnityEngine;
using System;

public class ElementBottom : ElementBase
{
	public GameObject HeaterObject;

	TweenAlpha talpha;

	void Awake(){
		mWgt = GetComponent<UIWidget> ();

		mDead = false;

		// A random start delay of 0 to 0.5 s staggers the heater animations across cells.
		HeaterObject.GetComponent<UISpriteAnimation>().mDelay = UnityEngine.Random.Range(0f,0.5f);
		talpha =HeaterObject.GetComponent<TweenAlpha> ();
	}

	public void DoUpdate(){
		if (mTripletRole.type == Elements.HEATER2 && HeaterObject != null) {
			Element item = GameController.instObj.GetElement(mx,my);
			bool isHeater = false;
			if(item != null){
				// Only types at or below T_SPECIAL that are neither moving nor waiting for a move
				// stop count as heated.
				if(item.mTripletRole.type <= (int)TRIPLETTYPE.T_SPECIAL && !item.moving && !item.mCheckMoveStop){
					isHeater = true;
				}
			}

			if(isHeater){
				// The effect toggles only on a change, so each alpha tween plays once per
				// transition.
				if(!HeaterObject.activeSelf){
					HeaterObject.SetActive (true);
					talpha.PlayReverse();
				}
			}else{
				if(HeaterObject.activeSelf){
					HeaterObject.SetActive (false);
					talpha.PlayForward();
				}
			}
		}
	}

    public override void OnDisappear()
    {
        mToDelete = true;
    }

    public void OnRemove()
    {
		GameObject.DestroyObject (this.gameObject);
    }

    public override void OnCascade()
    {

        GameController.onBottomCascade.Call(mTripletRole.type, mx, my,
                mCascadeType, mCascadeParam);


        if (mDead)
        {
            this.gameObject.SetActive (false);
        }
    }

	public override void OnBreak ()
	{

		// Layer counts of 9999 or more play the battle-wide reach-goal animation instead of the
		// per-cell goal animation.
		if (mLayer >= 9999) {
			BattleUI.instObj.PlayReachGoalAnimation(0);
		} else {
			GameController.instObj.GoalAnimation(mx, my, mTripletRole);
		}
	}

	/// <summary>
	/// Move requests are discarded.
	/// </summary>
	public override void AddMove(CMoveInfo target)
	{

	}

    public void PlayU3DAnimation(string name)
    {
        animator.enabled = true;
        animator.Play(name, 0, 0.0f);
        animator.Update(0.0f);
    }
}
