/*
 * Fetches friends who can help with a world: init registers the reply handler once, GetHelpFriends
 * sends the world id, and the handler deserializes the reply into friends and dispatches
 * GET_HELP_FRIENDS with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using CMD_REQ_121;
using CMD_RES_121;
using Assets.Scripts.cmd;
using common.Common_Base;

public class WorldUnlockModel
{
	private static bool isInit=false;
	public static List<RoleBaseInfo> friends=new List<RoleBaseInfo>();
	
	public static void init()
	{
		if (!isInit) {
			isInit=true;
			ClientSocket.inst.AddCallback(CommandID.GET_HELP_FRIENDS, GetInfoReciever);	
		}
	}
	
	public static void GetHelpFriends(int worldID)
	{
		CMD_REQ_121.CMD_REQ_121 msg=new CMD_REQ_121.CMD_REQ_121();
		msg.sceneId=worldID;
		ClientSocket.inst.Send(CommandID.GET_HELP_FRIENDS,msg);
	}
	
	private static void GetInfoReciever(object sender, MessageEventArgs e)
	{
		using (MemoryStream m = e.data) {
			CMD_RES_121.CMD_RES_121 ret=Serializer.Deserialize<CMD_RES_121.CMD_RES_121>(m);
			// Each reply replaces the whole list rather than adding to it.
			friends=ret.friends;
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.GET_HELP_FRIENDS,friends);
		}	
	}
}
