/*
 * Shows a fill fraction by sliding the bar sprite left by the unfilled share of its Start-time
 * width.
 */
using UnityEngine;
public class BloodBar : MonoBehaviour
{
	public GameObject bloodBar;

	private int fullWidth;

	private void Start()
	{
		this.fullWidth = this.bloodBar.GetComponent<UISprite>().width;
	}

	public void SetValue(float per)
	{
		int filled = (int)(per * (float)this.fullWidth);
		this.bloodBar.transform.localPosition = new Vector3((float)(filled - this.fullWidth), 0f, 0f);
	}
}
