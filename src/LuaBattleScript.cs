/*
 * Exposes static functions to Lua through the LuaGlobal attribute, so battle scripts can build a
 * match-3 board, change its elements and effects, run timers and items, and update the battle UI.
 * Most functions forward to the current GameController.instObj. When that instance is null they
 * return at once with a default: false, 0, -1, or zeroed out parameters. Calls that set up roles,
 * rates, monitors and effect preloads go to static GameController methods instead, so they need no
 * instance. Boss, score and goal display calls go to BattleUI.instObj.
 */
using UnityEngine;
using LuaInterface;

#pragma warning disable 169

// define lua script function for puzzle game battle scene
public class LuaBattleScript
{
/// <summary>
/// Runs a Lua file through the shared interpreter GameStart.lual, so one script can load others
/// into the same Lua state.
/// </summary>
[LuaGlobal]
public static void exec(string filename)
{
    GameStart.lual.DoFile(filename);
}
[LuaGlobal]
public static string LoadedLevelName()
{
    return Application.loadedLevelName;
}

[LuaGlobal]
public static void LoadLevel(string scenename)
{
    // Normal loads go through ResourceManager, but LoadLevelAdditive below calls
    // Application.LoadLevelAdditive directly, which keeps the objects of the current scene.
    ResourceManager.inst.LoadLevel(scenename);
}

[LuaGlobal]
public static void LoadLevelAdditive(string scenename)
{
    Application.LoadLevelAdditive(scenename);
}

/// <summary>
/// Passes all seven parameters to the static GameController.AddTripletRole unchanged and hands its
/// integer result back to the script.
/// </summary>
[LuaGlobal]
public static int AddTripletRole(int type, string imageset, string def, int layer, int constraint, int cascadetype, int cascadecondition) {
    return GameController.AddTripletRole(type, imageset, def, layer, constraint, cascadetype, cascadecondition);
}

[LuaGlobal]
public static void SetRoleDeleteTime(int type, int role, float time)
{
    GameController.SetRoleDeleteTime(type, role, time);
}

[LuaGlobal]
public static void SetRoleEffectTime(int type, int role, float time)
{
    GameController.SetRoleEffectTime(type, role, time);
}

[LuaGlobal]
public static void SetEffectTimeScale(float delay){
	
	GameController.SetEffectTimeScale(delay);
}

[LuaGlobal]
public static void SetBattleCat(string path)
{
	
}

[LuaGlobal]
public static string GetBattleCat()
{
    return string.Empty;
}

[LuaGlobal]
public static void SetBossCurrentBlood(int value)
{
	BattleUI.instObj.SetBossCurrentBlood(value);
}

[LuaGlobal]
public static void SetBossMaxMp(int value)
{
	BattleUI.instObj.SetBossMaxMp(value);
}

[LuaGlobal]
public static void SetBossCurentMp(int value)
{
	BattleUI.instObj.SetBossCurentMp(value);
}

[LuaGlobal]
public static void SetBossMaxBlood(int value)
{
	BattleUI.instObj.SetBossMaxBlood(value);
}

[LuaGlobal]
public static void SetCurrentGoal(int index)
{
	BattleUI.instObj.SetCurrentGoal(index);
}

[LuaGlobal]
public static void SetDeleteTimeScale(float delay){
	
	GameController.SetDeleteTimeScale(delay);
}

/// <summary>
/// Converts a grid cell to a position through the static GameController.GetPos, so it works without
/// a controller instance. The Vector2 is split into two out floats because the script receives
/// plain numbers, not the Unity struct.
/// </summary>
[LuaGlobal]
public static void GridPos ( int x, int y, out float ox, out float oy)
{
	Vector2 outPos = GameController.GetPos(x,y);
	ox = outPos.x;
	oy = outPos.y;
}

[LuaGlobal]
public static void SetMapData(int row,int col,int valid,int type,int typeparam,int top,int topparam,int bottom,int bottomparam) {
    // Same guard as the functions below: with no controller the call is silently ignored rather
    // than throwing.
    if (GameController.instObj == null) { return; }
    GameController.instObj.SetMapData(row, col, valid, type, typeparam, top, topparam, bottom, bottomparam);
}

[LuaGlobal]
public static bool CanCreate(int x,int y,int cascadeType) {
    // Answers true exactly when HasTriplet reports nothing for that cell and cascadeType. With no
    // controller it answers false, so a script reads "cannot create".
    if (GameController.instObj == null) { return false; }

    return !GameController.instObj.HasTriplet(x, y, cascadeType);
}

[LuaGlobal]
public static void AddCurtain(int from,int to) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.AddCurtain(from, to);
}

[LuaGlobal]
public static void AddPortal(int to,int from)
{
    if (GameController.instObj == null) { return; }

    GameController.instObj.AddPortal(to, from);
}

[LuaGlobal]
public static void LoadMap(int sceneID) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.LoadMap(sceneID);
}

[LuaGlobal]
public static void SetTypeRate(int type, int x, float rate)
{
    GameController.SetTypeRate(type, x, rate);
}

[LuaGlobal]
public static void SetRoleRate(int type, int role, int x, float rate)
{
    GameController.SetRoleRate(type, role, x, rate);
}

/// <summary>
/// role defaults to 0, so scripts may call it with the type alone.
/// </summary>
[LuaGlobal]
public static int GetCascadeCount(int type, int role = 0)
{
    return GameController.GetCascadeCount(type, role);
}
[LuaGlobal]
public static int GetMapStar(int mapID)
{
    // BattleManager.GetBattleByLevel may return null for a map with no record. That case becomes 0
    // stars, and every result is printed to the console before it is returned.
    Battle battle = BattleManager.GetBattleByLevel(mapID);
    int star = (int)(battle == null ? 0 : battle.star);
    Console.print("map high star:" + mapID + " - " + star);
    return star;
}

[LuaGlobal]
public static void StartGame() {
    if (GameController.instObj == null) { return; }

    GameController.instObj.StartGame();
}
[LuaGlobal]
public static void PreCreateElement(int x,int type,int role,int layer = 1) {
	if (GameController.instObj == null) { return; }
	GameController.instObj.PreCreateElement(x, type, role, layer);
}
[LuaGlobal]
public static void AddMonitorType(int type,int role,int eventmask) {
    GameController.AddMonitorType(type, role, eventmask);
}
[LuaGlobal]
public static bool HasElement(int x,int y) {
    if (GameController.instObj == null) { return false; }

    Element e = GameController.instObj.GetElement(x, y);
    if (e == null) { return false; }
    if (e.mDead) { return false; }

    return true;
}
[LuaGlobal]
public static void GetElement(int x,int y,out int type,out int role,out int layer,out int effectid) {
    // All outs are zeroed first, because C# requires them to be assigned on every path. A missing
    // controller or an empty cell then reads as type 0, role 0, layer 0, effect 0. Unlike
    // HasElement, this does not test mDead, so a dead element still reports its values.
    type = 0;   role = 0;   layer = 0;  effectid = 0;

    if (GameController.instObj == null) { return; }

    Element e = GameController.instObj.GetElement(x, y);
    if (e == null) { return; }

    // type and role come from the element's triplet role, while layer comes from the element's own
    // mLayer field.
    type = e.mTripletRole.type;
    role = e.mTripletRole.role;
    layer = e.mLayer;
    effectid = e.effect;
}
[LuaGlobal]
public static void RemoveElement(int x,int y) {
    if (GameController.instObj == null) { return; }

	GameController.instObj.RemoveElementAt(x, y);
}
[LuaGlobal]
public static void RemoveTopElement(int x,int y) {
	if (GameController.instObj == null) { return; }

	GameController.instObj.RemoveTopElementAt(x, y);
}
[LuaGlobal]
public static void RemoveBottomElement(int x,int y) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.RemoveBottomElementAt(x, y);
}

[LuaGlobal]
public static void Cascade(int x,int y,int effectid) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.CascadeByScript(x, y, effectid);
}

[LuaGlobal]
public static void CascadeBottom(int x,int y,int effectid) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.CascadeBottom(x, y, effectid);
}

[LuaGlobal]
public static void CreateElement(int x,int y,int type,int role,int layer) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.CreateElementFromScript(x, y, type, role, layer);
}

[LuaGlobal]
public static void ChangeElement(int x,int y,int type,int role) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.ChangeElement(x, y, type, role);
}

[LuaGlobal]
public static void SetElementAngle(int x, int y, int angle) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.SetElementAngle(x, y, angle);
}
[LuaGlobal]
public static void CreateTempElement(int x,int y,int type,int role,int layer) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.CreateTempElementFromScript(x, y, type, role, layer);
}

[LuaGlobal]
public static void MoveElement(int x,int y,int tox,int toy) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.MoveElement(x,y,tox,toy);
}

[LuaGlobal]
public static void SetElementCounter(int x,int y,int counter) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.SetElementCounter(x, y, counter);
}

[LuaGlobal]
public static int GetElementCounter(int x, int y)
{
    if (GameController.instObj == null) { return 0; }

    return GameController.instObj.GetElementCounter(x, y);
}

/// <summary>
/// Same three false cases as HasElement, applied to the top layer through GetElementTop.
/// </summary>
[LuaGlobal]
public static bool HasTopElement(int x,int y) {
    if (GameController.instObj == null) { return false; }

    ElementTop e = GameController.instObj.GetElementTop(x, y);
    if (e == null) { return false; }
    if (e.mDead) { return false; }

    return true;
}

[LuaGlobal]
public static void GetTopElement(int x,int y,out int type,out int layer) {
    // Defaults to zeros as in GetElement. Here the layer is read from mTripletRole.layer rather
    // than from a field on the element.
    type = 0; layer = 0;
    if (GameController.instObj == null) { return; }

    ElementTop e = GameController.instObj.GetElementTop(x, y);
    if (e == null) { return; }

    type = e.mTripletRole.type;
    layer = e.mTripletRole.layer;
}

[LuaGlobal]
public static void CreateTopElement(int x,int y,int type,int layer) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.CreateTopElementFromScript(x, y, type, layer);
}

[LuaGlobal]
public static void MoveTopElement(int x,int y,int tox,int toy) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.MoveTopElement(x, y, tox, toy);
}

[LuaGlobal]
public static void RotateTopElement(int x, int y, float duration, int angle) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.RotateTopElement(x, y, duration, angle);
}

[LuaGlobal]
public static bool HasBottomElement(int x,int y) {
	if (GameController.instObj == null) { return false; }
	
	// Bottom-layer version of HasElement: null or mDead both count as absent.
	ElementBottom e = GameController.instObj.GetElementBottom(x, y);
	if (e == null) { return false; }
	if (e.mDead) { return false; }
	
	return true;
}

[LuaGlobal]
public static void GetBottomElement(int x,int y,out int type,out int layer) {
	// Zeroed defaults as above. Both type and layer come from the bottom element's triplet role.
	type = 0; layer = 0;
	if (GameController.instObj == null) { return; }
	
	ElementBottom e = GameController.instObj.GetElementBottom(x, y);
	if (e == null) { return; }
	
	type = e.mTripletRole.type;
	layer = e.mTripletRole.layer;
}

[LuaGlobal]
public static void PlayAnimation(int x,int y,string anim,int framerate,bool looped) {
    if (GameController.instObj == null) { return; }

    // The plain version passes a null callback. PlayAnimationWithCallback passes the Lua function,
    // so both share one controller method.
    GameController.instObj.PlayAnimation(x, y, anim, framerate, looped,null);
}

[LuaGlobal]
public static void PlayAnimationWithCallback(int x,int y, string anim, int framerate, bool looped, LuaFunction cb)
{
    if (GameController.instObj == null) { return; }

    GameController.instObj.PlayAnimation(x, y, anim, framerate, looped, cb);
}

[LuaGlobal]
public static void PlayTopAnimation(int x,int y,string anim,int framerate,bool looped) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.PlayTopAnimation(x, y, anim, framerate, looped);
}



[LuaGlobal]
public static void AddLayerCount(int x,int y,int addcount) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.AddLayerCount(x, y, addcount);
}

/// <summary>
/// Takes a single id rather than a cell, unlike AddLayerCount. It returns 0 when there is no
/// controller.
/// </summary>
[LuaGlobal]
public static int GetLayerCount(int id)
{
    if (GameController.instObj == null) { return 0; }

    return GameController.instObj.GetLayerCount(id);
}

[LuaGlobal]
public static void DelEffect(int x, int y)
{
    if (GameController.instObj == null) { return; }

    GameController.instObj.DelEffect(x, y);
}

[LuaGlobal]
public static void AddEffect(int x, int y, int effectid)
{
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.AddEffect(x, y, effectid);
}

[LuaGlobal]
public static void TriggerEffect(int x, int y)
{
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.TriggerEffect(x, y);
}

[LuaGlobal]
public static void EffectAddElement(int x,int y) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectAddElement(x, y);
}

[LuaGlobal]
public static void EffectActive(int effectid)
{
    if (GameController.instObj == null) { return; }

    GameController.instObj.EffectActive(effectid);
}

/// <summary>
/// Static call with no instance check, so effects can be preloaded before the board exists.
/// </summary>
[LuaGlobal]
public static void EffectPreload(int effectid,string animation,bool freezeOnPlay) {
	GameController.EffectPreload(effectid, animation,freezeOnPlay);
}

[LuaGlobal]
public static int EffectAnimation(float x,float y,int effectid,float angle) {
	// Returns -1 when there is no controller, so a script can tell the call did nothing. Otherwise
	// it returns the controller's integer result unchanged. The callback variant below differs
	// only by forwarding cb instead of null.
	if (GameController.instObj == null) { return -1; }
	
	return GameController.instObj.EffectAnimation(x, y, effectid, angle,null);
}

[LuaGlobal]
public static int EffectAnimationWithCallback(float x, float y, int effectid, float angle, LuaFunction cb)
{
    if (GameController.instObj == null) { return -1; }

    return GameController.instObj.EffectAnimation(x, y, effectid,angle, cb);
}

[LuaGlobal]
public static void EffectPlayState(int id,string name,bool looped) {
    if (GameController.instObj == null) { return; }
}

[LuaGlobal]
public static void EffectFollow(int id,int x,int y) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectFollow(id, x, y);
}

[LuaGlobal]
public static void EffectMove(int id,float duration,float x,float y) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectMove(id, duration, x, y);
}

[LuaGlobal]
public static void EffectSpringMove(int id,float strength,float x,float y) {
	if (GameController.instObj == null) { return; }
	GameController.instObj.EffectSpringMove(id, strength, x, y);
}

[LuaGlobal]
public static void EffectRotation(int id,float duration,int angle) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectRotation(id, duration, angle);
}

[LuaGlobal]
public static void EffectScale(int id,float duration,float scale) {
	if (GameController.instObj == null) { return; }
	
	// A uniform scale passes the same factor for both axes. EffectScaleX and EffectScaleY pass 1f
	// for the axis they leave alone. For example, EffectScaleX(id, 0.5, 2) becomes EffectScale(id,
	// 0.5, 2, 1).
	GameController.instObj.EffectScale(id, duration, scale, scale);
}

[LuaGlobal]
public static void EffectScaleX(int id,float duration,float scale)
{
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectScale(id, duration, scale, 1f);
}

[LuaGlobal]
public static void EffectScaleY(int id,float duration,float scale)
{
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectScale(id, duration, 1f, scale);
}


[LuaGlobal]
public static void EffectAlpha(int id,float duration,float alpha) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectAlpha(id, duration, alpha);
}

[LuaGlobal]
public static void EffectHold(int id,float duration) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.EffectHold(id, duration);
}

[LuaGlobal]
public static void EffectLinkPos(string name,out float outx,out float outy) {
	// Both outs are zeroed first, so a missing controller yields (0, 0). Otherwise the controller
	// overwrites them through its own out parameters.
	outx = 0f;
	outy = 0f;
	if (GameController.instObj == null) { return; }
	GameController.instObj.EffectLinkPos(name, out outx, out outy);
}

[LuaGlobal]
public static void EnableGameTimer(bool enabled) {
	if (GameController.instObj == null) { return; }
	
	// Writes the controller's public flags directly; no method runs. GamePause and GameResume
	// below likewise only set isActive to false and true.
	GameController.instObj.mTimerEnabled = enabled;
}

[LuaGlobal]
public static void GamePause() {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.isActive = false;
}

[LuaGlobal]
public static void GameResume() {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.isActive = true;
}

[LuaGlobal]
public static void EnableDrop(bool enabled) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.mDropEnabled = enabled;
}

[LuaGlobal]
public static void EnableMove(bool enabled) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.mMoveEnabled = enabled;
}

[LuaGlobal]
public static int Schedule(float interval,LuaFunction cb) {
	// -1 means nothing was scheduled. A non-negative result is the controller's id for this
	// callback, which UnSchedule takes.
	if (GameController.instObj == null) { return -1; }

	return GameController.instObj.Schedule(interval, cb);
}

[LuaGlobal]
public static void UnSchedule(int id) {
	if (GameController.instObj == null) { return; }

    GameController.instObj.UnSchedule(id);
}

[LuaGlobal]
public static void SetScore(int x,int y,int score) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.SetScore(x, y, score);
}

[LuaGlobal]
public static void SetBattleStar(int star) {
    if (GameController.instObj == null) { return; }
}

[LuaGlobal]
public static void BattleWin_Activity(int score, int star, int rewards)
{
    if (GameController.instObj == null) { return; }

    GameController.instObj.BattleWin_Activity(score, star, rewards);
}

[LuaGlobal]
public static void BattleWin(int score,int star,string rewards)
{
    if (GameController.instObj == null) { return; }
	
	// rewards is passed on as a string here, while BattleWin_Activity above passes an int.
	GameController.instObj.BattleWin(score, star, rewards);
}

[LuaGlobal]
public static void BattleLose(int goal0,int goal1,int goal2,int goal3) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.BattleLose(goal0, goal1, goal2, goal3);
}
[LuaGlobal]
public static void BattleContinue() {
    if (GameController.instObj == null) { return; }

    GameController.instObj.BattleContinue();
}
[LuaGlobal]
public static void SetBattleStarPosition(int iStar,float value){
	
	if (BattleUI.instObj == null) { return; }
	BattleUI.instObj.SetScoreStarPosition(iStar,value);
}

[LuaGlobal]
public static void SetBattleScore(int value)
{
    if (BattleUI.instObj == null) { return; }

    BattleUI.instObj.SetScore(value);
}

[LuaGlobal]
public static void SetBattleSceneID(int value)
{
    if (BattleUI.instObj == null) { return; }
    BattleUI.instObj.SetBattleSceneID(value);
}
[LuaGlobal]
public static bool HasStartItem(int idx)
{
	// idx is one-based: HasStartItem(1) reads StartBattleController.mSelectItem[0]. The array is
	// static, so no battle instance is needed.
	return StartBattleController.mSelectItem[idx - 1];
}

[LuaGlobal]
public static void SetItem(int idx,int itemid,string prefab) {
    if (BattleUI.instObj == null) { return; }

	BattleUI.instObj.SetItem(idx, itemid, prefab);
}

[LuaGlobal]
public static void UseItemOnElement(int itemid, LuaFunction cb) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.UseItemOnElement(itemid, cb);
}

[LuaGlobal]
public static void UseItemOnSwap(int itemid, LuaFunction cb) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.UseItemOnSwap(itemid, cb);
}
[LuaGlobal]
public static bool HasTriplet() {
	if (GameController.instObj == null) { return false; }
	
	// Returns the boolean from CountMatch3 as is, and false when there is no controller.
	return GameController.instObj.CountMatch3();
}
[LuaGlobal]
public static void ClearUseItem() {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.ClearUseItem();
}
[LuaGlobal]
public static void ConsumeItem(int itemid) {
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.ConsumeItem(itemid);
}
[LuaGlobal]
public static void ConsumeBattle(){
	if (GameController.instObj == null) { return; }
	
	GameController.instObj.ConsumeBattle();
}

[LuaGlobal]
public static void SetBattleSceneGoal(int index ,int value)
{
    if (BattleUI.instObj == null) { return; }
    BattleUI.instObj.SetBattleSceneGoal(index, value);
}

[LuaGlobal]
public static void SetBattleSceneCounter(int value)
{
	if (BattleUI.instObj == null) { return; }
	BattleUI.instObj.SetBattleSceneCounter(value);
}

[LuaGlobal]
public static void ResetElements()
{
    // The guard tests BattleUI.instObj, but the call goes to GameController.instObj.
    if (BattleUI.instObj == null) { return; }
	GameController.instObj.ResetElements();
}

[LuaGlobal]
public static void Shake(float duration,float phase) {
    // Static camera call with no guard, so it can run whether or not a board exists.
    CameraShake.shakeFor(duration,phase);
}

[LuaGlobal]
public static void Freeze() {
    if (GameController.instObj == null) { return; }

    GameController.instObj.Freeze();
}

[LuaGlobal]
public static void UnFreeze() {
    if (GameController.instObj == null) { return; }

    GameController.instObj.UnFreeze();
}

[LuaGlobal]
public static void SetAccSpeed(float speed) {
    if (GameController.instObj == null) { return; }

    GameController.instObj.SetAccSpeed(speed);
}
[LuaGlobal]
public static void SetRoleAnimation(string animation) {
    if (GameController.instObj == null) { return; }
    GameController.instObj.SetRoleAnimation(animation);
}

[LuaGlobal]
public static void SetBossAnimation(string animation) {
    // The guard tests GameController.instObj, but the call goes to BattleUI.instObj.
    // AddBossUseItem and RemoveBossUseItem follow the same pattern.
    if (GameController.instObj == null) { return; }

    BattleUI.instObj.SetBossAnimation(animation);
}

[LuaGlobal]
public static void AddBossUseItem(int index) {
    if (GameController.instObj == null) { return; }

    BattleUI.instObj.AddBossUseItem(index);
}

[LuaGlobal]
public static void RemoveBossUseItem(int index) {
    if (GameController.instObj == null) { return; }

    BattleUI.instObj.RemoveBossUseItem(index);
}

[LuaGlobal]
public static void ShowBossEffect() {
    if (BattleUI.instObj == null) { return; }

    // Shows or hides the boss effect by switching its GameObject on or off. HideBossEffect below
    // is the same call with false.
    BattleUI.instObj.BossEffect.gameObject.SetActive(true);
}

[LuaGlobal]
public static void HideBossEffect() {
    if (BattleUI.instObj == null) { return; }

    BattleUI.instObj.BossEffect.gameObject.SetActive(false);
}

[LuaGlobal]
public static void SetBossSkillGuide() {
    Assets.Scripts.com.tortaren.app.guide.GuideController.SetBossSkillGuide();
}

[LuaGlobal]
public static void ElemShow( int x, int y)
{
    if (GameController.instObj == null) return;
    GameController.instObj.ShowElement(x, y);
}

[LuaGlobal]
public static void ElemHide(int x, int y)
{
    if (GameController.instObj == null) return;
    GameController.instObj.HideElement(x, y);
}

[LuaGlobal]
public static int GetSwapCount()
{
    if (GameController.instObj == null) return 0;
    return GameController.instObj.GetSwapCount();
}

/// <summary>
/// All four outs are zeroed first, so a missing controller yields a swap from (0, 0) to (0, 0).
/// Otherwise the controller fills them for index i.
/// </summary>
[LuaGlobal]
public static void GetSwap(int i,out int x1,out int y1,out int x2,out int y2)
{
    x1 = 0;
    y1 = 0;
    x2 = 0;
    y2 = 0;
    if (GameController.instObj == null) return;
    GameController.instObj.GetSwap(i, out x1, out y1, out x2, out y2);
}

[LuaGlobal]
public static int CountMatchs(int x1, int y1, int x2, int y2)
{
    // Returns 0 when there is no controller. Otherwise it returns the controller's count for the
    // swap of the two given cells.
    if (GameController.instObj == null) return 0;
    return GameController.instObj.CountMatchs(x1, y1, x2, y2);
}

[LuaGlobal]
public static void GetMatch(int i, out int x,out int y)
{
    // Zeroed defaults as in GetSwap. The controller fills x and y for index i.
    x=0;y=0;
    if (GameController.instObj == null) return;
    GameController.instObj.GetMatch(i, out x, out y);
}

[LuaGlobal]
public static void Swap(int x1, int y1, int x2, int y2)
{
    if (GameController.instObj == null) return;
    GameController.instObj.Swap( x1,  y1,  x2,  y2);
}

[LuaGlobal]
public static void SetBossActivityGuide(int x,int y)
{
    Assets.Scripts.com.tortaren.app.guide.GuideController.SetBossActivityGuide(x, y);
}

[LuaGlobal]
public static void OnBattleGoalTip()
{
    if (GameController.instObj == null) return;

    // The goal tip is shown only while UserModel.level is 20 or lower. At level 21 the method
    // returns before calling OnBattleGoalTip.
    if (UserModel.level > 20) return;
    GameController.instObj.OnBattleGoalTip();
}
}
