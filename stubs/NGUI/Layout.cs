// Stand-in for NGUI's layout and scrolling (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild): children are placed and panels moved as NGUI would, without drawing.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	// Places the active children in child order: along x (Horizontal) or down y (Vertical), starting a
	// new line after maxPerLine of them (0: one line).
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(a * cellWidth, -b * cellHeight, z) : new Vector3(b * cellWidth, -a * cellHeight, z);
			i++;
		}
	}

	// The game's own addition: the same placement, at once.
	public void RepositionFast() { Reposition(); }

	// Lays out its children on its first frame, and again after it is turned back on (BattleUI's item bar), then turns
	// itself off.
	void Update()
	{
		Reposition();
		enabled = false;
	}
}

// Dragging moves the panel (and shifts its clipOffset back) along `movement`; letting go keeps the
// content inside the clip region, centres on the nearest child when a UICenterOnChild is under it,
// then reports onStoppedMoving.
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;
	[System.NonSerialized] bool mPressed, mDragged;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public bool isDragging { get { return mPressed && mDragged; } }
	// The game's own addition: whether it is held.
	public bool isPress { get { return mPressed; } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void Press(bool pressed)
	{
		if (pressed) { mPressed = true; mDragged = false; return; }
		if (!mPressed) return;
		mPressed = false;
		if (!mDragged) return;
		mDragged = false;
		Vector2 over = Overflow(), c = Offset();
		MoveRelative(new Vector3(movement == Movement.Vertical ? 0f : Mathf.Clamp(c.x, -over.x, over.x) - c.x, movement == Movement.Horizontal ? 0f : Mathf.Clamp(c.y, -over.y, over.y) - c.y, 0f));
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null) center.Recenter();
		if (onMomentumMove != null) onMomentumMove();
		if (onStoppedMoving != null) onStoppedMoving();
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed) Press(true);
		mDragged = true;
		MoveRelative(new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f));
	}

	// The game's own additions: whether the content is larger than the clip region along the movement,
	// and how far (half the excess) it can move from the centred position.
	public bool getShouldMove() { return getMaxMove() > 0f; }
	public float getMaxMove()
	{
		Vector2 over = Overflow();
		return movement == Movement.Horizontal ? over.x : movement == Movement.Vertical ? over.y : Mathf.Max(over.x, over.y);
	}

	// Half the amount by which the content's extent exceeds the clip region, per axis.
	Vector2 Overflow()
	{
		UIPanel p = panel;
		if (p == null || p.clipping == UIDrawCall.Clipping.None) return Vector2.zero;
		Vector2 min, max;
		if (!Content(out min, out max)) return Vector2.zero;
		Vector2 size = p.clipSize;
		return new Vector2(Mathf.Max(0f, (max.x - min.x - size.x) * 0.5f), Mathf.Max(0f, (max.y - min.y - size.y) * 0.5f));
	}

	// How far the clip centre is from the content's centre (what letting go clamps).
	Vector2 Offset()
	{
		Vector2 min, max;
		UIPanel p = panel;
		if (p == null || !Content(out min, out max)) return Vector2.zero;
		return (min + max) * 0.5f - p.clipCenter;
	}

	bool Content(out Vector2 min, out Vector2 max)
	{
		min = new Vector2(float.MaxValue, float.MaxValue); max = new Vector2(float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector2 a, b;
			w.Rect(transform, out a, out b);
			UIWidget.Grow(ref min, ref max, a, b); any = true;
		}
		return any;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	UIScrollView Find()
	{
		if (scrollView == null && transform.parent != null) scrollView = transform.parent.GetComponentInParent<UIScrollView>();
		return scrollView;
	}

	void OnPress(bool pressed) { if (Find() != null) scrollView.Press(pressed); }
	void OnDrag(Vector2 delta) { if (Find() != null) scrollView.Drag(delta); }
}

public class UICenterOnChild : MonoBehaviour
{
	[System.NonSerialized] public GameObject centeredObject;

	UIScrollView scrollView { get { return GetComponentInParent<UIScrollView>(); } }

	// Moves the scroll view so that the target sits at the centre of the clip region (along the
	// scroll view's movement).
	public void CenterOn(Transform target)
	{
		UIScrollView sv = scrollView;
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null || target == null) return;
		Vector3 d = p.transform.InverseTransformPoint(target.position) - (Vector3)p.clipCenter;
		if (sv.movement == UIScrollView.Movement.Horizontal) d.y = 0f;
		if (sv.movement == UIScrollView.Movement.Vertical) d.x = 0f;
		d.z = 0f;
		sv.MoveRelative(-d);
		centeredObject = target.gameObject;
	}

	// Centres on the active child nearest to the centre of the clip region.
	public void Recenter()
	{
		UIScrollView sv = scrollView;
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null) return;
		Transform best = null;
		float bestD = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float dist = ((Vector2)p.transform.InverseTransformPoint(t.position) - p.clipCenter).sqrMagnitude;
			if (dist < bestD) { bestD = dist; best = t; }
		}
		if (best != null) CenterOn(best);
	}
}
