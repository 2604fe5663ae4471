using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;

/// <summary>
/// On the tutorial overlay "gui/Newguide". A step shows its page, the view
/// "gui/guide/stage&lt;scene&gt;_&lt;step&gt;" (the step's art and text), under StagePanel in place of
/// what was there.
/// </summary>
public class MapGuideView : MonoBehaviour
{
	/// <summary>
	/// A battle guide step. The board takes swaps only on the step's hole cells, or none on a step
	/// that goes on with a tap on the overlay. The page's "hand" points from the first hole cell to
	/// the right or up, as the step says; its "frame" marks each limit cell.
	/// </summary>
	public void ShowMapGuide(int sceneID, int step)
	{
		bool clickNext = MapGuideConfig.IsClickNext(sceneID, step) == 1;
		Vector2[] holes = MapGuideConfig.GetHoleGrids(sceneID, step);
		GameController.instObj._holeGrids = clickNext ? new Vector2[0] : holes;
		Transform stage = transform.Find("StagePanel");
		UIEventListener.Get(stage.gameObject).onClick = clickNext ? OnNextClick : (UIEventListener.VoidDelegate)null;
		GameObject page = ShowPage(stage, sceneID, step);
		if (page == null)
		{
			return;
		}
		Transform hand = page.transform.Find("hand");
		if (hand != null && holes.Length > 0)
		{
			hand.localPosition = CellPos(holes[0]);
			hand.localRotation = Quaternion.Euler(0, 0, MapGuideConfig.IsMoveRight(sceneID, step) == 1 ? 0 : 90);
		}
		Transform frame = page.transform.Find("frame");
		Vector2[] limits = MapGuideConfig.GetLimitGrids(sceneID, step);
		for (int i = 0; frame != null && i < limits.Length; i++)
		{
			Transform mark = frame;
			if (i > 0)
			{
				mark = ((GameObject)Instantiate(frame.gameObject)).transform;
				mark.parent = frame.parent;
				mark.localScale = frame.localScale;
			}
			mark.localPosition = CellPos(limits[i]);
		}
	}

	/// <summary>
	/// A guide step outside the board's cells: the page's first child, the highlight, is put at pos
	/// (StagePanel's space) and sized width by height.
	/// </summary>
	public void ShowOtherGuide(int sceneID, int step, Vector3 pos, int width, int height)
	{
		Transform stage = transform.Find("StagePanel");
		UIEventListener.Get(stage.gameObject).onClick = null;
		GameObject page = ShowPage(stage, sceneID, step);
		if (page == null || page.transform.childCount == 0)
		{
			return;
		}
		Transform highlight = page.transform.GetChild(0);
		highlight.localPosition = pos;
		UIWidget widget = highlight.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.width = width;
			widget.height = height;
		}
	}

	private GameObject ShowPage(Transform stage, int sceneID, int step)
	{
		// At once, so that the new page is StagePanel's first child for the callers that look there.
		for (int i = stage.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(stage.GetChild(i).gameObject);
		}
		return ResourceManager.inst.InstantiatePrefab("gui/guide/stage" + sceneID + "_" + step, stage, null);
	}

	// A cell's place on the board (the pieces' space), in StagePanel's space, where the pages are.
	private Vector3 CellPos(Vector2 cell)
	{
		Vector2 pos = GameController.GetPos((int)cell.x, (int)cell.y);
		Vector3 world = GameController.instObj.TheBoard.TransformPoint(new Vector3(pos.x, pos.y, 0));
		return transform.Find("StagePanel").InverseTransformPoint(world);
	}

	private void OnNextClick(GameObject go)
	{
		GuideController.CheckNextMapGuide();
	}
}
