/*
 * Sends the need-help request over the client socket and, when its reply arrives, broadcasts
 * NEED_HELP_BACK with no payload; init registers that reply handler once, guarded by isInit.
 */
using ProtoBuf;
using Assets.Scripts.cmd;
using CMD_REQ_120;

public class HelpModel
{
    private static bool isInit = false;

	public static void init()
    {
        if (!isInit)
        {
            isInit = true;
            ClientSocket.inst.AddCallback(CommandID.NEED_HELP, NeedHelpReciever);
		}
	}

	public static void NeedHelp(CMD_REQ_120.CMD_REQ_120 cmd)
	{
		ClientSocket.inst.Send(CommandID.NEED_HELP, cmd);
	}

	private static void NeedHelpReciever(object sender, MessageEventArgs e)
	{
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.NEED_HELP_BACK, null);
    }
}
