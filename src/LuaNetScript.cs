/*
 * Lua-callable hook that hands the server IP and port to ClientSocket.inst.
 */
using System;
using UnityEngine;
using LuaInterface;

public class LuaNetScript {

    // 连接信息 ip port
    [LuaGlobal]
    public static void SetConnectInfo(String ip, int port) {
        ClientSocket.inst.SetConnectInfo(ip,port);
    }
}
