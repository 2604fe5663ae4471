/*
 * Holds the client's mail state. It requests the mail list over the socket, stores it in the
 * static list, passes it to SQLite, and announces MAIL_LIST and MAIL_COUNT_CHANGED. init must run
 * first so that the socket and event handlers are registered. If a MAIL_GET request fails on
 * disconnect, the list is instead loaded from MailManager through the MAIL_LIST_DB event. Mail
 * operations are sent to the server, and on reply the affected mails are dropped from the list and
 * the database.
 */
using Assets.Scripts.cmd;
using common.Common_Base;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;

public class MailModel
{
	private static bool isInit = false;

	public static List<RoleMailInfo> list;

	public static void init()
	{
		// The flag stops handlers from being registered twice when init is called again.
		if (!MailModel.isInit)
		{
			MailModel.isInit = true;
			EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, MailModel.OnConnectError);
			EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_LIST_DB, MailModel.OnDBMailListReciever);
			ClientSocket.inst.AddCallback(CommandID.MAIL_GET, MailModel.MailReciever);
			ClientSocket.inst.AddCallback(CommandID.MAIL_OPERATE, MailModel.OperateReciever);
		}
	}

	public static void getMailList(bool fromServer = true)
	{
		// With no list yet, the server is always asked, whatever fromServer says.
		if (MailModel.list == null)
		{
			CMD_REQ_104.CMD_REQ_104 req = new CMD_REQ_104.CMD_REQ_104();
			req.type = 0;
			ClientSocket.inst.Send(CommandID.MAIL_GET, req);
			return;
		}
		if (fromServer)
		{
			CMD_REQ_104.CMD_REQ_104 req = new CMD_REQ_104.CMD_REQ_104();
			req.type = 0;
			ClientSocket.inst.Send(CommandID.MAIL_GET, req);
		}
		else
		{
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, MailModel.list);
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, MailModel.list.Count);
		}
	}

	private static void OnConnectError(EventBase e)
	{
		// eventValue carries the command that failed, and only a failed MAIL_GET falls back to the
		// cached mail.
		int commandID = (int)e.eventValue;
		if (commandID == CommandID.MAIL_GET)
		{
			MailManager.GetMailList();
		}
	}

	private static void OnDBMailListReciever(EventBase e)
	{
		MailModel.list = (List<RoleMailInfo>)e.eventValue;
		Console.print("get mail from db:" + MailModel.list.Count);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, MailModel.list);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, MailModel.list.Count);
	}

	private static void MailReciever(object sender, MessageEventArgs e)
	{
		Console.print("mail data back!");
		using (MemoryStream data = e.data)
		{
			CMD_RES_104.CMD_RES_104 res = Serializer.Deserialize<CMD_RES_104.CMD_RES_104>(data);
			MailModel.list = res.mailList;
			Console.print("mail cnt:" + MailModel.list.Count);
			for (int i = 0; i < MailModel.list.Count; i++)
			{
				// Each received mail is passed to SqliteManager before listeners are notified.
				SqliteManager.Instance.UpdateMailData(MailModel.list[i]);
			}
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, MailModel.list);
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, MailModel.list.Count);
		}
	}

	public static void OperateMail(int _operate, RoleMailInfo info)
	{
		CMD_REQ_106.CMD_REQ_106 req = new CMD_REQ_106.CMD_REQ_106();
		req.isAll = false;
		req.mailId = info.id;
		req.operate = _operate;
		// Integer division drops the last digit of the mail type, so type 23 is sent as 2.
		req.type = info.type / 10;
		ClientSocket.inst.Send(CommandID.MAIL_OPERATE, req);
	}

	public static void OperateAllMail(int _operate, int type)
	{
		CMD_REQ_106.CMD_REQ_106 req = new CMD_REQ_106.CMD_REQ_106();
		req.isAll = true;
		req.operate = _operate;
		req.type = type;
		ClientSocket.inst.Send(CommandID.MAIL_OPERATE, req);
	}

	private static void OperateReciever(object sender, MessageEventArgs e)
	{
		Console.print("operate mail back!");
		using (MemoryStream data = e.data)
		{
			CMD_RES_106.CMD_RES_106 res = Serializer.Deserialize<CMD_RES_106.CMD_RES_106>(data);
			// A reply of type 1 also refreshes the friend list.
			if (res.type == 1)
			{
				FriendManager.requestFriendList();
			}
			for (int i = 0; i < res.mailReulst.Count; i++)
			{
				MailModel.RemoveMailByID(res.mailReulst[i].id);
			}
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_OPERATE, res);
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_COUNT_CHANGED, MailModel.list.Count);
		}
	}

	private static void RemoveMailByID(long id)
	{
		SqliteManager.Instance.DeleteMailByID(id);
		for (int i = 0; i < MailModel.list.Count; i++)
		{
			RoleMailInfo roleMailInfo = MailModel.list[i];
			if (roleMailInfo.id == id)
			{
				MailModel.list.Remove(roleMailInfo);
				// Stepping back one keeps the element that shifted into slot i from being skipped,
				// so every entry with this id is removed.
				i--;
			}
		}
	}
}
