/*
 * Quit-confirmation dialog: Start fills the title and question labels with PayTable's game name.
 * OK quits the application, while cancel sets GameStart.isfirstquit and destroys the dialog
 * object.
 */
using System;
using UnityEngine;

public class CloseGame:UnityEngine.MonoBehaviour
{
	private void Start()
	{
		this.txt_title.GetComponent<UILabel>().text = PayTable.inst.gamename;
		this.txt.GetComponent<UILabel>().text = "真的要退出" + PayTable.inst.gamename + "了吗？";
	}

	public void OnOKButton()
	{
		UnityEngine.Application.Quit();
	}

	public void OnCanelButton()
	{
		GameStart.isfirstquit = true;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Update()
	{
	}

	public UnityEngine.GameObject txt_title;

	public UnityEngine.GameObject txt;

	public UnityEngine.GameObject Okbutton;

	public UnityEngine.GameObject cancelbutton;
}
