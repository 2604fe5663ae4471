/*
 * Keeps an in-memory cache of mail records keyed by mail id, filled in bulk, updated or removed
 * one at a time, and read back by id. GetMailList sends a copy of all cached values out as the
 * MAIL_LIST_DB event, which MailModel listens for.
 */
using System.Collections.Generic;
using common.Common_Base;

public class MailManager
{
	private static Dictionary<long, RoleMailInfo> roleMailInfos = new Dictionary<long, RoleMailInfo>();

	public static void Init(List<RoleMailInfo> list)
	{
		MailManager.roleMailInfos.Clear();
		foreach (RoleMailInfo mail in list)
		{
			// Add throws on a repeated id, so the list must hold unique ids.
			MailManager.roleMailInfos.Add(mail.id, mail);
		}
	}

	public static void Init(RoleMailInfo roleMailInfo)
	{
		if (MailManager.roleMailInfos.ContainsKey(roleMailInfo.id))
		{
			MailManager.roleMailInfos[roleMailInfo.id] = roleMailInfo;
		}
		else
		{
			MailManager.roleMailInfos.Add(roleMailInfo.id, roleMailInfo);
		}
	}

	public static void Init(long id)
	{
		if (MailManager.roleMailInfos.ContainsKey(id))
		{
			MailManager.roleMailInfos.Remove(id);
		}
	}

	public static void GetMailList()
	{
		List<RoleMailInfo> list = new List<RoleMailInfo>();
		foreach (KeyValuePair<long, RoleMailInfo> entry in MailManager.roleMailInfos)
		{
			list.Add(entry.Value);
		}
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST_DB, list);
	}

	public static RoleMailInfo GetMailByID(long id)
	{
		RoleMailInfo result = null;
		MailManager.roleMailInfos.TryGetValue(id, out result);
		return result;
	}
}
