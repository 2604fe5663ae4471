/*
 * A board piece that is driven through DoUpdate(delta) and reused through a cache: Clear resets it
 * and OnRemove hands it back. It keeps a list of move targets, holding
 * GameController.CurrentlyMovingElements to a count of pieces with pending moves. When the game
 * moves it, it carries the top element from its old cell and drops it at the new one once movement
 * ends. After a cascade it counts down to deletion and fires any attached effect through a Lua
 * callback first, while push forces shift its ForceRoot by tweens. Its rule queries combine its
 * role's constraints with those of the top element on its cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class Element:ElementBase
{
	/// <summary>
	/// Returns the piece to a blank state for reuse: effect back to none (-1), no moves or forces,
	/// and animation, force offset and scale reset.
	/// </summary>
	public void Clear()
	{
		this.mGuid = 0;
		this.mx = 0;
		this.my = 0;
		this.mCounter = 0;
		this.mDead = false;
		this.mToDelete = false;
		this.mLayer = 0;
		this.mTimeToDelete = 0f;
		this.mEffect = -1;
		this.mCascadeType = 0;
		this.mCascadeParam = 0;
		this.moveTargets.Clear();
		this.mCheckMoveStop = false;
		this.mDropped = false;
		this.mEffectInvoking = false;
		this.mFrameSN = 0;
		this.mSwapSN = 0;
		this.mTopFollowed = null;
		this.mProtectTime = 0f;
		this.mDelay = 0f;
		this.mIsDelayed = false;
		this.animator.enabled = false;
		this.ani.namePrefix = string.Empty;
		this.ani.enabled = false;
		this.mForces.Clear();
		this.mForceTween.enabled = false;
		this.ForceRoot.localPosition = Vector3.zero;
		this.cachedTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// -1 means no effect. Setting -1 here also hides ForceRoot children 0, 2 and 3 (child 3 is the
	/// counter label) and stops the animation. EffectInvoke writes the field directly and skips all
	/// of this.
	/// </summary>
	public int effect
	{
		get
		{
			return this.mEffect;
		}
		set
		{
			this.mEffect = value;
			if (this.mEffect == -1)
			{
				this.ForceRoot.GetChild(0).gameObject.SetActive(false);
				this.ForceRoot.GetChild(2).gameObject.SetActive(false);
				this.ForceRoot.GetChild(3).gameObject.SetActive(false);
				this.StopAnimation(true);
			}
		}
	}

	/// <summary>
	/// Setting true starts a protection period as long as the role's deleteTime, counted down in
	/// DoUpdate; false ends it at once.
	/// </summary>
	[HideInInspector]
	public bool protect
	{
		get
		{
			return this.mProtectTime > 0f;
		}
		set
		{
			if (value)
			{
				this.mProtectTime = this.mTripletRole.deleteTime;
			}
			else
			{
				this.mProtectTime = 0f;
			}
		}
	}

	public bool hasForce
	{
		get
		{
			return this.mForces.Count > 0;
		}
	}

	private void Awake()
	{
		this.mWgt = base.GetComponent<UIWidget>();
		this.mForceTween = this.ForceRoot.GetComponent<TweenPosition>();
	}

	/// <summary>
	/// The animator is turned off once its current state's normalized time reaches 1. A dead piece
	/// becomes deletable only when its delete timer has run out and no effect is pending, so a
	/// piece waiting on EffectInvoke stays until the effect fires.
	/// </summary>
	public void DoUpdate(float delta)
	{
		this.BaseUpdate(delta);
		this.UpdateForce(delta);
		if (Mathf.Clamp01(this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime) == 1f)
		{
			this.animator.enabled = false;
		}
		if (this.mDead && !this.mToDelete)
		{
			this.mTimeToDelete -= delta;
			if (this.mTimeToDelete <= 0f && this.mEffect == -1)
			{
				this.mToDelete = true;
			}
		}
		if (this.mProtectTime > 0f)
		{
			this.mProtectTime -= delta;
			if (this.mProtectTime < 0f)
			{
				this.mProtectTime = 0f;
			}
		}
		// A carried top element follows this piece while it moves. Once movement ends it is placed
		// into the grid at this piece's current cell and released; if it becomes deletable on the
		// way, it is removed instead.
		if (this.mTopFollowed != null)
		{
			this.mTopFollowed.DoUpdate();
			if (this.mTopFollowed.mToDelete)
			{
				this.mTopFollowed.OnRemove();
				this.mTopFollowed = null;
			}
			else
			{
				this.mTopFollowed.root.localPosition = this.root.localPosition;
				if (!this.moving)
				{
					this.mTopFollowed.mx = this.mx;
					this.mTopFollowed.my = this.my;
					GameController.instObj.SetTopElement(this.mx, this.my, this.mTopFollowed);
					this.mTopFollowed = null;
				}
			}
		}
	}

	public bool moving
	{
		get
		{
			return this.moveTargets.Count != 0;
		}
	}

	/// <summary>
	/// True when the role or the top element at this cell carries L_MOVE; unlike canmove it ignores
	/// death.
	/// </summary>
	public bool limitmove
	{
		get
		{
			bool result;
			if (this.mTripletRole.HasConstraint(Constraint.L_MOVE))
			{
				result = true;
			}
			else
			{
				if (GameController.instObj.HasTopConstraint(this.mx, this.my, Constraint.L_MOVE))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Swappable only if neither the role nor the top element forbids swapping and the piece can
	/// also move.
	/// </summary>
	public bool canswap
	{
		get
		{
			bool result;
			if (this.mTripletRole.HasConstraint(Constraint.L_SWAP))
			{
				result = false;
			}
			else
			{
				if (GameController.instObj.HasTopConstraint(this.mx, this.my, Constraint.L_SWAP))
				{
					result = false;
				}
				else
				{
					result = this.canmove;
				}
			}
			return result;
		}
	}

	public bool canmove
	{
		get
		{
			bool result;
			if (this.mTripletRole.HasConstraint(Constraint.L_MOVE))
			{
				result = false;
			}
			else
			{
				if (GameController.instObj.HasTopConstraint(this.mx, this.my, Constraint.L_MOVE))
				{
					result = false;
				}
				else
				{
					if (this.mDead)
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
			}
			return result;
		}
	}

	public int cascadeType
	{
		get
		{
			return this.mTripletRole.cascadetype;
		}
	}

	/// <summary>
	/// A match needs the top element to allow it, a nonzero role cascade type, a live piece fully
	/// at rest (not moving and not awaiting a move-stop check), and a swap serial not ahead of the
	/// controller's.
	/// </summary>
	public bool canTriplet
	{
		get
		{
			bool result;
			if (GameController.instObj.HasTopConstraint(this.mx, this.my, Constraint.L_TRIPLET))
			{
				result = false;
			}
			else
			{
				if (this.mTripletRole.cascadetype == 0)
				{
					result = false;
				}
				else
				{
					if (this.mDead)
					{
						result = false;
					}
					else
					{
						if (this.moving || this.mCheckMoveStop)
						{
							result = false;
						}
						else
						{
							if (this.mSwapSN > GameController.instObj.mSwapSN)
							{
								result = false;
							}
							else
							{
								result = true;
							}
						}
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// A top element that can be cascaded by this type decides alone. Otherwise the role must
	/// accept the type and the top element must not list the same value as a constraint.
	/// </summary>
	public bool CanCascadeBy(int type)
	{
		bool result;
		if (GameController.instObj.CanTopCascadeBy(this.mx, this.my, type))
		{
			result = true;
		}
		else
		{
			if (!this.mTripletRole.HasCascade(type))
			{
				result = false;
			}
			else
			{
				if (GameController.instObj.HasTopConstraint(this.mx, this.my, type))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Ignored for dead pieces. The first target of a run increments the global mover count, which
	/// OnRemove decrements if targets remain. For moves not made by the user, the top element on
	/// the start cell is lifted off the grid and carried, and the logical cell jumps to the
	/// destination at once; user moves leave the cell unchanged.
	/// </summary>
	public override void AddMove(CMoveInfo target)
	{
		if (!this.mDead)
		{
			if (this.moveTargets.Count == 0)
			{
				GameController.CurrentlyMovingElements++;
				if (!target.usermove)
				{
					ElementTop elementTop = GameController.instObj.GetElementTop(this.mx, this.my);
					if (elementTop != null)
					{
						this.mTopFollowed = elementTop;
						GameController.instObj.SetTopElement(this.mx, this.my, null);
					}
				}
			}
			target.seq = GameController._moveSeq++;
			this.moveTargets.Add(target);
			if (!target.usermove)
			{
				this.mx = target.dx;
				this.my = target.dy;
			}
			this.mCheckMoveStop = false;
		}
	}

	public override void OnDisappear()
	{
	}

	/// <summary>
	/// A pending delayed effect is cancelled and fired now so it is not lost when the piece returns
	/// to the cache.
	/// </summary>
	public void OnRemove()
	{
		if (this.mEffectInvoking)
		{
			base.CancelInvoke();
			this.EffectInvoke();
		}
		if (this.moveTargets.Count > 0)
		{
			GameController.CurrentlyMovingElements--;
			this.moveTargets.Clear();
		}
		GameController.instObj.AddElementCache(this);
	}

	/// <summary>
	/// Publishes the cell as the current effect position before calling the Lua trigger with x, y
	/// and the effect id. Clearing the effect afterwards lets DoUpdate finish a dead piece's
	/// deletion.
	/// </summary>
	public void EffectInvoke()
	{
		this.mEffectInvoking = false;
		if (this.mEffect != -1)
		{
			GameController.instObj.mCurEffectX = this.mx;
			GameController.instObj.mCurEffectY = this.my;
			GameController.onEffectTrigger.Call(new object[]
			{
				this.mx,
				this.my,
				this.mEffect
			});
			this.mEffect = -1;
		}
	}

	/// <summary>
	/// Only layer 0 hides the root, sets the delete timer to the role's deleteTime plus mDelay, and
	/// schedules any effect at the effectTime fraction of that timer. Example: deleteTime 0.5 and
	/// delay 0.2 give 0.7 s, and an effectTime of 0.5 fires the effect after 0.35 s.
	/// </summary>
	public override void OnCascade()
	{
		GameController.onCascade.Call(new object[]
		{
			this.mTripletRole.type,
			this.mTripletRole.role,
			this.mx,
			this.my,
			this.mCascadeType,
			this.mCascadeParam
		});
		if (this.mLayer == 0)
		{
			this.mTimeToDelete = this.mTripletRole.deleteTime + this.mDelay;
			this.root.gameObject.SetActive(false);
			if (this.mEffect != -1)
			{
				this.mEffectInvoking = true;
				base.Invoke("EffectInvoke", this.mTimeToDelete * this.mTripletRole.effectTime);
			}
		}
	}

	/// <summary>
	/// When broken by an effect triplet with a parameter of 3 or less, it also pushes a force from
	/// this cell through the controller.
	/// </summary>
	public override void OnBreak()
	{
		GameController.instObj.GoalAnimation(this.mx, this.my, this.mTripletRole);
		if (this.mCascadeType == CascadeBy.E_EFFECTTRIPLET && this.mCascadeParam <= 3)
		{
			GameController.instObj.AddForce(this.mx, this.my);
		}
	}

	/// <summary>
	/// Restarts the named state on layer 0 from its start; Update(0) applies it now, so DoUpdate's
	/// end-of-state check reads the new state rather than the previous one.
	/// </summary>
	public void PlayU3DAnimation(string name)
	{
		this.animator.enabled = true;
		this.animator.Play(name, 0, 0f);
		this.animator.Update(0f);
	}

	/// <summary>
	/// Negative values are stored as 0. Zero hides the label on ForceRoot child 3; any other value
	/// shows it with the number.
	/// </summary>
	public int counter
	{
		get
		{
			return this.mCounter;
		}
		set
		{
			this.mCounter = value;
			if (this.mCounter < 0)
			{
				this.mCounter = 0;
			}
			if (this.mCounter == 0)
			{
				this.ForceRoot.GetChild(3).gameObject.SetActive(false);
			}
			else
			{
				GameObject counterLabel = this.ForceRoot.GetChild(3).gameObject;
				if (!counterLabel.activeSelf)
				{
					counterLabel.SetActive(true);
				}
				counterLabel.GetComponent<UILabel>().text = this.mCounter.ToString();
			}
		}
	}

	/// <summary>
	/// Ignored while dead or moving. The offset sums all unexpired pushes, each weighted by its
	/// remaining fraction of InitForceDuration, times 14, tweened over the longest remaining time.
	/// Example: a new (1,0) at weight 1 plus an older (0,1) with 0.15 s left at weight 0.5 gives
	/// (14,7) over 0.3 s.
	/// </summary>
	public void AddForce(Vector2 force)
	{
		bool blocked = this.mDead || this.moving;
		if (!blocked)
		{
			PushForce pushForce = new PushForce();
			pushForce.force = force;
			pushForce.duration = InitForceDuration;
			this.mForces.Add(pushForce);
			Vector2 total = Vector2.zero;
			float maxDuration = 0f;
			for (int i = 0; i < this.mForces.Count; i++)
			{
				PushForce item = this.mForces[i];
				bool active = item.duration > 0f;
				if (active)
				{
					maxDuration = Mathf.Max(item.duration, maxDuration);
					float weight = item.duration / InitForceDuration;
					total += weight * item.force;
				}
			}
			Vector3 offset = total * 14f;
			TweenPosition.Begin(this.ForceRoot.gameObject, maxDuration, offset);
		}
	}

	/// <summary>
	/// PushForce is a struct, so each decremented copy is written back. Expired entries stay until
	/// all have expired; then the list is cleared and ForceRoot tweens back to zero over 0.1 s.
	/// </summary>
	private void UpdateForce(float delta)
	{
		bool idle = this.mDead || this.mForces.Count == 0;
		if (!idle)
		{
			bool anyActive = false;
			for (int i = 0; i < this.mForces.Count; i++)
			{
				PushForce item = this.mForces[i];
				bool active = item.duration > 0f;
				if (active)
				{
					item.duration -= delta;
					this.mForces[i] = item;
					bool stillActive = item.duration > 0f;
					if (stillActive)
					{
						anyActive = true;
					}
				}
			}
			if (!anyActive)
			{
				this.mForces.Clear();
				TweenPosition.Begin(this.ForceRoot.gameObject, 0.1f, Vector3.zero);
			}
		}
	}

	public const int TYPE_NORMAL = 1;

	public const int TYPE_RICE = 5;

	public const int TYPE_ICE = 61;

	public const int TYPE_MEAT = 11;

	public const int TYPE_WOOD = 13;

	public const int TYPE_KETCHUP = 16;

	public const int TYPE_LADYBUG = 52;

	public const int TYPE_COIN = 14;

	public const int TYPE_HEATER = 62;

	private const float InitForceDuration = 0.3f;

	[HideInInspector]
	public int mbackx;

	[HideInInspector]
	public int mbacky;

	[HideInInspector]
	public int mCounter;

	[HideInInspector]
	public bool mEffectInvoking;

	[HideInInspector]
	public float mTimeToDelete;

	[HideInInspector]
	public bool mCheckMoveStop;

	[HideInInspector]
	public bool mDropped;

	[HideInInspector]
	public int mFrameSN;

	[HideInInspector]
	public int mOldDepth;

	[HideInInspector]
	public int mSwapSN;

	[HideInInspector]
	public float mProtectTime;

	/// <summary>
	/// Top element carried during a non-user move; null otherwise.
	/// </summary>
	[HideInInspector]
	private ElementTop mTopFollowed;

	public Transform ForceRoot;

	private TweenPosition mForceTween;

	[HideInInspector]
	private int mEffect = -1;

	/// <summary>
	/// Pending moves; a non-empty list means the piece is moving.
	/// </summary>
	[HideInInspector]
	public List<CMoveInfo> moveTargets = new List<CMoveInfo>();

	private List<PushForce> mForces = new List<PushForce>();

	private struct PushForce
	{
		public Vector2 force;

		public float duration;
	}
}
public class CMoveInfo
{
	public int fx;

	public int fy;

	public int dx;

	public int dy;

	public float angle;

	public bool portal;

	public bool usermove;

	public float totaltime;

	/// <summary>
	/// Set by AddMove from the shared GameController._moveSeq counter.
	/// </summary>
	public int seq;
}
