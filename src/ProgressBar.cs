using UnityEngine;

/// <summary>
/// A bar filled to currentProgress percent (0-100): the bar sprite's width is that share of its
/// full width, and the label shows "n%".
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public UISprite bar;
	public UILabel label;

	private int fullWidth;

	public int currentProgress
	{
		set
		{
			if (fullWidth == 0)
				fullWidth = bar.width;
			bar.width = fullWidth * value / 100;
			label.text = value + "%";
		}
	}
}
