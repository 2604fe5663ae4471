// Stand-in for NGUI's widgets, atlas, panel and root (UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData, UIPanel, UIDrawCall, UIRoot): they keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public int width = 100;
	public int height = 100;
	public Color color = new Color(1f, 1f, 1f, 1f);

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public void MarkAsChanged() { }

	// The widget's rectangle (centre pivot) as min and max corners in the space of `space`.
	internal void Rect(Transform space, out Vector2 min, out Vector2 max)
	{
		min = new Vector2(float.MaxValue, float.MaxValue); max = new Vector2(float.MinValue, float.MinValue);
		for (int i = 0; i < 4; i++)
		{
			Vector3 p = space.InverseTransformPoint(transform.TransformPoint(new Vector3((i & 1) == 0 ? -width * 0.5f : width * 0.5f, i < 2 ? -height * 0.5f : height * 0.5f, 0f)));
			Grow(ref min, ref max, p, p);
		}
	}

	internal static void Grow(ref Vector2 min, ref Vector2 max, Vector2 a, Vector2 b)
	{
		min = new Vector2(Mathf.Min(min.x, a.x), Mathf.Min(min.y, a.y)); max = new Vector2(Mathf.Max(max.x, b.x), Mathf.Max(max.y, b.y));
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor = new Color(0f, 0f, 0f, 1f);
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
	public Vector4 border;

	// Takes the size of the sprite in the atlas, when the atlas gives one.
	public void MakePixelPerfect()
	{
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd != null && sd.width > 0 && sd.height > 0) { width = sd.width; height = sd.height; }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

[Serializable]
public class UISpriteData
{
	public string name = "";
	public int width, height;
}

// An atlas here has no art: it holds the sprites its view lists (spriteList) and answers any other name
// that is asked of it with a blank sprite of that name, so code that checks for a sprite goes on.
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sd in spriteList) if (sd.name == name) return sd;
		UISpriteData blank = new UISpriteData { name = name };
		spriteList.Add(blank);
		return blank;
	}

	// The game's own addition: the sprites whose names start with prefix, in name order (animation
	// frames); a blank atlas answers a prefix it does not hold with one blank frame of that name.
	// Null when there are none.
	public List<UISpriteData> GetSprites(string prefix)
	{
		List<UISpriteData> r = spriteList.FindAll(sd => sd.name.StartsWith(prefix ?? "", StringComparison.Ordinal));
		if (r.Count == 0 && !string.IsNullOrEmpty(prefix)) r.Add(GetSprite(prefix));
		r.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return r.Count == 0 ? null : r;
	}
}

public class UIDrawCall
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

// A panel's clip region is baseClipRegion (centre x, y and size z, w in the panel's own space) moved by
// clipOffset; a scroll view moves the panel and shifts clipOffset back, so the region stays in place.
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	public int sortingOrder;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	public Texture2D clipTexture;

	internal Vector2 clipCenter { get { return new Vector2(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y); } }
	internal Vector2 clipSize { get { return new Vector2(baseClipRegion.z, baseClipRegion.w); } }

	// Whether the widget's rectangle overlaps the clip region (always, when the panel does not clip).
	public bool IsVisible(UIWidget w)
	{
		if (clipping == UIDrawCall.Clipping.None || w == null) return w != null;
		Vector2 min, max, c = clipCenter, h = clipSize * 0.5f;
		w.Rect(transform, out min, out max);
		return max.x > c.x - h.x && min.x < c.x + h.x && max.y > c.y - h.y && min.y < c.y + h.y;
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	void Awake() { if (!list.Contains(this)) list.Add(this); }
	void OnDestroy() { list.Remove(this); }
}
