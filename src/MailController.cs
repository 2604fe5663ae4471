using System.Collections.Generic;
using common.Common_Base;
using UnityEngine;

/// <summary>
/// The mail panel (gui/Mail, opened by the main map's mail button): a gui/MailItem row a mail of MailModel's list, from the
/// server (MAIL_LIST) or, offline, from the save (MAIL_LIST_DB, which MailModel passes on as MAIL_LIST). A row's take button
/// takes that mail up (a friend request becomes a friendship), its delete button deletes it, the panel's one every mail
/// (MAIL_OPERATE 106).
/// </summary>
public class MailController : MonoBehaviour {
	// Operate 1 takes the mail up (and removes it); any other only removes it.
	public const int OPERATE_TAKE = 1;
	public const int OPERATE_DELETE = 2;
	public GameObject mailGrid;
	public GameObject noMail;

	void Start () {
		EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_LIST, OnMailChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_OPERATE, OnMailChange);
		updateMail();
		MailModel.getMailList();
	}

	void OnDestroy () {
		EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_LIST, OnMailChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_OPERATE, OnMailChange);
	}

	private void OnMailChange (EventBase e) {
		updateMail();
	}

	private void updateMail () {
		while (mailGrid.transform.childCount > 0) {
			DestroyImmediate(mailGrid.transform.GetChild(0).gameObject);
		}
		List<RoleMailInfo> mails = MailModel.list ?? new List<RoleMailInfo>();
		foreach (RoleMailInfo mail in mails) {
			GameObject item = ResourceManager.inst.InstantiatePrefab("gui/MailItem", mailGrid.transform);
			item.transform.Find("title").GetComponent<UILabel>().text = mail.title;
			item.transform.Find("content").GetComponent<UILabel>().text = mail.content;
			item.transform.Find("sender").GetComponent<UILabel>().text = mail.senderName;
			RoleMailInfo info = mail;
			UIEventListener.Get(item.transform.Find("take").gameObject).onClick = delegate (GameObject button) {
				MusicManager.instObj.PlaySound("sound/button", true);
				MailModel.OperateMail(OPERATE_TAKE, info);
			};
			UIEventListener.Get(item.transform.Find("delete").gameObject).onClick = delegate (GameObject button) {
				MusicManager.instObj.PlaySound("sound/button", true);
				MailModel.OperateMail(OPERATE_DELETE, info);
			};
		}
		mailGrid.GetComponent<UIGrid>().Reposition();
		noMail.SetActive(mails.Count == 0);
	}

	public void OnDeleteAll () {
		MusicManager.instObj.PlaySound("sound/button", true);
		// Type 0: mails of every type.
		MailModel.OperateAllMail(OPERATE_DELETE, 0);
	}

	public void OnCloseClick () {
		MusicManager.instObj.PlaySound("sound/button", true);
		Destroy(gameObject);
	}
}
