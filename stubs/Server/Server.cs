// Stand-in for the game server: speaks ClientSocket's protocol on loopback and answers each command from its State.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using common.Common_Base;
using ProtoBuf;

namespace GameServer
{
	public class Server
	{
		const int Marker = 796831028;
		public int Port { get; private set; }
		public int MinVersion { get; }
		public string StatePath { get; }
		public State State { get; private set; }
		TcpListener listener;
		readonly List<TcpClient> clients = new List<TcpClient>();

		public Server(int port, string statePath, int minVersion) { Port = port; StatePath = statePath; MinVersion = minVersion; }

		/// <summary>Loads (or seeds) the state and listens on 127.0.0.1; port 0 picks a free one, read back from Port.</summary>
		public void Start()
		{
			State = State.Load(StatePath);
			lock (State) State.Save(StatePath);
			listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener?.Stop();
			lock (clients) { foreach (TcpClient c in clients) c.Close(); clients.Clear(); }
		}

		void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient c = listener.AcceptTcpClient();
					lock (clients) clients.Add(c);
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		/// <summary>Frames: 12-byte big-endian header (marker, body length, command id), then the protobuf body; the reply goes under the request's id.</summary>
		void Serve(TcpClient c)
		{
			Role role = null;   // bound by the 100 request of this connection
			try
			{
				c.NoDelay = true;
				NetworkStream s = c.GetStream();
				byte[] head = new byte[12];
				while (Fill(s, head) && BinaryPrimitives.ReadInt32BigEndian(head) == Marker)
				{
					int len = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(4)), cmd = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(8));
					byte[] body = new byte[Math.Max(0, len)];
					if (!Fill(s, body)) break;
					object reply;
					lock (State)
					{
						reply = Handle(cmd, new MemoryStream(body), ref role);
						State.Save(StatePath);
					}
					if (reply == null) continue;
					MemoryStream ms = new MemoryStream();
					ms.Write(new byte[12]);
					Serializer.NonGeneric.Serialize(ms, reply);
					byte[] f = ms.ToArray();
					BinaryPrimitives.WriteInt32BigEndian(f, Marker);
					BinaryPrimitives.WriteInt32BigEndian(f.AsSpan(4), f.Length - 12);
					BinaryPrimitives.WriteInt32BigEndian(f.AsSpan(8), cmd);
					s.Write(f);
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			finally
			{
				c.Close();
				lock (clients) clients.Remove(c);
			}
		}

		static bool Fill(Stream s, byte[] b)
		{
			for (int n = 0, r; n < b.Length; n += r)
				if ((r = s.Read(b, n, b.Length - n)) <= 0) return false;
			return true;
		}

		static T Read<T>(Stream s) => Serializer.Deserialize<T>(s);

		object Handle(int cmd, Stream b, ref Role bound)
		{
			State st = State;
			if (cmd == 99) return new CMD_SYS_99.CMD_SYS_99 { operate = Read<CMD_SYS_99.CMD_SYS_99>(b).operate };
			if (cmd == 100)
			{
				CMD_REQ_100.CMD_REQ_100 q = Read<CMD_REQ_100.CMD_REQ_100>(b);
				bound = st.Login(string.IsNullOrEmpty(q.bindAccount) ? q.macAdd ?? "" : q.bindAccount);
				return new CMD_RES_100.CMD_RES_100 { roleId = bound.Id, minVersion = MinVersion };
			}
			Role me = bound;
			if (me == null)
			{
				Console.WriteLine("server: command " + cmd + " before verification (100), not answered");
				return null;
			}
			me.Today();
			int today = State.Day(DateTime.Today);
			switch (cmd)
			{
			case 103: return Sign(me, Read<CMD_REQ_103.CMD_REQ_103>(b).operate);
			case 104:
			{
				me.Mails.RemoveAll(m => m.expireTime < State.Now);
				CMD_RES_104.CMD_RES_104 r = new CMD_RES_104.CMD_RES_104();
				r.mailList.AddRange(me.Mails);
				return r;
			}
			case 106:
			{
				// operate 1 takes a mail up: a friend request makes friends, an energy request sends energy back. Any operate removes it.
				CMD_REQ_106.CMD_REQ_106 q = Read<CMD_REQ_106.CMD_REQ_106>(b);
				CMD_RES_106.CMD_RES_106 r = new CMD_RES_106.CMD_RES_106 { type = q.type };
				foreach (RoleMailInfo m in me.Mails.Where(m => q.isAll ? q.type == 0 || m.type / 10 == q.type : m.id == q.mailId).ToList())
				{
					me.Mails.Remove(m);
					Role from = st.Get(m.senderId);
					if (q.operate == 1 && from != null && m.type == 11) st.Befriend(me, from);
					if (q.operate == 1 && from != null && m.type == 13) st.Mail(from, 12, "赠送体力", "送你1点体力。", me);
					r.mailReulst.Add(new RoleMailInfo { id = m.id, type = m.type });
				}
				return r;
			}
			case 107:
			{
				// A seeded player accepts at once; another player gets a friend request mail.
				int id = Read<CMD_REQ_107.CMD_REQ_107>(b).roleId;
				Role f = st.Get(id);
				if (f != null && f != me && !me.Friends.Contains(id))
				{
					if (f.Bot) st.Befriend(me, f);
					else if (!f.Mails.Any(m => m.type == 11 && m.senderId == me.Id)) st.Mail(f, 11, "好友申请", "想加你为好友。", me);
				}
				return new CMD_RES_107.CMD_RES_107 { roleId = id };
			}
			case 108:
				foreach (int id in Read<CMD_REQ_108.CMD_REQ_108>(b).roleIds)
				{
					me.Friends.Remove(id);
					st.Get(id)?.Friends.Remove(me.Id);
				}
				return new CMD_RES_108.CMD_RES_108 { result = 1 };
			case 109:
			{
				CMD_RES_109.CMD_RES_109 r = new CMD_RES_109.CMD_RES_109 { result = 1 };
				r.friendList.AddRange(me.Friends.Select(st.Get).Where(f => f != null).Select(f => f.Info()));
				return r;
			}
			case 110:
			{
				// Up to four players who are not friends yet; each refresh moves on through them.
				List<Role> others = st.Roles.Values.Where(o => o != me && !me.Friends.Contains(o.Id)).OrderBy(o => o.Id).ToList();
				CMD_RES_110.CMD_RES_110 r = new CMD_RES_110.CMD_RES_110 { result = 1 };
				int n = others.Count, k = Math.Min(4, n), start = n == 0 ? 0 : me.Refreshes++ * k % n;
				for (int i = 0; i < k; i++) r.friendList.Add(others[(start + i) % n].Info());
				return r;
			}
			case 114:
			{
				Role f = st.Get(Read<CMD_REQ_114.CMD_REQ_114>(b).roleId);
				return new CMD_RES_114.CMD_RES_114 { result = f == null ? 0 : 1, friendInfo = f?.Info() };
			}
			case 115: Upload(me, Read<CMD_REQ_115.CMD_REQ_115>(b), today); return new CMD_RES_115.CMD_RES_115 { result = 1 };
			case 116:
			{
				// Asking a friend for energy: a seeded player sends it at once by mail, another player gets a request mail.
				int id = Read<CMD_REQ_116.CMD_REQ_116>(b).roleId;
				Role f = st.Get(id);
				bool ok = f != null && me.Friends.Contains(id);
				if (ok && f.Bot) st.Mail(me, 12, "赠送体力", "送你1点体力。", f);
				else if (ok) st.Mail(f, 13, "索要体力", "向你索要体力。", me);
				return new CMD_RES_116.CMD_RES_116 { result = ok ? 1 : 0, roleId = id };
			}
			case 117:
			{
				int g = Read<CMD_REQ_117.CMD_REQ_117>(b).gameLevel;
				CMD_RES_117.CMD_RES_117 r = new CMD_RES_117.CMD_RES_117 { result = 1, gameId = g };
				foreach (Role f in me.Friends.Select(st.Get).Where(f => f != null && f.Best(g) >= 0))
					r.friendList.Add(new GameLevelFriendInfo { roleId = f.Id, score = f.Best(g) });
				return r;
			}
			case 119: return Copy(me, today);
			case 120:
			{
				// Friends asked for help count as helpers of that world (121).
				CMD_REQ_120.CMD_REQ_120 q = Read<CMD_REQ_120.CMD_REQ_120>(b);
				if (!me.Helpers.TryGetValue(q.sceneId, out List<int> h)) me.Helpers[q.sceneId] = h = new List<int>();
				h.AddRange(q.friendId.Where(id => me.Friends.Contains(id) && !h.Contains(id)).Distinct());
				return new CMD_RES_120.CMD_RES_120 { result = 1 };
			}
			case 121:
			{
				CMD_RES_121.CMD_RES_121 r = new CMD_RES_121.CMD_RES_121 { valid = true };
				if (me.Helpers.TryGetValue(Read<CMD_REQ_121.CMD_REQ_121>(b).sceneId, out List<int> h))
					r.friends.AddRange(h.Select(st.Get).Where(f => f != null).Select(f => new RoleBaseInfo { nickname = f.Name, head = f.Head }));
				return r;
			}
			case 125:
			{
				// Day chests are taken in order: index (1-based) must be the next one of that date.
				CMD_REQ_125.CMD_REQ_125 q = Read<CMD_REQ_125.CMD_REQ_125>(b);
				bool ok = q.index == me.DayAwards.GetValueOrDefault(q.date) + 1;
				if (ok) me.DayAwards[q.date] = q.index;
				return new CMD_RES_125.CMD_RES_125 { result = ok ? 1 : 0, index = q.index };
			}
			case 126:
			{
				CMD_RES_126.CMD_RES_126 r = new CMD_RES_126.CMD_RES_126 { canGet = CanGetWeek(me), expireTime = (int)new DateTimeOffset(State.WeekStart.AddDays(7)).ToUnixTimeSeconds() };
				r.rankList.AddRange(Week(me).Select(x => new WeekBossRank { roleId = x.Id, score = x.BossScore(d => d >= State.WeekStart) }));
				return r;
			}
			case 127:
			{
				bool ok = CanGetWeek(me);
				if (ok) me.WeekAward = State.Day(State.WeekStart);
				return new CMD_RES_127.CMD_RES_127 { result = ok ? 1 : 0 };
			}
			}
			Console.WriteLine("server: unknown command " + cmd);
			return null;
		}

		IEnumerable<Role> Week(Role me) => new[] { me }.Concat(me.Friends.Select(State.Get).Where(f => f != null));

		/// <summary>The weekly award: once a week, with four in the ranking (the client's own rule) and medals of one's own.</summary>
		bool CanGetWeek(Role me) => me.WeekAward != State.Day(State.WeekStart) && Week(me).Count() >= 4 && me.BossScore(d => d >= State.WeekStart) > 0;

		/// <summary>
		/// Sign-in of the month. operate 0 queries, 1 signs today, 2 makes up a missed day (only once today is signed);
		/// a refused sign or make-up is answered as a query. status 2 (END) once today is signed, else 1; index is the
		/// 1-based slot: the last signed day after today's sign-in, today's slot before it.
		/// </summary>
		static CMD_RES_103.CMD_RES_103 Sign(Role me, int op)
		{
			DateTime t = DateTime.Today;
			int month = t.Year * 100 + t.Month, today = State.Day(t);
			if (me.SignMonth != month) { me.SignMonth = month; me.SignDays = 0; me.Makeups = 0; }
			bool signed = me.LastSign == today;
			int missed() => Math.Max(0, Math.Min(30 - me.SignDays, t.Day - (signed ? 0 : 1) - me.SignDays));
			if (op == 1 && !signed) { me.LastSign = today; signed = true; me.SignDays = Math.Min(30, me.SignDays + 1); }
			else if (op == 2 && signed && missed() > 0) { me.SignDays++; me.Makeups++; }
			else op = 0;
			return new CMD_RES_103.CMD_RES_103 { operate = op, status = signed ? 2 : 1, index = Math.Min(30, signed ? me.SignDays : me.SignDays + 1),
				remainMakeupCount = missed(), makeupCount = me.Makeups, remainDays = DateTime.DaysInMonth(t.Year, t.Month) - t.Day + 1 };
		}

		/// <summary>Takes in the client's unsent logs (115). Logs carry changes, so each is counted once by its id.</summary>
		static void Upload(Role me, CMD_REQ_115.CMD_REQ_115 q, int today)
		{
			foreach (UploadBattleInfo x in q.battleList)
				me.Battles[x.id] = new BattleRec { GameId = x.gameId, Score = x.score, Result = x.result, AddStar = x.addStar, Time = x.createTime };
			foreach (UploadItemInfo x in q.itemList.Where(x => me.SeenItemLogs.Add(x.autoId)))
			{
				int n = me.Items.GetValueOrDefault(x.baseId) + (x.type == 2 ? -x.count : x.count);   // ItemLog.type_use = 2
				if (n > 0) me.Items[x.baseId] = n; else me.Items.Remove(x.baseId);
				if (x.source == 6 && State.Day(State.Local(x.time)) == today) me.MallBuys[x.sourceId] = me.MallBuys.GetValueOrDefault(x.sourceId) + x.shopCount;
			}
			foreach (UploadUserInfo x in q.userInfoList.Where(x => me.SeenUserLogs.Add(x.id)))
			{
				// type 1 energy, 2 diamonds, 3 coins; useType 2 is a spend. Named purchases: pay (10) and energy refill (14)
				// are kept for ever (rmb_pay); the refill's and the half-price item's sale (14, 21) for the day (first_sale).
				int d = x.useType == 2 ? -x.count : x.count;
				if (x.type == 1) me.Energy = Math.Max(0, me.Energy + d);
				else if (x.type == 2) me.Rmb = Math.Max(0, me.Rmb + d);
				else if (x.type == 3) me.Coins = Math.Max(0, me.Coins + d);
				if (string.IsNullOrEmpty(x.sourceId)) continue;
				if (x.type == 2 && (x.source == 10 || x.source == 14)) me.RmbBuys[x.sourceId] = me.RmbBuys.GetValueOrDefault(x.sourceId) + 1;
				if ((x.type == 2 && x.source == 14 || x.type == 3 && x.source == 21) && State.Day(State.Local(x.time)) == today) me.DayBuys[x.sourceId] = 1;
			}
			foreach (UploadStarInfo x in q.starInfoList) me.StarAwards[x.id] = new[] { x.sceneId, x.giftLevel };
			foreach (UploadUnlockInfo x in q.unlockInfoList) me.Unlocks[x.id] = x.sceneId;
			foreach (UploadBossScoreInfo x in q.bossScoreInfoList) me.BossScores[x.autoId] = new[] { x.score, x.time };
			if (q.roleInfo == null) return;
			if (!string.IsNullOrEmpty(q.roleInfo.nickname)) me.Name = q.roleInfo.nickname;
			if (!string.IsNullOrEmpty(q.roleInfo.head)) me.Head = q.roleInfo.head;
			me.NewGift = q.roleInfo.newGift;
			me.NextEnergyTime = q.roleInfo.nextAddEnergyTime;
		}

		/// <summary>The server's copy of the player (119), which the client writes over its save.</summary>
		static CMD_RES_119.CMD_RES_119 Copy(Role me, int today)
		{
			string stars = "{" + string.Join(",", me.StarAwards.Values.GroupBy(v => v[0]).OrderBy(g => g.Key)
				.Select(g => "\"" + g.Key + "\":[" + string.Join(",", g.Select(v => v[1]).Distinct()) + "]")) + "}";
			CMD_RES_119.CMD_RES_119 r = new CMD_RES_119.CMD_RES_119
			{
				roleInfo = new LoginInfo
				{
					coins = me.Coins, rmb = me.Rmb, energy = me.Energy, starCount = me.Stars, nextAddEnergyTime = me.NextEnergyTime,
					lastGameLevel = me.LastLevel, currentSceneId = me.Unlocks.Values.Append(1).Max(), newGift = me.NewGift, starInfo = stars,
					todayBossCount = me.Battles.Values.Count(x => x.GameId == State.BossLevel && State.Day(State.Local(x.Time)) == today),
					todayBossRewardIndex = me.DayAwards.GetValueOrDefault(today), todayBossScore = me.BossScore(d => State.Day(d) == today),
				}
			};
			r.props.AddRange(me.Items.Select(i => new PropInfo { baseId = i.Key, count = i.Value }));
			r.gameInfo.AddRange(me.Battles.Values.GroupBy(x => x.GameId).OrderBy(g => g.Key).Select(g => new GameLevelInfo
				{ id = g.Key, stars = g.Where(x => x.Result == 1).Sum(x => x.AddStar), highScore = Math.Max(0, me.Best(g.Key)) }));
			r.rmbBuyInfo.AddRange(me.RmbBuys.Select(x => new RmbBuyInfo { baseId = x.Key, count = x.Value }));
			r.mallBuyInfos.AddRange(me.MallBuys.Select(x => new DayMallBuyInfo { baseId = x.Key, count = x.Value }));
			r.userBuyInfos.AddRange(me.DayBuys.Select(x => new DayUserBuyInfo { baseId = x.Key, count = x.Value }));
			return r;
		}
	}
}
