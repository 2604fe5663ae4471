using UnityEngine;
public class BloodBar : MonoBehaviour
{
	public GameObject bloodBar;

	private int oheight;

	private void Start()
	{
		// The full sprite width is cached once and used as the length of a full bar.
		this.oheight = this.bloodBar.GetComponent<UISprite>().width;
	}

	public void SetValue(float per)
	{
		// The bar slides left by the missing part: width 200 at 0.25 gives x = 50 - 200 = -150.
		int num = (int)(per * (float)this.oheight);
		this.bloodBar.transform.localPosition = new Vector3((float)(num - this.oheight), 0f, 0f);
	}
}
