/*
 * Holds numeric request and notification codes as static int fields of one class, grouped by
 * comments into account, mail, friend, bag, server-notify, help, boss-reward and data-sync
 * entries. The using directives import the namespaces of the matching protobuf response types,
 * such as CMD_RES_111 alongside BAG_GET = 111, so code here can name those messages.
 */
using CMD_RES_111;
using CMD_SYS_99;
using CMD_RES_112;
using CMD_RES_114;
using CMD_RES_116;
using CMD_RES_117;
using CMD_RES_118;
using CMD_RES_119;
using CMD_RES_113;
using CMD_RES_115;
using CMD_RES_120;
using CMD_RES_121;
using CMD_RES_124;
using CMD_RES_125;
using CMD_RES_126;
using CMD_RES_127;
namespace Assets.Scripts.cmd
{
	/// <summary>
	/// Every member is static, so no instance is needed to read a code. The fields are neither
	/// const nor readonly, so they cannot be switch case labels and any code can reassign them at
	/// run time.
	/// </summary>
	class CommandID
	{
        public CommandID()
		{
		}
		public static int ERROR = 1000;//for unity3d
		public static int TEST = 99;

		//账户操作相关
        public static int VERIFICATION = 100;
        public static int CREATE_ROLE = 101;
        public static int ENTER_GAME = 102;
        public static int SIGN = 103;
        public static int MAIL_GET = 104;
        public static int MAIL_SEND = 105;
        public static int MAIL_OPERATE = 106;
        public static int ADD_FRIEND = 107;
        public static int DELETE_FRIEND = 108;
        public static int FRIEND_GET = 109;
        public static int REFRESH_ADD_FRIEND = 110;
        public static int BAG_GET = 111;
        //Add friend  
        public static int FIND_FRIEND = 114;
        public static int UPLOAD_SERVER = 115;
        public static int FRIEND_SEND_ENERGY = 116;
        public static int FRIEND_RANK_GET = 117;

        // server notify to client
        public static int SERVER_SEND = 118;
        
        //client request from server
        public static int REQUEST_SERVER = 119;
        //call for help
        public static int NEED_HELP = 120;
        public static int GET_HELP_FRIENDS= 121;
        public static int GET_BOSS_DAY_AWARD=125;//获取boss每日奖励
        public static int GET_BOSS_MEDAL_RANK=126;//boss周排行榜 
        public static int GET_BOSS_WEEK_AWARD = 127; //领取周奖励


		
		public static int TEST_INTERNET = 999; 

		//数据同步，登录后马上同步
		public static int MEDAL_GET = 1000;
		public static int MEDAL_SAVE = 100000;
		public static int ACCEPT = 1005;
	}
}
