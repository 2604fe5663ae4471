/// <summary>
/// Holds the string names used as event keys with EventDispatcher. Each static field's value is the
/// lowercase form of its own name, except NETDISCONNECTED, which stays upper case. A listener and a
/// dispatcher must use the same field, as MainWorldController does with ON_WORLD_OPEN and
/// OPEN_PANEL and PayManager does with PAY_RESULT. An instance holds no state of its own.
/// </summary>
public class ModuleEvent
{
    
    public ModuleEvent()
    {
    }
    public static string PLAYER_CHANGE = "player_change";
    public static string ITEM_CHANGE  = "item_change";
    public static string FRIEND_CHANGE  = "friend_change";
    public static string FIND_FRIEND_CHANGE  = "find_friend_change";
    public static string AUTO_FIND_FRIEND_CHANGE = "auto_find_friend_change";
    public static string FRIEND_RANK_CHANGE  = "friend_rank_change";
    public static string MAIL_LIST   = "mail_list";
    public static string MAIL_LIST_DB   = "mail_list_db";
    public static string MAIL_COUNT_CHANGED  = "mail_count_changed";
    public static string MAIL_OPERATE   = "mail_operate";
    public static string MEDAL_LIST   = "medal_list";
    public static string MEDAL_LIST_DB   = "medal_list_db";
    public static string SING_INFO_BACK   = "sing_info_back";
    public static string BATTLE_ON_ROUND  = "battle_on_round";
    public static string GET_HELP_FRIENDS = "get_help_friends";
    public static string ON_WORLD_OPEN =  "on_world_open";
    public static string NEED_HELP_BACK = "need_help_back";
    public static string NETDISCONNECTED = "NETDISCONNECTED";
    public static string OPEN_PANEL = "open_panel";
    public static string CHECK_SHOW_HAND = "check_show_hand";
    public static string CLOSE_SHOW_HAND = "close_show_hand";
    public static string SET_BATTLE_CAT = "set_battle_cat";
    public static string PAY_RESULT = "pay_result";
    public static string BATTLE_CHANGE = "battle_change";
    public static string BATTLE_RESTART = "battle_restart";
}
