/*
 * Sends sign-in operations to the server and relays each reply as a SING_INFO_BACK event carrying
 * the decoded CMD_RES_103. init registers the socket handler once. Only query replies are written
 * to the local sign fields here; other operations are left to the listener.
 */
using System.IO;
using ProtoBuf;
using CMD_REQ_103;
using CMD_RES_103;

public class SignModel
{
    private static bool isInit = false;

    public static void init()
    {
        if (!isInit)
        {
            isInit = true;

            ClientSocket.inst.AddCallback(Assets.Scripts.cmd.CommandID.SIGN, GetInfoReciever);
        }
    }

    public static void Operate(int operate)
    {
        CMD_REQ_103.CMD_REQ_103 cmd = new CMD_REQ_103.CMD_REQ_103();
        cmd.operate = operate;
        ClientSocket.inst.Send(Assets.Scripts.cmd.CommandID.SIGN, cmd);
    }
    
    private static void GetInfoReciever(object sender, MessageEventArgs e)
    {
        // The using block disposes the reply stream once decoding and dispatch finish.
        using (MemoryStream stream = e.data)
		{
        	CMD_RES_103.CMD_RES_103 data = Serializer.Deserialize<CMD_RES_103.CMD_RES_103>(stream);

            if (data.operate == (int)SignContant.QUERY)
            {
                int status = data.status;
                int index = data.index;
                int remain_cnt = data.remainMakeupCount;
                int sign_cnt = data.makeupCount;
                int remain_day = data.remainDays;

                SqliteManager.Instance.UpdateUserSignStatus(status);
                SqliteManager.Instance.UpdateUserSignIndex(index);
                SqliteManager.Instance.UpdateUserSignRemainCnt(remain_cnt);
                SqliteManager.Instance.UpdateUserSignCnt(sign_cnt);
                SqliteManager.Instance.UpdateUserSignRemainDay(remain_day);
            }
        
            // Dispatched for every operation, after any query values have been saved.
            EventDispatcher.Instance().DispatchEvent(ModuleEvent.SING_INFO_BACK, data);
		}
    }
}
