/*
 * Drives the login screen from the first press to loading the first game scene. DoLogin builds one
 * shared verification request, then either defers it until GameStart.gamestart is set, sends it,
 * or opens the connection; a socket reporting Disconnectd means offline play. The status field
 * links the socket callback to Update, which uploads local data when connected or calls onStart to
 * pick the CG or main scene.
 */
using UnityEngine;
using Assets.Scripts.cmd;

public class Login : MonoBehaviour
{
    public static Login instObj;

    /// <summary>
    /// 0 is idle, 2 means a verification request is pending, 1 means login is settled and Update
    /// may move on to loading.
    /// </summary>
    int status = 0;
    /// <summary>
    /// Set once Update has acted on status 1, so the upload or scene load starts only once.
    /// </summary>
    bool _loadMain;
    public GameObject bgback;
    public GameObject frontBack;
    public GameObject startButton;

    /// <summary>
    /// Set when DoLogin runs before the game has started; Update replays the login through
    /// StartLogin on the first started frame.
    /// </summary>
    bool waitLogin = false;

    public bool isQihooLogin = false;

    private GameObject mLoginLoad;

    /// <summary>
    /// Static, so the request built on the first DoLogin is reused on every retry.
    /// </summary>
    public static CMD_REQ_100.CMD_REQ_100 logincmd;

    void Start()
    {
        instObj = this;
        ReLogin();
        // Both handlers are removed again in OnDestroy.
        ClientSocket.inst.AddCallback(CommandID.VERIFICATION, VerificationReciever);
        ClientSocket.inst.AddCallback(CommandID.TEST, RegistReciever);
    }

    void OnDestroy()
    {
        ResourceManager.inst.UnloadLogin();
        ClientSocket.inst.DelCallback(CommandID.VERIFICATION, VerificationReciever);
        ClientSocket.inst.DelCallback(CommandID.TEST, RegistReciever);
        ClientSocket.inst.Register();
    }
    public void AddPrograss(int step)
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GameStart.gamestart)
        {
            if (waitLogin)
            {
                StartLogin();
                waitLogin = false;
            }
            else
            {
                // While no replay is pending, the UI frame rate is reset to 20 every frame;
                // onStart later lifts the target frame-rate cap.
                UIEventListener.defaultFrameRate = 20;
            }

            if (!_loadMain)
            {
                if (status == 1)
                {
                    _loadMain = true;
                    // Online, local data is uploaded first; CompleteUploadData then calls onStart,
                    // so the scene changes after the upload.
                    if (ClientSocket.inst.Connected)
                    {
                        SqliteManager.Instance.UploadServer(true);
                    }
                    else
                    {
                        onStart();
                    }
                }
                else if (status == 2 && ClientSocket.inst.Disconnectd)
                {
                    status = 1;
                }
            }
            else if (ClientSocket.inst.Disconnectd)
            {
                onStart();
            }
        }
    }

    private void onStart()
    {
        UIEventListener.targetFrameRate = -1;

        GameStart.lual.GetFunction("getMapGoal").Call(1);

        // Offline, the current medal values are kept as the last ones.
        if (ClientSocket.inst.Disconnectd)
        {
            UserModel.lastMedal = UserModel.medal;
            UserModel.lastMedalCount = UserModel.medalCount;
            UserModel.lastMedalAward = UserModel.medalAward;
        }

        // A missing level-1 battle or one with no star sends the player to CG first, e.g. star 0
        // loads CG while star 2 loads main.
        Battle battle = BattleManager.GetBattleByLevel(MainController.getMapIDByLevel(1));
        if (battle == null || (int)battle.star == 0)
        {
            ResourceManager.inst.LoadLevel("CG");    //跳cg
        }
        else
        {
            ResourceManager.inst.LoadLevel("main");
        }
    }

    public void StartUploadData()
    {
    }

    public void CompleteUploadData()
    {
        onStart();
    }

    /// <summary>
    /// 强行使用已发送的数据登陆(服务器长时间没有响应时)
    /// </summary>
    public void ForceLogin()
    {
        status = 1;
    }

    /// <summary>
    /// 当显示登陆界面时调用的方法
    /// </summary>
    public void ReLogin()
    {
    }

    public void CancelQihooLogin()
    {
    }
    /// <summary>
    /// 自动登陆
    /// </summary>
    public void DoLogin()
    {
        if (mLoginLoad == null)
        {
            // The loading overlay is created once, under the same parent with reset position and
            // scale, however often DoLogin runs.
            mLoginLoad = UnityEngine.MonoBehaviour.Instantiate(ResourceManager.inst.LoadLogin("login/loginloding")) as GameObject;
            mLoginLoad.transform.parent = transform.parent;
            mLoginLoad.transform.localPosition = Vector3.zero;
            mLoginLoad.transform.localScale = Vector3.one;
        }

        if (!GameStart.gamestart)
        {
            if (!waitLogin)
            {
                waitLogin = true;
            }
        }
        else
        {
            if (logincmd == null)
            {
                logincmd = new CMD_REQ_100.CMD_REQ_100();
                string mac = SystemInfo.deviceUniqueIdentifier;
                logincmd.sign = "1";
                logincmd.serverId = 1;
                logincmd.partnerId = 1;
                logincmd.operateKey = "1";
                logincmd.macAdd = mac;
                logincmd.bindAccount = mac;
                Console.print("mac:" + mac);
            }

            Console.print("login...");
            MusicManager.instObj.PlaySound("sound/button", true);

            // Offline, status 1 skips verification and Update loads at once.
            if (ClientSocket.inst.Disconnectd)
            {
                status = 1;
            }
            else
            {
                // Status 2 holds Update until VerificationReciever, ForceLogin or a disconnect
                // sets status 1.
                status = 2;
                if (ClientSocket.inst.Connected)
                {
                    ClientSocket.inst.SendImmediate(CommandID.VERIFICATION, logincmd);
                }
                else
                {
                    // Opens the connection; ClientSocket sends logincmd (set above) as soon as it
                    // connects.
                    ClientSocket.inst.Connect();
                }
            }
        }
    }

    public void StartLogin()
    {
        startButton.SetActive(false);
        DoLogin();
    }

    private void VerificationReciever(object sender, MessageEventArgs e)
    {
        // After a version failure later replies are ignored, so status is never set to 1 here.
        if (ResourceManager.VERSION_FAIL)
            return;
        Console.print("login reciever");

        using (System.IO.MemoryStream stream = e.data)
        {
            CMD_RES_100.CMD_RES_100 cmd = ProtoBuf.Serializer.Deserialize<CMD_RES_100.CMD_RES_100>(stream);
            Console.print("roleId:" + cmd.roleId);

            // Any minVersion above 1 stops the login and shows the version tip only once.
            if (1 < cmd.minVersion)
            {
                if (!ResourceManager.VERSION_FAIL)
                {
                    ResourceManager.inst.InstantiatePrefab("gui/versiontip", transform.parent);
                    ResourceManager.VERSION_FAIL = true;
                }
            }
            else
            {
                ClientSocket.inst.mVerified = true;
                // Only a positive roleId is stored; 0 or less keeps the local user ID.
                if (cmd.roleId > 0)
                {
                    SqliteManager.Instance.UpdateUserID(cmd.roleId);
                }
                status = 1;
            }
        }
    }

    public void Regist()
    {
        // RegistReciever only logs the operate value of the reply.
        CMD_SYS_99.CMD_SYS_99 registcmd = new CMD_SYS_99.CMD_SYS_99();
        registcmd.operate = 1;


        ClientSocket.inst.Send(CommandID.TEST, registcmd);
    }

    private void RegistReciever(object sender, MessageEventArgs e)
    {
        Console.print("regist reciever");

        using (System.IO.MemoryStream stream = e.data)
        {
            CMD_SYS_99.CMD_SYS_99 cmd = ProtoBuf.Serializer.Deserialize<CMD_SYS_99.CMD_SYS_99>(stream);
            Console.print("operate:" + cmd.operate);
        }
    }
}
