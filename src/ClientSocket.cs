/*
 * Keeps one TCP connection to a game server and moves framed protobuf messages over it. A
 * background thread connects and reads, appending bytes to a buffer that is split into frames;
 * frames and connect or disconnect notices go into a locked event queue. Update on the main thread
 * drains that queue and runs the handlers registered per command id. It then sends queued outgoing
 * packets, one per frame, once the server has verified the login. Send only queues, so calling it
 * while offline triggers a reconnect, limited to one attempt every 5 s; each frame is a 12-byte
 * header of marker, body length and command id, followed by the body.
 */
using System;
using LuaInterface;
using System.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using ProtoBuf;
using Assets.Scripts.cmd;

public class ClientSocket:UnityEngine.MonoBehaviour
{
	public static bool NetAvailable
	{
		get
		{
			return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
		}
	}

	public static bool IsWifi
	{
		get
		{
			return UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	private void Awake()
	{
		ClientSocket.inst = this;
	}

	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// OnVerify is the only place in this class that sets mVerified, so without this registration
	/// queued packets stay queued.
	/// </summary>
	public void Register()
	{
		ClientSocket.inst.AddCallback(CommandID.VERIFICATION, new ClientSocket.MessageEventHander(this.OnVerify));
	}

	public bool Connected
	{
		get
		{
			return this.mStatus == ClientSocket.Status.CONNECTED;
		}
	}

	public bool Connecting
	{
		get
		{
			return this.mStatus == ClientSocket.Status.CONNECTING;
		}
	}

	public bool Disconnectd
	{
		get
		{
			return this.mStatus == ClientSocket.Status.DISCONNECT;
		}
	}

	/// <summary>
	/// Once VERSION_FAIL is set, replies are ignored. A minVersion above 1 shows the version tip
	/// prefab once, only if a UI root exists, and sets VERSION_FAIL. Otherwise the connection is
	/// marked verified, which lets Update start sending queued packets. The using block disposes
	/// the message stream.
	/// </summary>
	private void OnVerify(object sender, MessageEventArgs e)
	{
		if (!ResourceManager.VERSION_FAIL)
		{
			using (MemoryStream data = e.data)
			{
				global::CMD_RES_100.CMD_RES_100 response = Serializer.Deserialize<global::CMD_RES_100.CMD_RES_100>(data);
				if (response.minVersion > 1)
				{
					if (UIRoot.list.Count != 0 && !ResourceManager.VERSION_FAIL)
					{
						ResourceManager.inst.InstantiatePrefab("gui/versiontip", UIRoot.list[0].transform, null);
						ResourceManager.VERSION_FAIL = true;
					}
				}
				else
				{
					this.mVerified = true;
				}
			}
		}
	}

	/// <summary>
	/// Handlers for one command are chained in a multicast delegate. Removing before adding keeps
	/// the same handler from being chained twice, so registering it again still runs it once per
	/// message.
	/// </summary>
	public void AddCallback(int cmd, ClientSocket.MessageEventHander callback)
	{
		if (!this.mCallbacks.ContainsKey(cmd))
		{
			this.mCallbacks.Add(cmd, callback);
		}
		else
		{
			ClientSocket.MessageEventHander handler = this.mCallbacks[cmd];
			handler -= callback;
			handler += callback;
			this.mCallbacks[cmd] = handler;
		}
	}

	/// <summary>
	/// Removing the last handler leaves a null entry rather than a missing key, which Update checks
	/// for. Delegates compare by target and method, so a freshly built delegate for the same method
	/// removes the registered one.
	/// </summary>
	public void DelCallback(int cmd, ClientSocket.MessageEventHander callback)
	{
		if (this.mCallbacks.ContainsKey(cmd))
		{
			ClientSocket.MessageEventHander handler = this.mCallbacks[cmd];
			handler -= callback;
			this.mCallbacks[cmd] = handler;
		}
	}

	/// <summary>
	/// Builds one frame: marker, a placeholder length and the command id, each byte-swapped by
	/// ReverseBytes from BitConverter's machine order, then the protobuf body. The length is
	/// patched in after serializing as total minus the 12 header bytes: a 20-byte body gives a
	/// 32-byte stream and a length field of 20. The stream is returned positioned at its end.
	/// </summary>
	private MemoryStream BuildPacket(int cmd, object data)
	{
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Write(BitConverter.GetBytes(this.ReverseBytes(PACKET_MASK)), 0, 4);
		memoryStream.Write(BitConverter.GetBytes(0), 0, 4);
		memoryStream.Write(BitConverter.GetBytes(this.ReverseBytes(cmd)), 0, 4);
		Serializer.Serialize<object>(memoryStream, data);
		byte[] packet = memoryStream.ToArray();
		int bodyLength = this.ReverseBytes(packet.Length - 12);
		memoryStream.Seek(4L, SeekOrigin.Begin);
		memoryStream.Write(BitConverter.GetBytes(bodyLength), 0, 4);
		memoryStream.Seek(0L, SeekOrigin.End);
		return memoryStream;
	}

	/// <summary>
	/// Only queues; Update connects if needed and sends the frame once the connection is verified.
	/// </summary>
	public void Send(int cmd, object data)
	{
		MemoryStream memoryStream = this.BuildPacket(cmd, data);
		lock (this.mPackets)
		{
			this.mPackets.Add(new ClientSocket.PacketData
			{
				cmd = cmd,
				data = memoryStream
			});
		}
	}

	/// <summary>
	/// Writes straight to the socket, skipping both the queue and the verification wait, so it
	/// needs a live mClient.
	/// </summary>
	public void SendImmediate(int cmd, object data)
	{
		MemoryStream memoryStream = this.BuildPacket(cmd, data);
		byte[] buffer = memoryStream.ToArray();
		this.mClient.Send(buffer);
	}

	/// <summary>
	/// Order per frame: tick the reconnect cooldown, drain events from the socket thread, then
	/// handle at most one outgoing packet.
	/// </summary>
	private void Update()
	{
		if (this.mConnectCooldown > 0f)
		{
			this.mConnectCooldown -= RealTime.deltaTime;
			if (this.mConnectCooldown < 0f)
			{
				this.mConnectCooldown = 0f;
			}
		}
		lock (this.mEvents)
		{
			while (this.mEvents.Count > 0)
			{
				KeyValuePair<ClientSocket.Protocal, MemoryStream> evt = this.mEvents.Dequeue();
				switch (evt.Key)
				{
				// The login command is sent directly rather than queued, because queued packets
				// wait for mVerified, which only the VERIFICATION reply sets.
				case ClientSocket.Protocal.CONNECTED:
					this.mStatus = ClientSocket.Status.CONNECTED;
					Console.print("Connected");
					if (Login.logincmd != null)
					{
						MemoryStream memoryStream = this.BuildPacket(CommandID.VERIFICATION, Login.logincmd);
						byte[] buffer = memoryStream.ToArray();
						this.mClient.Send(buffer);
					}
					break;
				// Both mark the socket down and close it. Only a failed connect also fails every
				// pending packet: each queued command is reported through NETDISCONNECTED and
				// dropped. After a plain disconnect the queue is kept, so a later Update
				// reconnects and sends it again.
				case ClientSocket.Protocal.CONNECTERROR:
				case ClientSocket.Protocal.DISCONNECTED:
				{
					Console.print("Disconnected");
					this.mStatus = ClientSocket.Status.DISCONNECT;
					this.Close(false);
					if (evt.Key == ClientSocket.Protocal.CONNECTERROR)
					{
						lock (this.mPackets)
						{
							foreach (ClientSocket.PacketData packetData in this.mPackets)
							{
								EventDispatcher.Instance().DispatchEvent(ModuleEvent.NETDISCONNECTED, packetData.cmd);
							}
							this.mPackets.Clear();
						}
					}
					break;
				}
				// OnReceive put the command id in machine byte order at the start of this stream,
				// so reading it leaves the stream at the body for the handler.
				case ClientSocket.Protocal.DATA:
				{
					byte[] cmdId = new byte[4];
					evt.Value.Read(cmdId, 0, 4);
					MessageEventArgs messageEventArgs = new MessageEventArgs();
					messageEventArgs.cmd = BitConverter.ToInt32(cmdId, 0);
					messageEventArgs.data = evt.Value;
					if (this.mCallbacks.ContainsKey(messageEventArgs.cmd) && this.mCallbacks[messageEventArgs.cmd] != null)
					{
						// Commands with no registered handler (or whose handlers were all removed) are dropped.
						this.mCallbacks[messageEventArgs.cmd](this, messageEventArgs);
					}
					break;
				}
				}
			}
		}
		int packetCount = 0;
		lock (this.mPackets)
		{
			packetCount = this.mPackets.Count;
		}
		// While offline this calls Connect every frame, but the CONNECTING guard and the 5 s
		// cooldown limit it to one attempt per cooldown. The head packet is removed only after a
		// successful send, so a failed send keeps it for the next connection.
		if (packetCount != 0)
		{
			if (this.mStatus != ClientSocket.Status.CONNECTED)
			{
				this.Connect();
			}
			else
			{
				ClientSocket.PacketData packet = this.mPackets[0];
				if (this.mVerified)
				{
					try
					{
						this.mClient.Send(packet.data.ToArray());
						this.mPackets.RemoveAt(0);
					}
					catch (Exception)
					{
						this.PostEvent(ClientSocket.Protocal.DISCONNECTED, null);
					}
				}
			}
		}
	}

	public void SetConnectInfo(string ip, int port)
	{
		this.mHost = ip;
		this.mPort = port;
		this.Connect();
	}

	private void PostEvent(ClientSocket.Protocal type, MemoryStream data = null)
	{
		lock (this.mEvents)
		{
			this.mEvents.Enqueue(new KeyValuePair<ClientSocket.Protocal, MemoryStream>(type, data));
		}
	}

	/// <summary>
	/// Starts an attempt on a new background thread unless one is in progress, no host is set, or
	/// the cooldown from the last attempt is running. Close first ends any previous socket and
	/// reader thread, and verification starts over.
	/// </summary>
	public void Connect()
	{
		if (this.mStatus != ClientSocket.Status.CONNECTING)
		{
			if (!string.IsNullOrEmpty(this.mHost))
			{
				if (this.mConnectCooldown <= 0f)
				{
					this.mStatus = ClientSocket.Status.CONNECTING;
					this.mVerified = false;
					this.mConnectCooldown = 5f;
					this.Close(false);
					// Bytes left from a connection dropped mid-frame must not run into the new connection's frames.
					this.mReadStream.SetLength(0L);
					this.thread = new Thread(new ThreadStart(this.SocketThread));
					this.thread.IsBackground = true;
					this.thread.Start();
				}
			}
		}
	}

	/// <summary>
	/// Runs on the background thread. Connect blocks; its exceptions are swallowed and the outcome
	/// is read from mClient.Connected. ReceiveTimeout 0 makes each Receive wait without limit, and
	/// a Receive of 0 bytes means the peer closed the connection.
	/// </summary>
	private void SocketThread()
	{
		this.mClient = null;
		this.mClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		this.mClient.ReceiveTimeout = 0;
		this.mClient.NoDelay = true;
		this.mClient.ReceiveBufferSize = 65535;
		try
		{
			Console.print(this.mHost + ":" + this.mPort);
			this.mClient.Connect(this.mHost, this.mPort);
		}
		catch (Exception)
		{
		}
		if (!this.mClient.Connected)
		{
			this.PostEvent(ClientSocket.Protocal.CONNECTERROR, null);
		}
		else
		{
			this.PostEvent(ClientSocket.Protocal.CONNECTED, null);
			this.mReceiveFlag = true;
			while (this.mReceiveFlag)
			{
				try
				{
					int received = this.mClient.Receive(this.mReadBuffer, this.mReadBuffer.Length, SocketFlags.None);
					if (received <= 0)
					{
						if (this.mReceiveFlag)
						{
							this.PostEvent(ClientSocket.Protocal.DISCONNECTED, null);
						}
						break;
					}
					this.OnReceive(received);
				}
				catch (Exception ex)
				{
					Console.print(ex.Message);
					if (this.mReceiveFlag)
					{
						this.PostEvent(ClientSocket.Protocal.DISCONNECTED, null);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Appends the new chunk and parses whole frames from the buffer start. A 4-byte word that is
	/// not the marker is skipped, and scanning goes on at the next word. A body length outside 0 to
	/// MAX_PACKET_SIZE clears the buffer and throws, which the reader loop turns into a disconnect.
	/// Each complete frame is posted as a DATA event holding the command id and then the body.
	/// </summary>
	private void OnReceive(int length)
	{
		this.mReadStream.Seek(0L, SeekOrigin.End);
		this.mReadStream.Write(this.mReadBuffer, 0, length);
		this.mReadStream.Seek(0L, SeekOrigin.Begin);
		bool consumed = false;
		while (this.RemainingBytes() >= 12L)
		{
			this.mReadStream.Read(this.markBytes, 0, 4);
			uint marker = (uint)Assets.Scripts.com.tortaren.utils.TypeConvert.getInt(this.markBytes, false);
			if (marker != PACKET_MASK)
			{
				consumed = true;
			}
			else
			{
				this.mReadStream.Read(this.lenBytes, 0, 4);
				this.mReadStream.Read(this.cmdBytes, 0, 4);
				int packetLength = Assets.Scripts.com.tortaren.utils.TypeConvert.getInt(this.lenBytes, false);
				int packetCmd = Assets.Scripts.com.tortaren.utils.TypeConvert.getInt(this.cmdBytes, false);
				bool badLength = packetLength < 0 || packetLength > MAX_PACKET_SIZE;
				if (badLength)
				{
					this.mReadStream.SetLength(0L);
					throw new IOException("Invalid packet length: " + packetLength);
				}
				// Body not fully received: step back over the header so the next call parses this
				// frame again. Example: the header says 100 but only 40 body bytes are present, so
				// it waits for more data.
				if (this.RemainingBytes() < (long)packetLength)
				{
					this.mReadStream.Position = this.mReadStream.Position - 12L;
					break;
				}
				MemoryStream memoryStream = new MemoryStream();
				memoryStream.Write(BitConverter.GetBytes(packetCmd), 0, 4);
				byte[] body = new byte[packetLength];
				this.mReadStream.Read(body, 0, packetLength);
				memoryStream.Write(body, 0, body.Length);
				memoryStream.Seek(0L, SeekOrigin.Begin);
				this.PostEvent(ClientSocket.Protocal.DATA, memoryStream);
				consumed = true;
			}
		}
		// Unread bytes are moved to the buffer start so consumed frames do not pile up. When
		// nothing was consumed the buffer is left as is; the next call seeks to its end before
		// appending.
		if (consumed)
		{
			int remaining = (int)this.RemainingBytes();
			if (remaining > 0)
			{
				byte[] rest = new byte[remaining];
				this.mReadStream.Read(rest, 0, remaining);
				this.mReadStream.SetLength(0L);
				this.mReadStream.Write(rest, 0, rest.Length);
			}
			else
			{
				this.mReadStream.SetLength(0L);
			}
		}
	}

	private long RemainingBytes()
	{
		return this.mReadStream.Length - this.mReadStream.Position;
	}

	/// <summary>
	/// Errors while shutting down are ignored. Clearing mReceiveFlag ends the reader loop, and the
	/// join waits at most 1 s. It is cleared before the shutdown, so the reader that the shutdown
	/// wakes posts no DISCONNECTED for a close asked for here.
	/// </summary>
	public void Close(bool connecterror = false)
	{
		this.mReceiveFlag = false;
		if (this.mClient != null)
		{
			try
			{
				this.mClient.Shutdown(SocketShutdown.Both);
				this.mClient.Close();
				this.mClient = null;
			}
			catch (Exception)
			{
			}
		}
		if (this.thread != null)
		{
			this.thread.Join(1000);
			this.thread = null;
		}
	}

	/// <summary>
	/// Swaps byte order, so 0x01020304 becomes 0x04030201.
	/// </summary>
	private int ReverseBytes(int val)
	{
		return (val & 255) << 24 | (val & 65280) << 8 | (val & 16711680) >> 8 | (int)(val & 4278190080L) >> 24;
	}

	/// <summary>
	/// Closes the database through SqliteManager, then the socket.
	/// </summary>
	private void OnApplicationQuit()
	{
		SqliteManager.Instance.OnClose();
		this.Close(false);
	}

	private void OnDestroy()
	{
		ClientSocket.inst.DelCallback(CommandID.VERIFICATION, new ClientSocket.MessageEventHander(this.OnVerify));
		this.Close(false);
	}

	public static ClientSocket inst;

	/// <summary>
	/// Marker expected at the start of every frame in both directions.
	/// </summary>
	private const int PACKET_MASK = 796831028;

	/// <summary>
	/// Largest accepted body length of an incoming frame; a larger one drops the connection.
	/// </summary>
	private const int MAX_PACKET_SIZE = 10240;

	/// <summary>
	/// Size of the buffer that each Receive call fills.
	/// </summary>
	private const int MAX_READ = 8192;

	private Socket mClient;

	private ClientSocket.Status mStatus;

	private string mHost;

	private int mPort;

	/// <summary>
	/// True while the reader loop should keep running; cleared by Close.
	/// </summary>
	private bool mReceiveFlag;

	/// <summary>
	/// Set by a successful verification reply and reset on every Connect; queued packets are sent
	/// only while it is true.
	/// </summary>
	public bool mVerified;

	/// <summary>
	/// Seconds until Connect may try again; set to 5 on each attempt and counted down in Update.
	/// </summary>
	private float mConnectCooldown;

	/// <summary>
	/// Received bytes not yet parsed into complete frames.
	/// </summary>
	private MemoryStream mReadStream = new MemoryStream();

	private byte[] markBytes = new byte[4];

	private byte[] lenBytes = new byte[4];

	private byte[] cmdBytes = new byte[4];

	private byte[] mReadBuffer = new byte[MAX_READ];

	/// <summary>
	/// Outgoing frames waiting to be sent, oldest first.
	/// </summary>
	private List<ClientSocket.PacketData> mPackets = new List<ClientSocket.PacketData>();

	/// <summary>
	/// Notices and frames posted by the socket thread, drained by Update on the main thread.
	/// </summary>
	private Queue<KeyValuePair<ClientSocket.Protocal, MemoryStream>> mEvents = new Queue<KeyValuePair<ClientSocket.Protocal, MemoryStream>>();

	private Dictionary<int, ClientSocket.MessageEventHander> mCallbacks = new Dictionary<int, ClientSocket.MessageEventHander>();

	private Thread thread;

	public delegate void MessageEventHander(object sender, MessageEventArgs e);

	private enum Status
	{
		NONE,
		CONNECTING,
		CONNECTED,
		DISCONNECT
	}

	/// <summary>
	/// Kinds of events the socket thread posts.
	/// </summary>
	private enum Protocal
	{
		CONNECTED,
		CONNECTERROR,
		DISCONNECTED,
		DATA
	}

	private class PacketData
	{
		public int cmd;

		public MemoryStream data;
	}
}
