using UnityEngine;

/// <summary>
/// A bar filled to currentProgress percent (0-100): the bar sprite's width is that share of its
/// full width, and the label, if any, shows "n%".
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public UISprite bar;
	public UILabel label;

	private int fullWidth;
	private int progress;

	public int currentProgress
	{
		get { return progress; }
		set
		{
			progress = System.Math.Max(0, System.Math.Min(value, 100));
			if (bar != null)
			{
				if (fullWidth == 0)
					fullWidth = bar.width;
				bar.width = fullWidth * progress / 100;
			}
			if (label != null)
				label.text = progress + "%";
		}
	}
}
