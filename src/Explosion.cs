/*
 * Plays a 4x4 sprite-sheet animation by stepping the texture offset in quarters every speed
 * seconds, then destroys itself once all sixteen offsets have been used.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public float speed = 0.03f;
	private int x;
	private int y;
	private float nextFire = 0.0F;
	public bool end = false;

	public bool rotate = false;
	
	void LateUpdate()
	{	
		if (Time.time > nextFire && !end)
		{
			if (y < 4)
			{
				if (x < 5)
				{
					GetComponent<Renderer>().material.mainTextureOffset = new Vector2 (0.25f*x, 0.25f*y);
					x++;
				}
				// Rows advance after the fourth column, so y reaching 4 ends the run.
				if( x == 4)
				{
					y++;
					x = 0;
				}
				nextFire = Time.time + speed;
			}
			if (x == 0 && y == 4)
			{
				end = true;
				Destroy (gameObject);
			}
		}

		if(rotate)
		{
			transform.Rotate(2f, 0f, 0f);
		}
	}
}
