using UnityEngine;
using LuaInterface;

// Piece types. Lua passes them as numbers (AddTripletRole, SetMapData, CreateElement); level
// scripts use these values. Basic and special pieces are 1..T_SPECIAL, bosses T_HEATER+1..T_HEATER_MAX
// (TripletRole.boss); the last three are free numbers.
public enum TRIPLETTYPE { T_NULL = 0, T_SPECIAL = 10, T_HEATER = 40, T_HEATER_MAX = 50, T_INGREDIENT = 17, T_INGREDIENT_SHOWCOUNT = 18, T_BOMB_AREA = 19 }
// Bit masks: C_NULL is the empty mask.
public enum TRIPLETCASCADETYPE { C_NULL = 0 }
public enum TRIPLETCASCADECONDITION { C_NULL = 0 }
// Where a moving piece comes from (ElementBase.Move).
public enum DIRECTION { LEFT, RIGHT, UP, DOWN }
// Lua SetMapGoalType and getMapGoalType give these numbers; 0 is no goal yet.
public enum GOALTYPE { G_TYPE_TIME = 1, G_TYPE_ORDERS, G_TYPE_STEP, G_TYPE_BOSS, G_TYPE_ACTIVITY, G_TYPE_CONVEY }
// Piece types of ice (Element.TYPE_ICE, goal 61), the heater pad (Element.TYPE_HEATER, goal 62), ice stone (free).
public static class Elements { public const int ICE = 61, ICE_STONE = 63, HEATER2 = 62; }

// A run found by RemoveTriplets: anchor (x, y), horizontal part from xFrom of length xTriplet,
// vertical part from yFrom of length yTriplet.
public struct CTriplet { public bool valid; public int x, y, xTriplet, yTriplet, xFrom, yFrom; }
public struct ScheduleItem { public bool valid; public int id; public float interval, remain; public LuaFunction cb; }
public struct SpriteAnimationItem { public bool active; public UISpriteAnimation ani; public UISprite sp; }
public struct GoalAnimationItem { public bool active; public TweenPosition tp; public int goal; }
public struct PointAnimationItem { public bool active; public Animator ani; public TweenPosition tw; }
public struct ScoreItem { public bool valid; public int x, y, score; public UILabel label; public Animator ani; }
