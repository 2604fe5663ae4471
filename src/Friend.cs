/*
 * Record for one friend; the rank view reads roleName, roleResource and gameLevel from it.
 */
using UnityEngine;

public class Friend
{
    public long roleID;
    public string roleName;
    public string roleResource;
    //角色好友等级
    public int starCount;
    public int gameLevel;
    public int getGift;
    public int sendGift;
    public int requestGift;
    public int requestHelp;
    public int createTime;
}
