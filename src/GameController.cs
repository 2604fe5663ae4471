/*
 * Runs a 9x9 match-three board in Unity. Script calls register piece types and fill a per-cell
 * layout, and LoadMap then builds the grid visuals and three parallel piece grids: middle pieces,
 * overlays on top and underlays below. Update handles input and checks swaps. FixedUpdate fires
 * scheduled Lua callbacks and, while PLAYING, runs the fall, refill and match loop. LateUpdate
 * advances a queue of board states that animate swaps, shuffles, falls and scripted moves. Lua
 * hooks fetched in Awake are told about rounds, steps, swaps, matches and new pieces, and many
 * public methods exist for that script to call. Move and hint searches swap entries in mElements
 * for a trial and restore them before returning.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

using Assets.Scripts.com.tortaren.app.guide;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Layout record for one cell, filled by SetMapData. mMapLayout indexes it as [row, col], which
	/// is [y, x], while every piece grid is indexed [x, y].
	/// </summary>
	class CMapInfo
	{
		/// <summary>
		/// True when the cell belongs to the board. For in-range cells, IsInvalid returns the
		/// negation of this flag.
		/// </summary>
		public bool valid;
		/// <summary>
		/// Raw value passed to SetMapData. GetSpawnCount drops new pieces only on cells where it is
		/// 2. InitMapGrid places an ice-cream drop animator under cells where it is 3.
		/// </summary>
		public int available;
		public int type;
		/// <summary>
		/// One-based role index, where 0 means pick a role at random in RecreateElements. A
		/// non-zero value is reduced by one before it reaches CreateElement, so 1 selects the first
		/// role.
		/// </summary>
		public int role;
		/// <summary>
		/// Layer count of the middle piece. SetMapData puts typeparam here only for single-role
		/// types and uses 1 otherwise.
		/// </summary>
		public int layer;

		/// <summary>
		/// Triplet type and layer of the overlay built by CreateTopElement. T_NULL means the cell
		/// has no overlay.
		/// </summary>
		public int top;
		public int topparam;
		/// <summary>
		/// Triplet type and layer of the underlay built by CreateMapBottomElement, which always
		/// uses that type's first role.
		/// </summary>
		public int bottom;
		public int bottomparam;
		
		public CMapInfo() { }
	}

	/// <summary>
	/// Neighbour directions for IsInvalid(col, row, dir), used by InitMapGrid to pick which border
	/// sprites a cell shows. The names do not follow increasing indices: LEFT checks col + 1, RIGHT
	/// checks col - 1, TOP checks row - 1 and BOTTOM checks row + 1. The diagonals combine those
	/// offsets.
	/// </summary>
	enum DIR
	{
		LEFT = 0,
		TOP = 1,
		RIGHT = 2,
		BOTTOM = 3,
		
		TOPLEFT = 4,
		TOPRIGHT = 5,
		BOTTOMLEFT = 6,
		BOTTOMRIGHT = 7,
	}

	/// <summary>
	/// Cell coordinate pair used for the result list of CountMatchs.
	/// </summary>
	struct GRID
	{
		public int x;
		public int y;
		public GRID(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// One candidate swap between two adjacent cells, collected by UpdateSwapElements and read back
	/// by GetSwap.
	/// </summary>
	struct SwapNode
	{
		public int x1;
		public int y1;
		public int x2;
		public int y2;
		
		public SwapNode(int _x1, int _y1, int _x2, int _y2)
		{
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
		}
	}

	/// <summary>
	/// Overlay move queued by MoveTopElement. UpdateTopMoves fills elem from the source cell before
	/// it writes any destination. A chain in which one move's target is another move's source
	/// therefore still carries the right overlay.
	/// </summary>
	class TopMove
	{
		public int fx;
		public int fy;
		public int tx;
		public int ty;
		public ElementTop elem;
		
		public TopMove()
		{
		}
	}

	/// <summary>
	/// Camera used to convert screen input into world space, both for normal input and for item
	/// targeting.
	/// </summary>
	public Camera uiCamera;

	/// <summary>
	/// The board is boardSize x boardSize. Cell IDs are x + y * boardSize, so ID 20 is (2, 2).
	/// </summary>
	public const int boardSize = 9;
	
	/// <summary>
	/// Board states. theBoardState mirrors the head of mStateQueue and becomes IDLE when
	/// UpdateState finds the queue empty.
	/// </summary>
	public enum BState
	{
		INIT = 0,
		IDLE,
		PAUSE,
		SWAPPING,
		SWAPTRYING,
		PLAYING,
		STORY,
		REST,
		GAMEOVER,
		FAILED
	}
	BState _theBoardState = BState.INIT;
	/// <summary>
	/// Assigning a new value runs OnEnterState. Assigning the current state again does nothing, so
	/// entry side effects such as the shuffle in REST never run twice in a row.
	/// </summary>
	public BState theBoardState
	{
		get { return _theBoardState; }
		set
		{
			if (_theBoardState == value) return;
			_theBoardState = value;
			OnEnterState();
		}
	}
	
	/// <summary>
	/// Gates Update and LateUpdate. Battle-end methods clear it so the board stops reacting.
	/// </summary>
	public bool isActive = false;
	
	/// <summary>
	/// Counts pieces still travelling. This file only decrements it when a piece reaches its last
	/// target, never below zero. Settling, swap validation and STORY all wait for it to reach zero.
	/// </summary>
	public static int CurrentlyMovingElements;
	public static int CurrentlyCascadingElements;
	/// <summary>
	/// Removal counters incremented by the three Remove*At methods and reset in Reset.
	/// </summary>
	int totalRemovedElements;
	int totalRemovedElementsTop;
	int totalRemovedElementsBottom;
	
	/// <summary>
	/// Battle results shared as statics. BattleID is the log row inserted in Start, and
	/// ConsumeBattle later updates that row.
	/// </summary>
	public static ulong BattleID = 0;
	public static int SceneID = 0;
	public static int BattleScore = 0;
	public static int BattleStar = 0;
	public static bool BattleResult = false;
	public static int BattleStep;
	public static bool isFirstWin = false;
	/// <summary>
	/// Start increments this on every battle start and zeroes it first when the scene differs from
	/// lastSceneid. The win methods reset it, so it counts consecutive starts of one scene without
	/// a win.
	/// </summary>
	public static int loseCnt = 0;
	public static int lastSceneid = 0;
	public static bool isLevelUp = false;
	public static bool isShowWorldUnlock = false;
	
	
	/// <summary>
	/// Scene ID for the boss challenge. Starting it raises the medal count, and ConsumeBattle
	/// leaves score, star and step out of its log row.
	/// </summary>
	public const int bossChallengeID = 9999;
	
	/// <summary>
	/// Incremented by every SwapElements call. When a swap is kept without a match check, both
	/// pieces are stamped with the next value.
	/// </summary>
	public int mSwapSN;
	/// <summary>
	/// True when the next mouse press may start a new selection. It is set on mouse release and
	/// when an element item is armed, and cleared when a selection begins.
	/// </summary>
	bool mNewSwap = true;
	bool mSwapBegin;
	public int rotateSpeed = 60;

	/// <summary>
	/// Nesting count for Freeze and UnFreeze. While it is positive, the idle branch of Update skips
	/// hints and input.
	/// </summary>
	int mFreezeCount;
	public bool freezed { get { return mFreezeCount > 0; } }
	float mAccSpeed;
	public static float mEffectTimeScale = 0.2f;
	public static float mDeleteTimeScale = 0.6f;
	
	/// <summary>
	/// Static buffer of up to 256 runs, refilled by each RemoveTriplets pass. tripletListCount is
	/// how many entries are in use.
	/// </summary>
	int tripletListCount = 0;
	static CTriplet[] tripletList = new CTriplet[256];
	/// <summary>
	/// Run length per cell for the current RemoveTriplets pass, where 0 means the cell is not in a
	/// run. The value is passed as the cascade parameter.
	/// </summary>
	sbyte[,] markedForTriplet = new sbyte[boardSize, boardSize];
	string mRewards;
	
	/// <summary>
	/// Serial of the effect being gathered. It starts at 1, so cells of the zeroed
	/// markedForEffectRemoval array never count as marked.
	/// </summary>
	int mEffectSN = 1;
	/// <summary>
	/// EffectAddElement writes the current mEffectSN here, or -1 when the piece cannot be hit.
	/// EffectActive compares against the serial it consumes, so marks left by earlier effects never
	/// match.
	/// </summary>
	int[,] markedForEffectRemoval = new int[boardSize, boardSize];
	
	/// <summary>
	/// Piece grids indexed [x, y]. They are static and are replaced by new arrays in Reset.
	/// </summary>
	static Element[,] mElements;
	static ElementBottom[,] mElementsBottom = null;
	static ElementTop[,] mElementsTop = null;
	
	/// <summary>
	/// Scratch list of pieces to move, rebuilt on every PLAYING update.
	/// </summary>
	List<Element> mElementMoveList = new List<Element> ();
	/// <summary>
	/// Pieces held outside mElements, created by CreateTempElementFromScript or lifted by
	/// MoveElement. UpdateTmpMovement moves them and then drops them into the grid or removes them.
	/// </summary>
	List<Element> mTempElements = new List<Element> ();
	/// <summary>
	/// Pieces queued by PreCreateElement. DropElement uses them before falling back to random
	/// types.
	/// </summary>
	List<DropRole> mDropRoleCache = new List<DropRole> ();
	
	/// <summary>
	/// High-water mark of mSchedules. FixedUpdate resets it to 0 only once every slot has fired and
	/// none were added during that scan.
	/// </summary>
	int mScheduleListCount = 0;
	static ScheduleItem[] mSchedules = new ScheduleItem[256];
	public GameObject _GameRoot;
	/// <summary>
	/// When non-null, ValidTouchPosition only accepts the cells listed here.
	/// </summary>
	public Vector2[] _holeGrids;

	/// <summary>
	/// The pair of cells involved in a swap. A is the first cell selected and B is the target; Init
	/// sets all four coordinates to -1.
	/// </summary>
	struct theSwap
	{
		public int elementAx;
		public int elementAy;
		public int elementBx;
		public int elementBy;
		
		public void Init() { elementAx = elementAy = -1; elementBx = elementBy = -1; }
	};
	/// <summary>
	/// The swap currently in progress, shared by input, Swap, SwapElements and the SWAPPING and
	/// SWAPTRYING states.
	/// </summary>
	theSwap mSwapping;

	/// <summary>
	/// Set when a swap animation starts. Update judges the swap once movement stops and then clears
	/// this flag, and the SWAPPING state cannot end until it is clear.
	/// </summary>
	bool mValidateSwap = false;

	/// <summary>
	/// Incremented for every created piece and overlay. EffectFollow stores a piece's guid so the
	/// effect can find that piece again after it moves.
	/// </summary>
	public int mGuidSeed;
	public int mScheduleSeed;
	
	/// <summary>
	/// Pairs of pieces whose swap would form a line, stored at an even index and the following odd
	/// index. UpdateHintElements fills the list.
	/// </summary>
	List<Element> hintElements;
	
	/// <summary>
	/// Idle timers in seconds. The target hint fires at 5, the swap hint at 8, and the cat "think"
	/// animation at 10 and 15.
	/// </summary>
	float hintTargetTimer = 0f;
	float hintTimer = 0f;
	float thinkTimer = 0f;
	/// <summary>
	/// True after the board has changed. The next swap hint then rebuilds hintElements before it
	/// can show anything.
	/// </summary>
	bool hintDirty;
	bool hintShowed = false;

	/// <summary>
	/// Cell found by the last ValidTouchPosition call, or -1 when the position was not valid.
	/// </summary>
	protected int mouseClickX;
	protected int mouseClickY;
	
	public Transform TheTopBoard;
	public Transform TheBoard;
	public Transform TheBottomBoard;
	public Transform mapGround;
	public Transform mapForground;
	public Transform TheEffectBorad;
	public Transform TheScoreBorad;
	/// <summary>
	/// Cell size in board-local units. The centre of cell (c, r) is (c * 78 + 39, r * 78 + 39).
	/// </summary>
	public static int gridSize = 78;
	/// <summary>
	/// Frame counter. Pieces are stamped with it when they stop, and RemoveTriplets uses the stamp
	/// to choose the newest piece of a run as its anchor.
	/// </summary>
	public static int mFrameSN = 0;
	
	/// <summary>
	/// Set once the board settles after PLAYING. UpdateState then ends PLAYING, and Update runs
	/// onRound on the next IDLE frame.
	/// </summary>
	bool mNewRound;
	
	/// <summary>
	/// Two-step settle check. The first quiet FixedUpdate sets it and the second one ends the
	/// round. Any piece that finishes a move clears it again.
	/// </summary>
	bool mTranslateToSwapping;
	
	public bool mTimerEnabled = false;
	
	bool mAlwaysPlay = false;

	/// <summary>
	/// Neighbour offsets filled in Awake: (-1, 0), (1, 0), (0, 1) and (0, -1).
	/// </summary>
	public static DIROFFSET[] mDirOffset = new DIROFFSET[4];

	public UIAtlas gridAtlas;
	public GameObject stopButton, tipButton;
	public GameObject mapCurtain;
	public GameObject gamePane;
	public GameObject HeaterSide;
	
	public GameObject rolePrefab;
	public GameObject roleBottomPrefab;
	public GameObject roleTopPrefab;
	public GameObject scorePrefab;
	public GameObject effectPrefab;
	public GameObject selectAnimationPrefab;
	GameObject selectAnimation;

	/// <summary>
	/// Walls between two cells, stored as (fromID, toID). HasCurtain accepts either order.
	/// </summary>
	List<Vector2> mCurtains = new List<Vector2>();
	/// <summary>
	/// Portals stored as (to, from). GetPortalTo sends a piece standing on "from" to "to", and
	/// IsFromPortal reports that "to" is fed through the portal.
	/// </summary>
	List<Vector2> mPortals = new List<Vector2>();
	
	public Animator RootAnimator;
	
	/// <summary>
	/// True only while onCreateTriplet runs. Pieces the script creates during that call get protect
	/// set, and EffectAddElement skips protected pieces.
	/// </summary>
	bool mProtectFlag = false;
	
	public TweenPosition EnterAnimation;

	/// <summary>
	/// First boss cell found by RecreateElements, or -1 when there is none. GetBossPosition reads
	/// it.
	/// </summary>
	[HideInInspector]
	public int mBossX = -1;
	public int mBossY = -1;
	[HideInInspector]
	public int mCurEffectX = -1;
	[HideInInspector]
	public int mCurEffectY = -1;

	/// <summary>
	/// Item ID mapped to the number of uses this battle. It is reported through
	/// GetBattleAttributes.
	/// </summary>
	Dictionary<int, int> mItemUseCounter = new Dictionary<int, int>();

	List<GameObject> mHeaterSides = new List<GameObject>();
	
	/// <summary>
	/// Layout indexed [row, col]. It is allocated in Start, and SetMapData and LoadMap do nothing
	/// before that.
	/// </summary>
	CMapInfo[,] mMapLayout;
	
	/// <summary>
	/// Marks both ends of every portal, indexed [x, y], so portal lookups can reject most cells
	/// without scanning mPortals.
	/// </summary>
	bool[,] mPortalFlag;
	
	public static int mTripletSN = 0;
	/// <summary>
	/// Triplet types indexed by type number, with room for 100. AddTripletRole creates an entry on
	/// first use and gives it the next mTripletSN.
	/// </summary>
	public static TripletType[] mTripletTypes = new TripletType[100];
	
	/// <summary>
	/// When drops are disabled, CheckVerticalFalling reports movement without refilling. When moves
	/// are disabled, CheckPlayMode treats the board as busy. Either way PLAYING continues.
	/// </summary>
	public bool mDropEnabled = true;
	public bool mMoveEnabled = true;
	
	static int mTripletTypeSeed = 0;
	/// <summary>
	/// Per column, the types with a non-zero drop rate and their cumulative weights.
	/// RebuildTripletList builds it and RandTripletType reads it.
	/// </summary>
	static List<TripletType>[] mTripletTypeRandList = new List<TripletType>[boardSize];
	
	public UseItemInfo m_useItem = null;

	/// <summary>
	/// A missing entry logs an error and returns null. The exception is T_NULL, whose missing entry
	/// returns null silently.
	/// </summary>
	static TripletType GetTripletType(int type)
	{
		TripletType tt = mTripletTypes[type];
		if (tt == null && type != (int)TRIPLETTYPE.T_NULL)
		{
			Console.error("invalid triplet type: " + type);
			return null;
		}
		return tt;
	}
	
	public bool idle
	{
		get
		{
			if (theBoardState != BState.IDLE)
			{
				return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Splits an ID into column and row; 20 gives (2, 2). The outputs are written even when the
	/// method returns false because the cell is off the map or not valid.
	/// </summary>
	public bool IDToGrid(int id, ref int x, ref int y)
	{
		x = id % boardSize;
		y = id / boardSize;
		if (IsInvalid(x, y))
		{
			return false;
		}
		
		return true;
	}
	
	public int GridToID(int x, int y)
	{
		return x + y * boardSize;
	}
	
	/// <summary>
	/// Cascade types are bit masks, and two pieces match when they share a bit. For example 1 and 3
	/// match through bit 1, and -1 never matches anything.
	/// </summary>
	public bool CheckCascadeType(int type1, int type2)
	{
		if (type1 == -1 || type2 == -1) return false;
		return (type1 & type2) != (int)TRIPLETCASCADETYPE.C_NULL;
	}

	public static int _moveSeq = 0;

	/// <summary>
	/// Hits one cell with an effect. If the middle piece took the hit and its type is at most
	/// T_SPECIAL, each idle, living orthogonal neighbour that accepts nearby-effect cascades is hit
	/// with parameter 1. PLAYING is then queued so the board resolves.
	/// </summary>
	public void CascadeByScript(int sx, int sy, int effectid)
	{
		Element elem = GetElement(sx, sy);
		if (null == elem)
		{
			return;
		}
		
		if (Cascade(sx, sy, CascadeBy.E_EFFECTTRIPLET, effectid) && elem.mTripletRole.type <= (int)TRIPLETTYPE.T_SPECIAL)
		{
			for (int i = 0; i < 4; i++)
			{
				int nearelem_x = sx + mDirOffset[i].x;
				int nearelem_y = sy + mDirOffset[i].y;
				if (IsInvalid(nearelem_x, nearelem_y))
				{
					continue;
				}
				
				Element nearelem = mElements[nearelem_x, nearelem_y];
				if (nearelem == null || nearelem.mDead || nearelem.moving || !nearelem.CanCascadeBy(CascadeBy.E_NEARBYEFFECTTRIPLET))
				{
					continue;
				}
				
				Cascade(nearelem_x, nearelem_y, CascadeBy.E_NEARBYEFFECTTRIPLET, 1);
			}
		}
		
		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// Hits only the underlay at a valid cell and then queues PLAYING so the board resolves.
	/// </summary>
	public void CascadeBottom(int x, int y, int effectid)
	{
		if (IsInvalid(x, y))
		{
			return;
		}
		
		
		ElementBottom eb = mElementsBottom[x, y];
		if (eb != null && !eb.mDead)
		{
			eb.Cascade(CascadeBy.E_EFFECTTRIPLET, effectid);
		}

		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// An overlay absorbs the hit first: the middle piece is untouched and the method returns
	/// false. Otherwise the middle piece is hit, and a dying matchable piece passes the hit to an
	/// underlay that has a cascade condition. A change in the piece's movability is reported to its
	/// role as E_MOVE with 1 or 0. The method returns true whenever the middle piece took the hit.
	/// </summary>
	public bool Cascade(int x, int y, int bytype, int param)
	{
		if (IsInvalid(x, y))
		{
			return false;
		}
			
		Element elem = mElements[x, y];
		if (elem == null)
		{
			return false;
		}

		// Movability is recorded before the hit so a change caused by the hit can be reported
		// afterwards.
		bool moving = elem.canmove;
		
		ElementTop et = mElementsTop[x, y];
		if (et != null && !et.mDead)
		{
			et.Cascade(bytype, param);
			if (et.mDead)
			{
				// Hides the first child of the piece's parent. CreateTopElement enables that same
				// object as the overlay background.
				Transform face = elem.transform.parent.GetChild(0);
				face.gameObject.SetActive(false);
			}
			return false;
		}
		
		elem.Cascade(bytype, param);
		if (elem.mDead && elem.mTripletRole.cascadetype != (int)TRIPLETCASCADETYPE.C_NULL)
		{
			
			ElementBottom eb = mElementsBottom[x, y];
			if (eb != null && !eb.mDead && eb.mTripletRole.cascadecondition != (int)TRIPLETCASCADECONDITION.C_NULL)
			{
				eb.Cascade(bytype, param);
			}
		}
		if (moving != elem.canmove)
		{
			elem.mTripletRole.OnEvent(x, y, UserEvent.E_MOVE, elem.canmove ? 1 : 0);
		}

		return true;
	}
	
	/// <summary>
	/// The three getters return null for cells that are off the map or not valid.
	/// </summary>
	public Element GetElement(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return null;
		}
		return mElements[x, y];
	}
	
	public ElementTop GetElementTop(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return null;
		}
		return mElementsTop[x, y];
	}
	
	public ElementBottom GetElementBottom(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return null;
		}
		return mElementsBottom[x, y];
	}
	
	/// <summary>
	/// Appends a role to a type and returns its index, which is also stored as role.role. The third
	/// call for one type returns 2. The type entry and its serial are created on the first call,
	/// and uid numbers roles across all types.
	/// </summary>
	public static int AddTripletRole(int type, string imageset, string def, int layer, int constraint, int cascadetype, int cascadecondition)
	{
		TripletType tt = mTripletTypes[type];
		if (tt == null)
		{
			mTripletTypes[type] = new TripletType();
			tt = mTripletTypes[type];
			tt.sn = ++mTripletSN;
		}
		tt.type = type;
		
		TripletRole role = new TripletRole();
		role.uid = uid++;
		role.typesn = tt.sn;
		role.type = type;
		role.role = tt.roles.Count;
		role.atlasFile = imageset;
		role.defrole = def;
		role.layer = layer;
		role.constraint = constraint;
		role.cascadetype = cascadetype;
		role.cascadecondition = cascadecondition;
		tt.roles.Add(role);
		return tt.roles.Count - 1;
	}
	
	/// <summary>
	/// Does nothing when the type is unknown or roleidx is at or past the role count.
	/// </summary>
	public static void SetRoleDeleteTime(int type, int roleidx, float time)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null || roleidx >= tt.roles.Count) return;
		
		TripletRole role = tt.roles[roleidx];
		role.deleteTime = time;
	}
	
	public static void SetRoleEffectTime(int type, int roleidx, float time)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null || roleidx >= tt.roles.Count) return;
		
		TripletRole role = tt.roles[roleidx];
		role.effectTime = time;
	}
	
	public static void SetEffectTimeScale(float delay)
	{
		mEffectTimeScale = delay;
	}
	
	public static void SetDeleteTimeScale(float delay)
	{
		mDeleteTimeScale = delay;
	}
	
	/// <summary>
	/// Arguments are (row, col). The record is created before the type check, so an unknown type
	/// leaves a default, not-valid record. For a single-role type, typeparam is the layer and role
	/// is fixed at 1. Otherwise typeparam is the one-based role, 0 meaning random, and the layer is
	/// 1; for example typeparam 3 later creates role index 2.
	/// </summary>
	public void SetMapData(int row, int col, int valid, int type, int typeparam, int top, int topparam, int bottom, int bottomparam)
	{
		if (mMapLayout == null)
		{
			return;
		}
		
		if (mMapLayout[row, col] == null)
		{
			mMapLayout[row, col] = new CMapInfo();
		}
		
		TripletType tt = GetTripletType(type);
		if (tt == null)
		{
			return;
		}
		
		CMapInfo mapinfo = mMapLayout[row, col];
		mapinfo.valid = valid != 0;
		mapinfo.available = valid;
		mapinfo.type = type;
		if (tt.roles.Count == 1)
		{
			mapinfo.role = 1;
			mapinfo.layer = typeparam;
		}
		else
		{
			mapinfo.role = typeparam;
			mapinfo.layer = 1;
		}
		mapinfo.top = top;
		mapinfo.topparam = topparam;
		mapinfo.bottom = bottom;
		mapinfo.bottomparam = bottomparam;
	}
	
	/// <summary>
	/// from and to are cell IDs. A wall sprite is drawn at the from cell, using child 0 when the
	/// columns differ and child 1 when they match. The pair is recorded even when the from cell is
	/// not valid.
	/// </summary>
	public void AddCurtain(int from, int to)
	{
		int fromx = from % boardSize;
		int fromy = from / boardSize;
		int tox = to % boardSize;
		
		if (!IsInvalid(fromx, fromy))
		{
			GameObject go = GameObject.Instantiate(mapCurtain) as GameObject;
			go.transform.parent = mapForground;
			go.transform.localPosition = GetPos(fromx, fromy);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			if (tox != fromx)
			{
				go.transform.GetChild(0).gameObject.SetActive(true);
			}
			else
			{
				go.transform.GetChild(1).gameObject.SetActive(true);
			}
		}
		
		mCurtains.Add(new Vector2((float)from, (float)to));
	}
	
	/// <summary>
	/// True for a valid cell whose type lies strictly above T_HEATER and up to T_HEATER_MAX. The
	/// layout is read as [y, x].
	/// </summary>
	public bool IsBossNode(int x, int y)
	{
		CMapInfo mapinfo = mMapLayout[y, x];
		if (!mapinfo.valid)
		{
			return false;
		}
		
		if (mapinfo.type > (int)TRIPLETTYPE.T_HEATER &&
			mapinfo.type <= (int)TRIPLETTYPE.T_HEATER_MAX)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Places a border object on a boss cell. Each of children 0 to 3 is shown for the +x, -x, -y
	/// or +y neighbour when that neighbour is valid and not a boss cell, so a multi-cell boss is
	/// outlined only on its outside.
	/// </summary>
	public void AddHeaterSide(int x, int y)
	{
		GameObject go = GameObject.Instantiate(HeaterSide) as GameObject;
		go.transform.parent = mapForground;
		go.transform.localPosition = GetPos(x, y);
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if (!IsInvalid(x + 1, y) && !IsBossNode(x + 1, y))
		{
			go.transform.GetChild(0).gameObject.SetActive(true);
		}
		if (!IsInvalid(x - 1, y) && !IsBossNode(x - 1, y))
		{
			go.transform.GetChild(1).gameObject.SetActive(true);
		}
		if (!IsInvalid(x, y - 1) && !IsBossNode(x, y - 1))
		{
			go.transform.GetChild(2).gameObject.SetActive(true);
		}
		if (!IsInvalid(x, y + 1) && !IsBossNode(x, y + 1))
		{
			go.transform.GetChild(3).gameObject.SetActive(true);
		}
		
		mHeaterSides.Add(go);
	}
	
	/// <summary>
	/// Linear search over walls that ignores the order of the two cells. Cells are converted to IDs
	/// first, so (1, 0) and (2, 0) become 1 and 2.
	/// </summary>
	public bool HasCurtain(int x1, int y1, int x2, int y2)
	{
		int from = x1 + y1 * boardSize;
		int to = x2 + y2 * boardSize;
		for (int i = 0, imax = mCurtains.Count; i < imax; ++i)
		{
			Vector2 other = mCurtains[i];
			if ((other.x == from && other.y == to) ||
				(other.y == from && other.x == to))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Silently does nothing when either end is off the map. Both ends are flagged, and marker
	/// child 2 is shown at the destination while child 3 is shown at the source.
	/// </summary>
	public void AddPortal(int to, int from)
	{
		int tox = 0, toy = 0;
		if (!IDToGrid(to, ref tox, ref toy))
		{
			return;
		}
		
		int fromx = 0, fromy = 0;
		if (!IDToGrid(from, ref fromx, ref fromy))
		{
			return;
		}
		
		mPortalFlag[tox, toy] = true;
		mPortalFlag[fromx, fromy] = true;
		
		GameObject go = GameObject.Instantiate(mapCurtain) as GameObject;
		go.transform.parent = mapForground;
		go.transform.localPosition = GetPos(tox, toy);
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		Transform a = go.transform.GetChild(2);
		a.gameObject.SetActive(true);
		
		go = GameObject.Instantiate(mapCurtain) as GameObject;
		go.transform.parent = mapForground;
		go.transform.localPosition = GetPos(fromx, fromy);
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		Transform b = go.transform.GetChild(3);
		b.gameObject.SetActive(true);
		
		mPortals.Add(new Vector2((float)to, (float)from));
	}
	
	/// <summary>
	/// True when (x, y) is a portal destination whose source is in range and is either empty or
	/// holds a movable piece. Falling and spawning code then leaves such a cell empty for the
	/// portal to fill.
	/// </summary>
	public bool IsFromPortal(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return false;
		}
		
		if (!mPortalFlag[x, y])
		{
			return false;
		}
		
		int id = x + y * boardSize;
		for (int i = 0, imax = mPortals.Count; i < imax; ++i)
		{
			Vector2 other = mPortals[i];
			if ((int)other.x == id)
			{
				int fromx = 0;
				int fromy = 0;
				IDToGrid((int)other.y, ref fromx, ref fromy);
				if (IsInvalid(fromx, fromy))
				{
					return false;
				}
				if (!HasElement(fromx, fromy))
				{
					return true;
				}
				else
				{
					return ElemCanMove(fromx, fromy);
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Convenience form that only reports whether (x, y) is a portal source.
	/// </summary>
	public bool GetPortalTo(int x, int y)
	{
		if (!mPortalFlag[x, y])
		{
			return false;
		}
		
		int outx = 0;
		int outy = 0;
		return GetPortalTo(x, y, ref outx, ref outy);
	}
	
	/// <summary>
	/// Finds the portal whose source is (x, y) and writes its destination. The coordinates must be
	/// in range because mPortalFlag is indexed directly.
	/// </summary>
	public bool GetPortalTo(int x, int y, ref int outx, ref int outy)
	{
		if (!mPortalFlag[x, y])
		{
			return false;
		}
		
		int id = x + y * boardSize;
		for (int i = 0, imax = mPortals.Count; i < imax; ++i)
		{
			Vector2 other = mPortals[i];
			if ((int)other.y == id)
			{
				IDToGrid((int)other.x, ref outx, ref outy);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Order matters. CreateMap needs the whole layout because every cell inspects its neighbours.
	/// Reset builds the pieces, and centring moves all layers afterwards.
	/// </summary>
	public void LoadMap(int sceneID)
	{
		if (mMapLayout == null)
		{
			return;
		}
		SceneID = sceneID;
		
		CreateMap();
		
		Reset();
		
		CenterMapWidth();
		CenterMapHeight();
		
		EnterAnimation.enabled = true;
	}
	
	/// <summary>
	/// Sets one column's drop rate and rebuilds that column's table. Weights are rate * 1000,
	/// truncated, so a rate below 0.001 adds no weight.
	/// </summary>
	public static void SetTypeRate(int type, int x, float rate)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null) return;

		tt.droprate[x] = rate;
		RebuildTripletList(x);
	}
	
	/// <summary>
	/// Role drop rates are only stored here. DropElement and RecreateElements read them through
	/// RandRole, so no table is rebuilt.
	/// </summary>
	public static void SetRoleRate(int type, int role, int x, float rate)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null) return;
		if (role >= tt.roles.Count) return;
		tt.roles[role].droprate[x] = rate;
	}
	
	public static int GetCascadeCount(int type, int role)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null) return 0;
		if (role >= tt.roles.Count) return 0;
		return tt.roles[role].cascadeCount;
	}
	
	/// <summary>
	/// Queues a piece for the next refill. DropElement prefers an entry for the same column and
	/// otherwise takes the oldest entry.
	/// </summary>
	public void PreCreateElement(int x, int type, int role, int layer)
	{
		DropRole dr = new DropRole();
		dr.x = x;
		dr.type = type;
		dr.role = role;
		dr.layer = layer;
		mDropRoleCache.Add(dr);
	}
	
	public static void AddMonitorType(int type, int role, int eventmask)
	{
		TripletType tt = GetTripletType(type);
		if (tt == null) return;
		if (role >= tt.roles.Count) return;
		tt.roles[role].eventmask = eventmask;
	}
	
	/// <summary>
	/// Builds cumulative weights. Rates 0.5 and 0.3 give thresholds 500 and 800 in the order the
	/// types appear in mTripletTypes.
	/// </summary>
	public static void RebuildTripletList(int x)
	{
		mTripletTypeRandList[x].Clear();
		
		// mTripletTypeSeed is one static shared by every column, so it holds the total of
		// whichever column was rebuilt last; RandTripletType reads column x's total from its last
		// limit.
		mTripletTypeSeed = 0;
		foreach (TripletType tt in mTripletTypes)
		{
			if (tt == null || tt.droprate[x] == 0.0f || tt.type == (int)TRIPLETTYPE.T_NULL)
			{
				continue;
			}
			
			int curnum = (int)(tt.droprate[x] * 1000.0f);
			mTripletTypeSeed += curnum;
			tt.randnum[x] = mTripletTypeSeed;
			mTripletTypeRandList[x].Add(tt);
		}
	}
	
	/// <summary>
	/// Returns -1 for a column with no droppable type and the only type when there is one.
	/// Otherwise it draws from 0 up to the last threshold, exclusive. With thresholds 500 and 800,
	/// a draw of 650 picks the second type.
	/// </summary>
	public int RandTripletType(int x)
	{
		List<TripletType> ttlist = mTripletTypeRandList[x];
		if (ttlist.Count == 0)
		{
			return -1;
		}
		
		if (ttlist.Count == 1)
		{
			return ttlist[0].type;
		}
		
		int randnum = UnityEngine.Random.Range(0, ttlist[ttlist.Count - 1].randnum[x]);
		for (int i = 0; i < ttlist.Count; ++i)
		{
			TripletType tt = ttlist[i];
			if (randnum < tt.randnum[x])
			{
				return tt.type;
			}
		}
		return -1;
	}

	/// <summary>
	/// Ignores cells that are off-grid or empty, and counts of zero or less.
	/// </summary>
	public void AddLayerCount(int x, int y, int addcount)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		
		if (addcount <= 0)
		{
			return;
		}
		mElements[x, y].AddLayerCount(addcount);
	}
	
	/// <summary>
	/// Returns 0 for an ID off the map or an empty cell.
	/// </summary>
	public int GetLayerCount(int id)
	{
		int x = 0, y = 0;
		if (!IDToGrid(id, ref x, ref y))
		{
			return 0;
		}
		if (IsEmpty(x, y))
		{
			return 0;
		}
		return mElements[x, y].GetLayerCount();
	}
	
	/// <summary>
	/// Attaches an effect ID to the piece; -1 means no effect.
	/// </summary>
	public void AddEffect(int x, int y, int effectid)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		mElements[x, y].effect = effectid;
	}
	
	/// <summary>
	/// Records the origin before calling the script, so any EffectAddElement calls made during the
	/// callback can measure distance from it. The effect is then cleared so it fires only once.
	/// </summary>
	public void TriggerEffect(int x, int y)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		if (mElements[x, y].effect == -1)
		{
			return;
		}
		
		mCurEffectX = x;
		mCurEffectY = y;
		onEffectTrigger.Call(x, y, mElements[x, y].effect);
		mElements[x, y].effect = -1;
	}
	
	public void DelEffect(int x, int y)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		mElements[x, y].effect = -1;
	}
	
	/// <summary>
	/// Marks a cell for the effect being gathered. A piece that cannot take effect hits, is dead,
	/// is moving or is protected is marked -1 instead. The hit is delayed 0.08 s per cell of
	/// Manhattan distance, so a piece two columns and one row away waits 0.24 s.
	/// </summary>
	public void EffectAddElement(int x, int y)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		
		Element elem = mElements[x, y];
		
		if (!elem.CanCascadeBy(CascadeBy.E_EFFECTTRIPLET))
		{
			markedForEffectRemoval[x, y] = -1;
			return;
		}
		
		if (elem.mDead)
		{
			markedForEffectRemoval[x, y] = -1;
			return;
		}
		
		if (elem.moving)
		{
			markedForEffectRemoval[x, y] = -1;
			return;
		}
		
		if (elem.protect)
		{
			markedForEffectRemoval[x, y] = -1;
			return;
		}
		
		const float erdelay = 0.08f;
		elem.mDelay = (Mathf.Abs(x - mCurEffectX) * erdelay + Mathf.Abs(y - mCurEffectY) * erdelay);
		markedForEffectRemoval[x, y] = mEffectSN;
	}
	
	/// <summary>
	/// Consumes the current serial, so later marks use the next one. Each marked cell is hit first;
	/// if an overlay absorbed the hit, the piece's effect and animation are stopped. Then every
	/// unmarked piece that accepts nearby-effect cascades and touches a marked piece of type at
	/// most T_SPECIAL is hit as well.
	/// </summary>
	public void EffectActive(int effectid)
	{
		int effectsn = mEffectSN++;
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if (markedForEffectRemoval[x, y] == effectsn)
				{
					Element elem = mElements[x, y];
					if (elem != null)
					{
						if (!Cascade(x, y, CascadeBy.E_EFFECTTRIPLET, effectid))
						{
							elem.effect = -1;
							elem.StopAnimation(true);
						}
					}
				}
			}
		}
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if (markedForEffectRemoval[x, y] == effectsn)
				{
					continue;
				}
				
				Element elem = mElements[x, y];
				if (elem == null || elem.mDead || !elem.CanCascadeBy(CascadeBy.E_NEARBYEFFECTTRIPLET))
				{
					continue;
				}
				
				bool remove = false;
				for (int i = 0; i < 4; i++)
				{
					int nearelem_x = x + mDirOffset[i].x;
					int nearelem_y = y + mDirOffset[i].y;
					if (IsInvalid(nearelem_x, nearelem_y))
					{
						continue;
					}
					if (markedForEffectRemoval[nearelem_x, nearelem_y] == effectsn)
					{
						Element nearelem = mElements[nearelem_x, nearelem_y];
						if (nearelem.mTripletRole.type <= (int)TRIPLETTYPE.T_SPECIAL)
						{
							remove = true;
							break;
						}
					}
				}
				
				if (!remove)
				{
					continue;
				}
				
				Cascade(x, y, CascadeBy.E_NEARBYEFFECTTRIPLET, effectid);
			}
		}
		
		PushState(BState.PLAYING);
	}

	/// <summary>
	/// Sets the neighbour offsets, fetches the Lua hooks from the shared Lua state, starts
	/// background music, and caches the map and effect pools. It also spawns the cat role whose
	/// animator later plays the idle "think" states.
	/// </summary>
	void Awake()
	{
		UIEventListener.defaultFrameRate = 60;
		
		mDirOffset[0] = new DIROFFSET(-1, 0);
		mDirOffset[1] = new DIROFFSET(1, 0);
		mDirOffset[2] = new DIROFFSET(0, 1);
		mDirOffset[3] = new DIROFFSET(0, -1);
		
		LuaInterface.LuaState lua = GameStart.lual;
		onEffectTrigger = lua.GetFunction("onEffectTrigger");
		onCreateTriplet = lua.GetFunction("onCreateTriplet");
		onCascade = lua.GetFunction("onCascade");
		onTopCascade = lua.GetFunction("onTopCascade");
		onBottomCascade = lua.GetFunction("onBottomCascade");
		onRound = lua.GetFunction("onRound");
		onTimer = lua.GetFunction("onTimer");
		onSwap = lua.GetFunction("onSwap");
		onStep = lua.GetFunction("onStep");
		onRoleChange = lua.GetFunction("onRoleChange");
		onUseItem = lua.GetFunction("onUseItem");
		onGameReady = lua.GetFunction("onGameReady");
		getScoreRange = lua.GetFunction("getScoreRange");
		onCreateElement = lua.GetFunction("onCreateElement");
		onCreateTopElement = lua.GetFunction("onCreateTopElement");
		onCreateBottomElement = lua.GetFunction("onCreateBottomElement");
		onGameOut = lua.GetFunction("onGameOut");

		// Picks one of two battle tracks with equal chance.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			MusicManager.instObj.PlayBackground("sound/music_battle1.ogg");
		}
		else
		{
			MusicManager.instObj.PlayBackground("sound/music_battle2.ogg");
		}
		
		_holeGrids = null;
		mMapPool = PoolManager.Pools["map"];
		mGuiEffectPool = PoolManager.Pools["effectpool"];
		mGameEffectPool = PoolManager.Pools["gameeffect"];

		var gui = PoolManager.Pools["gui"];
		// The animator is two levels below the spawned root; Update and SetRoleAnimation play
		// states on it.
		Transform t = gui.Spawn("CatRole", Vector3.zero, Quaternion.identity, GameObject.Find("rolemode").transform);
		MainRole = t.GetChild(0).GetChild(0).GetComponent<Animator> ();
		MainRole.Play ("cat1", 0, 0);
		MainRole.Update (0);
	}
	
	
	// Use this for initialization
	void Start()
	{
		((UIButton)stopButton.GetComponent("UIButton")).enabled = false;
		((UIButton)tipButton.GetComponent("UIButton")).enabled = false;
		// Start sets INIT explicitly. Because INIT is also the initial value, OnEnterState does
		// not run.
		theBoardState = BState.INIT;

		instObj = this;

		mMapLayout = new CMapInfo[boardSize, boardSize];
		mPortalFlag = new bool[boardSize, boardSize];

		mFrameSN = 0;
		BattleStep = 0;
		mGuidSeed = 1;
		mScheduleSeed = 1;
		_moveSeq = 1;
		mMoveTimer.Start();

		// Builds the per-column drop tables and clears the triplet types left over from a previous
		// battle. T_NULL is then re-registered before onGameStart, so script calls made from that
		// hook find empty tables that already hold T_NULL.
		for (int i = 0; i < boardSize; ++i)
		{
			mTripletTypeRandList[i] = new List<TripletType>();
		}
		foreach (TripletType tt in mTripletTypes)
		{
			if (tt != null)
			{
				tt.Clear();
			}
		}
		Array.Clear(mTripletTypes, 0, mTripletTypes.Length);
		
		AddTripletRole((int)TRIPLETTYPE.T_NULL, string.Empty, string.Empty, 0, 0, 0, 0);
		
		selectAnimation = GameObject.Instantiate (selectAnimationPrefab) as GameObject;
		selectAnimation.transform.parent = TheEffectBorad;
		selectAnimation.SetActive(false);
		
		LuaInterface.LuaFunction func = GameStart.lual.GetFunction("onGameStart");
		func.Call();
		
		// A battle counts as the first for this scene when no saved record exists for it.
		isFirstBattle = (BattleManager.GetBattleByLevel (SceneID) == null);
		
		// Persistence and charging only run when the database manager exists: insert the battle
		// log, charge the selected start items, then deduct the entry cost.
		if (SqliteManager.Instance != null)
		{
			BattleLog bl = new BattleLog();
			bl.gameID = SceneID;
			bl.createTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
			BattleID = SqliteManager.Instance.InsertBattleLogData(bl);
			
			// BI
			QihooManager.inst.startLevel(SceneID);
			
			if (SceneID == bossChallengeID)
			{
				UserModel.lastMedalCount++;
				SqliteManager.Instance.UpdateUserMedalCount((int)UserModel.medalCount + 1);
			}
			
			Battle b = BattleManager.GetBattleByLevel (SceneID);
			int star = (int)(b == null ? (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0 : b.star);
			int price = 0;
			
			for (int i = 0; i < 3; i++)
			{
				if (StartBattleController.mSelectItem[i])
				{
					// On specific scenes with no star yet, particular start-item slots are skipped
					// and not charged.
					if (star == 0 && ((i == 0 && SceneID == 9) 
									  || (i == 1 && (SceneID == 11 || SceneID == 13)) 
									  || i == 2 && SceneID == 23))
					{
						continue;
					}
					
					ItemData itemData = ItemDataManager.getData(MainController.mUsedItem[i]);
					price += itemData.price;
					UM.Use(itemData.name, 1, itemData.price);
					QihooManager.inst.buy(itemData.name, itemData.itemID.ToString(), 1, "金币", itemData.price);
				}
			}
			
			// Money is deducted only when the total price fits the current balance.
			if (price <= (int)UserModel.money)
			{
				SqliteManager.Instance.UpdateUserMoney((int)UserModel.money - price, (int)ChurrencyType.ITEM_COST_USE);
			}
			
			if (MainController.goalType == GOALTYPE.G_TYPE_ACTIVITY)
			{
				if ((int)UserModel.medalCount > 2)
				{
					// Activity battles subtract 50 from this currency once more than two medals
					// are held, clamped at zero, so 30 becomes 0.
					int rwCnt = ((int)UserModel.rmb - 50) < 0 ? 0 : ((int)UserModel.rmb - 50);
					SqliteManager.Instance.UpdateUserRmb(rwCnt, (int)ChurrencyType.ACTIVITY_CONSUME, string.Empty);
				}
			}
			else
			{
				// Other battles cost 5 energy, clamped at zero.
				int engCnt = ((int)UserModel.energy - 5) < 0 ? 0 : ((int)UserModel.energy - 5);
				SqliteManager.Instance.UpdateUserEnergy(engCnt, (int)ChurrencyType.BATTLE_COST_ENERGY);
			}
		}
		
		// Counts consecutive starts of the same scene; a different scene restarts the count at 1.
		if (SceneID != lastSceneid) loseCnt = 0;
		loseCnt++;
		lastSceneid = SceneID;

		EventDispatcher.Instance ().addEventListener ( ModuleEvent.BATTLE_RESTART,new EventDispatcher.EventCallback ( OnClosePanel ));
	}
	
	
	
	/// <summary>
	/// Tells the script the game is ending, releases schedule callbacks and role data, and clears
	/// animation lists, because the static tables outlive this object. The level's guides stop
	/// listening to its rounds.
	/// </summary>
	void OnDestroy()
	{
		if (onGameOut != null)
		{
			onGameOut.Call();
		}
		EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND, GuideController.OnBattleRound);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_ON_ROUND, GuideController.OnBossRound);
		
		// The add-step item is used once: its flag and the third start-item slot are cleared on
		// exit.
		if (HelpUsePanel.isUseAddStep)
		{
			HelpUsePanel.isUseAddStep = false;
			StartBattleController.mSelectItem[2] = false;
		}
		
		
		
		// Every slot is scanned, not only up to mScheduleListCount, so callbacks left in slots
		// above the current count are disposed too.
		for (int i = 0, imax = mSchedules.Length; i < imax; ++i)
		{
			ScheduleItem si = mSchedules[i];
			if (si.cb != null)
			{
				si.cb.Dispose();
				si.cb = null;
			}
		}
		mScheduleListCount = 0;
		
		foreach (TripletType tt in mTripletTypes)
		{
			if (tt != null)
			{
				tt.Clear();
			}
		}
		
		mSpriteAnimations.Clear();
		mGoalAnimations.Clear();
		mPointAnimations.Clear();

		EventDispatcher.Instance ().removeEventListener ( ModuleEvent.BATTLE_RESTART,new EventDispatcher.EventCallback ( OnClosePanel ));
	}
	
	public void OnClosePanel( EventBase eb)
	{

	}
	
	/// <summary>
	/// Queuing PLAYING starts the first fall and match pass.
	/// </summary>
	public void StartGame()
	{
		PushState(BState.PLAYING);
		isFirstWin = false;
	}

	/// <summary>
	/// A piece with an effect attached keeps its own animation and skips the emote. The selection
	/// marker is moved onto the cell.
	/// </summary>
	void SelectAt(int x, int y)
	{
		Element elem = mElements[x, y];
		if (elem != null && elem.effect == -1)
		{
			elem.PlayAnimation("emote", 12, false, null);
		}

		LuaGameScript.PlaySound("sound/Keyboard");
		
		Vector2 pos = GetPos(x, y);
		
		selectAnimation.SetActive(true);
		selectAnimation.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
		selectAnimation.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Returns the centre of a cell in board-local units; (2, 3) gives (195, 273). The result comes
	/// from a shared static field, and callers receive a copy because Vector2 is a struct.
	/// </summary>
	public static Vector2 GetPos(int col, int row)
	{
		cachepos.x = col * gridSize + gridSize * 0.5f;
		cachepos.y = row * gridSize + gridSize * 0.5f;
		return cachepos;
	}

	/// <summary>
	/// True off the grid or when no middle piece is present. Map validity is not checked.
	/// </summary>
	bool IsEmpty(int col, int row)
	{
		if (row < 0 || row >= boardSize)
		{
			return true;
		}
		if (col < 0 || col >= boardSize)
		{
			return true;
		}
		return null == mElements[ col, row ];
	}
	
	bool ElemCanMove(int col, int row)
	{
		if (IsEmpty(col, row))
		{
			return false;
		}
		return mElements[col, row].canmove;
	}
	
	/// <summary>
	/// Also refuses cells whose overlay carries the L_SWAP constraint.
	/// </summary>
	bool ElemCanSwap(int col, int row)
	{
		if (IsEmpty(col, row))
		{
			return false;
		}
		
		if (!mElements[col, row].canmove)
		{
			return false;
		}
		
		if (instObj.HasTopConstraint(col, row, Constraint.L_SWAP))
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Off-map and not-valid cells count as blocking, an empty valid cell does not, and an occupied
	/// cell reports the piece's limitmove. Diagonal filling triggers on a blocking cell above.
	/// </summary>
	bool IsLimitMovable(int col, int row)
	{
		if (IsInvalid(col, row))
		{
			return true;
		}
		
		if (IsEmpty(col, row))
		{
			return false;
		}
			
		return mElements[col, row].limitmove;
	}
	
	/// <summary>
	/// Uses the piece's own canswap flag and ignores overlays.
	/// </summary>
	bool CanSwap(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return false;
		}
		Element elem = mElements[x, y];
		if (elem == null)
		{
			return false;
		}
		return elem.canswap;
	}
	
	/// <summary>
	/// A dead or missing overlay reports false. The coordinates must be in range because no bounds
	/// check is made.
	/// </summary>
	public bool CanTopCascadeBy(int x, int y, int type)
	{
		ElementTop et = mElementsTop[x, y];
		if (et == null)
		{
			return false;
		}
		if (et.mDead)
		{
			return false;
		}

		return et.mTripletRole.HasCascade(type);
	}
	
	/// <summary>
	/// False off the map or when no overlay is present.
	/// </summary>
	public bool HasTopConstraint(int x, int y, int con)
	{	
		if (IsInvalid(x, y))
		{
			return false;
		}
		ElementTop et = mElementsTop[x, y];
		if (et == null)
		{
			return false;
		}
		return et.mTripletRole.HasConstraint(con);
	}
	
	/// <summary>
	/// No bounds check is made, so the coordinates must be in range.
	/// </summary>
	public bool HasBottomConstraint(int x, int y, int con)
	{
		ElementBottom eb = mElementsBottom[x, y];
		if (eb == null)
		{
			return false;
		}
		return eb.mTripletRole.HasConstraint(con);
	}
	
	/// <summary>
	/// Checks range first, then validity from the [row, col] layout. Every in-range cell must
	/// already have a record.
	/// </summary>
	public bool IsInvalid(int col, int row)
	{
		if (row < 0 || row >= boardSize)
		{
			return true;
		}
		if (col < 0 || col >= boardSize)
		{
			return true;
		}
		return !mMapLayout[ row, col ].valid;
	}
	
	/// <summary>
	/// Shifts (col, row) one cell toward dir, using the mapping described at DIR, then applies the
	/// normal validity check.
	/// </summary>
	bool IsInvalid(int col, int row, DIR dir)
	{
		switch (dir)
		{
		case DIR.LEFT:
			col++;
			break;
		case DIR.TOP:
			row--;
			break;
		case DIR.RIGHT:
			col--;
			break;
		case DIR.BOTTOM:
			row++;
			break;
		case DIR.TOPLEFT:
			col++;
			row--;
			break;
		case DIR.TOPRIGHT:
			row--;
			col--;
			break;
		case DIR.BOTTOMLEFT:
			row++;
			col++;
			break;
		case DIR.BOTTOMRIGHT:
			row++;
			col--;
			break;
		}
		
		return IsInvalid(col, row);
	}
	
	/// <summary>
	/// Replaces the piece at (x, y). With role -1 the piece is recreated at random until it ends no
	/// line of three. This loops without end if every role completes a line.
	/// </summary>
	public void CreateElementFromScript(int x, int y, int type, int role, int layer)
	{
		if (role != -1)
		{
			RemoveElementAt(x, y);
			mElements[x, y] = instObj.CreateElement(x, y, type, role, layer);
			
			if (mElements[x, y] != null)
			{
				onCreateElement.Call(x, y, type, mElements[x, y].mTripletRole.role);
			}
		}
		else
		{
			do
			{
				RemoveElementAt(x, y);
				mElements[x, y] = instObj.CreateElement(x, y, type, -1, layer);
			} while(mElements[x, y] != null && mElements[x, y].canTriplet && HasTriplet(x, y, mElements[x, y].mTripletRole.cascadetype));
			
			if (mElements[x, y] != null)
			{
				onCreateElement.Call(x, y, type, mElements[x, y].mTripletRole.role);
			}
		}
		
		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// The piece is not placed in mElements. It stays in mTempElements until a move carries it to a
	/// cell in UpdateTmpMovement, and PLAYING is queued.
	/// </summary>
	public void CreateTempElementFromScript(int x, int y, int type, int role, int layer)
	{
		Element elem = instObj.CreateElement(x, y, type, role, layer);
		if (elem != null)
		{
			mTempElements.Add(elem);
		}
		
		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// Replaces any overlay at the cell and reports the new one to the script.
	/// </summary>
	public void CreateTopElementFromScript(int x, int y, int type, int layer)
	{
		RemoveTopElementAt(x, y);
		mElementsTop[x, y] = instObj.CreateTopElement(x, y, type, layer);
		if (mElementsTop[x, y] != null)
		{
			onCreateTopElement.Call(x, y, type);
		}
		
		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// Counters are stored on the piece. Reading an empty cell gives 0.
	/// </summary>
	public void SetElementCounter(int x, int y, int counter)
	{
		Element elem = GetElement(x, y);
		if (elem == null)
		{
			return;
		}
		elem.counter = counter;
	}
	
	public int GetElementCounter(int x, int y)
	{
		Element elem = GetElement(x, y);
		if (elem == null)
		{
			return 0;
		}
		return elem.counter;
	}

	/// <summary>
	/// Tests whether a piece of cascadeType placed at (tx, ty) would complete a line of three,
	/// whatever is there now. Other cells count only with exactly that cascadetype and only when
	/// matchable. The row scan compares pairs (i - 1, i) for i from max(1, tx - 3) to min(9, tx +
	/// 3) - 1, so tx = 4 checks cells 0 to 6. Two matching pairs in a row make three cells; the
	/// column scan works the same way.
	/// </summary>
	public bool HasTriplet(int tx, int ty, int cascadeType)
	{
		//check horz
		int row = 1;
		int begin = Mathf.Max(1, tx - 3);
		int end = Mathf.Min(boardSize, tx + 3);
		
		for (int i = begin; i < end; i++)
		{
			int ctype = -1;
			int lctype = -1;
			if (i == tx)
			{
				ctype = cascadeType;
			}
			else
			{
				ctype = GetCascadeType(i, ty, cascadeType);
			}
			if (i - 1 == tx)
			{
				lctype = cascadeType;
			}
			else
			{
				lctype = GetCascadeType(i - 1, ty, cascadeType);
			}

			if (CheckCascadeType(ctype, lctype))
			{
				row++;
				
				if (row >= 3)
				{
					return true;
				}
			}
			else
			{
				row = 1;
			}
		}
		
		//check vert
		row = 1;
		begin = Mathf.Max(1, ty - 3);
		end = Mathf.Min(boardSize, ty + 3);
		
		for (int i = begin; i < end; i++)
		{
			int ctype = -1;
			int lctype = -1;
			if (i == ty)
			{
				ctype = cascadeType;
			}
			else
			{
				ctype = GetCascadeType(tx, i, cascadeType);
			}
			if (i - 1 == ty)
			{
				lctype = cascadeType;
			}
			else
			{
				lctype = GetCascadeType(tx, i - 1, cascadeType);
			}

			if (CheckCascadeType(ctype, lctype))
			{
				row++;
				
				if (row >= 3)
				{
					return true;
				}
			}
			else
			{
				row = 1;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Shared buffer for GetPos, plus the 180-degree z rotation given to pieces, grid cells and
	/// pooled effects.
	/// </summary>
	static UnityEngine.Vector2 cachepos = UnityEngine.Vector2.zero;
	Quaternion elemEuler = Quaternion.Euler(0, 0, 180);

	/// <summary>
	/// Builds a piece but does not store it in mElements; callers do that. The type must be
	/// registered. Role -1 picks at random unless the type has one role. Cached roots from
	/// m_elementsCache are reused last-in first-out before the pool spawns a new one. A reused
	/// piece is dropped from mTempElements, cleared and re-skinned.
	/// </summary>
	public Element CreateElement(int x, int y, int type, int roleidx, int layer)
	{
		TripletType tt = GetTripletType(type);
		int rolecount = tt.roles.Count;
		if (rolecount == 0)
		{
			return null;
		}
		
		if (roleidx == -1 && rolecount == 1)
		{
			roleidx = 0;
		}
		
		TripletRole def;
		if (roleidx == -1)
		{
			def = tt.roles[UnityEngine.Random.Range(0, rolecount)];
		}
		else
		{
			if (roleidx >= rolecount)
			{
				// The error reports the role as one-based.
				Console.error("invalid role index:" + (roleidx + 1));
				return null;
			}
			def = tt.roles[roleidx];
		}
		
		Vector2 pos = GetPos(x, y);
		Transform prefab = null;
		
		int cacheCount = m_elementsCache.Count;
		if (cacheCount > 0)
		{
			prefab = m_elementsCache[cacheCount - 1];
			m_elementsCache.RemoveAt(cacheCount - 1);
			prefab.gameObject.SetActive(true);
			prefab.localPosition = (Vector3) pos;
			prefab.localRotation = elemEuler;
			prefab.localScale = Vector3.one;
		}
		else
		{
			prefab = mMapPool.Spawn(rolePrefab.transform, (Vector3) pos, elemEuler, TheBoard);
		}

		if (prefab == null)
		{
			return null;
		}

		GameObject go = prefab.gameObject;
		// The Element component sits two levels below the spawned root, at child 0 then child 1.
		Element elem = prefab.GetChild(0).GetChild(1).GetComponent<Element>();
		
		for (int i = 0, imax = mTempElements.Count; i < imax; ++i)
		{
			if (mTempElements[i] == elem)
			{
				mTempElements.RemoveAt(i);
				break;
			}
		}

		elem.Clear();
		
		Transform face = elem.ForceRoot.GetChild(0);
		face.gameObject.SetActive(false);
		
		Transform up = elem.ForceRoot.GetChild(2);
		up.gameObject.SetActive(false);

		Transform down = elem.ForceRoot.GetChild(3);
		down.gameObject.SetActive(false);
		
		elem.mTripletRole = def;
		elem.mLayer = layer;
		elem.mGuid = mGuidSeed++;
		
		elem.mx = x;
		elem.my = y;
		// Pieces created while onCreateTriplet runs inherit protection from mProtectFlag.
		elem.protect = mProtectFlag;
		
		UISprite sprite = elem.gameObject.GetComponent<UISprite>();
		sprite.atlas = def.atlas;
		sprite.spriteName = def.GetLayerName(elem.mLayer);
		sprite.MarkAsChanged();

		// When the atlas lacks the layer sprite, a frame animation with prefix "def" is used if it
		// has frames. Otherwise the prefix is emptied and the animation disabled.
		UISpriteAnimation ani = elem.ani;
		if (sprite.atlas != null)
		{
			if (sprite.atlas.GetSprite(sprite.spriteName) == null)
			{
				ani.namePrefix = "def";
				if (ani.frames == 0)
				{
					ani.namePrefix = string.Empty;
				}
				if (ani.frames > 0)
				{
					ani.enabled = true;
				}
				else
				{
					ani.enabled = false;
				}
			}
			else
			{
				ani.enabled = false;
			}
		}
		else
		{
			ani.enabled = false;
		}
		
		if (ani.enabled)
		{
			ani.framesPerSecond = 20;
		}
		
		UIWidget widget = elem.gameObject.GetComponent<UIWidget>();
		widget.depth = def.depth;
		widget.color = new Color(1.0f, 1.0f, 1.0f);
		widget.width = gridSize;
		widget.height = gridSize;
		
		return elem;
	}
	
	/// <summary>
	/// Re-skins a piece in place, reset to layer 1 with no effect. It is ignored while a swap is
	/// being resolved and when the role index is out of range. PLAYING is queued so new lines are
	/// found.
	/// </summary>
	public void ChangeElement(int x, int y, int type, int roleidx)
	{
		if (theBoardState == BState.SWAPPING)
		{
			return;
		}
		
		Element elem = GetElement(x, y);
		if (null == elem)
		{
			return;
		}

		TripletType tt = GetTripletType(type);
		int rolecount = tt.roles.Count;
		if (roleidx >= rolecount)
		{
			return;
		}

		TripletRole def = tt.roles[roleidx];
		elem.mTripletRole = def;
		elem.mLayer = 1;
		elem.effect = -1;
		
		UISprite sprite = elem.gameObject.GetComponent<UISprite>();
		sprite.atlas = def.atlas;
		sprite.spriteName = def.GetLayerName(elem.mLayer);
		UISpriteAnimation ani = elem.gameObject.GetComponent<UISpriteAnimation>();
		if (sprite.atlas != null)
		{
			if (sprite.atlas.GetSprite(sprite.spriteName) == null)
			{
				ani.namePrefix = "def";
				if (ani.frames == 0)
				{
					ani.namePrefix = string.Empty;
				}
				if (ani.frames > 0)
				{
					ani.enabled = true;
					ani.ResetToBeginning();
				}
				else
				{
					ani.enabled = false;
				}
			}
			else
			{
				ani.enabled = false;
			}
		}
		else
		{
			ani.enabled = false;
		}

		UIWidget widget = elem.gameObject.GetComponent<UIWidget>();
		widget.depth = def.depth;
		widget.color = new Color(1.0f, 1.0f, 1.0f);
		widget.width = gridSize;
		widget.height = gridSize;
		
		PushState(BState.PLAYING);
	}
	
	/// <summary>
	/// The 180-degree base keeps the piece upright under the board rotation; the angle is added on
	/// top.
	/// </summary>
	public void SetElementAngle(int x, int y, int angle)
	{
		Element elem = GetElement(x, y);
		if (null == elem)
		{
			return;
		}
		
		elem.root.localRotation = Quaternion.Euler(0.0f, 0.0f, 180 + angle);
	}
	
	/// <summary>
	/// Picks a random role and instantiates a fresh object, not a pooled one. The sprite follows
	/// the layer only for roles with more than one layer. If the atlas has "layer_bg" and a middle
	/// piece already sits in the cell, that piece's background is enabled with this atlas, so
	/// middle pieces must be created first.
	/// </summary>
	public ElementTop CreateTopElement(int x, int y, int type, int layer)
	{
		TripletType tt = GetTripletType(type);
		int rolecount = tt.roles.Count;
		if (rolecount == 0)
		{
			return null;
		}
		
		TripletRole def = tt.roles[UnityEngine.Random.Range(0, rolecount)];
		GameObject go = GameObject.Instantiate(roleTopPrefab) as GameObject;
		go.transform.parent = TheTopBoard;

		Vector2 pos = GetPos(x, y);

		go.transform.localPosition = (Vector3)pos;
		go.transform.localScale = Vector3.one;

		go = go.transform.GetChild(0).gameObject;

		ElementTop elem = go.GetComponent<ElementTop>();
		elem.mTripletRole = def;
		elem.mLayer = layer;
		elem.mGuid = mGuidSeed++;
		
		elem.mx = x;
		elem.my = y;
		
		UISprite sprite = go.GetComponent<UISprite>();
		sprite.atlas = def.atlas;
		if (def.layer > 1)
		{
			sprite.spriteName = def.GetLayerName(elem.mLayer);
		}

		//change bottom sprite
		Element bottomElem = mElements[x, y];
		if (sprite.atlas.GetSprite("layer_bg") != null && bottomElem != null)
		{
			UIWidget bottomWidget = bottomElem.GetComponent<UIWidget>();
			Transform bottomBG = bottomElem.transform.parent.GetChild(0);
			bottomBG.gameObject.SetActive(true);
			UISprite bgSprite = bottomBG.GetComponent<UISprite>();
			bgSprite.atlas = def.atlas;
			bgSprite.spriteName = "layer_bg";
			UIWidget widget = bottomBG.GetComponent<UIWidget>();
			widget.depth = bottomWidget.depth;
		}

		return elem;
	}
	
	/// <summary>
	/// Builds the underlay described by the layout cell, always with the first role of the type and
	/// the layer count from bottomparam.
	/// </summary>
	ElementBottom CreateMapBottomElement(int x, int y)
	{
		CMapInfo mapElem = mMapLayout[y, x];
		if (mapElem == null)
		{
			return null;
		}
		
		TripletType tt = GetTripletType(mapElem.bottom);
		int rolecount = tt.roles.Count;
		if (rolecount == 0)
		{
			return null;
		}
		
		TripletRole def = tt.roles[0];
		GameObject go = GameObject.Instantiate(roleBottomPrefab) as GameObject;
		go.transform.parent = TheBottomBoard;
		
		Vector2 pos = GetPos(x, y);

		go.transform.localPosition = (Vector3)pos;
		go.transform.localScale = Vector3.one;
		
		go = go.transform.GetChild(0).gameObject;

		ElementBottom elem = go.GetComponent<ElementBottom>();
		elem.mx = x;
		elem.my = y;
		elem.mTripletRole = def;
		elem.mLayer = mapElem.bottomparam;
		
		UISprite sprite = go.GetComponent<UISprite>();
		sprite.atlas = def.atlas;
		sprite.spriteName = def.GetLayerName(elem.mLayer);
		
		return elem;
	}
	
	/// <summary>
	/// Chooses what falls into (x, y): a queued piece for this column, else the oldest queued
	/// piece, else a random type from the column table and a random role. The piece is stored in
	/// the grid and lifted to height offset so it can fall into place. Returns null when no type is
	/// droppable.
	/// </summary>
	Element DropElement(int x, int y, float offset)
	{
		int type = -1;
		int role = -1;
		
		int layer = 1;
		
		if (mDropRoleCache.Count > 0)
		{
			bool precreate = false;
			foreach (DropRole dr in mDropRoleCache)
			{
				if (dr.x == x)
				{
					type = dr.type;
					role = dr.role;
					layer = dr.layer;
					mDropRoleCache.Remove(dr);
					precreate = true;
					break;
				}
			}
			if (!precreate)
			{
				DropRole dr = mDropRoleCache[0];
				type = dr.type;
				role = dr.role;
				layer = dr.layer;
				mDropRoleCache.RemoveAt(0);
			}
		}
		
		if (type == -1)
		{
			type = RandTripletType(x);
		}
		if (type == -1)
		{
			return null;
		}
		
		TripletType tt = GetTripletType(type);
		if (role == -1 && tt.roles.Count > 1)
		{
			role = tt.RandRole(x);
		}
		
		Element obj = CreateElement(x, y, type, role, layer);
		if (obj == null)
		{
			return null;
		}

		mElements[x, y] = obj;
		Transform tr = obj.root;
		tr.localPosition = new Vector3(tr.localPosition.x, offset, tr.localPosition.z);
		
		onCreateElement.Call(x, y, type, obj.mTripletRole.role);
		return obj;
	}
	
	/// <summary>
	/// Writes the world position of the boss piece's corner half a cell along +x and -y. Returns
	/// false when there is no boss cell or the piece there is no longer a boss role.
	/// </summary>
	public bool GetBossPosition(ref Vector3 pos)
	{
		if (mBossX == -1 || mBossY == -1)
		{
			return false;
		}
		
		Element boss = GetElement(mBossX, mBossY);
		if (boss == null)
		{
			return false;
		}
		
		if (boss.mTripletRole.boss)
		{
			pos = boss.root.parent.TransformPoint(boss.root.localPosition + new Vector3(gridSize * 0.5f, -gridSize * 0.5f, 0.0f));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Build order: locate the boss, create fixed-role pieces, create underlays and overlays, then
	/// refill random-role cells until the board has no ready line and at least one move. Finally
	/// boss borders are drawn.
	/// </summary>
	void RecreateElements()
	{
		//find boss first
		mBossX = -1;
		mBossY = -1;
		
		// Scans columns from high x downward and rows from y = 0, so the boss is the first boss
		// cell in the highest column that has one.
		for (int x = boardSize - 1; x >= 0; --x)
		{
			for (int y = 0; y < boardSize; ++y)
			{
				CMapInfo mapinfo = mMapLayout[y, x];
				if (!mapinfo.valid) continue;
				if ((mapinfo.type > (int)TRIPLETTYPE.T_HEATER &&
					 mapinfo.type <= (int)TRIPLETTYPE.T_HEATER_MAX))
				{
					mBossX = x;
					mBossY = y;
					break;
				}
			}
			if (mBossX != -1 && mBossY != -1)
			{
				break;
			}
		}

		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				// An exception while creating a fixed piece is swallowed, leaving that cell empty.
				try
				{
					CMapInfo mapinfo = mMapLayout[y, x];
					if (!mapinfo.valid) continue;

					if (mapinfo.role != 0 && mapinfo.type != (int)TRIPLETTYPE.T_NULL)
					{
						mElements[x, y] = CreateElement(x, y, mapinfo.type, mapinfo.role - 1, mapinfo.layer);
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				CMapInfo mapinfo = mMapLayout[y, x];
				if (!mapinfo.valid) continue;
				
				if (mapinfo.bottom != (int)TRIPLETTYPE.T_NULL)
				{
					mElementsBottom[x, y] = CreateMapBottomElement(x, y);
				}
				
				if (mapinfo.top != (int)TRIPLETTYPE.T_NULL)
				{
					mElementsTop[x, y] = CreateTopElement(x, y, mapinfo.top, mapinfo.topparam);
				}
			}
		}

		do
		{
			for (int y = 0; y < boardSize; ++y)
			{
				for (int x = 0; x < boardSize; ++x)
				{
					CMapInfo mapinfo = mMapLayout[y, x];
					if (!mapinfo.valid) continue;
					
					if (mapinfo.role == 0)
					{
						// Each pass rebuilds every random cell. From the second pass on, removing
						// the previous piece also queues PLAYING.
						RemoveElementAt(x, y);
						if (mapinfo.valid && mapinfo.type != (int)TRIPLETTYPE.T_NULL)
						{
							TripletType tt = GetTripletType(mapinfo.type);
							if (tt.roles.Count <= 1)
							{
								mElements[x, y] = CreateElement(x, y, mapinfo.type, -1, mapinfo.layer);
							}
							else
							{
								// Draws roles while skipping any role that would complete a line
								// here. IgnoreRole excludes a rejected role from later draws, and
								// UnIgnoreAll restores the type afterwards. A -1 draw leaves the
								// cell empty.
								int rolerand = -1;
								do
								{
									rolerand = tt.RandRole(x);
									if (rolerand == -1)
									{
										break;
									}
									if (HasTriplet(x, y, tt.roles[rolerand].cascadetype))
									{
										tt.IgnoreRole(rolerand);
										rolerand = -1;
									}
									else
									{
										break;
									}
								}while (rolerand == -1);
								tt.UnIgnoreAll();
								
								if (rolerand != -1)
								{
									mElements[x, y] = CreateElement(x, y, mapinfo.type, rolerand, mapinfo.layer);
								}
							}
						}
					}
				}
			}
		}while (CountMatch3() || !TripletMovesLeft());
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				CMapInfo mapinfo = mMapLayout[y, x];
				if (!mapinfo.valid) continue;
				
				if (mapinfo.type > (int)TRIPLETTYPE.T_HEATER &&
					mapinfo.type <= (int)TRIPLETTYPE.T_HEATER_MAX)
				{
					AddHeaterSide(x, y);
				}
			}
		}
	}
	
	/// <summary>
	/// When no move remains, it pauses, opens the tip panel and queues the REST shuffle two seconds
	/// later; those are skipped if PAUSE or REST is already queued. It returns true whenever no
	/// move is left.
	/// </summary>
	public bool CheckResetElements()
	{
		if (!TripletMovesLeft())
		{
			if (!HasState(BState.PAUSE) && !HasState(BState.REST))
			{
				PushState(BState.PAUSE);
				OpenPanelEvent ope = new OpenPanelEvent();
				ope.eventName = ModuleEvent.OPEN_PANEL;
				ope.path = "battle_tip";
				EventDispatcher.Instance().DispatchEvent(ope);
				
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
				{
					PushState(BState.REST);
				}, 2.0f));
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Queues the shuffle at once, without checking for moves.
	/// </summary>
	public void ResetElements()
	{
		PushState(BState.REST);
	}

	/// <summary>
	/// Starts with fresh static grids, dropping the old references, and resets counters, timers and
	/// swap flags before rebuilding the pieces.
	/// </summary>
	public void Reset()
	{
		mElements = new Element[boardSize, boardSize];
		mElementsBottom = new ElementBottom[boardSize, boardSize];
		mElementsTop = new ElementTop[boardSize, boardSize];

		mouseClickY = mouseClickX = -1;
		CurrentlyMovingElements = 0;
		CurrentlyCascadingElements = 0;
		totalRemovedElements = 0;
		totalRemovedElementsTop = 0;
		totalRemovedElementsBottom = 0;

		mValidateSwap = false;
		
		hintTimer = 0f;
		hintTargetTimer = 0f;
		thinkTimer = 0f;

		mSwapBegin = false;
		mNewSwap = true;
		
		hintElements = new List<Element>(16);
		RecreateElements();
	}

	/// <summary>
	/// For each cell it updates the overlay, piece and underlay in turn and removes any flagged for
	/// deletion. It returns true while something is still dying or a piece still has force, which
	/// keeps PLAYING alive.
	/// </summary>
	bool UpdateElements(float delta)
	{
		bool needElementFrameSN = false;
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				ElementTop et = mElementsTop[x, y];
				if (et != null)
				{
					et.DoUpdate();
					if (et.mToDelete)
					{
						RemoveTopElementAt(x, y);
					}
					else
					{
						if (et.mDead)
						{
							needElementFrameSN = true;
						}
					}
				}
				
				Element elem = mElements[x, y];
				if (elem == null)
				{
					continue;
				}
				elem.DoUpdate(delta);
				if (elem.mToDelete)
				{
					RemoveElementAt(x, y);
				}
				else
				{
					if (elem.mDead)
					{
						needElementFrameSN = true;
					}
					if (elem.hasForce)
					{
						needElementFrameSN = true;
					}
				}
				
				ElementBottom eb = mElementsBottom[x, y];
				if (eb != null)
				{
					eb.DoUpdate();
					if (eb.mToDelete)
					{
						RemoveBottomElementAt(x, y);
					}
					else
					{
						if (eb.mDead)
						{
							needElementFrameSN = true;
						}
					}
				}
			}
		}
		
		return needElementFrameSN;
	}
	
	/// <summary>
	/// Vertical falls and refills run first, or the board counts as busy when moves are disabled.
	/// Matches are then removed. Diagonal side-falls are tried only when nothing else happened, so
	/// they wait for vertical movement to finish.
	/// </summary>
	bool CheckPlayMode(bool isPlayMode)
	{
		if (mMoveEnabled)
		{
			if (CheckForFallingElements())
			{
				isPlayMode = true;
			}
		}
		else
		{
			isPlayMode = true;
		}
		
		if (RemoveTriplets())
		{
			isPlayMode = true;
		}
		
		if (!isPlayMode)
		{
			isPlayMode = CheckSideFalling();
		}
		return isPlayMode;
	}

	public void ActiveButton()
	{
		((UIButton)stopButton.GetComponent("UIButton")).enabled = true;
		((UIButton)tipButton.GetComponent("UIButton")).enabled = true;
	}
	
	public void buttonActive()
	{
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
		{
			ActiveButton();
		}, 0.5f));
	}
	
	/// <summary>
	/// Each valid schedule loses one fixed step of time and fires once when it reaches zero; its
	/// callback is then disposed. Slots are only recycled when all have fired and none were added
	/// during the scan, because a callback may call Schedule and append beyond scanCnt.
	/// </summary>
	void FixedUpdate()
	{
		if (mScheduleListCount > 0)
		{
			int scanCnt = mScheduleListCount;
			
			bool remain = false;
			for (int i = 0; i < scanCnt; ++i)
			{
				ScheduleItem si = mSchedules[i];
				if (!si.valid) continue;
				
				si.remain -= UnityEngine.Time.fixedDeltaTime;
				if (si.remain <= 0f)
				{
					si.remain = 0f;
					si.valid = false;
					
					if (si.cb != null)
					{
						si.cb.Call();
						si.cb.Dispose();
						si.cb = null;
					}
				}
				else
				{
					remain = true;
				}
				
				mSchedules[i] = si;
			}
			
			if (!remain)
			{
				if (scanCnt == mScheduleListCount)
				{
					mScheduleListCount = 0;
				}
			}
		}
		
		UpdateEffect(UnityEngine.Time.fixedDeltaTime);
		UpdateEffectFollow();
		
		// update elements
		if (theBoardState == BState.PLAYING)
		{
			// While PLAYING, hint timers restart and the hint list is marked stale.
			hintDirty = true;
			hintShowed = false;
			hintTimer = 0f;
			hintTargetTimer = 0f;
			thinkTimer = 0f;

			bool needElementFrame = UpdateElements(UnityEngine.Time.fixedDeltaTime);
			// The board ends a round only after two consecutive quiet steps. The second one sets
			// mNewRound and checks whether any move remains.
			if (!CheckPlayMode(needElementFrame) && CurrentlyMovingElements == 0)
			{
				if (!mAlwaysPlay)
				{
					if (mTranslateToSwapping)
					{
						mTranslateToSwapping = false;
						mNewRound = true;

						CheckResetElements();
					}
					else
					{
						mTranslateToSwapping = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// A mouse release re-arms selection even when the board is busy. The REST state and an
	/// inactive board skip the rest.
	/// </summary>
	void Update()
	{
		++mFrameSN;

		if (!Input.touchSupported && Input.GetMouseButtonUp(0))
		{
			mNewSwap = true;
		}

		if (theBoardState == BState.REST)
		{
			return;
		}
		
		if (!isActive)
		{
			return;
		}
		
		// run swap and effects
		if (theBoardState == BState.IDLE)
		{
			if (mNewRound)
			{
				onRound.Call();
				mNewRound = false;

				// One guided scene at a particular guide step skips the round event here; it is
				// sent after a matching swap instead.
				if (SceneID != 111 || GuideController.currentStep != MapGuideConfig.getData(SceneID).num)
				{
					EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_ON_ROUND, null);
				}
			}
			
			if (mTimerEnabled)
			{
				onTimer.Call(RealTime.deltaTime);
			}
			
			if (CurrentlyMovingElements == 0 && !freezed)
			{
				hintTimer += UnityEngine.Time.deltaTime;
				hintTargetTimer += UnityEngine.Time.deltaTime;
				thinkTimer += UnityEngine.Time.deltaTime;
				
				// Every 5 seconds a target hint may show. With one goal it shows when a draw below
				// the goal count exceeds the pieces remaining; count 10 with 2 remaining shows on
				// draws 3 to 9, seven chances in ten.
				if (hintTargetTimer >= 5.0f)
				{
					hintTargetTimer = 0.0f;

					bool showState = false;
					if (lastSceneid == 7)
					{
						showState = true;
					}
					else if (MainController.goalList.Count == 1)
					{
						int remain = GetRemainTargetCnt(MainController.goalList[0].type);
						if (UnityEngine.Random.Range(0, MainController.goalList[0].count) > remain)
						{
							showState = true;
						}
					}

					if (showState)
					{
						ShowTargetHint();
					}
				}
				// Every 8 seconds a stale hint list is rebuilt over the following frames;
				// otherwise a hint is shown.
				if (hintTimer >= 8.0)
				{
					hintTimer = 0f;

					if (hintDirty)
					{
						hintDirty = false;
						hintShowed = false;
						StartCoroutine(UpdateHintElements());
					}
					else
					{
						ShowRandomHint();
					}

					BattleUI.instObj.ShowBattleCat("battle_cat3");
				}
				
				// After 10 idle seconds the cat plays "cat3" once. At 15 seconds it returns to
				// "cat1" and the timer restarts.
				if (thinkTimer >= 10.0f)
				{
					if (thinkTimer >= 15.0f)
					{
						MainRole.Play ("cat1", 0, 0);
						thinkTimer = 0;
					}
					else
					{
						if (!MainRole.GetCurrentAnimatorStateInfo (0).IsName ("cat3"))
						{
							MainRole.Play ("cat3", 0, 0);
						}
					}
				}
				
				// Shows a hint as soon as the rebuilt list is ready, once per rebuild.
				if (!hintDirty && !hintShowed)
				{
					ShowRandomHint();
				}
				
				// input
				
				if (m_useItem != null && m_useItem.useOnElement)
				{
					if (Input.GetMouseButton(0))
					{
						Vector3 wpos = uiCamera.ScreenToWorldPoint(Input.mousePosition);
						Vector3 tpos = TheBoard.InverseTransformPoint(wpos);
						// Board-local units convert to a cell by integer division by gridSize;
						// (200, 100) is cell (2, 1).
						if (tpos.x >= 0.0f && tpos.y >= 0.0f)
						{
							int x = (int)tpos.x / GameController.gridSize;
							int y = (int)tpos.y / GameController.gridSize;
							if (x < boardSize && y < boardSize)
							{
								Element elem = GetElement(x, y);
								if (elem != null)
								{
									if (elem.mTripletRole.cascadetype != (int)TRIPLETCASCADETYPE.C_NULL ||
										elem.mTripletRole.cascadecondition != (int)TRIPLETCASCADECONDITION.C_NULL)
									{
										LuaGameScript.PlaySound("sound/Keyboard");
										
										if (m_useItem != null && m_useItem.useOnElement)
										{
											GameObject G = CacheGUI.inst.shownGuid;
											if (G!=null)
											{
												if (MainController.SceneID == 5 && G.activeSelf)
												{
													m_useItem.cb.Call(3,1);
												}
												else
													if(MainController.SceneID == 7 && G.activeSelf)
												{
													m_useItem.cb.Call(5,8);
												}
											}
											else
											{
												m_useItem.cb.Call(x, y);
											}
											
											if (G!=null)
											{
												if (MainController.SceneID == 5 && G.activeSelf)
												{
													GuideController.ShowMapGuideStep(5,3);
												}
												if (MainController.SceneID == 7 && G.activeSelf)
												{
													GuideController.currentStep ++;
													GuideController.CheckNextMapGuide();
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					UpdateInput();
				}
			}
		}
		// Judges a swap once both pieces have stopped. The pieces have already traded places, so
		// elemA is read from B's cell.
		if (theBoardState == BState.SWAPPING &&
			mValidateSwap &&
			CurrentlyMovingElements == 0)
		{
			Element elemA = mElements[mSwapping.elementBx, mSwapping.elementBy];
			Element elemB = mElements[mSwapping.elementAx, mSwapping.elementAy];

			bool cancel = false;
			bool swapByPlayer = true;
			if (elemA != null && elemB != null)
			{
				// An armed swap item may return true, and so may onSwap. Either result skips the
				// match check: the swap stands and counts as a step when the player made it.
				if (m_useItem != null && m_useItem.useOnSwap)
				{
					swapByPlayer = false;
					object[] useRes = m_useItem.cb.Call(mSwapping.elementBx, mSwapping.elementBy, mSwapping.elementAx, mSwapping.elementAy);
					if (useRes != null && useRes.Length > 0)
					{
						cancel = (bool) useRes[0];
					}
				}
				
				if (!cancel)
				{
					object[] onswapres = onSwap.Call(mSwapping.elementBx, mSwapping.elementBy, elemA.mTripletRole.type, elemA.mTripletRole.role, elemA.effect,
													mSwapping.elementAx, mSwapping.elementAy, elemB.mTripletRole.type, elemB.mTripletRole.role, elemB.effect);
					if (onswapres != null && onswapres.Length > 0)
					{
						cancel = (bool)onswapres[0];
					}
				}
			}
			
			bool needReset = false;
			if (!cancel)
			{
				// With no line formed, calling SwapElements again with the same pair moves both
				// pieces back and no step is counted.
				if (!CountMatch3())
				{
					SwapElements(mSwapping);
					needReset = true;
				}
				else
				{
					// A successful swap tells both roles their new positions, removes the lines,
					// queues PLAYING and counts a step before onStep runs.
					elemA.mTripletRole.OnEvent(mSwapping.elementBx, mSwapping.elementBy, UserEvent.E_POS, 0);
					elemB.mTripletRole.OnEvent(mSwapping.elementAx, mSwapping.elementAy, UserEvent.E_POS, 0);
					RemoveTriplets();
					PushState(BState.PLAYING);
					BattleStep++;
					onStep.Call();

					if (SceneID == 111 && GuideController.currentStep == MapGuideConfig.getData(SceneID).num)
					{
						EventDispatcher.Instance().DispatchEvent(ModuleEvent.BATTLE_ON_ROUND, null);
					}

					GuideController.HideGuide(false);
				}
			}
			else
			{
				if (TripletMovesLeft())
				{
					// While moves remain, both pieces are stamped with the next swap serial.
					elemA.mSwapSN = mSwapSN + 1;
					elemB.mSwapSN = mSwapSN + 1;
				}
				
				if (swapByPlayer)
				{
					GuideController.HideGuide(false);
					BattleStep++;
					onStep.Call();
				}
				else
				{
					if (MainController.SceneID == 18)
					{
						GameObject guide = CacheGUI.inst.shownGuid;
						if (guide != null && guide.activeSelf) {
							GuideController.CheckNextMapGuide();
						} else {
							GuideController.HideGuide(false);
						}
					}
				}
				
				elemA.mTripletRole.OnEvent(mSwapping.elementBx, mSwapping.elementBy, UserEvent.E_POS, 0);
				elemB.mTripletRole.OnEvent(mSwapping.elementAx, mSwapping.elementAy, UserEvent.E_POS, 0);
				
				PushState(BState.PLAYING);
			}
			
			if (!needReset) {
				Invoke("ChangeCatToIdle", 1);
			}
			
			mValidateSwap = false;
		}
	}
	
	void ChangeCatToIdle () {
	}
	
	/// <summary>
	/// Scans row ty for the first run of three or more matching pieces and plays "tip" on it. tx is
	/// not read. A run that reaches the last column is handled after the loop.
	/// </summary>
	bool ShowRandomHintHoriz(int tx, int ty)
	{
		int row_ty = ty;
		int row = 1;
		int randBegin = 0;
		int randEnd = -1;
		for (int x = 1; x < boardSize; x++)
		{
			if (HasTripletElement(x, row_ty) && HasTripletElement(x - 1, row_ty) && 
				CheckCascadeType(mElements[x, row_ty].cascadeType, mElements[x - 1, row_ty].cascadeType))
			{
				row++;
				randEnd = x;
			}
			else
			{
				if (row >= 3)
				{
					for (int t = randBegin; t <= randEnd; t++)
					{
						mElements[t, row_ty].PlayU3DAnimation("tip");
					}
					return true;
				}
				else
				{
					row = 1;
					randBegin = x;
					randEnd = 0;
				}
			}
		}
		if (row >= 3)
		{
			if (randEnd == boardSize - 1)
			{
				for (int t = randBegin; t <= randEnd; t++)
				{
					mElements[t, row_ty].PlayU3DAnimation("tip");
				}
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same scan down column tx. The check for a run reaching the last row sits inside the loop.
	/// </summary>
	bool ShowRandomHintVert(int tx, int ty)
	{
		int col_tx = tx;
		int col = 1;
		int randBegin = 0;
		int randEnd = -1;
		for (int y = 1; y < boardSize; y++)
		{
			if (HasTripletElement(col_tx, y) && HasTripletElement(col_tx, y - 1) && 
				CheckCascadeType(mElements[col_tx, y].cascadeType, mElements[col_tx, y - 1].cascadeType))
			{
				col++;
				randEnd = y;
			}
			else
			{
				if (col >= 3)
				{
					for (int t = randBegin; t <= randEnd; t++)
					{
						mElements[col_tx, t].PlayU3DAnimation("tip");
					}
					return true;
				}
				else
				{
					col = 1;
					randBegin = y;
					randEnd = 0;
				}
			}
				
			if (col >= 3)
			{
				if (randEnd == boardSize - 1)
				{
					for (int t = randBegin; t <= randEnd; t++)
					{
						mElements[col_tx, t].PlayU3DAnimation("tip");
					}
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Tries rows or columns first with equal chance and falls back to the other.
	/// </summary>
	bool ShowRandomHint(int tx, int ty)
	{
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			if (ShowRandomHintHoriz(tx, ty))
			{
				return true;
			}
			else
			{
				return ShowRandomHintVert(tx, ty);
			}
		}
		else
		{
			if (ShowRandomHintVert(tx, ty))
			{
				return true;
			}
			else
			{
				return ShowRandomHintHoriz(tx, ty);
			}
		}
	}
	
	/// <summary>
	/// Picks a random pair, rounding the index down to the even member. The pair is swapped in the
	/// grid only, while each piece keeps its mx and my, so scanning from either original cell finds
	/// the line the swap would make. The grid is restored before the sound plays.
	/// </summary>
	void ShowRandomHint()
	{
		if (hintElements.Count == 0)
		{
			return;
		}
		
		int idx = UnityEngine.Random.Range(0, hintElements.Count);
		if (idx % 2 != 0)
		{
			idx--;
		}
		
		Element src = hintElements[idx];
		Element tmp = hintElements[idx + 1];
		
		if (src == null || tmp == null)
		{
			return;
		}
		
		mElements[src.mx, src.my] = tmp;
		mElements[tmp.mx, tmp.my] = src;
		
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			if (!ShowRandomHint(src.mx, src.my))
			{
				ShowRandomHint(tmp.mx, tmp.my);
			}
		}
		else
		{
			if (!ShowRandomHint(tmp.mx, tmp.my))
			{
				ShowRandomHint(src.mx, src.my);
			}
		}
		mElements[src.mx, src.my] = src;
		mElements[tmp.mx, tmp.my] = tmp;
		
		LuaGameScript.PlaySound("sound/alert");

		hintShowed = true;
	}
	
	/// <summary>
	/// Counts middle pieces and underlays of the given type. The bool cast on a Unity object is
	/// false for null or destroyed objects.
	/// </summary>
	int GetRemainTargetCnt(int _type)
	{
		int iCount = 0;
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if ((bool)mElements[x, y] && mElements[x, y].mTripletRole.type == _type)
				{
					iCount++;
				}
			}
		}

		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if ((bool)mElementsBottom[x, y] && mElementsBottom[x, y].mTripletRole.type == _type)
				{
					iCount++;
				}
			}
		}
		return iCount;
	}
	
	/// <summary>
	/// Pulses a random ingredient piece. Underlays are used only when no middle piece qualifies.
	/// </summary>
	bool ShowTargetHint()
	{
		List<Element> targetHints = new List<Element>();
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if ((bool)mElements[x, y])
				{
					if (mElements[x, y].mTripletRole.type == (int)TRIPLETTYPE.T_INGREDIENT || mElements[x, y].mTripletRole.type == (int)TRIPLETTYPE.T_INGREDIENT_SHOWCOUNT)
					{
						targetHints.Add(mElements[x, y]);
					}
				}
			}
		}
		if (targetHints.Count > 0)
		{
			targetHints[UnityEngine.Random.Range(0, targetHints.Count)].PlayU3DAnimation("lesstip");
			return true;
		}
		
		List<ElementBottom> bottomhints = new List<ElementBottom>();
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				if ((bool)mElementsBottom[x, y])
				{
					if (mElementsBottom[x, y].mTripletRole.type == (int)TRIPLETTYPE.T_INGREDIENT || mElementsBottom[x, y].mTripletRole.type == (int)TRIPLETTYPE.T_INGREDIENT_SHOWCOUNT)
					{
						bottomhints.Add(mElementsBottom[x, y]);
					}
				}
			}
		}
		if (bottomhints.Count > 0)
		{
			bottomhints[UnityEngine.Random.Range(0, bottomhints.Count)].PlayU3DAnimation("lessbottomtip");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves each piece one step toward the other, using opposite directions, then swaps the grid
	/// entries. Both are stamped with the current frame so they become run anchors. Empty cells
	/// leave the grid untouched after the counter is bumped.
	/// </summary>
	void SwapElements(theSwap swap)
	{
		mSwapSN++;
		DIRECTION fromdir = DIRECTION.RIGHT, todir = DIRECTION.LEFT;
		if (swap.elementAx > swap.elementBx)
		{
			fromdir = DIRECTION.RIGHT;
			todir = DIRECTION.LEFT;
		}
		else if (swap.elementBx > swap.elementAx)
		{
			fromdir = DIRECTION.LEFT;
			todir = DIRECTION.RIGHT;
		}
		else if (swap.elementAy > swap.elementBy)
		{
			fromdir = DIRECTION.UP;
			todir = DIRECTION.DOWN;
		}
		else
		{
			fromdir = DIRECTION.DOWN;
			todir = DIRECTION.UP;
		}

		Element a = mElements[swap.elementAx, swap.elementAy];
		Element b = mElements[swap.elementBx, swap.elementBy];
		
		if (a == null || b == null)
		{
			return;
		}

		a.mFrameSN = mFrameSN;
		b.mFrameSN = mFrameSN;
		
		a.Move(swap.elementAx, swap.elementAy, fromdir, 1);
		b.Move(swap.elementBx, swap.elementBy, todir, 1);
		
		mElements[swap.elementAx, swap.elementAy] = mElements[swap.elementBx, swap.elementBy];
		mElements[swap.elementBx, swap.elementBy] = a;
	}

	/// <summary>
	/// True when (x, y) is either end of the current swap.
	/// </summary>
	public bool IsSwapElement(int x, int y)
	{
		if (mSwapping.elementAx == x && mSwapping.elementAy == y)
		{
			return true;
		}
		if (mSwapping.elementBx == x && mSwapping.elementBy == y)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both cells must hold pieces that can swap and must be exactly one step apart horizontally or
	/// vertically. Diagonal neighbours are rejected.
	/// </summary>
	public bool IsLegalSwap()
	{
		if(!HasElement(mSwapping.elementAx, mSwapping.elementAy))
		{
			return false;
		}
		
		if(!HasElement(mSwapping.elementBx, mSwapping.elementBy))
		{
			return false;
		}
		
		int xdiff = mSwapping.elementAx - mSwapping.elementBx;
		int ydiff = mSwapping.elementAy - mSwapping.elementBy;
		
		if(Mathf.Abs(xdiff) > 1 || Mathf.Abs(ydiff) > 1)
		{
			return false;
		}
		
		Element elemA = mElements[mSwapping.elementAx, mSwapping.elementAy];
		Element elemB = mElements[mSwapping.elementBx, mSwapping.elementBy];
		
		if(!elemA.canswap || !elemB.canswap)
		{
			return false;
		}

		if((Mathf.Abs(xdiff) == 1 && ydiff == 0) || (Mathf.Abs(ydiff) == 1 && xdiff == 0))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Number of pieces to drop into a spawn cell, one whose available value is 2 and that no
	/// portal feeds. It counts consecutive empty cells going to larger y until a piece, an invalid
	/// cell, a wall or a portal destination. For example, a spawn cell at y = 0 with y 0 to 2 empty
	/// and a piece at y 3 gives 3.
	/// </summary>
	int GetSpawnCount(int x, int y)
	{
		if (IsFromPortal(x, y))
		{
			return 0;
		}
		
		CMapInfo mapinfo = mMapLayout[y, x];
		if (mapinfo.available != 2)
		{
			return 0;
		}
		
		int spawn = 0;
		for (int ty = y; ty < boardSize; ++ty)
		{
			if (IsInvalid(x, ty))
			{
				break;
			}
			
			if (HasCurtain(x, ty, x, ty - 1))
			{
				break;
			}
			if (!HasElement(x, ty))
			{
				if (IsFromPortal(x, ty))
				{
					break;
				}
				
				++spawn;
			}
			else
			{
				break;
			}
		}

		return spawn;
	}

	/// <summary>
	/// Fills the empty cell (x, sy) with the nearest piece at smaller y. The search stops at an
	/// invalid cell, a wall, an empty portal destination or an immovable piece. At most one piece
	/// moves per call.
	/// </summary>
	bool ShiftElementsDown(int x, int sy)
	{
		bool moved = false;
		for (int y = sy - 1; y >= 0; --y)
		{
			if (IsInvalid(x, y))
			{
				break;
			}
			
			if (HasCurtain(x, y, x, y + 1))
			{
				break;
			}
			
			Element elem = mElements[x, y];
			if (elem == null)
			{
				if (IsFromPortal(x, y))
				{
					break;
				}
			}
			else
			{
				if (!elem.canmove)
				{
					break;
				}

				mElements[x, sy] = elem;
				elem.Move(x, y, x, sy);
				moved = true;
				mElements[x, y] = null;
				break;
			}
		}
		
		return moved;
	}
	
	/// <summary>
	/// Fills (x, y) diagonally from (x + 1, y - 1), else from (x - 1, y - 1). A source is refused
	/// when wall combinations close the corner or its piece is missing or immovable. A source still
	/// moving returns true without moving anything, so the caller waits.
	/// </summary>
	bool ShiftSideElementsDown(int x, int y)
	{
		bool bLeftDown = true;
		bool bRightDown = true;

		Element elem = null;
		int srcx = x + 1;
		int srcy = y - 1;

		if ((HasCurtain(x,y,x+1, y) && HasCurtain(x,y,x, y-1)) || (HasCurtain(srcx, srcy, srcx, y) && HasCurtain(srcx, srcy, x, y-1))
			||(HasCurtain(x,y,srcx, y) && HasCurtain(srcx, srcy, x, y-1)) || (HasCurtain(x,y,x, y-1) && HasCurtain(srcx, srcy, srcx, y)))
		{
			bLeftDown = false;
		}
		else
		{
			elem = GetElement(srcx, srcy);
			if (elem == null || !elem.canmove)
			{
				bLeftDown = false;
			}
			else if(elem.moving == true)
			{
				return true;
			}
		}
		
		if (!bLeftDown)
		{
			srcx = x - 1;

			if ((HasCurtain(x,y,x-1, y) && HasCurtain(x,y,x, y-1)) || (HasCurtain(srcx, srcy, srcx, y) && HasCurtain(srcx, srcy, x, y-1))
				||(HasCurtain(x,y,srcx, y) && HasCurtain(srcx, srcy, x, y-1)) || (HasCurtain(x,y,x, y-1) && HasCurtain(srcx, srcy, srcx, y)))
			{
				bRightDown = false;
			}
			else
			{
				elem = GetElement(srcx, srcy);
				if (elem == null || !elem.canmove)
				{
					bRightDown = false;
				}
				else if(elem.moving == true)
				{
					return true;
				}
			}
		}

		if (!bLeftDown && !bRightDown)
		{
			return false;
		}

		mElements[x, y] = elem;
		elem.Move(srcx, srcy, x, y);
		mElements[srcx, srcy] = null;
		
		
		return true;
	}

	/// <summary>
	/// Pass one, from high y down, pulls pieces into empty cells and sends idle pieces through
	/// portals to empty destinations. Pass two refills empty spawn cells. It returns true when
	/// anything moved.
	/// </summary>
	public bool CheckVerticalFalling()
	{
		bool moved = false;
		for(int y = boardSize - 1; y >= 0; y--)
		{
			for(int x = boardSize - 1; x >= 0; x--)
			{
				if(IsInvalid(x, y))
				{
					continue;
				}
				
				Element elem = mElements[x, y];
				if(elem == null)
				{
					if (!IsFromPortal(x, y))
					{
						if (ShiftElementsDown(x, y))
						{
							moved = true;
						}
					}
				}
				else if (ElemCanMove(x, y))
				{
					int pfx = 0;
					int pfy = 0;
					if (GetPortalTo(x, y, ref pfx, ref pfy))
					{
						if (IsEmpty(pfx, pfy))
						{
							mElements[pfx, pfy] = elem;
							elem.PortTo(x, y, pfx, pfy);
							mElements[x, y] = null;
							moved = true;
						}
					}
				}
			}
		}

		if (mDropEnabled)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				for (int y = 0; y < boardSize; ++y)
				{
					if (IsInvalid(x, y))
					{
						continue;
					}
					
					if (IsEmpty(x, y))
					{
						int spawncount = GetSpawnCount(x, y);
						// When any valid cell lies within spawncount cells above, only one piece
						// spawns now and the rest arrive on later passes.
						if (spawncount > 1)
						{
							bool checkallinvalid = false;
							for (int ty = y - 1, tycount = 0; tycount < spawncount && ty >= 0; --ty, ++tycount)
							{
								if (!IsInvalid(x, ty))
								{
									checkallinvalid = true;
									break;
								}
							}
							if (checkallinvalid)
							{
								spawncount = 1;
							}
						}
						
						if (spawncount > 0)
						{
							// Start height for new pieces. It begins at one cell per invalid cell
							// at the top of the column, is lowered to the lowest piece already in
							// the column, then moves up one more cell. Each further piece stacks
							// one more cell away, so with offset 0 the first lands at -78 and the
							// next at -156.
							float offset = 0.0f;
							for (int ty = 0; ty < boardSize; ++ty)
							{
								if (IsInvalid(x, ty))
								{
									offset += gridSize;
								}
								else
								{
									break;
								}
							}
							for (int ty = 0; ty < boardSize; ++ty)
							{
								if (mElements[x, ty] != null)
								{
									float low = mElements[x, ty].root.localPosition.y;
									if (low < offset)
									{
										offset = low;
									}
								}
							}
							offset += -gridSize;
							
							for (int k = spawncount - 1; k >= 0; k--)
							{
								Element obj = DropElement(x, y + k, offset);
								if (obj == null)
								{
									continue;
								}
								
								mElements[x, y + k] = obj;
								obj.Move(x, y + k);

								moved = true;
								offset += -gridSize;
							}
						}
					}
				}
			}
		}
		else
		{
			// With drops disabled the board still reports movement, so PLAYING does not settle.
			moved = true;
		}
		return moved;
	}
	
	/// <summary>
	/// After vertical falling, empty cells whose cell above is blocking or walled off are filled
	/// diagonally.
	/// </summary>
	public bool CheckForFallingElements()
	{
		bool moved = CheckVerticalFalling();
		
		for (int x = boardSize - 1; x >= 0; x--)
		{
			for (int y = 0; y < boardSize; y++)
			{
				if (IsInvalid(x, y))
				{
					continue;
				}
				
				if (!HasElement(x, y))
				{
					if (!IsFromPortal(x, y))
					{
						int subdown = y - 1;
						if (IsLimitMovable(x, subdown) || HasCurtain(x, y, x, subdown))
						{
							if (ShiftSideElementsDown(x, y))
							{
								moved = true;
							}
						}
					}
				}
			}
		}
		
		return moved;
	}
	
	/// <summary>
	/// Diagonal fill run after vertical movement stops. After one blocked-above cell fails to fill,
	/// the cells below it in the same empty run also try diagonals, even when nothing blocks them.
	/// A piece, invalid cell or portal destination ends that run.
	/// </summary>
	bool CheckSideFalling()
	{
		bool moved = false;
		
		for (int x = boardSize - 1; x >= 0; x--)
		{
			bool passLimitMove = false;
			for (int y = 0; y < boardSize; y++)
			{
				if (IsInvalid(x, y))
				{
					passLimitMove = false;
					continue;
				}
				if (!HasElement(x, y))
				{
					if (!IsFromPortal(x, y))
					{
						int subdown = y - 1;
						if (!passLimitMove)
						{
							if (IsLimitMovable(x, subdown) || HasCurtain(x, y, x, subdown))
							{
								if (ShiftSideElementsDown(x, y))
								{
									moved = true;
								}
								else
								{
									passLimitMove = true;
								}
							}
						}
						else
						{
							if (ShiftSideElementsDown(x, y))
							{
								moved = true;
								passLimitMove = false;
							}
						}
					}
					else
					{
						passLimitMove = false;
					}
				}
				else
				{
					passLimitMove = false;
				}
			}
		}
		return moved;
	}
	
	/// <summary>
	/// Checks only bounds and presence, not map validity.
	/// </summary>
	public bool HasElement(int x, int y)
	{
		if (x < 0 || y < 0 || x > boardSize - 1 || y > boardSize - 1)
		{
			return false;
		}
		
		return null != mElements[x, y];
	}
	
	/// <summary>
	/// Returns the cascade type only when it equals the requested one exactly and the piece can
	/// match; otherwise -1. HasTriplet uses it as an exact filter.
	/// </summary>
	public int GetCascadeType(int x, int y, int cascadeType)
	{
		if (IsInvalid(x, y))
		{
			return -1;
		}
		
		Element obj = mElements[x, y];
		if (obj == null || obj.mTripletRole.cascadetype != cascadeType)
		{
			return -1;
		}
		
		if (!obj.canTriplet)
		{
			return -1;
		}
		
		return obj.mTripletRole.cascadetype;
	}
	
	public bool HasTripletElement(int x, int y)
	{
		if (IsInvalid(x, y))
		{
			return false;
		}
		
		Element obj = mElements[x, y];
		if (obj == null)
		{
			return false;
		}
		return obj.canTriplet;
	}

	/// <summary>
	/// The piece handles its own removal first. The board then queues PLAYING so the gap is
	/// refilled.
	/// </summary>
	public void RemoveElementAt(int x, int y)
	{
		Element elem = mElements[x, y];
		if (elem == null)
		{
			return;
		}

		elem.OnRemove();
		mElements[x, y] = null;
		totalRemovedElements++;

		PushState(BState.PLAYING);
	}
	
	public void RemoveTopElementAt(int x, int y)
	{
		ElementTop elem = mElementsTop[x, y];
		if (elem == null)
		{
			return;
		}
		
		elem.OnRemove();
		mElementsTop[x, y] = null;
		totalRemovedElementsTop++;

		PushState(BState.PLAYING);
	}
	
	public void RemoveBottomElementAt(int x, int y)
	{
		ElementBottom elem = mElementsBottom[x, y];
		if (elem == null)
		{
			return;
		}
		
		elem.OnRemove();
		mElementsBottom[x, y] = null;
		totalRemovedElementsBottom++;
		
		PushState(BState.PLAYING);
	}

	/// <summary>
	/// True as soon as any row or column holds three consecutive matchable pieces whose masks match
	/// pairwise. This differs from GetCascadeType's exact match.
	/// </summary>
	public bool CountMatch3()
	{
		// Horizontal removal.
		for (int row = 0; row < boardSize; ++row)
		{
			int count = 1;
			for (int col = 1; col < boardSize; col++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col - 1, row) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col - 1, row].cascadeType))
				{
					count++;
					
					if (count >= 3)
					{
						return true;
					}
				}
				else
				{
					count = 1;
				}
			}
		}
		
		// Vertical removal.
		for (int col = 0; col < boardSize; col++)
		{
			int count = 1;
			for (int row = 1; row < boardSize; row++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col, row - 1) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col, row - 1].cascadeType))
				{
					count++;
					
					if (count >= 3)
					{
						return true;
					}
				}
				else
				{
					count = 1;
				}
			}
		}
		return false;
	}
	
	void UpdateEffect(float delta)
	{
		UpdateSpriteAnimation();
		UpdateEffectAnimation(delta);
		UpdateScoreLabels();
		UpdateScoreFlyAnimation();
		UpdateGoalAnimation(delta);
	}
	
	/// <summary>
	/// mGoalCount restarts each frame, so GoalAnimation staggers only the flyers started within one
	/// frame.
	/// </summary>
	void LateUpdate()
	{
		if (!isActive)
		{
			return;
		}

		mGoalCount = 0;
		UpdateState();
	}
	
	/// <summary>
	/// Finds every row run and column run of three or more and marks their cells with the run
	/// length. It resolves the marks and tells the script which shapes formed. Returns true when
	/// any run was found.
	/// </summary>
	bool RemoveTriplets()
	{
		tripletListCount = 0;
		
		Array.Clear(markedForTriplet, 0, markedForTriplet.Length);
		
		// Horizontal removal.
		for (int row = 0; row < boardSize; ++row)
		{
			int count = 1;
			int begin = 0;
			int end = -1;
				
			for (int col = 1; col < boardSize; col++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col - 1, row) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col - 1, row].cascadeType))
				{
					count++;
					
					end = col;
					
					continue;
				}
				else
				{
					if (count >= 3)
					{
						// Anchor of the run: the piece stamped with the highest mFrameSN, meaning
						// the latest to arrive, with the first one winning ties.
						int tempRand = begin;
						for (int colMark = begin; colMark <= end; colMark++)
						{
							markedForTriplet[colMark, row] = (sbyte)count;
							
							if (mElements[colMark, row].mFrameSN > mElements[tempRand, row].mFrameSN)
							{
								tempRand = colMark;
							}
						}
						
						CTriplet triplet = new CTriplet();
						triplet.valid = true;
						triplet.x = tempRand;
						triplet.y = row;
						triplet.xTriplet = count;
						triplet.xFrom = begin;
						triplet.yFrom = row;
						triplet.yTriplet = 0;
						
						tripletList[tripletListCount++] = triplet;
					}
					
					count = 1;
					begin = col;
					end = 0;
				}
			}
			
			// A run that reaches the last column never hits the else branch, so it is closed here.
			if (count >= 3)
			{
				if (end == boardSize - 1)
				{
					int tempRand = begin;
					for (int colMark = begin; colMark <= end; colMark++)
					{
						markedForTriplet[colMark, row] = (sbyte)count;
						
						if (mElements[colMark, row].mFrameSN > mElements[tempRand, row].mFrameSN)
						{
							tempRand = colMark;
						}
					}
					
					CTriplet triplet = new CTriplet();
					triplet.valid = true;
					triplet.x = tempRand;
					triplet.y = row;
					triplet.xTriplet = count;
					triplet.xFrom = begin;
					triplet.yFrom = row;
					triplet.yTriplet = 0;
					
					tripletList[tripletListCount++] = triplet;
				}
			}
		}
		
		// Vertical removal.
		for (int col = 0; col < boardSize; col++)
		{
			int count = 1;
			int begin = 0;
			int end = -1;
			for (int row = 1; row < boardSize; row++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col, row - 1) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col, row - 1].cascadeType))
				{
					count++;
					
					end = row;
				}
				else
				{
					if (count >= 3)
					{
						int tempRand = begin;
						bool found = false;
						for (int markRow = begin; markRow <= end; markRow++)
						{
							markedForTriplet[col, markRow] = (sbyte)count;
							
							// A column run that passes through a row anchor is merged into that
							// record to form an L or T shape. For example, row run columns 2 to 4
							// anchored at (3, 5) plus column run rows 3 to 5 at x = 3 gives yFrom
							// 3, yTriplet 3 and a total of 6.
							for (int k = 0; k < tripletListCount; k++)
							{
								CTriplet triplet = tripletList[k];
								if (triplet.x == col && triplet.y == markRow)
								{
									triplet.yTriplet = count;
									triplet.yFrom = begin;
									found = true;
									tripletList[k] = triplet;
									break;
								}
							}
							
							if (!found)
							{
								if (mElements[col, markRow].mFrameSN > mElements[col, tempRand].mFrameSN)
								{
									tempRand = markRow;
								}
							}
						}
						
						if (!found && count >= 3)
						{
							CTriplet triplet = new CTriplet();
							triplet.valid = true;
							triplet.x = col;
							triplet.y = tempRand;
							triplet.yTriplet = count;
							triplet.yFrom = begin;
							triplet.xTriplet = 0;
							triplet.xFrom = col;
							
							tripletList[tripletListCount++] = triplet;
						}
					}
					
					count = 1;
					begin = row;
					end = 0;
				}
				
				// Unlike the horizontal pass, this end-of-line check sits inside the loop: a run
				// that reaches the last row is closed here.
				if (count >= 3)
				{
					if (end == boardSize - 1)
					{
						int tempRand = begin;
						bool found = false;
						for (int markRow = begin; markRow <= end; markRow++)
						{
							markedForTriplet[col, markRow] = (sbyte)count;
							
							for (int k = 0; k < tripletListCount; k++)
							{
								CTriplet triplet = tripletList[k];
								if (triplet.x == col && triplet.y == markRow)
								{
									triplet.yTriplet = count;
									triplet.yFrom = begin;
									found = true;
									tripletList[k] = triplet;
									break;
								}
							}
							if (!found)
							{
								if (mElements[col, markRow].mFrameSN > mElements[col, tempRand].mFrameSN)
								{
									tempRand = markRow;
								}
							}
						}

						if (!found && count >= 3)
						{
							CTriplet triplet = new CTriplet();
							triplet.valid = true;
							triplet.x = col;
							triplet.y = tempRand;
							triplet.yTriplet = count;
							triplet.yFrom = begin;
							triplet.xTriplet = 0;
							triplet.xFrom = col;
							
							tripletList[tripletListCount++] = triplet;
						}
					}
				}
			}
		}
		
		if (tripletListCount > 0)
		{
			for (int i = 0; i < tripletListCount; ++i)
			{
				CTriplet triplet = tripletList[i];

				bool remove = true;

				// A run is postponed while a matching piece just beyond its row ends, or just
				// above its column start, is still moving or has just stopped. That piece can then
				// join the run on a later pass, and the run's marks are cleared.
				if (triplet.xTriplet > 0)
				{
					int xx = triplet.xFrom;
					int yy = triplet.y;
					Element tmp = GetElement(xx - 1, yy);
					if (tmp != null && !tmp.mDead && CheckCascadeType(tmp.cascadeType, mElements[xx, yy].cascadeType))
					{
						if (tmp.moving || tmp.mCheckMoveStop)
						{
							remove = false;
						}
					}
					if (remove)
					{
						xx = triplet.xFrom + triplet.xTriplet - 1;
						tmp = GetElement(xx + 1, yy);
						if (tmp != null && !tmp.mDead && CheckCascadeType(tmp.cascadeType, mElements[xx, yy].cascadeType))
						{
							if (tmp.moving || tmp.mCheckMoveStop)
							{
								remove = false;
							}
						}
					}
				}

				if (remove && triplet.yTriplet > 0)
				{
					int xx = triplet.x;
					int yy = triplet.yFrom;
					Element tmp = GetElement(xx, yy - 1);
					if (tmp != null && !tmp.mDead && CheckCascadeType(tmp.cascadeType, mElements[xx, yy].cascadeType))
					{
						if (tmp.moving || tmp.mCheckMoveStop)
						{
							remove = false;
						}
					}
				}

				if (!remove)
				{
					triplet.valid = false;
					tripletList[i] = triplet;

					if (triplet.xTriplet > 0)
					{
					    for (int t = triplet.xFrom; t < triplet.xFrom + triplet.xTriplet; t++)
					    {
					        markedForTriplet[t, triplet.y] = 0;
					    }
					}
					if (triplet.yTriplet > 0)
					{
					    for (int t = triplet.yFrom; t < triplet.yFrom + triplet.yTriplet; t++)
					    {
					        markedForTriplet[triplet.x, t] = 0;
					    }
					}
				}
			}

			// Marked cells are hit. A cell whose hit an overlay absorbed loses its mark, so it
			// does not trigger its neighbours.
			for (int row = 0; row < boardSize; ++row)
			{
				for (int col = 0; col < boardSize; ++col)
				{
					if (markedForTriplet[col, row] == 0)
					{
						continue;
					}
					if (!Cascade(col, row, CascadeBy.E_TRIPLET, markedForTriplet[col, row]))
					{
						markedForTriplet[col, row] = 0;
					}
				}
			}

			// Unmarked pieces that accept nearby-triplet cascades and touch a marked cell are hit
			// with the longest adjacent run length.
			for (int row = 0; row < boardSize; ++row)
			{
				for (int col = 0; col < boardSize; ++col)
				{
					if (markedForTriplet[col, row] != 0)
					{
						continue;
					}
						
					Element elem = mElements[col, row];
					if (elem == null || elem.mDead || !elem.CanCascadeBy(CascadeBy.E_NEARBYTRIPLET))
					{
						continue;
					}
						
					bool found = false;
					sbyte maxValue = 0;
					for (int i = 0; i < 4; i++)
					{
						int checkx = col + mDirOffset[i].x;
						int checky = row + mDirOffset[i].y;
						if (IsInvalid(checkx, checky))
						{
							continue;
						}
						
						if (markedForTriplet[checkx, checky] != 0)
						{
							found = true;
							if (markedForTriplet[checkx, checky] > maxValue)
							{
								maxValue = markedForTriplet[checkx, checky];
							}
						}
					}
					
					if (!found)
					{
					    continue;
					}
					
					Cascade(col, row, CascadeBy.E_NEARBYTRIPLET, maxValue);
				}
			}

			//notify lua
			for (int i = 0; i < tripletListCount; ++i)
			{
				CTriplet triplet = tripletList[i];
				if (!triplet.valid)
				{
					continue;
				}
				
				// The script learns each remaining shape at its anchor, with protection on so that
				// pieces it creates are not hit by effects.
				if (triplet.xTriplet + triplet.yTriplet >= 3)
				{
					Element elem = mElements[triplet.x, triplet.y];
					if (elem != null)
					{
						mProtectFlag = true;
						onCreateTriplet.Call(elem.mTripletRole.type, elem.mTripletRole.role, triplet.x, triplet.y, 
											 triplet.xFrom, triplet.xTriplet, triplet.yFrom, triplet.yTriplet);
						mProtectFlag = false;
					}
				}
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// True when some adjacent swappable pair without a wall has effects on both pieces, or
	/// includes a T_BOMB_AREA next to a matchable piece, or forms a line when swapped. Only right
	/// and +y neighbours are tried, so each pair is checked once, and trial swaps are undone before
	/// returning.
	/// </summary>
	public bool TripletMovesLeft()
	{
		bool cancel = false;

		for (int row = 0; row < boardSize; ++row)
		{
			for (int col = 0; col < boardSize; ++col)
			{
				Element elemDown = mElements[col, row];
				
				if(null == elemDown || !elemDown.canswap)
				{
					continue;
				}

				bool canDownTriplet = elemDown.canTriplet;

				//check right
				if(col + 1 < boardSize)
				{
					Element elemRight = mElements[col + 1, row];
					if(elemRight != null && elemRight.canswap && !HasCurtain(col, row, col + 1, row))
					{
						if (elemRight.effect != -1 && elemDown.effect != -1)
						{
							return true;
						}
						
						if(canDownTriplet || elemRight.canTriplet)
						{
							if(elemRight.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA || elemDown.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA)
							{
								return true;
							}
							
							mElements[col, row] = elemRight;
							mElements[col + 1, row] = elemDown;

							if (elemRight.canTriplet)
							{
								if (HasTriplet(col, row, elemRight.mTripletRole.cascadetype))
								{
									cancel = true;
								}
							}
							
							if (!cancel && canDownTriplet)
							{
								if (HasTriplet(col + 1, row, elemDown.mTripletRole.cascadetype))
								{
									cancel = true;
								}
							}
							
							mElements[col + 1, row] = elemRight;
							mElements[col, row] = elemDown;
							
							if(cancel)
							{
								return true;
							}
						}
					}
				}
				//check bottom
				if(row + 1 < boardSize)
				{
					Element elemUp = mElements[col, row + 1];
					if(elemUp != null && elemUp.canswap && !HasCurtain(col, row, col, row + 1))
					{
						if (elemUp.effect != -1 && elemDown.effect != -1)
						{
							return true;
						}

						if (canDownTriplet || elemUp.canTriplet)
						{
							if (elemUp.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA || elemDown.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA)
							{
								return true;
							}

							mElements[col, row] = elemUp;
							mElements[col, row + 1] = elemDown;
							
							if (elemUp.canTriplet)
							{
								if (HasTriplet(col, row, elemUp.mTripletRole.cascadetype))
								{
									cancel = true;
								}
							}
							
							if (!cancel && canDownTriplet)
							{
								if (HasTriplet(col, row + 1, elemDown.mTripletRole.cascadetype))
								{
									cancel = true;
								}
							}
							
							mElements[col, row + 1] = elemUp;
							mElements[col, row] = elemDown;
							
							if(cancel)
							{
								return true;
							}
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Collects every productive swap pair with the same trial swaps as TripletMovesLeft. It yields
	/// after each cell, spreading the work over up to 81 frames, and stops early once the board
	/// leaves IDLE.
	/// </summary>
	public IEnumerator UpdateHintElements()
	{
		hintElements.Clear();
		for (int row = 0; row < boardSize; ++row)
		{
			for (int col = 0; col < boardSize; ++col)
			{
				Element elemDown = mElements[col, row];
				
				if(null == elemDown || !elemDown.canswap)
				{
					continue;
				}

				bool canDownTriplet = elemDown.canTriplet;
				
				//check right
				if(col + 1 < boardSize)
				{
					Element elemRight = mElements[col + 1, row];
					if(elemRight != null && elemRight.canswap && !HasCurtain(col, row, col + 1, row))
					{
						if (canDownTriplet || elemRight.canTriplet)
						{
							mElements[col, row] = elemRight;
							mElements[col + 1, row] = elemDown;
							
							if (elemRight.canTriplet && HasTriplet(col, row, elemRight.mTripletRole.cascadetype))
							{
								hintElements.Add(elemDown);
								hintElements.Add(elemRight);
							}
							else if(canDownTriplet && HasTriplet(col + 1, row, elemDown.mTripletRole.cascadetype))
							{
								hintElements.Add(elemDown);
								hintElements.Add(elemRight);
							}
							
							mElements[col + 1, row] = elemRight;
							mElements[col, row] = elemDown;
						}
					}
				}
				//check bottom
				if(row + 1 < boardSize)
				{
					Element elemUp = mElements[col, row + 1];
					if(elemUp != null && elemUp.canswap && !HasCurtain(col, row, col, row + 1))
					{
						if (canDownTriplet || elemUp.canTriplet)
						{
							mElements[col, row] = elemUp;
							mElements[col, row + 1] = elemDown;
							
							if (elemUp.canTriplet && HasTriplet(col, row, elemUp.mTripletRole.cascadetype))
							{
								hintElements.Add(elemDown);
								hintElements.Add(elemUp);
							}
							else if (canDownTriplet && HasTriplet(col, row + 1, elemDown.mTripletRole.cascadetype))
							{
								hintElements.Add(elemDown);
								hintElements.Add(elemUp);
							}
							
							mElements[col, row + 1] = elemUp;
							mElements[col, row] = elemDown;
						}
					}
				}

				yield return 0;
				if (theBoardState != BState.IDLE)
				{
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Recycled piece roots parked far off screen by AddElementCache. CreateElement takes the most
	/// recent one before spawning from the pool.
	/// </summary>
	List<Transform> m_elementsCache = new List<Transform>();
	SpawnPool mMapPool;
	SpawnPool mGuiEffectPool;
	SpawnPool mGameEffectPool;
	Vector3 veryfast = new Vector3(10000f, 10000f, 0f);
	
	public void AddElementCache(Element elem)
	{
		if (elem == null)
		{
			return;
		}
		elem.root.localPosition = veryfast;
		m_elementsCache.Add(elem.root);
	}
	
	/// <summary>
	/// Appends a Lua timer that fires once after interval seconds and returns its ID. Returns -1
	/// when all 256 slots have been handed out since the list was last emptied.
	/// </summary>
	public int Schedule(float interval, LuaInterface.LuaFunction cb)
	{
		if (mScheduleListCount >= 256)
		{
			Console.error("unable to schedule max count!");
			return -1;
		}
		
		ScheduleItem si = new ScheduleItem();
		si.valid = true;
		si.id = mScheduleSeed++;
		si.interval = interval;
		si.remain = interval;
		si.cb = cb;
		
		mSchedules[mScheduleListCount++] = si;
		
		return si.id;
	}
	
	/// <summary>
	/// Invalidates the first live schedule with this ID and disposes its callback. The slot stays
	/// occupied until the list is emptied.
	/// </summary>
	public void UnSchedule(int id)
	{
		for (int i = 0; i < mScheduleListCount; ++i)
		{
			ScheduleItem si = mSchedules[i];
			if (si.id == id && si.valid)
			{
				si.valid = false;
				if (si.cb != null)
				{
					si.cb.Dispose();
					si.cb = null;
				}
				mSchedules[i] = si;
				break;
			}
		}
	}

	/// <summary>
	/// Built from lastSceneid, so the win methods send their analytics events before setting it to
	/// 0.
	/// </summary>
	public static string GetCurLevel()
	{            
		return "level" + lastSceneid;
	}
	
	/// <summary>
	/// Sends the win analytics, reporting the score in thousands, so 12345 becomes "12". It then
	/// resets the lose streak, stores the result, stops the board, and one second later opens the
	/// activity completion panel with the numeric rewards.
	/// </summary>
	public void BattleWin_Activity(int score, int star, int rewards)
	{
		UM.FinishLevel();

		UM.Event("battle", "win");
		UM.Event("battle_win", GetCurLevel());
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("level", GetCurLevel());
		UM.Event("battle_score", dic, score);

		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("result", "win");
		attributes.Add("star", star.ToString());
		attributes.Add("score", (score / 1000).ToString());
		
		GetBattleAttributes(ref attributes);
		
		UM.Event(GetCurLevel(), attributes);
		
		loseCnt = 0;
		lastSceneid = 0;

		BattleScore = score;
		BattleStar = star;
		BattleResult = true;
		isActive = false;
		
		mRewards = rewards.ToString();
		RootAnimator.enabled = true;
		Invoke("BattleWinActivityLateCall", 1);
	}
	
	/// <summary>
	/// Same as the activity win but keeps the reward string and opens the normal win panel one
	/// second later.
	/// </summary>
	public void BattleWin(int score, int star, string rewards)
	{
		UM.FinishLevel();
		
		UM.Event("battle", "win");
		UM.Event("battle_win", GetCurLevel());
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("level", GetCurLevel());
		UM.Event("battle_score", dic, score);
		
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("result", "win");
		attributes.Add("star", star.ToString());
		attributes.Add("score", (score / 1000).ToString());
		
		GetBattleAttributes(ref attributes);
		
		UM.Event(GetCurLevel(), attributes);
		
		loseCnt = 0;
		lastSceneid = 0;

		BattleScore = score;
		BattleStar = star;
		BattleResult = true;
		isActive = false;
		
		mRewards = rewards;
		RootAnimator.enabled = true;
		Invoke("BattleWinLateCall", 1);
	}
	
	void BattleWinLateCall()
	{
		GameObject go = ResourceManager.inst.InstantiatePrefab("gui/battle_win", transform.parent, null);
		Component com = go.transform.Find("script").GetComponent("BattleWin");
		BattleWin win = (BattleWin) com;
		win.SetInfo(SceneID, BattleScore, BattleStar, mRewards);
	}
	
	void BattleWinActivityLateCall()
	{
		GameObject go = ResourceManager.inst.InstantiatePrefab("gui/challengedone", transform.parent, null);
		BattleWinActivity par = go.GetComponent<BattleWinActivity>();
		par.SetInfo(mRewards);
	}
	
	/// <summary>
	/// Adds one entry per item used, keyed by item name, plus "startitem" as three digits for the
	/// start slots, for example "101".
	/// </summary>
	public void GetBattleAttributes(ref Dictionary<string, string> attributes)
	{
		foreach (var pair in mItemUseCounter)
		{
			ItemData itemData = ItemDataManager.getData(pair.Key);
			if (itemData != null)
			{
				attributes.Add(itemData.name, pair.Value.ToString());
			}
		}
		attributes.Add("startitem", string.Format("{0}{1}{2}", StartBattleController.mSelectItem[0] ? 1 : 0, StartBattleController.mSelectItem[1] ? 1 : 0, StartBattleController.mSelectItem[2] ? 1 : 0));
	}
	
	/// <summary>
	/// Goal values are shown as whole and remainder parts of 100, so 1234 becomes "12.34" and 1205
	/// becomes "12.5". -1 becomes empty. The lose panel opens one second after the board stops.
	/// </summary>
	public void BattleLose(int goal0, int goal1, int goal2, int goal3)
	{
		string g0 = (goal0 == -1) ? string.Empty : string.Format("{0}.{1}", goal0 / 100, (goal0 % 100));
		string g1 = (goal1 == -1) ? string.Empty : string.Format("{0}.{1}", goal1 / 100, (goal1 % 100));
		string g2 = (goal2 == -1) ? string.Empty : string.Format("{0}.{1}", goal2 / 100, (goal2 % 100));
		string g3 = (goal3 == -1) ? string.Empty : string.Format("{0}.{1}", goal3 / 100, (goal3 % 100));

		UM.FailLevel();
		
		UM.Event("battle_fail", GetCurLevel());
		UM.Event("battle", "fail");
		
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("result", "fail");
		attributes.Add("goal0", g0);
		attributes.Add("goal1", g1);
		attributes.Add("goal2", g2);
		attributes.Add("goal3", g3);
		
		GetBattleAttributes(ref attributes);
		
		UM.Event(GetCurLevel(), attributes);
		
		// BI
		QihooManager.inst.finishLevel(SceneID);

		BattleScore = 0;
		BattleResult = false;
		isActive = false;
		RootAnimator.enabled = true;
		Invoke("BattleLoseLateCall", 1);
	}
	
	void BattleLoseLateCall()
	{
		ResourceManager.inst.InstantiatePrefab("gui/battle_lose", transform.parent, null);
	}
	
	/// <summary>
	/// Stops the board and opens the buy-steps panel.
	/// </summary>
	public void BattleContinue()
	{
		isActive = false;
		ResourceManager.inst.InstantiatePrefab("gui/buystep", transform.parent, null);
	}
	
	public void RestartGame()
	{
	}
	
	public int GetItemID()
	{
		if (m_useItem == null) return 0;
		return m_useItem.itemid;
	}
	
	public bool IsUseItem()
	{
		return m_useItem != null;
	}
	
	/// <summary>
	/// Clears any armed item, letting it release its own data first.
	/// </summary>
	public void ClearUseItem()
	{
		if (m_useItem != null)
		{
			m_useItem.Clear();
		}
		m_useItem = null;
	}
	
	/// <summary>
	/// Arms an item aimed at one cell; Update then routes presses to its callback instead of
	/// UpdateInput. mNewSwap is re-armed for the next press. Ignored while inactive.
	/// </summary>
	public void UseItemOnElement(int itemid, LuaInterface.LuaFunction cb)
	{
		if (!isActive)
		{
			return;
		}
		
		if (m_useItem != null)
		{
			m_useItem.Clear();
		}
		m_useItem = new UseItemInfo();
		m_useItem.itemid = itemid;
		m_useItem.cb = cb;
		m_useItem.useOnElement = true;
		mNewSwap = true;
	}
	
	/// <summary>
	/// Arms an item that Update consults at the next swap; its callback can keep the swap without a
	/// match check.
	/// </summary>
	public void UseItemOnSwap(int itemid, LuaInterface.LuaFunction cb)
	{
		if (!isActive)
		{
			return;
		}
		
		if (m_useItem != null)
		{
			m_useItem.Clear();
		}
		m_useItem = new UseItemInfo();
		m_useItem.itemid = itemid;
		m_useItem.cb = cb;
		m_useItem.useOnSwap = true;
	}
	
	/// <summary>
	/// Applies one use of an item, counts it for the battle attributes and sends an analytics
	/// event. Does nothing without the database manager or item data.
	/// </summary>
	public void ConsumeItem(int itemid)
	{
		if (SqliteManager.Instance == null)
		{
			return;
		}

		ItemData itemData = ItemDataManager.getData(itemid);
		if (itemData == null)
		{
			return;
		}
		
		ItemManager.UseItem(transform.parent.transform.parent, itemid, SceneID, 1);

		if (!mItemUseCounter.ContainsKey(itemid))
		{
			mItemUseCounter.Add(itemid, 1);
		}
		else
		{
			mItemUseCounter[itemid] ++;
		}
		
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("level", GetCurLevel());
		attributes.Add("item", itemData.name);
		UM.Event("ingameitem_use", attributes);
	}
	
	/// <summary>
	/// Completes the battle log row. addStar is the gain over the saved stars, so 3 stars after 1
	/// gives 2. A first win sets isFirstWin. Winning at the player's current level unlocks the next
	/// level below the maximum, and a world unlock may be flagged.
	/// </summary>
	public void ConsumeBattle()
	{
		if (SqliteManager.Instance == null)
		{
			return;
		}
		BattleLog bl = new BattleLog();
		bl.id = BattleID;
		bl.gameID = SceneID;
		if (SceneID != bossChallengeID)
		{
			bl.score = BattleScore;
			bl.star = BattleStar;
			bl.step = BattleStep;
		}
		bl.result = BattleResult ? 1 : 0;
		bl.spendTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
		
		Battle battle = BattleManager.GetBattleByLevel (SceneID);
		int preStar = (int)(battle == null ? (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0 : battle.star);
		if (BattleResult)
		{
			if (bl.star > preStar)
			{
				bl.addStar = bl.star - preStar;
			}
		}
		SqliteManager.Instance.UpdateBattleLogData(bl);

		if (BattleResult)
		{
			if (preStar == 0)
			{
				isFirstWin = true;
			}
			
			int levelNum = MainController.getLevelByMapID(SceneID);
			
			if (levelNum == (int)UserModel.level)
			{
				if (levelNum < (int)UserModel.MAX_STAGE_NUM)
				{
					SqliteManager.Instance.UpdateLevel(levelNum + 1);
					isLevelUp = true;
					if (WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1)) {
						isShowWorldUnlock = true;
					}
				}
				else
				{
					SqliteManager.Instance.UpdateLevel(levelNum);
				}
			}
		}
	}

	/// <summary>
	/// Freezes nest: each Freeze needs one UnFreeze, and extra UnFreeze calls stop at zero.
	/// </summary>
	public void Freeze()
	{
		mFreezeCount++;
	}
	
	public void UnFreeze()
	{
		mFreezeCount--;
		if (mFreezeCount < 0)
		{
			mFreezeCount = 0;
		}
	}
	
	/// <summary>
	/// Acceleration in units per second squared, added to fall speed in proportion to how long a
	/// piece has been moving.
	/// </summary>
	public void SetAccSpeed(float speed)
	{
		mAccSpeed = speed;
	}
	
	public void OnBattleGoal()
	{
		var gui = PoolManager.Pools["gui"];
		Transform t = gui.Spawn("battle_goal", Vector3.zero, Quaternion.identity, UIRoot.list[0].transform);
	}
	
	public void OnBattleGoalTip()
	{
		if (MainController.goalType == GOALTYPE.G_TYPE_BOSS || MainController.goalType == GOALTYPE.G_TYPE_ACTIVITY)
		{
			return;
		}
		
		var gui = PoolManager.Pools["gui"];
		Transform t = gui.Spawn("tipgoal", Vector3.zero, Quaternion.identity, UIRoot.list[0].transform);
	}

	/// <summary>
	/// Hides the game root and returns every pooled object to its pool.
	/// </summary>
	public void DespawnAll()
	{
		_GameRoot.SetActive(false);
		mMapPool.DespawnAll(mMapPool.transform);
		mGuiEffectPool.DespawnAll(mGuiEffectPool.transform);
		mGameEffectPool.DespawnAll(mGameEffectPool.transform);
	}
	
	/// <summary>
	/// Gives each movable orthogonal neighbour a unit force pointing back toward (x, y); the
	/// neighbour at x - 1 gets (1, 0).
	/// </summary>
	public void AddForce(int x, int y)
	{
		for (int i = 0; i < 4; i++)
		{
			int newx = x + mDirOffset[i].x;
			int newy = y + mDirOffset[i].y;
			if (IsInvalid(newx, newy))
			{
				continue;
			}
			
			Element elem = mElements[newx, newy];
			if (elem != null)
			{
				if (elem.canmove)
				{
					elem.AddForce(new Vector2((float)-mDirOffset[i].x, (float)-mDirOffset[i].y));
				}
			}
		}
	}
	
	List<SwapNode> swaps = new List<SwapNode>();
	List<GRID> swapGrids = new List<GRID>();
	/// <summary>
	/// Lists every adjacent swappable pair without a wall that TripletMovesLeft would accept, each
	/// pair once, and returns the count. Trial swaps are undone before returning.
	/// </summary>
	public int UpdateSwapElements()
	{
		swaps.Clear();
		for(int row = 0; row < boardSize; row++)
		{
			for(int col = 0; col < boardSize; col++)
			{
				Element elemDown = mElements[col, row];
				
				if(null == elemDown || !elemDown.canswap)
				{
					continue;
				}
				
				bool canDownTriplet = elemDown.canTriplet;
				
				//check right
				if(col + 1 < boardSize)
				{
					Element elemRight = mElements[col + 1, row];
					if(elemRight != null && elemRight.canswap && !HasCurtain(col, row, col + 1, row))
					{
						if (elemRight.effect != -1 && elemDown.effect != -1)
						{
							swaps.Add(new SwapNode(col, row, col + 1, row));
						}
						else if(elemRight.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA || elemDown.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA)
						{
							swaps.Add(new SwapNode(col, row, col + 1, row));
						}
						else if(canDownTriplet || elemRight.canTriplet)
						{
							mElements[col, row] = elemRight;
							mElements[col + 1, row] = elemDown;

							if (elemRight.canTriplet && HasTriplet(col, row, elemRight.mTripletRole.cascadetype))
							{
								swaps.Add(new SwapNode(col, row, col + 1, row));
							}
							else if(canDownTriplet && HasTriplet(col + 1, row, elemDown.mTripletRole.cascadetype))
							{
								swaps.Add(new SwapNode(col, row, col + 1, row));
							}
							
							mElements[col + 1, row] = elemRight;
							mElements[col, row] = elemDown;
						}
					}
				}
				//check bottom
				if(row + 1 < boardSize)
				{
					Element elemUp = mElements[col, row + 1];
					if(elemUp != null && elemUp.canswap && !HasCurtain(col, row, col, row + 1))
					{
						if (elemUp.effect != -1 && elemDown.effect != -1)
						{
							swaps.Add(new SwapNode(col, row, col, row + 1));
						}
						else if (elemUp.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA || elemDown.mTripletRole.type == (int)TRIPLETTYPE.T_BOMB_AREA)
						{
							swaps.Add(new SwapNode(col, row, col, row + 1));
						}
						else if (canDownTriplet || elemUp.canTriplet)
						{
							mElements[col, row] = elemUp;
							mElements[col, row + 1] = elemDown;
							
							if (elemUp.canTriplet && HasTriplet(col, row, elemUp.mTripletRole.cascadetype))
							{
								swaps.Add(new SwapNode(col, row, col, row + 1));
							}
							else if (canDownTriplet && HasTriplet(col, row + 1, elemDown.mTripletRole.cascadetype))
							{
								swaps.Add(new SwapNode(col, row, col, row + 1));
							}
							
							mElements[col, row + 1] = elemUp;
							mElements[col, row] = elemDown;
						}
					}
				}
			}
		}
		
		return swaps.Count;
	}
	
	public int GetSwapCount()
	{
		return UpdateSwapElements();
	}
	
	/// <summary>
	/// i must be below the count returned by the last UpdateSwapElements.
	/// </summary>
	public bool GetSwap(int i, out int x1, out int y1, out int x2, out int y2)
	{
		x1 = swaps[i].x1;
		y1 = swaps[i].y1;
		x2 = swaps[i].x2;
		y2 = swaps[i].y2;
		return true;
	}
	
	/// <summary>
	/// Swaps the pair in the grid, collects every cell of each run of three or more, and adds
	/// pieces that accept nearby-triplet cascades beside them. It then swaps back and returns how
	/// many cells were listed. A cell in both a row and a column run appears twice.
	/// </summary>
	public int CountMatchs(int x1, int y1, int x2, int y2)
	{
		swapGrids.Clear();
		
		List<GRID> eachGrid = new List<GRID>();
		
		bool[,] bTemp = new bool[boardSize, boardSize];
		
		Element temp = mElements[x1, y1];
		mElements[x1, y1] = mElements[x2, y2];
		mElements[x2, y2] = temp;
		
		int count = 0;
		
		for (int row = 0; row < boardSize; row++)
		{
			int c = 1;
			for (int col = 1; col < boardSize; col++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col - 1, row) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col - 1, row].cascadeType))
				{
					if (c == 1)
					{
						eachGrid.Add(new GRID(col - 1, row));
					}
					eachGrid.Add(new GRID(col, row));
					c++;
					
					if (c >= 3)
					{
						count++;
					}
				}
				else
				{
					if (eachGrid.Count >= 3)
					{
						foreach (GRID grid in eachGrid)
						{
							swapGrids.Add(grid);
						}
					}
					c = 1;
					eachGrid.Clear();
				}
			}
			
			if (eachGrid.Count >= 3)
			{
				foreach (GRID grid in eachGrid)
				{
					swapGrids.Add(grid);
				}
			}
			
			eachGrid.Clear();
		}
		
		for (int col = 0; col < boardSize; col++)
		{
			int c = 1;
			for (int row = 1; row < boardSize; row++)
			{
				if (HasTripletElement(col, row) && HasTripletElement(col, row - 1) && 
					CheckCascadeType(mElements[col, row].cascadeType, mElements[col, row - 1].cascadeType))
				{
					if (c == 1)
					{
						eachGrid.Add(new GRID(col, row - 1));
					}
					eachGrid.Add(new GRID(col, row));
					c++;
					
					if (c >= 3)
					{
						count++;
					}
				}
				else
				{
					if (eachGrid.Count >= 3)
					{
						foreach (GRID grid in eachGrid)
						{
							swapGrids.Add(grid);
						}
					}
					c = 1;
					eachGrid.Clear();
				}
			}
			
			if (eachGrid.Count >= 3)
			{
				foreach (GRID grid in eachGrid)
				{
					swapGrids.Add(grid);
				}
			}
			
			eachGrid.Clear();
		}
		
		for (int i = 0, imax = swapGrids.Count; i < imax; ++i)
		{
			bTemp[swapGrids[i].x, swapGrids[i].y] = true;
		}
		for (int row = 0; row < boardSize; ++row)
		{
			for (int col = 0; col < boardSize; ++col)
			{
				if (bTemp[col, row])
				{
					continue;
				}
				
				temp = mElements[col, row];
				if (temp == null || temp.mDead || !temp.CanCascadeBy(CascadeBy.E_NEARBYTRIPLET))
				{
					continue;
				}
				
				bool found = false;
				for (int i = 0; i < 4; i++)
				{
					int checkx = col + mDirOffset[i].x;
					int checky = row + mDirOffset[i].y;
					if (IsInvalid(checkx, checky))
					{
						continue;
					}
					
					if (bTemp[checkx, checky])
					{
						found = true;
					}
				}
				
				if (!found)
				{
				    continue;
				}
				swapGrids.Add(new GRID(col, row));
			}
		}
		
		temp = mElements[x1, y1];
		mElements[x1, y1] = mElements[x2, y2];
		mElements[x2, y2] = temp;
		
		return swapGrids.Count;
	}
	
	/// <summary>
	/// i must be below the count returned by the last CountMatchs.
	/// </summary>
	public void GetMatch(int i, out int x, out int y)
	{
		x = swapGrids[i].x;
		y = swapGrids[i].y;
	}
	
	/// <summary>
	/// Script-driven swap that skips the legality checks but then follows the same validation path
	/// as player input.
	/// </summary>
	public void Swap(int x1, int y1, int x2, int y2)
	{
		mSwapping.Init();
		mSwapping.elementAx = x1;
		mSwapping.elementAy = y1;
		mSwapping.elementBx = x2;
		mSwapping.elementBy = y2;
		
		SwapElements(mSwapping);
		mValidateSwap = true;
		
		PushState(BState.SWAPPING);
	}
	
	List<SpriteAnimationItem> mSpriteAnimations = new List<SpriteAnimationItem>();
	List<GoalAnimationItem> mGoalAnimations = new List<GoalAnimationItem>();
	List<PointAnimationItem> mPointAnimations = new List<PointAnimationItem>();
	List<ScoreItem> mScoreItems = new List<ScoreItem>();

	/// <summary>
	/// Spawns the pooled removal animation, rebuilding its frame list only when the atlas changes.
	/// It is tracked so UpdateSpriteAnimation can despawn it when done.
	/// </summary>
	public UISpriteAnimation PlayRemoveAnimation(int x, int y, UIAtlas atlas)
	{
		Transform t = mGuiEffectPool.Spawn("remove", GetPos(x, y), elemEuler, TheEffectBorad);
		if (t == null)
		{
			return null;
		}
		UISprite sprite = t.GetComponent<UISprite>();
		UISpriteAnimation ani = t.GetComponent<UISpriteAnimation>();
		if (sprite.atlas != atlas)
		{
			sprite.atlas = atlas;
			ani.RebuildSpriteList();
		}
		
		ani.mCallback = null;
		ani.ResetToBeginning();
		
		ani.Play(0.0f);
		SpriteAnimationItem sai = new SpriteAnimationItem();
		sai.active = true;
		sai.ani = ani;
		sai.sp = sprite;
		mSpriteAnimations.Add(sai);
		return ani;
	}
	
	/// <summary>
	/// Despawns finished animations but keeps their entries, so indices stay stable. The list is
	/// cleared once every entry is inactive.
	/// </summary>
	public void UpdateSpriteAnimation()
	{
		if (mSpriteAnimations.Count == 0)
		{
			return;
		}
		bool valid = true;
		for (int i = 0, imax = mSpriteAnimations.Count; i < imax; ++i)
		{
			SpriteAnimationItem sai = mSpriteAnimations[i];
			if (!sai.active) continue;
			
			if (sai.ani.isPlaying == false || sai.ani.duration == 0.0f)
			{
				sai.active = false;
				mSpriteAnimations[i] = sai;
				mGuiEffectPool.Despawn(sai.sp.transform, mGuiEffectPool.transform);
			}
			else
			{
				valid = false;
			}
		}
		
		if (valid)
		{
			mSpriteAnimations.Clear();
		}
	}
	
	/// <summary>
	/// When a flyer's tween ends, the goal panel plays its reach animation and the flyer is
	/// despawned. The list is cleared once all are done.
	/// </summary>
	void UpdateGoalAnimation(float delta)
	{
		if (mGoalAnimations.Count == 0)
		{
			return;
		}
		bool valid = true;
		for (int i = 0, imax = mGoalAnimations.Count; i < imax; ++i)
		{
			GoalAnimationItem gai = mGoalAnimations[i];
			if (!gai.active)
			{
				continue;
			}
			
			if (gai.tp.enabled)
			{
				valid = false;
			}
			else
			{
				BattleUI.instObj.PlayReachGoalAnimation(gai.goal);
				gai.active = false;
				mGoalAnimations[i] = gai;
				mGuiEffectPool.Despawn(gai.tp.transform, mGuiEffectPool.transform);
			}
		}
		
		if (valid)
		{
			mGoalAnimations.Clear();
		}
	}
	
	Vector3[] goalTargetPos = new Vector3[4];
	bool mGoalTargetDirty = true;
	/// <summary>
	/// Caches the four goal icon positions in effect-board space on the first call; nothing in this
	/// file sets the dirty flag again.
	/// </summary>
	void UpdateGoalTargetPos()
	{
		if (!mGoalTargetDirty)
		{
			return;
		}
		
		mGoalTargetDirty = false;
		for (int i = 0; i < 4; ++i)
		{
			Vector3 wpos = BattleUI.instObj._SceneGoal[i].transform.Find("ballooonbg/goal").transform.position;
			goalTargetPos[i] = TheEffectBorad.InverseTransformPoint(wpos);
		}
	}
	
	int mGoalCount = 0;
	/// <summary>
	/// Picks the goal slot: the current goal in step mode, otherwise the first goal matching the
	/// role's type and role. It gives up when there is no match or the slot needs no more pieces.
	/// The flyer starts within one cell of the piece and takes 0.5 s plus 0.05 s per earlier flyer
	/// this frame, so the third takes 0.6 s.
	/// </summary>
	public void GoalAnimation(int x, int y, TripletRole role)
	{
		int i = 0;
		if (MainController.goalType == GOALTYPE.G_TYPE_STEP)
		{
			GOAL goal = BattleUI.instObj.GetCurrentGoal();
			if (goal == null)
			{
				return;
			}
			
			if (goal.type != role.type || goal.role != role.role)
			{
				return;
			}
			
			i = BattleUI.instObj.currentGoalIndex - 1;
		}
		else
		{
			List<GOAL> goalList = MainController.goalList;
			for (; i < goalList.Count; ++i)
			{
				GOAL goal = goalList[i];
				if (goal.type == role.type && goal.role == role.role)
				{
					break;
				}
			}
			
			if (i == goalList.Count)
			{
				return;
			}
		}

		if (i < 4 && BattleUI.instObj.goalNum[i] <= 0)
		{
			return;
		}

		UpdateGoalTargetPos();

		Vector3 pos = GetPos(x, y) + UnityEngine.Random.insideUnitCircle * gridSize;
		Transform t = mGuiEffectPool.Spawn("goalmove", (Vector2)pos, elemEuler, TheEffectBorad);
		if (t == null)
		{
			return;
		}
		
		Transform sp = t.GetChild(0);
		UISprite sprite = sp.GetComponent<UISprite>();
		if (MainController.goalList[0].type == 11)
		{
			sprite.atlas = ResourceManager.inst.LoadAtlas("atlas/newgui");
			sprite.spriteName = "role08";
		}
		else
		{
			sprite.atlas = role.atlas;
			sprite.spriteName = role.GetLayerName(1);
		}
		
		GoalAnimationItem gai = new GoalAnimationItem();
		gai.active = true;
		gai.tp = TweenPosition.Begin(t.gameObject, 0.5f + (mGoalCount++) * 0.05f, goalTargetPos[i]);
		gai.goal = i;
		mGoalAnimations.Add(gai);
	}
	
	public void OnReachGoal(GameObject obj)
	{
		obj.SetActive(false);
	}
	
	/// <summary>
	/// A finished score label is despawned and turns into a point that flies to the cat.
	/// </summary>
	void UpdateScoreLabels()
	{
		if (mScoreItems.Count == 0)
		{
			return;
		}
		bool valid = true;
		for (int i = 0, imax = mScoreItems.Count; i < imax; ++i)
		{
			ScoreItem si = mScoreItems[i];
			if (!si.valid)
			{
				continue;
			}
			
			if (si.ani.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				si.valid = false;
				mScoreItems[i] = si;
				mGuiEffectPool.Despawn(si.ani.transform.parent, mGuiEffectPool.transform);
				AddScoreFlyPoint(si.x, si.y, si.score);
			}
			else
			{
				valid = false;
			}
		}
		
		if (valid)
		{
			mScoreItems.Clear();
		}
	}
	
	/// <summary>
	/// Scores at a cell whose label is still alive add up on that label, so two hits of 60 show
	/// 120. Otherwise a new label appears at the cell's offset corner.
	/// </summary>
	public void SetScore(int x, int y, int score)
	{
		for (int i = 0, imax = mScoreItems.Count; i < imax; ++i)
		{
			ScoreItem si = mScoreItems[i];
			if (si.valid && si.x == x && si.y == y)
			{
				si.score += score;
				mScoreItems[i] = si;
				si.label.text = string.Format("{0}", si.score);
				return;
			}
		}
		
		Vector2 pos = GetPos(x, y);
		pos.x += gridSize * 0.5f;
		pos.y -= gridSize * 0.5f;
		Transform t = mGuiEffectPool.Spawn("score", pos, elemEuler, TheScoreBorad);
		if (t == null)
		{
			return;
		}
		
		t = t.GetChild(0);
		ScoreItem scoreitem = new ScoreItem();
		scoreitem.valid = true;
		scoreitem.x = x;
		scoreitem.y = y;
		scoreitem.score = score;
		scoreitem.label = t.GetComponent<UILabel>();
		scoreitem.ani = t.GetComponent<Animator>();
		mScoreItems.Add(scoreitem);
		
		scoreitem.ani.Play("score", 0, 0);
		scoreitem.ani.Update(0);
		
		string scorestr = string.Format("{0}", score);
		if (scoreitem.label.text != scorestr)
		{
			scoreitem.label.text = scorestr;
		}
	}
	
	/// <summary>
	/// Re-aims each flying point at the cat's current position every step. An entry is despawned
	/// once its "pointend" state finishes.
	/// </summary>
	void UpdateScoreFlyAnimation()
	{
		if (mPointAnimations.Count == 0)
		{
			return;
		}
		bool valid = true;
		for (int i = 0, imax = mPointAnimations.Count; i < imax; ++i)
		{
			PointAnimationItem pai = mPointAnimations[i];
			if (pai.active)
			{
				AnimatorStateInfo info = pai.ani.GetCurrentAnimatorStateInfo(0);
				if (info.normalizedTime >= 1.0f && info.IsName("pointend"))
				{
					pai.active = false;
					mPointAnimations[i] = pai;
					mGuiEffectPool.Despawn(pai.ani.transform, mGuiEffectPool.transform);
				}
				else
				{
					valid = false;
					Vector3 wtarget = CatAnimator.transform.position;
					Vector3 target = TheEffectBorad.InverseTransformPoint(wtarget);
					pai.tw.to = target;
				}
			}
		}
		
		if (valid)
		{
			mPointAnimations.Clear();
		}
	}

	int mFlyScore;

	/// <summary>
	/// Tween time is distance divided by 1000, so points travel 1000 units per second; 500 units
	/// takes 0.5 s. On arrival the score is added, the script converts the total into a progress
	/// fraction for the bar, and the cat face plays unless already running.
	/// </summary>
	public void AddScoreFlyPoint(int x, int y, int score)
	{
		Transform t = mGuiEffectPool.Spawn("point", GetPos(x, y), elemEuler, TheEffectBorad);
		if (null == t)
		{
			return;
		}
		PointAnimationItem item = new PointAnimationItem();
		item.active = true;
		item.ani = t.GetComponent<Animator>();
		item.ani.Play("point", 0, 0);
		
		Vector3 wtarget = CatAnimator.transform.position;
		Vector3 target = TheEffectBorad.InverseTransformPoint(wtarget);
		
		float duration = (target - t.localPosition).magnitude;
		TweenPosition tw = TweenPosition.Begin(t.gameObject, duration / 1000.0f, target);
		item.tw = tw;
		mPointAnimations.Add(item);
		EventDelegate.Set(tw.onFinished, delegate()
		{
			item.ani.Play("pointend", 0, 0);
			mFlyScore += score;
			object[] res = getScoreRange.Call(mFlyScore);
			float percent = (float)Convert.ToDouble(res[0]);
			BattleUI.instObj.SetScorePrograss(percent);
			float f = CatAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			if (f >= 1f || f == 0f)
			{
				CatAnimator.enabled = true;
				CatAnimator.Play("catface", 0, 0);
			}
		});
	}
	
	string _animation;

	/// <summary>
	/// The animation plays at the end of the frame. The name is a shared field, so several calls in
	/// one frame all play the last name.
	/// </summary>
	public void SetRoleAnimation(string animation)
	{
		_animation = animation;
		StartCoroutine (delayPlay());
    }
	
	IEnumerator delayPlay()
	{
        yield return new WaitForEndOfFrame();
        MainRole.Play(_animation, 0, 0);
    }
	
	struct EffectResource
	{
		public string res;
		public bool autoFreeze;
	}
	static Dictionary<int, EffectResource> mEffectResources = new Dictionary<int, EffectResource>();
	/// <summary>
	/// The first registration of an effect ID wins; later calls are ignored.
	/// </summary>
	public static void EffectPreload(int effectid, string animation, bool freezeOnPlay)
	{
		if (mEffectResources.ContainsKey(effectid))
		{
			return;
		}
		
		EffectResource er = new EffectResource();
		er.res = animation;
		er.autoFreeze = freezeOnPlay;
		mEffectResources.Add(effectid, er);
	}
	
	/// <summary>
	/// Returns null when the ID is unknown or the effect has already been despawned.
	/// </summary>
	public U3DAnimationItem GetEffect(int id)
	{
		U3DAnimationItem ef = null;
		for (int i = 0, imax = mU3DAnimations.Count; i < imax; ++i)
		{
			U3DAnimationItem curef = mU3DAnimations[i];
			if (curef.id == id)
			{
				ef = curef;
				break;
			}
		}
		if (ef == null || !ef.active)
		{
			return null;
		}
		
		return ef;
	}
	
	/// <summary>
	/// Pooled effects keep the state of their last use, so the Animator, sprite animation and
	/// particles are restarted from the beginning.
	/// </summary>
	void ResetEffectAnimation(Transform obj)
	{
		Animator animator = obj.GetComponent<Animator>();
		if (animator != null)
		{
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			
			animator.Play(state.fullPathHash, 0, 0.0f);
			animator.Update(0.0f);
		}
		
		UISpriteAnimation ani = obj.GetComponent<UISpriteAnimation>();
		if (ani != null)
		{
			ani.ResetToBeginning();
			ani.Play(0.0f);
		}
		
		ParticleSystem particle = obj.GetComponent<ParticleSystem>();
		if (particle != null)
		{
			particle.time = 0.0f;
			particle.Play();
		}
	}
	
	void ResetEffect(Transform effect)
	{
		ResetEffectAnimation(effect);
		for (int i = 0; i < effect.childCount; ++i)
		{
			Transform child = effect.GetChild(i);
			ResetEffect(child);
		}
	}
	
	int mAniIDSeed = 1;

	/// <summary>
	/// The angle is offset by 180 degrees to match the board rotation. An unknown effect or missing
	/// prefab calls the callback at once and returns -1, so the script never waits on it. The first
	/// use loads the prefab into the pool by its name without the "effect/" prefix.
	/// </summary>
	public int EffectAnimation(float x, float y, int effectid, float angle, LuaInterface.LuaFunction cb)
	{
		angle += 180f;
		EffectResource er;
		if (!mEffectResources.TryGetValue(effectid, out er))
		{
			if (cb != null)
			{
				cb.Call();
				cb.Dispose();
			}
			return -1;
		}

		string prefabName = er.res.Replace("effect/", string.Empty);
		SpawnPool pool = mGameEffectPool;
		PrefabPool prefabPool = pool.GetPrefabPool(prefabName);
		Transform go = null;
		if (prefabPool == null)
		{
			GameObject prefab = ResourceManager.inst.LoadPrefab(er.res);
			if (prefab != null)
			{
				go = pool.Spawn(prefab.transform, new Vector3(x, y, 0.0f), Quaternion.Euler(0, 0, angle), TheEffectBorad);
			}
			else
			{
				if (cb != null)
				{
					cb.Call();
					cb.Dispose();
				}
				return -1;
			}
		}
		else
		{
			go = pool.Spawn(prefabName, new Vector3(x, y, 0.0f), Quaternion.Euler(0, 0, angle), TheEffectBorad);
		}
		
		if (er.autoFreeze)
		{
			Freeze();
		}
		
		ResetEffect(go);
		
		int id = mAniIDSeed++;
		U3DAnimationItem uai = new U3DAnimationItem();
		uai.id = id;
		uai.active = true;
		uai.obj = go;
		uai.callback = cb;
		uai.effectid = effectid;
		uai.modifies.Clear();
		mU3DAnimations.Add(uai);

		// With an EffectTime component, the callback fires after timeout, or after duration when
		// no timeout is set, but never after duration. The object stays 0.2 s beyond duration.
		// Duration 1.0 and timeout 0.4 give a callback at 0.4 and despawn at 1.2. Without the
		// component both are 0, so the callback fires on the next update.
		EffectTime timer = go.GetComponent<EffectTime>();
		if (timer != null)
		{
			uai.holdtime = timer.duration;
			if (timer.timeout > 0.0f)
			{
				uai.effectTime = timer.timeout;
			}
			else
			{
				uai.effectTime = timer.duration;
			}
			if (uai.effectTime > uai.holdtime)
			{
				uai.effectTime = uai.holdtime;
			}
			uai.holdtime += 0.2f;
		}

		return uai.id;
	}
	
	/// <summary>
	/// Stores the guid of the piece at (x, y) so the effect can keep tracking that piece after it
	/// moves.
	/// </summary>
	public void EffectFollow(int id, int x, int y)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		Element elem = GetElement(x, y);
		if (elem == null)
		{
			return;
		}
		
		item.followid = elem.mGuid;
	}
	
	/// <summary>
	/// Each modifier adds a tween to the effect. The callback and despawn both wait until no added
	/// tween is still enabled.
	/// </summary>
	public void EffectMove(int id, float duration, float x, float y)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		GameObject go = item.obj.gameObject;
		item.modifies.Add(TweenPosition.Begin(go, duration, new Vector3(x, y, 0.0f)));
	}
	
	public void EffectSpringMove(int id, float strength, float x, float y)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		GameObject go = item.obj.gameObject;
		item.modifies.Add(SpringPosition.Begin(go, new Vector3(x, y, 0.0f), strength));
	}
	
	public void EffectRotation(int id, float duration, int angle)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		GameObject go = item.obj.gameObject;
		item.modifies.Add(TweenRotation.Begin(go, duration, Quaternion.AngleAxis(angle, Vector3.forward)));
	}
	
	public void EffectScale(int id, float duration, float scalex, float scaley)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		GameObject go = item.obj.gameObject;
		item.modifies.Add(TweenScale.Begin(go, duration, new Vector3(scalex, scaley, 1.0f)));
	}
	
	public void EffectAlpha(int id, float duration, float apha)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		GameObject go = item.obj.gameObject;
		item.modifies.Add(TweenAlpha.Begin(go, duration, apha));
	}
	
	/// <summary>
	/// Overrides the hold time, and sets the callback time only when it is unset, capped at the new
	/// hold.
	/// </summary>
	public void EffectHold(int id, float duration)
	{
		U3DAnimationItem item = GetEffect(id);
		if (item == null)
		{
			return;
		}
		
		item.holdtime = duration;
		if (item.effectTime == 0.0f)
		{
			item.effectTime = duration;
		}
		if (item.effectTime > item.holdtime)
		{
			item.effectTime = item.holdtime;
		}
	}
	
	public bool HasEffectAnimation()
	{
		return mU3DAnimations.Count > 0;
	}
	
	/// <summary>
	/// Finds a followed piece by guid anywhere in the grid and copies its position onto the effect.
	/// </summary>
	public void UpdateEffectFollow()
	{
		if (mU3DAnimations.Count == 0)
		{
			return;
		}
		
		for (int i = 0, imax = mU3DAnimations.Count; i < imax; ++i)
		{
			U3DAnimationItem item = mU3DAnimations[i];
			if (!item.active || item.followid == 0)
			{
				continue;
			}
			
			for (int y = 0; y < boardSize; ++y)
			{
				for (int x = 0; x < boardSize; ++x)
				{
					Element elem = mElements[x, y];
					if (elem == null) continue;
					if (elem.mGuid == item.followid)
					{
						Transform tr = elem.root;
						item.obj.localPosition = tr.localPosition;
						return;
					}
				}
			}
		}
	}
	
	List<U3DAnimationItem> mU3DAnimations = new List<U3DAnimationItem>();
	List<U3DAnimationItem> mU3DAnimationsExec = new List<U3DAnimationItem>();
	
	/// <summary>
	/// Works on a snapshot of active effects because callbacks can start new ones. When the
	/// callback timer reaches zero and no tween runs, the auto-freeze is released and the callback
	/// fires once; effectTime then becomes -1. When the hold expires with no tween running, the
	/// effect is despawned. The list is cleared once none remain active.
	/// </summary>
	public void UpdateEffectAnimation(float delta)
	{
		if (mU3DAnimations.Count == 0)
		{
			return;
		}
		mU3DAnimationsExec.Clear();
		for (int i = 0, imax = mU3DAnimations.Count; i < imax; ++i)
		{
			U3DAnimationItem item = mU3DAnimations[i];
			if (item.active)
			{
				mU3DAnimationsExec.Add(item);
			}
		}
		
		bool valid = true;
		for (int i = 0, imax = mU3DAnimationsExec.Count; i < imax; ++i)
		{
			U3DAnimationItem item = mU3DAnimationsExec[i];
			if (!item.active) continue;
			
			if (item.holdtime > 0.0f)
			{
				item.holdtime -= delta;
			}
			
			if (item.effectTime > 0.0f)
			{
				item.effectTime -= delta;
				if (item.effectTime < 0.0f)
				{
					item.effectTime = 0.0f;
				}
			}
			
			if (item.effectTime == 0.0f)
			{
				bool enableModify = false;
				for (int j = 0, jmax = item.modifies.Count; j < jmax; ++j)
				{
					Behaviour modify = item.modifies[j];
					if (modify.enabled)
					{
						enableModify = true;
					}
				}
				
				if (!enableModify)
				{
					item.effectTime = -1.0f;
					EffectResource er;
					if (mEffectResources.TryGetValue(item.effectid, out er))
					{
						if (er.autoFreeze)
						{
							UnFreeze();
						}
					}

					if (item.callback != null)
					{
						item.callback.Call();
						item.callback.Dispose();
						item.callback = null;
					}
				}
			}
			else if (item.holdtime <= 0.0f)
			{
				bool enableModify = false;
				for (int j = 0, jmax = item.modifies.Count; j < jmax; ++j)
				{
					Behaviour modify = item.modifies[j];
					if (modify.enabled)
					{
						enableModify = true;
					}
				}
				
				if (!enableModify)
				{
					mGameEffectPool.Despawn(item.obj, mGameEffectPool.transform);
					item.active = false;
				}
				else
				{
					valid = false;
				}
			}
			else
			{
				valid = false;
			}
		}
		if (valid)
		{
			for (int i = 0, imax = mU3DAnimations.Count; i < imax; ++i)
			{
				U3DAnimationItem item = mU3DAnimations[i];
				if (item.active)
				{
					valid = false;
				}
			}
		}
			
		if (valid)
		{
			mU3DAnimations.Clear();
		}
	}
	
	/// <summary>
	/// Converts a named scene object's position into effect-board coordinates; a missing object
	/// gives (0, 0).
	/// </summary>
	public void EffectLinkPos(string name, out float outx, out float outy)
	{
		outx = 0.0f;
		outy = 0.0f;
		
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			return;
		}
		
		Vector3 pos = TheEffectBorad.InverseTransformPoint(go.transform.position);
		outx = pos.x;
		outy = pos.y;
	}

	/// <summary>
	/// Stores the position in board-local units for the hit tests below.
	/// </summary>
	void UpdateTouchPos(Vector3 touchPos)
	{
		Vector3 wpos = uiCamera.ScreenToWorldPoint(touchPos);
		Vector3 tpos = TheBoard.InverseTransformPoint(wpos);

		touchPosition = tpos;
	}

	/// <summary>
	/// Sets mouseClickX and mouseClickY to the cell under pos, or -1 when there is none. A cell
	/// counts only when it holds a swappable piece and, if a hole list exists, is listed in it.
	/// </summary>
	bool ValidTouchPosition(Vector3 pos)
	{
		mouseClickY = mouseClickX = -1;
		if (pos.x >= 0.0f && pos.y >= 0.0f)
		{
			int x = (int)pos.x / gridSize;
			int y = (int)pos.y / gridSize;
			if (x < boardSize && y < boardSize && CanSwap(x, y))
			{
				bool valid = true;
				if(_holeGrids != null)
				{
					valid = false;
					foreach(Vector2 grid in _holeGrids)
					{
						if(grid.x == x && grid.y == y)
						{
							valid = true;
							break;
						}
					}
				}
				if(valid)
				{
					mouseClickX = x;
					mouseClickY = y;
				}
			}
		}
		
		if (mouseClickX == -1 || mouseClickY == -1)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Where a selection began: the selected cell and the board-local position of the press.
	/// </summary>
	struct TouchSource
	{
		public int mouseAX;
		public int mouseAY;
		public Vector3 position;
	};
	
	Dictionary<int, TouchSource> mTouchs = new Dictionary<int, TouchSource>();
	TouchSource mSingleTouch = new TouchSource();
	/// <summary>
	/// Drag mode walks in one-unit steps from the press toward the current position and reports the
	/// first valid cell that differs from the selected one. The walk stops at the first invalid
	/// point. Tap mode tests only the current position. Either leaves the hit cell in mouseClickX
	/// and mouseClickY.
	/// </summary>
	bool CheckTouch(TouchSource sTouch, bool motion)
	{
		if (motion)
		{
			Vector3 dpos = touchPosition - sTouch.position;
			int t = (int)dpos.magnitude;
			dpos = dpos.normalized;
			for (int i = 0; i <= t; ++i)
			{
				Vector3 other = sTouch.position + i * dpos;
				if (ValidTouchPosition(other))
				{
					if (mouseClickX != sTouch.mouseAX || mouseClickY != sTouch.mouseAY)
					{
						return true;
					}
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			if (ValidTouchPosition(touchPosition))
			{
				if (mouseClickX != sTouch.mouseAX || mouseClickY != sTouch.mouseAY)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Proposes a swap from the selected cell to the current one and accepts it only if legal.
	/// </summary>
	bool UpdateSwap(TouchSource info)
	{
		int xDiff = info.mouseAX - mouseClickX;
		int yDiff = info.mouseAY - mouseClickY;
		if (Mathf.Abs(xDiff) <= 1 && Mathf.Abs(yDiff) <= 1)
		{
			mSwapping.elementAx = info.mouseAX;
			mSwapping.elementAy = info.mouseAY;
			mSwapping.elementBx = mouseClickX;
			mSwapping.elementBy = mouseClickY;
			
			if (IsLegalSwap())
			{
				return true;
			}
		}
		return false;
	}
	
	Vector3 touchPosition;
	/// <summary>
	/// Pairs a new press with any stored selection, so a tap on one cell then a tap on its
	/// neighbour swaps them.
	/// </summary>
	bool UpdateSwap()
	{
		foreach (var pair in mTouchs)
		{
			TouchSource info = pair.Value;
			if (!CheckTouch(info, false))
			{
				continue;
			}
			if (UpdateSwap(info))
			{
				return true;
			}
		}
		return false;
	}

	public Texture GridBackground;
	public UIAtlas CascadeAtlas;
	public Animator CatAnimator;
	Animator MainRole;

	/// <summary>
	/// On mouse, a press on a valid cell selects it, and dragging into a different cell tries the
	/// swap; any result ends the selection. On touch, a new press either completes a swap with the
	/// stored selection or starts a new one, and moving or lifting the finger tries a drag swap. A
	/// wall between the cells plays the wiggle state instead.
	/// </summary>
	void UpdateInput()
	{
		if (!Input.touchSupported)
		{
			if (Input.GetMouseButton(0))
			{
				UpdateTouchPos(Input.mousePosition);
			}
			if (mNewSwap && !mSwapBegin && Input.GetMouseButton(0) && ValidTouchPosition(touchPosition))
			{
				mSingleTouch.position = touchPosition;
				mSingleTouch.mouseAX = mouseClickX;
				mSingleTouch.mouseAY = mouseClickY;
				mSwapping.Init();
				mSwapping.elementAx = mouseClickX;
				mSwapping.elementAy = mouseClickY;
				
				mNewSwap = false;
				mSwapBegin = true;
				
				SelectAt(mouseClickX, mouseClickY);
			}
			if (Input.GetMouseButton(0) && mSwapBegin)
			{
				if (CheckTouch(mSingleTouch, !mNewSwap))
				{
					if (CanSwap(mouseClickX, mouseClickY))
					{
						mSwapping.elementBx = mouseClickX;
						mSwapping.elementBy = mouseClickY;
						
						int xDiff = mSwapping.elementAx - mSwapping.elementBx;
						int yDiff = mSwapping.elementAy - mSwapping.elementBy;
						
						if (Mathf.Abs(xDiff) > 1 || Mathf.Abs(yDiff) > 1)
						{
							mSwapBegin = false;
						}
						else
						{
							if (IsLegalSwap())
							{
								selectAnimation.SetActive(false);
								if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy, mSwapping.elementBx, mSwapping.elementBy))
								{
									SwapElements(mSwapping);
									mValidateSwap = true;
									
									PushState(BState.SWAPPING);
								}
								else
								{
									PushState(BState.SWAPTRYING);
								}
							}
							mouseClickY = mouseClickX = -1;
							mSwapBegin = false;
						}
					}
					else
					{
						mSwapBegin = false;
					}
				}
			}
		}
		else
		{
			int touchCount = Input.touchCount;
			if (touchCount <= 0)
			{
				return;
			}
			
			for (int i = 0; i < touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				if (touch.phase == TouchPhase.Began)
				{
					UpdateTouchPos(touch.position);
					if (UpdateSwap())
					{
						selectAnimation.SetActive(false);
						if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy, mSwapping.elementBx, mSwapping.elementBy))
						{
							SwapElements(mSwapping);
							mValidateSwap = true;
							
							PushState(BState.SWAPPING);
						}
						else
						{
							PushState(BState.SWAPTRYING);
						}
						mTouchs.Clear();
						continue;
					}
					else if (ValidTouchPosition(touchPosition))
					{
						mTouchs.Clear();
						
						TouchSource info = new TouchSource();
						info.mouseAX = mouseClickX;
						info.mouseAY = mouseClickY;
						info.position = touchPosition;
						mTouchs.Add(touch.fingerId, info);
						
						SelectAt(mouseClickX, mouseClickY);
					}
				}
				else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended)
				{
					TouchSource info;
					if (mTouchs.TryGetValue(touch.fingerId, out info))
					{
						UpdateTouchPos(touch.position);
						if (CheckTouch(info, true))
						{
							if (UpdateSwap(info))
							{
								selectAnimation.SetActive(false);
								if (!HasCurtain(mSwapping.elementAx, mSwapping.elementAy, mSwapping.elementBx, mSwapping.elementBy))
								{
									SwapElements(mSwapping);
									mValidateSwap = true;
									
									PushState(BState.SWAPPING);
								}
								else
								{
									PushState(BState.SWAPTRYING);
								}
							}
							mTouchs.Clear();
							continue;
						}
						else
						{
							if (!ValidTouchPosition(touchPosition))
							{
								mTouchs.Clear();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns on every border child, then turns off those that do not apply. For an invalid cell
	/// this depends on which neighbours are invalid. For a valid cell, edges stay only toward
	/// invalid neighbours and corners only where the side and diagonal neighbours are all invalid.
	/// Inner edges are set to width 70.
	/// </summary>
	void InitMapGrid(CMapInfo mapinfo, Transform gridPrefab, int col, int row)
	{
		for (int i = 0, imax = gridPrefab.childCount; i < imax; ++i)
		{
			gridPrefab.GetChild(i).gameObject.SetActive(true);
		}
		
		int otherWidth = 70;
		gridPrefab.localPosition = GetPos(col, row);
		gridPrefab.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gridPrefab.localRotation = elemEuler;
		
		if (!mMapLayout[row, col].valid)
		{
			if (IsInvalid(col, row, DIR.TOP) || IsInvalid(col, row, DIR.LEFT))
			{
				gridPrefab.GetChild(0).gameObject.SetActive(false);
			}
			if (IsInvalid(col, row, DIR.TOP) && IsInvalid(col, row, DIR.LEFT))
			{
				gridPrefab.GetChild(4).gameObject.SetActive(false);
			}

			if (IsInvalid(col, row, DIR.TOP) || IsInvalid(col, row, DIR.RIGHT))
			{
				gridPrefab.GetChild(1).gameObject.SetActive(false);
			}
			if (IsInvalid(col, row, DIR.TOP) && IsInvalid(col, row, DIR.RIGHT))
			{
				gridPrefab.GetChild(5).gameObject.SetActive(false);
			}
			
			if (IsInvalid(col, row, DIR.BOTTOM) || IsInvalid(col, row, DIR.LEFT))
			{
				gridPrefab.GetChild(2).gameObject.SetActive(false);
			}
			if (IsInvalid(col, row, DIR.BOTTOM) && IsInvalid(col, row, DIR.LEFT))
			{
				gridPrefab.GetChild(6).gameObject.SetActive(false);
			}

			if (IsInvalid(col, row, DIR.BOTTOM) || IsInvalid(col, row, DIR.RIGHT))
			{
				gridPrefab.GetChild(3).gameObject.SetActive(false);
			}
			if (IsInvalid(col, row, DIR.BOTTOM) && IsInvalid(col, row, DIR.RIGHT))
			{
				gridPrefab.GetChild(7).gameObject.SetActive(false);
			}
		}
		else
		{
			if (!IsInvalid(col, row, DIR.TOP))
			{
				gridPrefab.GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				if (row != 0)
				{
					UIWidget widget1 = gridPrefab.GetChild(1).gameObject.GetComponent<UIWidget>();
					widget1.width = otherWidth;
				}
			}
			
			if (!IsInvalid(col, row, DIR.BOTTOM))
			{
				gridPrefab.GetChild(2).gameObject.SetActive(false);
			}
			else
			{
				if (row != boardSize - 1)
				{
					UIWidget widget2 = gridPrefab.GetChild(2).gameObject.GetComponent<UIWidget>();
					widget2.width = otherWidth;
				}
			}
			
			if (!IsInvalid(col, row, DIR.LEFT))
			{
				gridPrefab.GetChild(3).gameObject.SetActive(false);
			}
			else
			{
				if (col != boardSize - 1)
				{
					UIWidget widget3 = gridPrefab.GetChild(3).gameObject.GetComponent<UIWidget>();
					widget3.width = otherWidth;
				}
			}

			if (!IsInvalid(col, row, DIR.RIGHT))
			{
				gridPrefab.GetChild(4).gameObject.SetActive(false);
			}
			else
			{
				if (col != 0)
				{
					UIWidget widget4 = gridPrefab.GetChild(4).gameObject.GetComponent<UIWidget>();
					widget4.width = otherWidth;
				}
			}
			
			if (!IsInvalid(col, row, DIR.TOP) || !IsInvalid(col, row, DIR.LEFT) || !IsInvalid(col, row, DIR.TOPLEFT))
			{
				gridPrefab.GetChild(5).gameObject.SetActive(false);
			}
			
			if (!IsInvalid(col, row, DIR.TOP) || !IsInvalid(col, row, DIR.RIGHT) || !IsInvalid(col, row, DIR.TOPRIGHT))
			{
				gridPrefab.GetChild(6).gameObject.SetActive(false);
			}
			
			if (!IsInvalid(col, row, DIR.BOTTOM) || !IsInvalid(col, row, DIR.LEFT) || !IsInvalid(col, row, DIR.BOTTOMLEFT))
			{
				gridPrefab.GetChild(7).gameObject.SetActive(false);
			}
			
			if (!IsInvalid(col, row, DIR.BOTTOM) || !IsInvalid(col, row, DIR.RIGHT) || !IsInvalid(col, row, DIR.BOTTOMRIGHT))
			{
				gridPrefab.GetChild(8).gameObject.SetActive(false);
			}
		}

		// Cells with available 3 get an ice-cream drop animator placed just past the cell at the
		// next row. MoveElement plays it for that column.
		if (mapinfo.available == 3)
		{
			GameObject go = ResourceManager.inst.InstantiatePrefab("gui/icecreamdrop", mapForground, null);
			mIceContainer[col] = go.GetComponent<Animator>();
			
			Vector2 pos = GetPos(col, row + 1);
			pos.y -= 28f;
			go.transform.localPosition = pos;
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	Animator[] mIceContainer = new Animator[boardSize];
	
	/// <summary>
	/// Valid cells use a checkerboard: the alternate texture goes where x and y have the same
	/// parity. Invalid cells get empty-grid borders. A quarter-resolution alpha mask then clips the
	/// board panel to the valid cells.
	/// </summary>
	void CreateMap()
	{
		Transform map = null;
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				CMapInfo mapElem = mMapLayout[y, x];
				if (mapElem.valid)
				{
					map = mMapPool.Spawn("grid", mapGround);
					
					bool reverse = false;
					if (y % 2 == 0)
					{
						if (x % 2 == 0)
						{
							reverse = true;
						}
					}
					else if (x % 2 == 1)
					{
						reverse = true;
					}
					
					if (reverse)
					{
						Transform inner = map.Find("inner");
						UITexture innerTexture = inner.GetComponent<UITexture>();
						innerTexture.mainTexture = GridBackground;
						innerTexture.depth = 7;
					}
					
					InitMapGrid(mapElem, map, x, y);
				}
			}
		}
		
		for (int y = 0; y < boardSize; ++y)
		{
			for (int x = 0; x < boardSize; ++x)
			{
				CMapInfo mapElem = mMapLayout[y, x];
				if (!mapElem.valid)
				{
					map = mMapPool.Spawn("emptygrid", mapGround);
					InitMapGrid(mapElem, map, x, y);
				}
			}
		}

		// The mask is 702 / 4 = 175 pixels wide and (702 + 156) / 4 = 214 high. Each pixel covers
		// 4 units.
		int pw = boardSize * gridSize;
		int ph = pw + 2 * gridSize;
		pw = pw >> 2;
		ph = ph >> 2;
		
		Texture2D mask = new Texture2D(pw, ph, TextureFormat.Alpha8, false);
		Color color = Color.black;
		
		for (int y = 0; y < ph; ++y)
		{
			for (int x = 0; x < pw; ++x)
			{
				int xx, yy;
				
				// A mask pixel maps to a cell by x * 4 / 78. Rows are shifted down by one cell and
				// both axes are mirrored against the board before the validity test.
				xx = x * 4 / gridSize;
				yy = y * 4 / gridSize;
				
				if (y == 0 || y == 10)
				{
					color.a = 0f;
					mask.SetPixel(x, y, color);
				}
				else
				{
					yy -= 1;
					if (IsInvalid(boardSize - xx - 1, boardSize - yy - 1))
					{
						color.a = 0f;
					}
					else
					{
						color.a = 1f;
					}
					
					mask.SetPixel(x, y, color);
				}
			}
		}
		mask.Apply();
		
		UIPanel panel = gamePane.GetComponent<UIPanel>();
		panel.clipTexture = mask;
	}
	
	/// <summary>
	/// Counts fully invalid columns from the high-x side and from x = 0, and shifts every layer and
	/// the clip offset by half the difference. Two empty columns at x 0 and 1 give a shift of +78.
	/// </summary>
	public void CenterMapWidth()
	{
		int leftbaseline = 0;
		for (int i = boardSize - 1; i >= 0; --i)
		{
			bool clear = true;
			for (int j = 0; j < boardSize; ++j)
			{
				if (!IsInvalid(i, j))
				{
					clear = false;
					break;
				}
			}
			
			if (clear)
			{
				++leftbaseline;
			}
			else
			{
				break;
			}
		}
		
		int rightbaseline = 0;
		for (int i = 0; i < boardSize; ++i)
		{
			bool clear = true;
			for (int j = 0; j < boardSize; ++j)
			{
				if (!IsInvalid(i, j))
				{
					clear = false;
					break;
				}
			}
			
			if (clear)
			{
				++rightbaseline;
			}
			else
			{
				break;
			}
		}
		
		int diff = rightbaseline - leftbaseline;
		if (diff == 0) return;

		Vector3 change = new Vector3(diff * gridSize * 0.5f, 0, 0);
		TheTopBoard.localPosition += change;
		TheBoard.localPosition += change;
		TheBottomBoard.localPosition += change;

		mapGround.localPosition += change;
		mapForground.localPosition += change;
		
		TheEffectBorad.localPosition += change;
		TheScoreBorad.localPosition += change;
		
		UIPanel panel = gamePane.GetComponent<UIPanel>();
		panel.clipOffset += new Vector2(change.x, 0);
	}
	
	/// <summary>
	/// Counts fully invalid rows from y = 0 and from the last row, and shifts every layer by half
	/// the difference. A difference of zero adds nothing.
	/// </summary>
	public void CenterMapHeight()
	{
		int topbaseline = 0;
		for (int j = 0; j < boardSize; ++j)
		{
			bool clear = true;

			for (int i = 0; i < boardSize; ++i)
			{
				if (!IsInvalid(i, j))
				{
					clear = false;
					break;
				}
			}
			
			if (clear)
			{
				++topbaseline;
			}
			else
			{
				break;
			}
		}

		int bottombaseline = 0;
		for (int j = boardSize - 1; j >= 0; --j)
		{
			bool clear = true;
			
			for (int i = 0; i < boardSize; ++i)
			{
				if (!IsInvalid(i, j))
				{
					clear = false;
					break;
				}
			}

			if (clear)
			{
				++bottombaseline;
			}
			else
			{
				break;
			}
		}
		
		int diff = topbaseline - bottombaseline;
		Vector3 change = new Vector3(0, diff * gridSize * 0.5f, 0);
		TheTopBoard.localPosition += change;
		TheBoard.localPosition += change;
		TheBottomBoard.localPosition += change;

		mapGround.localPosition += change;
		mapForground.localPosition += change;
		
		TheEffectBorad.localPosition += change;
		TheScoreBorad.localPosition += change;
		
		UIPanel panel = gamePane.GetComponent<UIPanel>();
		panel.clipOffset += new Vector2(0, change.y);
	}
	
	/// <summary>
	/// IDLE is never queued. A state equal to the current tail is dropped. Pushing onto an empty
	/// queue makes the state current at once, which runs its entry step. For example, with
	/// [PLAYING] queued, pushing PLAYING does nothing, while pushing REST gives [PLAYING, REST],
	/// and REST waits until PLAYING ends.
	/// </summary>
	void PushState(BState state)
	{
		if (state == BState.IDLE)
		{
			return;
		}
		
		if (mStateQueue.Count > 0)
		{
			if (mStateQueue[mStateQueue.Count - 1] == state)
			{
				return;
			}
		}
		else
		{
			theBoardState = state;
		}
		
		mStateQueue.Add(state);
	}
	
	bool HasState(BState state)
	{
		for (int i = 0, imax = mStateQueue.Count; i < imax; ++i)
		{
			BState other = mStateQueue[i];
			if (other == state)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Entry step for a new board state.
	/// </summary>
	void OnEnterState()
	{
		switch (theBoardState)
		{
		case BState.SWAPTRYING:
			{
				Element elem1 = GetElement(mSwapping.elementAx, mSwapping.elementAy);
				Element elem2 = GetElement(mSwapping.elementBx, mSwapping.elementBy);
				if (elem1 != null && elem2 != null)
				{
                    Hashtable ht;
					ht = new Hashtable();
					// The wiggle moves each piece 30 percent toward the other and back.
					// OnSwapTryEnd removes the tween, which lets SWAPTRYING end.
					ht.Add("easeType", iTween.EaseType.linear);
					ht.Add("time", 0.2f);
					ht.Add("loopType", "pingPong");
					ht.Add("oncomplete", "OnSwapTryEnd");
					ht.Add("oncompleteparams", elem1.root.gameObject);
					ht.Add("oncompletetarget", gameObject);
					Vector3 pos = Vector3.Lerp(elem1.root.position, elem2.root.position, 0.3f);
                    ht.Add("position", pos);
					
					iTween.MoveTo(elem1.root.gameObject, ht);

                    ht = new Hashtable();
                    ht.Add("easeType", iTween.EaseType.linear);
                    ht.Add("time", 0.2f);
					ht.Add("loopType", "pingPong");
                    ht.Add("oncomplete", "OnSwapTryEnd");
                    ht.Add("oncompleteparams", elem2.root.gameObject);
                    ht.Add("oncompletetarget", gameObject);
					pos = Vector3.Lerp(elem2.root.position, elem1.root.position, 0.3f);
                    ht.Add("position", pos);
                    
                    iTween.MoveTo(elem2.root.gameObject, ht);
				}
				
				break;
			}
		case BState.REST:
			{
				// Freezes the board for the shuffle. The REST update releases the freeze once
				// every piece has landed.
				Freeze();
				hintDirty = true;
				hintShowed = false;
				List<Element> eles = new List<Element>();
				// Only pieces that can move, swap and match take part. Each keeps its cell in
				// mbackx and mbacky and is drawn at its reset depth while it rotates.
				for (int row = 0; row < boardSize; ++row)
				{
					for (int col = 0; col < boardSize; ++col)
					{
						if (IsEmpty(col, row)) continue;
						Element elem = mElements[col, row];

						if (!elem.canmove)
						{
							continue;
						}
						if (!elem.canswap)
						{
							continue;
						}
						if (elem.mTripletRole.cascadetype == (int)TRIPLETCASCADETYPE.C_NULL)
						{
							continue;
						}

						UIWidget widget = elem.gameObject.GetComponent<UIWidget>();
						widget.depth = elem.mTripletRole.resetdepth;
						elem.mbackx = col;
						elem.mbacky = row;
						eles.Add(elem);
					}
				}

				List<int> randoms = new List<int>();
				int tryCount = 0;
				while (true)
				{
					if (tryCount > 10000)
					{
						break;
					}

					randoms.Clear();

					for (int i = 0; i < eles.Count; ++i)
					{
						eles[i].mx = eles[i].mbackx;
						eles[i].my = eles[i].mbacky;
					}
					
					for (int i = 0; i < eles.Count; ++i)
					{
						randoms.Add(i);
					}

					int rand = 0;
					// Builds a permutation by swapping each index i with one drawn from 0 to i -
					// 1. Slot i then receives the piece at index randoms[i].
					for (int i = eles.Count - 1; i > 0; --i)
					{
						rand = UnityEngine.Random.Range(0, i);
						int tmp = randoms[i];
						randoms[i] = randoms[rand];
						randoms[rand] = tmp;
					}

					for (int i = 0; i < randoms.Count; ++i)
					{
						int index = randoms[i];

						Element ele1 = eles[i];
						Element ele2 = eles[index];
						mElements[ele1.mbackx, ele1.mbacky] = ele2;
						ele2.mx = ele1.mbackx;
						ele2.my = ele1.mbacky;
					}

					// Keeps the permutation only when it leaves no ready line and at least one
					// move, trying up to 10000 times.
					if (!(CountMatch3() || !TripletMovesLeft()))
					{
						break;
					}
					tryCount++;
				}
				// Restores mx and my to the old cells so RotTo can animate each piece from its old
				// cell to its new slot.
				for (int i = 0; i < eles.Count; ++i)
				{
					eles[i].mx = eles[i].mbackx;
					eles[i].my = eles[i].mbacky;
				}

				if (tryCount <= 10000)
				{
					for (int i = 0; i < randoms.Count; ++i)
					{
						int index = randoms[i];

						Element ele1 = eles[i];
						Element ele2 = eles[index];
						ele2.RotTo(ele1.mx, ele1.my);
					}
					UIPanel panel = gamePane.GetComponent<UIPanel>();
					panel.clipping = UIDrawCall.Clipping.None;
				}
				else
				{
					// After 10000 failures every piece is written back to its own cell.
					for (int i = 0; i < randoms.Count; ++i)
					{
						Element ele1 = eles[i];
						mElements[ele1.mx, ele1.my] = eles[i];
					}
				}
			}
			break;
		case BState.STORY:
			{
				UpdateTopMoves();
			}
			break;
		case BState.FAILED:
			{
				this.BattleLose(-1, -1, -1, -1);
			}
			break;
		}
	}
	
	List<TopMove> mTopMoves = new List<TopMove>();

	/// <summary>
	/// Three passes: capture each queued overlay, move and turn it toward its target, then clear a
	/// source cell only if it still holds the overlay that left. A source that another move has
	/// just filled is kept.
	/// </summary>
	void UpdateTopMoves()
	{
		foreach (TopMove tm in mTopMoves)
		{
			ElementTop elem = mElementsTop[tm.fx, tm.fy];
			if (elem == null)
			{
				continue;
			}
			tm.elem = elem;
		}
		foreach (TopMove tm in mTopMoves)
		{
			if (tm.elem == null)
			{
				continue;
			}
			
			ElementTop elem = tm.elem;
			int fx = tm.fx;
			int fy = tm.fy;
			int tx = tm.tx;
			int ty = tm.ty;
			
			mElementsTop[tx, ty] = elem;
			elem.Move(tx, ty);
			elem.PlayAnimation("move", 12, true, null);
			
			GameObject obj = elem.gameObject;
			
			// The facing angle comes from the move direction in degrees, plus 180 when not moving
			// toward higher x, plus 90, then wrapped. Moving from (2, 2) to (3, 2) gives 90, and
			// from (3, 2) to (2, 2) gives 270, wrapped to -90.
			float begin = Mathf.Atan((float)(fy - ty) / (float)(fx - tx)) / Mathf.PI * 180.0f;
			if (fx >= tx)
			{
				begin += 180.0f;
			}
			begin += 90.0f;
			
			if (Mathf.Abs(begin) > 180)
			{
				begin -= 360;
			}
			
			TweenRotation.Begin(obj, 0.5f, Quaternion.Euler(0, 0, begin));
		}
		
		foreach (TopMove tm in mTopMoves)
		{
			int fx = tm.fx;
			int fy = tm.fy;
			ElementTop elem = mElementsTop[fx, fy];
			if (elem == null)
			{
				continue;
			}
			if (elem == tm.elem)
			{
				mElementsTop[fx, fy] = null;
			}
		}
		mTopMoves.Clear();
	}
	
	/// <summary>
	/// Smoothed frame time used by UpdateState for all piece movement.
	/// </summary>
	SmoothTimer mMoveTimer = new SmoothTimer();

	/// <summary>
	/// Speeds are in board units per second; at 600 a piece crosses one 78-unit cell in about 0.13
	/// s.
	/// </summary>
	public int _topMoveSpeed = 100;
	public int moveSpeed = 600;
	/// <summary>
	/// Time with an empty state queue. After 3 s with no press and no effects running, the UI frame
	/// rate drops to 30.
	/// </summary>
	float mIdleTime = 0f;
	/// <summary>
	/// Per-frame records indexed by target cell: the height of the last piece heading there, and
	/// cells where a piece had to wait. They keep falling pieces at least one cell apart.
	/// </summary>
	float[,] _movePos = new float[boardSize, boardSize];
	bool[,] _moveBlock = new bool[boardSize, boardSize];

	List<BState> mStateQueue = new List<BState>();
	/// <summary>
	/// Runs the head state of the queue and pops it when finished, making the next state current.
	/// An empty queue means IDLE.
	/// </summary>
	void UpdateState()
	{
		if (theBoardState == BState.INIT)
		{
			return;
		}
		
		float delta = mMoveTimer.GetSmoothDeltaTime();

		if (mStateQueue.Count == 0)
		{
			theBoardState = BState.IDLE;

			mIdleTime += delta;
			if (!Input.GetMouseButton(0) && !HasEffectAnimation() && mIdleTime >= 3.0f)
			{
				UIEventListener.targetFrameRate = 30;
			}
		}
		else
		{
			mIdleTime = 0f;
			UIEventListener.targetFrameRate = UIEventListener.defaultFrameRate;
			
			BState state = mStateQueue[0];
			
			bool nextBoardState = false;
			switch (state)
			{
			// Slides both swapped pieces toward their first target. The state ends once neither
			// moves and the swap has been judged.
			case BState.SWAPPING:
			{
				Element[] swapped = new Element[2] 
				{
					GetElement(mSwapping.elementBx, mSwapping.elementBy), 
					GetElement(mSwapping.elementAx, mSwapping.elementAy), 
				};
				bool movable = false;
				foreach (Element elem in swapped)
				{
					if (elem != null && elem.moving)
					{
						movable = true;
						
						Transform tr = elem.root;
						CMoveInfo move = elem.moveTargets[0];
						Vector2 pos = GetPos(move.dx, move.dy);
				
						tr.localPosition = new Vector3(Mathf.MoveTowards(tr.localPosition.x, pos.x, moveSpeed * delta),
													   Mathf.MoveTowards(tr.localPosition.y, pos.y, moveSpeed * delta),
													   tr.localPosition.z);
				
						if (tr.localPosition.x == pos.x)
						{
							if (tr.localPosition.y == pos.y)
							{
								elem.moveTargets.RemoveAt(0);
								if (elem.moveTargets.Count == 0)
								{
									elem.mFrameSN = mFrameSN;
									if (CurrentlyMovingElements > 0)
									{
										CurrentlyMovingElements--;
									}
								}
							}
						}
					}
				}
				if (!mValidateSwap && !movable)
				{
					nextBoardState = true;
				}
				break;
			}
			case BState.SWAPTRYING:
			{
				Element elem1 = GetElement(mSwapping.elementAx, mSwapping.elementAy);
				Element elem2 = GetElement(mSwapping.elementBx, mSwapping.elementBy);
				if (elem1 == null || elem2 == null)
				{
					nextBoardState = true;
				}
				else if (elem1.root.GetComponent<iTween>() == null && elem2.root.GetComponent<iTween>() == null)
				{
					nextBoardState = true;
				}
				break;
			}
			case BState.REST:
			{
				// Each moving piece turns about a pivot at rotateSpeed degrees per second and
				// lands after 60 degrees, so one second at speed 60. The pivot sits d * cos 30
				// from the midpoint, which puts it at distance d from both ends: an equilateral
				// triangle with a 60-degree arc.
				for (int y = boardSize - 1; y >= 0; --y)
				{
					for (int x = boardSize - 1; x >= 0; --x)
					{
						Element elem = mElements[x, y];
						if (elem == null) continue;
						if (elem.moving)
						{
							Transform tr = elem.root;
							
							CMoveInfo move = elem.moveTargets[0];
							move.angle += this.rotateSpeed * delta;
							
							Vector2 pos = GetPos(move.fx, move.fy);
							Vector3 mFrom = new Vector3(pos.x, pos.y, 0.0f);
							pos = GetPos(move.dx, move.dy);
							Vector3 mTo = new Vector3(pos.x, pos.y, 0.0f);
							Vector3 mRotAxis = Vector3.Cross(mFrom - mTo, Vector3.forward).normalized;

							if (move.angle >= 60.0f)
							{
								tr.localPosition = mTo;

								elem.moveTargets.RemoveAt(0);
								if (elem.moveTargets.Count == 0)
								{
									elem.mx = move.dx;
									elem.my = move.dy;
									UIWidget widget = elem.GetComponent<UIWidget>();
									widget.depth = elem.mTripletRole.depth;
									if (CurrentlyMovingElements > 0)
									{
										CurrentlyMovingElements--;
									}
								}
							}
							else
							{
								Vector3 defaultPos = (mFrom + mTo) * 0.5f;
								Vector3 p = defaultPos - mRotAxis * Vector3.Distance(mFrom, mTo) * Mathf.Cos(30f * Mathf.Deg2Rad);
								Vector3 direction = mFrom - p;
								Quaternion rotation = Quaternion.AngleAxis(-move.angle, Vector3.forward);
								direction = rotation * direction;
								direction = direction + p;
		
								tr.localPosition = direction;
							}
						}
					}
				}
				// Once all pieces land, the freeze ends and clipping returns. If the new layout
				// still has no move, the tip panel opens and FAILED is queued two seconds later.
				if (CurrentlyMovingElements == 0)
				{
					nextBoardState = true;
					UnFreeze();
					
					UIPanel panel = gamePane.GetComponent<UIPanel>();
					panel.clipping = UIDrawCall.Clipping.TextureMask;
					
					if (!TripletMovesLeft())
					{
						OpenPanelEvent ope = new OpenPanelEvent();
						ope.eventName = ModuleEvent.OPEN_PANEL;
						ope.path = "battle_tip";
						EventDispatcher.Instance().DispatchEvent(ope);
						
						StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
						{
							PushState(BState.FAILED);
						}, 2.0f));
					}
				}
				break;
			}
			case BState.PLAYING:
			{
				UpdateTmpMovement(delta);
				UpdateTopMovement(delta);
				mElementMoveList.Clear();				
				float mInvalid = -10000.0f;
				for (int y = boardSize - 1; y >= 0; --y)
				{
					for (int x = boardSize - 1; x >= 0; --x)
					{
						_movePos[x, y] = mInvalid;
						_moveBlock[x, y] = false;
						Element elem = mElements[x, y];
						if (elem == null)
						{
							continue;
						}
						// Pieces with force keep their move timer at zero and are left to their
						// own update. Pieces that have just stopped are stamped, play "down" if
						// they dropped, and report E_POS.
						if (elem.moving)
						{
							if (!elem.hasForce)
							{
								mElementMoveList.Add(elem);
							}
							else
							{
								CMoveInfo move = elem.moveTargets[0];
								move.totaltime = 0.0f;
							}
						}
						else if (elem.mCheckMoveStop)
						{
							elem.mFrameSN = mFrameSN;
							elem.mCheckMoveStop = false;

							if (elem.mDropped)
							{
								elem.PlayU3DAnimation("down");
							}
							elem.mTripletRole.OnEvent(x, y, UserEvent.E_POS, 0);
						}
					}
				}
				
				if (mElementMoveList.Count > 0)
				{
					// Sorted by move sequence, so pieces that started earlier move first and claim
					// spacing ahead of later ones.
					mElementMoveList.Sort(SortMoveList);
					
					for (int i = 0, imax = mElementMoveList.Count; i < imax; ++i)
					{
						Element elem = mElementMoveList[i];
						int x = elem.mx;
						int y = elem.my;
						
						if (elem.moving)
						{
							Transform tr = elem.root;
							
							CMoveInfo move = elem.moveTargets[0];
							move.totaltime += delta;
							Vector2 pos = GetPos(move.dx, move.dy);

							// Moves into a portal run at 1.5 times speed and skip spacing checks.
							if (move.portal)
							{
								float curMoveSpeed = moveSpeed * 1.5f + mAccSpeed * move.totaltime;
								tr.localPosition = new Vector3(Mathf.MoveTowards(tr.localPosition.x, pos.x, curMoveSpeed * delta),
															   Mathf.MoveTowards(tr.localPosition.y, pos.y, curMoveSpeed * delta),
															   tr.localPosition.z);
							}
							else
							{
								// A piece waits when its target is blocked this frame or lies
								// within one cell of a piece already heading there. Portal
								// destinations in the same column count too, as does the moving
								// piece directly below it on the same column path.
								bool tooclose = false;
								
								if (!IsInvalid(move.dx, move.dy))
								{
									if (_moveBlock[move.dx, move.dy] == true)
									{
										tooclose = true;
									}
									else
									{
										if (_movePos[move.dx, move.dy] != mInvalid)
										{
											if (_movePos[move.dx, move.dy] - tr.localPosition.y < gridSize)
											{
												tooclose = true;
											}
										}
										int pfx = 0, pfy = 0;
										if (GetPortalTo(move.dx, move.dy, ref pfx, ref pfy))
										{
											if (pfx == move.dx && mInvalid != _movePos[pfx, pfy])
											{
												if (_movePos[pfx, pfy] - tr.localPosition.y < gridSize)
												{
													tooclose = true;
												}
											}
										}
									}
								}
								
								if (!tooclose &&
									y != boardSize - 1 &&
									null != mElements[x, y + 1] && 
									mElements[x, y + 1].moving && 
									move.dx == mElements[x, y + 1].moveTargets[0].dx)
								{
									if (mElements[x, y + 1].root.localPosition.y - tr.localPosition.y < gridSize)
									{
										tooclose = true;
									}
								}
								
								// A waiting piece records its height for the target and blocks the
								// cell it currently overlaps, so pieces behind it wait as well.
								if (tooclose)
								{
									if (!IsInvalid(move.dx, move.dy))
									{
										_movePos[move.dx, move.dy] = tr.localPosition.y;
									}
									
									int ox = (int)tr.localPosition.x / gridSize;
									int oy = (int)tr.localPosition.y / gridSize;
									if (!IsInvalid(ox, oy))
									{
										_moveBlock[ox, oy] = true;
									}
									
									continue;
								}
								
								// Moves that change column use a fixed multiplier on the base
								// speed. Acceleration adds mAccSpeed per second already spent
								// moving.
								float otherMoveScale = 1.0f;
								if(move.fx != move.dx)
								{
									otherMoveScale = 1.1752214f;
								}
								
								float curMoveSpeed = moveSpeed * otherMoveScale + mAccSpeed * move.totaltime;
						
								tr.localPosition = new Vector3(Mathf.MoveTowards(tr.localPosition.x, pos.x, curMoveSpeed * delta),
															   Mathf.MoveTowards(tr.localPosition.y, pos.y, curMoveSpeed * delta),
															   tr.localPosition.z);
							}
							
							if (tr.localPosition.x == pos.x)
							{
								if (tr.localPosition.y == pos.y)
								{
									elem.moveTargets.RemoveAt(0);
									if (elem.moveTargets.Count == 0)
									{
										// The last target flags the piece for a stop check next
										// update, cancels the settle count and marks a downward
										// landing.
										elem.mCheckMoveStop = true;
										
										mTranslateToSwapping = false;
										
										if (move.dy > move.fy)
										{
											elem.mDropped = true;
										}
										else
										{
											elem.mDropped = false;
										}
										
										if (CurrentlyMovingElements > 0)
										{
											CurrentlyMovingElements--;
										}
									}
									else
									{
										// Move time carries over to the next target. A portal
										// target snaps the piece to the portal's start cell first.
										CMoveInfo nextmove = elem.moveTargets[0];
										nextmove.totaltime = move.totaltime;
										if (nextmove.portal)
										{
											pos = GetPos(nextmove.fx, nextmove.fy);
											tr.localPosition = new Vector3(pos.x, pos.y, tr.localPosition.z);
										}
									}
								}
							}
							
							if (elem.moving)
							{
								move = elem.moveTargets[0];
								if (!IsInvalid(move.dx, move.dy))
								{
									_movePos[move.dx, move.dy] = tr.localPosition.y;
								}
							}
						}
					}
				}
				// The round is over; the next queued state takes over.
				if (mNewRound)
				{
					nextBoardState = true;
				}
				break;
			}
			// PAUSE ends only when another state is queued behind it.
			case BState.PAUSE:
			{
				if (mStateQueue.Count > 1)
				{
					nextBoardState = true;
				}
				break;
			}
			// Runs queued overlay moves and held piece moves, and hands over to PLAYING once
			// nothing is moving.
			case BState.STORY:
			{
				UpdateTopMoves();
				UpdateTmpMovement(delta);
				UpdateTopMovement(delta);
				if (CurrentlyMovingElements == 0)
				{
					nextBoardState = true;
					PushState(BState.PLAYING);
				}
				break;
			}
			}
			
			if (nextBoardState)
			{
				mStateQueue.RemoveAt(0);
				
				if (mStateQueue.Count > 0)
				{
					theBoardState = mStateQueue[0];
				}
			}
		}
	}

	/// <summary>
	/// Called by the tween at each completion. The tween is destroyed when its percentage reads 0,
	/// and SWAPTRYING ends once neither piece has a tween.
	/// </summary>
	public void OnSwapTryEnd(GameObject elem)
	{
		iTween tween = elem.GetComponent<iTween>();
		if (tween.percentage == 0.0f)
		{
			GameObject.Destroy(tween);
		}
	}

	/// <summary>
	/// Orders pieces by the sequence number of their current move, ascending.
	/// </summary>
	static public int SortMoveList(Element a, Element b)
	{
		return (a.moveTargets[0].seq - b.moveTargets[0].seq);
	}
	
	/// <summary>
	/// Moves overlays at _topMoveSpeed. At each waypoint the role gets E_POS. On the last waypoint
	/// the overlay resets its rotation and animation and the moving count drops.
	/// </summary>
	public void UpdateTopMovement(float delta)
	{
		for (int y = boardSize - 1; y >= 0; --y)
		{
			for (int x = boardSize - 1; x >= 0; --x)
			{
				ElementTop elem = mElementsTop[x, y];
				if (elem != null && elem.moving)
				{
					Transform tr = elem.root;
					
					CMoveInfo move = elem.moveTargets[0];
					Vector2 pos = GetPos(move.dx, move.dy);
			
					tr.localPosition = new Vector3(Mathf.MoveTowards(tr.localPosition.x, pos.x, _topMoveSpeed * delta),
												   Mathf.MoveTowards(tr.localPosition.y, pos.y, _topMoveSpeed * delta),
												   tr.localPosition.z);
			
					if (tr.localPosition.x == pos.x)
					{
						if (tr.localPosition.y == pos.y)
						{
							elem.moveTargets.RemoveAt(0);
							if (elem.moveTargets.Count == 0)
							{
								elem.PlayAnimation("def", 12, false, null);
								TweenRotation.Begin(elem.gameObject, 0.5f, Quaternion.Euler(0, 0, 0));
								if (CurrentlyMovingElements > 0)
								{
									CurrentlyMovingElements--;
								}
							}
							
							elem.mTripletRole.OnEvent(x, y, UserEvent.E_POS, 0);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// On arrival, a held piece outside the board is hit and removed. Inside the board it replaces
	/// whatever piece is there. The list is cleared once none is moving.
	/// </summary>
	public void UpdateTmpMovement(float delta)
	{
		if (mTempElements.Count > 0)
		{
			bool valid = false;
			foreach (Element elem in mTempElements)
			{
				if (elem != null && elem.moving)
				{
					valid = true;
					
					Transform tr = elem.root;
					
					CMoveInfo move = elem.moveTargets[0];
					Vector2 pos = GetPos(move.dx, move.dy);
			
					tr.localPosition = new Vector3(Mathf.MoveTowards(tr.localPosition.x, pos.x, moveSpeed * delta),
												   Mathf.MoveTowards(tr.localPosition.y, pos.y, moveSpeed * delta),
												   tr.localPosition.z);
			
					if (tr.localPosition.x == pos.x)
					{
						if (tr.localPosition.y == pos.y)
						{
							elem.moveTargets.RemoveAt(0);
							if (elem.moveTargets.Count == 0)
							{
								elem.mFrameSN = mFrameSN;
								if (CurrentlyMovingElements > 0)
								{
									CurrentlyMovingElements--;
								}
								if (IsInvalid(move.dx, move.dy))
								{
									elem.Cascade(0, 0);
									elem.OnRemove();
								}
								else
								{
									elem.mx = move.dx;
									elem.my = move.dy;
									RemoveElementAt(move.dx, move.dy);
									mElements[move.dx, move.dy] = elem;
								}
							}
						}
					}
				}
			}
			if (!valid)
			{
				mTempElements.Clear();
			}
		}
	}
	
	/// <summary>
	/// Lifts a piece out of the grid into the held list, plays the column's ice-cream drop if
	/// present, and queues STORY to animate it.
	/// </summary>
	public void MoveElement(int x, int y, int tox, int toy)
	{
		Element elem = mElements[x, y];
		if (elem == null)
		{
			return;
		}
		
		if (x == tox && y == toy)
		{
			return;
		}
		
		if (null != mIceContainer[x])
		{
			mIceContainer[x].Play("icecreamdrop", 0, 0);
		}
		mElements[x, y] = null;
		
		mTempElements.Add(elem);
		elem.UserMove(tox, toy);

		PushState(BState.STORY);
	}
	
	/// <summary>
	/// Queues at most one move per source cell; it runs when STORY is entered or updated.
	/// </summary>
	public void MoveTopElement(int x, int y, int tox, int toy)
	{
		if (x == tox && y == toy)
		{
			return;
		}
		
		ElementTop elem = mElementsTop[x, y];
		if (elem == null)
		{
			return;
		}
		
		foreach (TopMove other in mTopMoves)
		{
			if (other.fx == x && other.fy == y)
			{
				return;
			}
		}
		
		TopMove tm = new TopMove();
		tm.fx = x;
		tm.fy = y;
		tm.tx = tox;
		tm.ty = toy;
		
		mTopMoves.Add(tm);
		
		PushState(BState.STORY);
	}
	
	/// <summary>
	/// Stores a reference only; the overlay's own position and cell are not changed.
	/// </summary>
	public void SetTopElement(int x, int y, ElementTop elem)
	{
		ElementTop other = mElementsTop[x, y];
		if (other == elem)
		{
			return;
		}
		mElementsTop[x, y] = elem;
	}
	
	/// <summary>
	/// These wrappers do nothing when the cell is empty.
	/// </summary>
	public void PlayAnimation(int x, int y, string anim, int framerate, bool looped, LuaInterface.LuaFunction cb)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		mElements[x, y].PlayAnimation(anim, framerate, looped, cb);
	}
	
	public void PlayTopAnimation(int x, int y, string anim, int framerate, bool looped)
	{
		ElementTop elem = GetElementTop(x, y);
		if (elem == null)
		{
			return;
		}
		
		elem.PlayAnimation(anim, framerate, looped, null);
	}
	
	/// <summary>
	/// Turns the overlay to an absolute angle about z over the given duration.
	/// </summary>
	public void RotateTopElement(int x, int y, float duration, int angle)
	{
		ElementTop elem = mElementsTop[x, y];
		if (elem == null)
		{
			return;
		}

		GameObject obj = elem.gameObject;
		TweenRotation.Begin(obj, duration, Quaternion.AngleAxis(angle, Vector3.forward));
	}
	
	public void ShowElement(int x, int y)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		mElements[x, y].root.gameObject.SetActive(true);
	}
	
	public void HideElement(int x, int y)
	{
		if (IsEmpty(x, y))
		{
			return;
		}
		mElements[x, y].root.gameObject.SetActive(false);
	}

	/// <summary>
	/// Role ID counter shared by all types. Start does not reset it, so it keeps counting across
	/// battles.
	/// </summary>
	static int uid = 1;
	/// <summary>
	/// Set in Start. ElemCanSwap and the script creation helpers call through it.
	/// </summary>
	public static GameController instObj;
	public static bool isFirstBattle;

	/// <summary>
	/// Lua hooks fetched once in Awake from the shared state. Only onGameOut is null-checked before
	/// it is called.
	/// </summary>
	public static LuaInterface.LuaFunction onEffectTrigger;
	public static LuaInterface.LuaFunction onCreateTriplet;
	public static LuaInterface.LuaFunction onCascade;
	public static LuaInterface.LuaFunction onTopCascade;
	public static LuaInterface.LuaFunction onBottomCascade;
	public static LuaInterface.LuaFunction onRound;
	public static LuaInterface.LuaFunction onTimer;
	public static LuaInterface.LuaFunction onSwap;
	public static LuaInterface.LuaFunction onStep;
	public static LuaInterface.LuaFunction onRoleChange;
	public static LuaInterface.LuaFunction onUseItem;
	public static LuaInterface.LuaFunction onGameReady;
	public static LuaInterface.LuaFunction getScoreRange;
	public static LuaInterface.LuaFunction onCreateElement;
	public static LuaInterface.LuaFunction onCreateTopElement;
	public static LuaInterface.LuaFunction onCreateBottomElement;
	public static LuaInterface.LuaFunction onGameOut;
}
