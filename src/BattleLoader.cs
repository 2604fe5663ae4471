using UnityEngine;

/// <summary>
/// On the battle scene, next to the board. Once the board is laid out (the first frame), a boss
/// level not yet won opens the boss talk first, which calls startBegin when it closes; any other
/// level begins at once.
/// </summary>
public class BattleLoader : MonoBehaviour
{
	public static BattleLoader instObj;

	private bool inited = false;

	void Awake()
	{
		instObj = this;
	}

	void Update()
	{
		if (inited)
		{
			return;
		}
		inited = true;
		// Entering a level saves its row with no star: a level not yet won has none or 0 stars.
		Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);
		if (MainController.goalType == GOALTYPE.G_TYPE_BOSS && (battle == null || battle.star == 0))
		{
			ResourceManager.inst.InstantiatePrefab("gui/bosstalk", transform.parent, null);
		}
		else
		{
			startBegin();
		}
	}

	/// <summary>
	/// Begins the battle: the goal intro, which starts play (Lua onGameReady) when it closes.
	/// </summary>
	public void startBegin()
	{
		if (GameController.instObj != null)
		{
			GameController.instObj.OnBattleGoal();
		}
	}
}
