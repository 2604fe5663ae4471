/*
 * When clicked, hides the child object named SlicedSprite under this tab's transform.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnClick()
	{
		base.transform.Find("SlicedSprite").gameObject.SetActive(false);
		if (!base.GetComponent<UIToggle>().value)
		{
		}
	}
}
