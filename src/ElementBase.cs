/*
 * Abstract board-cell behaviour shared by the upper and lower element layers. It tracks grid
 * position, remaining layer count and death state, and drives sprite animations through ani,
 * taking name prefixes from mTripletRole. A hit runs Cascade, then AddLayerCount(-1), which may
 * set mDead, raises E_LAYERCHANGE and calls the subclass OnCascade. Unless the role is a boss,
 * OnBreak and BreakAnimation then run either at once or from BaseUpdate after mDelay counts down.
 * The Move, PortTo and RotTo helpers only build CMoveInfo records and pass them to the subclass
 * AddMove.
 */
using UnityEngine;
using LuaInterface;

public abstract class ElementBase:MonoBehaviour
{
    public Animator animator;
    public UISpriteAnimation ani;

    private Transform mTrans;

	[HideInInspector]
	public int mGuid;
	[HideInInspector]
	public int mx,my;
	[HideInInspector]
	public bool mDead = false;
	[HideInInspector]
	public bool mToDelete = false;
	[HideInInspector]
	public int mCascadeType = 0;
	[HideInInspector]
	public int mCascadeParam = 0;

	/// <summary>
	/// Remaining layers. AddLayerCount clamps it at 0 and leaves values of 9999 or more unchanged;
	/// reaching 0 sets mDead.
	/// </summary>
	[HideInInspector]
	public int mLayer = 1;
    [HideInInspector]
    public TripletRole mTripletRole;

    /// <summary>
    /// Seconds to postpone a cascade's break. BaseUpdate counts it down by the frame delta.
    /// </summary>
    [HideInInspector]
    public float mDelay = 0.0f;

    /// <summary>
    /// Set by Cascade when the break is postponed, so BaseUpdate runs OnBreak and BreakAnimation
    /// exactly once when mDelay expires.
    /// </summary>
    [HideInInspector]
    protected bool mIsDelayed;

	/// <summary>
	/// Remove effect returned by PlayRemoveAnimation; its own finish callback sets it back to null.
	/// </summary>
	protected UISpriteAnimation mbreakAni;

	public Transform root;

	/// <summary>
	/// Assigned by subclasses. StopAnimation and AddLayerCount resize it to GameController.gridSize
	/// whenever they swap the layer sprite.
	/// </summary>
	protected UIWidget mWgt;


	public abstract void AddMove (CMoveInfo target);
	public abstract void OnCascade ();
	public abstract void OnBreak();
	public abstract void OnDisappear();

	[HideInInspector]
	public Transform cachedTransform {
		get{
			if(mTrans == null)
			{
				mTrans = transform;
			}
			return mTrans;
		}
	}

	/// <summary>
	/// Points ani's prefix at the role's name for anim and restarts it from frame 0. Returns null
	/// if ani is missing. If the role has no frames for that prefix, it calls and disposes cb at
	/// once, restores the old prefix and returns null.
	/// </summary>
	public UISpriteAnimation PlayAnimation(string anim, int framerate, bool looped, LuaFunction cb = null)
	{
		if(ani == null)
		{
			return null;
		}

		string prefixBak = ani.namePrefix;

		ani.namePrefix = mTripletRole.GetAnimationName(anim);

		if(ani.frames == 0)
		{
			if(cb != null)
			{
				cb.Call();
				cb.Dispose();
				cb = null;
			}

			ani.namePrefix = prefixBak;

			return null;
		}

		ani.enabled = true;
		ani.framesPerSecond = framerate;
		ani.loop = looped;
		ani.ResetToBeginning ();
		ani.Play (0.0f);



		// Line and bomb effects reuse sibling objects under the parent. Child 2 is the line
		// effect, rotated 90° for "col". For "bomb", child 0 is the lower half and child 2 the
		// upper half.
		if(anim == "col" || anim == "row")
		{
			Transform rowEffect = transform.parent.GetChild(2);
			rowEffect.gameObject.SetActive(true);

			UISpriteAnimation rowAni = rowEffect.GetComponent<UISpriteAnimation>();
			rowAni.namePrefix = "effect";
			rowAni.ResetToBeginning();

			if(anim[0] == 'c')
			{
				//垂直
				rowEffect.localRotation = Quaternion.Euler(0,0,90);
			}else
			{
				rowEffect.localRotation = Quaternion.Euler(0,0,0);
			}
		}else if(anim == "bomb")
		{
			//下半部
			Transform down = transform.parent.GetChild(0);
			down.gameObject.SetActive(true);

			UISpriteAnimation downAni = down.GetComponent<UISpriteAnimation>();
			downAni.namePrefix = "boomdown";
			downAni.ResetToBeginning();

			//这是上半部
			Transform up = transform.parent.GetChild(2);
			up.gameObject.SetActive(true);

			downAni = up.GetComponent<UISpriteAnimation>();
			downAni.namePrefix = "boomup";
			downAni.ResetToBeginning();
		}

		// Every non-looping call adds one more handler to ani.mCallback. The handler fires cb
		// once, then, unless the element is dead, returns it to its layer sprite through
		// StopAnimation.
		if(!looped)
		{
			ani.mCallback += delegate() {

				if(cb != null)
				{
					cb.Call();
					cb.Dispose();
					cb = null;
				}

				if(mDead)
				{
					return;
				}

				StopAnimation();
			};
		}

		return ani;

	}

	/// <summary>
	/// With own false, ani keeps running; the break callback uses this. For layered roles it shows
	/// the sprite named for the current mLayer at grid size. If the atlas lacks that sprite, it
	/// falls back to the looping "def" animation.
	/// </summary>
	public void StopAnimation(bool own = true)
	{


        if (own)
        {
            ani.enabled = false;
        }


		if(mTripletRole.layer >= 1)
		{
			UISprite uibg = this.gameObject.GetComponent<UISprite>();

			string spriteName = mTripletRole.GetLayerName(mLayer);

			if(uibg.atlas != null)
			{
				UISpriteData sprite = uibg.atlas.GetSprite(spriteName);
				
				if (sprite != null)
				{
					//divide ico layer
					uibg.spriteName = spriteName;
					mWgt.width = GameController.gridSize;
					mWgt.height = GameController.gridSize;
				}else
				{
					PlayAnimation("def",12,true);
				}
			}

		}
	}

	public void BreakAnimation()
	{
       
		// A live ICE or ICE_STONE element gets no remove effect at all.
		if(!mDead)
		{
			//breaked by by trigger
			if(mTripletRole.type == Elements.ICE ||
			   mTripletRole.type == Elements.ICE_STONE)
			{
				return;
			}
		}
        
		// The shared CascadeAtlas is used when the role's atlas has no "remove" sprites. Dead
		// elements whose own atlas has them hide their root immediately.
		if(mTripletRole.atlas.GetSprites("remove") == null)
		{
			mbreakAni = GameController.instObj.PlayRemoveAnimation(mx, my, GameController.instObj.CascadeAtlas);
        }
        else
		{
			mbreakAni = GameController.instObj.PlayRemoveAnimation(mx, my, mTripletRole.atlas);

			//goal destoried , hide immediate
			if(mDead)
			{
				root.gameObject.SetActive(false);
			}
            
        }
		// With no effect to wait for, a dead element disappears right away, and a live one is left
		// as it is.
		if(mbreakAni == null)
		{
			if(mDead)
			{
				OnDisappear();
			}
			return;
		}
		// When the effect ends, a dead element disappears; a live one with layers left redraws its
		// layer sprite and leaves ani enabled.
		mbreakAni.mCallback += delegate() {
			mbreakAni = null;

			if(mDead)
			{
                OnDisappear();
			}else
			{
				if(mLayer > 0){
					StopAnimation(false);
				}
			}


		};
        
	}

	public void AddLayerCount (int param)
	{
		// Dead elements ignore further changes. For example, mLayer 2 with param -1 becomes 1 and
		// counts a cascade; a second hit makes it 0 and sets mDead.
		if (mDead)
			return ;
		
		if (mLayer < 9999) {
			mLayer += param;
		}

		if (mLayer < 0) {
			mLayer = 0;
		}

		if (param < 0 && !mDead) {
			mTripletRole.AddCascadeCount ();
		}

		if (mLayer == 0 && !mDead) {
			mDead = true;
		} 


		// The event and OnCascade also run on the hit that kills the element, so subclasses
		// already see mDead set.
		mTripletRole.OnEvent (mx, my, UserEvent.E_LAYERCHANGE,mLayer);

		OnCascade ();





		// Refreshes the layer sprite only for survivors. A missing sprite is skipped here, without
		// the "def" fallback used in StopAnimation.
		if(!mDead && mTripletRole.layer >= 1)
		{
			UISprite uibg = this.gameObject.GetComponent<UISprite>();

			string spriteName = mTripletRole.GetLayerName(mLayer);

			if(uibg.atlas != null)
			{

				UISpriteData sprite = uibg.atlas.GetSprite(spriteName);
				
				if (sprite != null)
				{
					uibg.spriteName = spriteName;
					mWgt.width = GameController.gridSize;
					mWgt.height = GameController.gridSize;
				}

			}
			
		}
	}


	public void Cascade (int bytype, int param)
	{

		// Stores the cause so the subclass OnCascade can report the type and parameter.
		mCascadeType = bytype;
		mCascadeParam = param;

		AddLayerCount (-1);


		// Boss roles lose the layer but never run OnBreak or the break animation from here.
		if(mTripletRole.boss){
			return;
		}
		if (mDelay > 0.0f) {
			mIsDelayed = true;
		} else {
            OnBreak ();
			BreakAnimation ();
		}

	}

	public int GetLayerCount ()
	{
		return mLayer;
	}

	/// <summary>
	/// LEFT and RIGHT move x the opposite way to their names, and DOWN adds to y. For example,
	/// Move(3,4,LEFT,2) targets (5,4) and UP targets (3,2). Any other direction leaves dx and dy at
	/// their defaults.
	/// </summary>
	public void Move (int sx, int sy, DIRECTION direction, int Slots = 1)
	{
		CMoveInfo info = new CMoveInfo ();
		info.fx = sx;
		info.fy = sy;
		if (direction == DIRECTION.LEFT) {
			info.dx = sx + Slots;
			info.dy = sy;
		}

		if (direction == DIRECTION.RIGHT) {
			info.dx = sx - Slots;
			info.dy = sy;
		}

		if (direction == DIRECTION.DOWN) {
			info.dx = sx;
			info.dy = sy + Slots;
		}

		if (direction == DIRECTION.UP) {
			info.dx = sx;
			info.dy = sy - Slots;
		}

		AddMove (info);
	}

	public void MoveOut(Vector3 pos)
	{

	}

	public void Move (int sx, int sy, int dx, int dy)
	{
		CMoveInfo info = new CMoveInfo ();
		info.fx = sx;
		info.fy = sy;
		info.dx = dx;
		info.dy = dy;
		AddMove (info);
	}

	/// <summary>
	/// A source of -1,-1 marks a move with no starting cell. UserMove below is the same except that
	/// it sets usermove.
	/// </summary>
	public void Move(int dx, int dy){
		CMoveInfo info = new CMoveInfo ();
		info.fx = -1;
		info.fy = -1;
		info.dx = dx;
		info.dy = dy;
		AddMove (info);
	}

	public void UserMove(int dx, int dy){
		CMoveInfo info = new CMoveInfo ();
		info.fx = -1;
		info.fy = -1;
		info.dx = dx;
		info.dy = dy;
		info.usermove = true;
		AddMove (info);
	}

	/// <summary>
	/// When the columns differ, the move splits into two portal steps: one cell down from the
	/// source, then one cell into the destination from just above it. For example, PortTo(1,2,4,5)
	/// gives (1,2)→(1,3), then (4,4)→(4,5).
	/// </summary>
	public void PortTo (int sx, int sy, int dx, int dy)
	{

		if (sx != dx) {
				CMoveInfo p1 = new CMoveInfo ();
				p1.fx = sx;
				p1.fy = sy;
				p1.dx = sx;
				p1.dy = sy + 1;
				p1.portal = true;

				CMoveInfo p2 = new CMoveInfo ();
				p2.fx = dx;
				p2.fy = dy -1;
				p2.dx = dx;
				p2.dy = dy;
				p2.portal = true;

				AddMove (p1);
				AddMove (p2);

		} else {


			CMoveInfo p = new CMoveInfo ();
			p.fx = sx;
			p.fy = sy;
			p.dx = dx;
			p.dy = dy;
			p.portal = true;
			AddMove (p);
		}

	}

	/// <summary>
	/// Starts from the element's current mx,my and is flagged as a user move.
	/// </summary>
	public void RotTo(int dx,int dy){
		CMoveInfo info = new CMoveInfo ();
		info.fx = mx;
		info.fy = my;
		info.dx = dx;
		info.dy = dy;
		info.usermove = true;
		AddMove (info);
	}

	/// <summary>
	/// Must be called every frame by the owner. It counts mDelay down and runs a postponed break
	/// once, on the frame the delay crosses zero.
	/// </summary>
	public void BaseUpdate(float delta)
	{
		if(mDelay > 0.0f)
		{
			mDelay -= delta;


			if(mDelay <= 0.0f)
			{
				if(mIsDelayed){
					mIsDelayed = false;

					OnBreak ();

					BreakAnimation ();
				}

			}
		}
	}

}
