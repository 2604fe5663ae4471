using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// Job 32: the Telnet console on loopback (TELNET_PORT) runs a Lua line, sends Object.Message, and passes the log on.
[Collection("Player")]
public class TelnetTests
{
	[Fact]
	public void ClientRunsLuaSendsMessagesAndReadsTheLog()
	{
		int port = PlayerRun.FreePort();
		Environment.SetEnvironmentVariable("TELNET_PORT", port.ToString());
		using (var run = new PlayerRun())
		using (var client = new TcpClient())
		{
			run.Start();
			client.Connect(IPAddress.Loopback, port);
			client.Client.Send(Encoding.ASCII.GetBytes("login(Clone).DoLogin\r\n")); // what the start button does
			run.Player.Run("wait 3s"); // the console reads once a second
			run.Player.Settle();
			Assert.Equal("CG", Application.loadedLevelName);
			client.Client.Send(Encoding.ASCII.GetBytes("LoadLevel(\"main\")\r\n"));
			run.Player.Run("wait 3s");
			run.Player.Settle();
			Assert.Equal("main", Application.loadedLevelName);
			byte[] log = new byte[65536];
			client.ReceiveTimeout = 5000;
			Assert.Contains("login...\r\n", Encoding.UTF8.GetString(log, 0, client.Client.Receive(log)));
		}
		Environment.SetEnvironmentVariable("TELNET_PORT", null);
	}
}
