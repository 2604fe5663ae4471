/*
 * Movable upper-layer piece. Queued CMoveInfo steps in moveTargets define whether it is moving.
 * The first queued step increments GameController.CurrentlyMovingElements, and OnRemove decrements
 * it if steps are still pending. mx and my jump to each step's destination as soon as the step is
 * queued.
 */
using UnityEngine;
using System.Collections.Generic;




public class ElementTop : ElementBase 
{
	[HideInInspector]
	public List<CMoveInfo> moveTargets = new List<CMoveInfo> ();



	void Start(){
		mWgt = this.gameObject.GetComponent<UIWidget> ();

		root = transform.parent.transform;

		PlayAnimation ("def",12,false);
	}

	/// <summary>
	/// Keeps the remove effect on the piece's root position. Disables the animator once its state's
	/// normalized time reaches 1.
	/// </summary>
	public void DoUpdate(){

		//update break ani
		if(mbreakAni != null)
		{
			//follow up
			mbreakAni.transform.localPosition = root.localPosition;
		}

		//update disable u3d ani
		if(Mathf.Clamp01(animator.GetCurrentAnimatorStateInfo(0).normalizedTime) == 1){
			animator.enabled=false;
		}
	}

	public bool moving
	{
		get{
			return moveTargets.Count != 0;
		}
	}

	public bool CanCascadeBy(int type)
	{
		return mTripletRole.HasCascade (type);
	}

	public override void AddMove (CMoveInfo target)
	{
		// Dead pieces accept no moves. The moving counter rises only when the queue goes from
		// empty to non-empty.
		if (mDead)
			return;


		if (moveTargets.Count == 0) {
			GameController.CurrentlyMovingElements ++;
		}

		moveTargets.Add (target);

        mx = target.dx;
        my = target.dy;
	}

	public void OnRemove()
    {
		// Destroys the parent, which Start stored as root.
		GameObject.DestroyObject(this.transform.parent.gameObject);

		if (moveTargets.Count > 0) {
			GameController.CurrentlyMovingElements --;
		}
    }

    public override void OnCascade()
    {

        GameController.onTopCascade.Call(mTripletRole.type, mx, my,
                mCascadeType, mCascadeParam);
    }

    public override void OnBreak()
    {
    }

    public override void OnDisappear()
    {
        mToDelete = true;
    }

    public void PlayU3DAnimation(string name)
    {
        animator.enabled = true;
        animator.Play(name, 0, 0.0f);
        animator.Update(0.0f);
    }
}
