// Stand-in for NGUI's helpers (NGUITools, ByteReader).
using System.Text;
using UnityEngine;

public static class NGUITools
{
	// A new child of parent carrying a sprite of the atlas, above the widgets already under parent.
	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
	{
		GameObject go = new GameObject("Sprite");
		go.transform.SetParent(parent.transform, false);
		go.layer = parent.layer;
		int depth = 0;
		foreach (UIWidget w in parent.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.depth = depth;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}
}

// Reads text lines out of bytes.
public class ByteReader
{
	readonly byte[] mBuffer;
	int mOffset;

	public ByteReader(byte[] bytes) { mBuffer = bytes ?? new byte[0]; }

	// The next line without its line end, or null at the end.
	public string ReadLine()
	{
		if (mOffset >= mBuffer.Length) return null;
		int end = mOffset;
		while (end < mBuffer.Length && mBuffer[end] != '\n') end++;
		int len = end - mOffset;
		if (len > 0 && mBuffer[end - 1] == '\r') len--;
		string line = Encoding.UTF8.GetString(mBuffer, mOffset, len);
		mOffset = end + 1;
		return line;
	}
}
