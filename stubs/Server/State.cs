// Stand-in for the game server: its saved state (roles by device, friends, mails, the uploaded logs), kept as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using common.Common_Base;

namespace GameServer
{
	/// <summary>One battle log as uploaded (115); re-uploads of the same log id replace it.</summary>
	public class BattleRec { public int GameId, Score, Result, AddStar, Time; }

	public class Role
	{
		public int Id;
		public string Device, Name, Head = "head01";
		public bool Bot, NewGift;
		public int NextEnergyTime, Energy = 30, Rmb;     // a new save starts with 30 energy (game.sql)
		public long Coins;
		public int BotMedal;                             // a seeded player's weekly boss medals
		public List<int> Friends = new List<int>();
		public Dictionary<int, int> Items = new Dictionary<int, int>();              // item id -> count
		public HashSet<ulong> SeenItemLogs = new HashSet<ulong>(), SeenUserLogs = new HashSet<ulong>();
		public Dictionary<ulong, BattleRec> Battles = new Dictionary<ulong, BattleRec>();
		public Dictionary<ulong, int[]> StarAwards = new Dictionary<ulong, int[]>();   // log id -> [world, award]
		public Dictionary<ulong, int> Unlocks = new Dictionary<ulong, int>();          // log id -> world
		public Dictionary<ulong, int[]> BossScores = new Dictionary<ulong, int[]>();   // log id -> [score, time]
		public Dictionary<string, int> RmbBuys = new Dictionary<string, int>();        // bought once for ever
		public int BuyDay;                                                             // day of the two below
		public Dictionary<int, int> MallBuys = new Dictionary<int, int>();             // shop id -> purchases today
		public Dictionary<string, int> DayBuys = new Dictionary<string, int>();        // day's sale keys
		public int SignMonth, SignDays, LastSign, Makeups;                             // sign-in of the month
		public Dictionary<int, int> DayAwards = new Dictionary<int, int>();            // yyyyMMdd -> chests taken
		public int WeekAward;                                                          // week of the last week award
		public Dictionary<int, List<int>> Helpers = new Dictionary<int, List<int>>();  // world -> friends asked
		public List<RoleMailInfo> Mails = new List<RoleMailInfo>();
		public int Refreshes;

		IEnumerable<BattleRec> Wins => Battles.Values.Where(b => b.Result == 1 && b.GameId != State.BossLevel);
		[JsonIgnore] public int Stars => Wins.Sum(b => b.AddStar);
		/// <summary>Levels are opened one after another, so the cleared ones are as many as the levels won.</summary>
		[JsonIgnore] public int LastLevel => Wins.Select(b => b.GameId).Distinct().Count();
		public int Best(int gameId) => Battles.Values.Where(b => b.GameId == gameId && b.Result == 1).Select(b => b.Score).DefaultIfEmpty(-1).Max();
		public int BossScore(Func<DateTime, bool> when) => Bot ? BotMedal : BossScores.Values.Where(s => when(State.Local(s[1]))).Sum(s => s[0]);

		public FriendInfo Info() => new FriendInfo { roleId = Id, roleName = Name, roleResource = Head, starCount = Stars, gameLevel = LastLevel + 1 };

		/// <summary>The day's counts start again each day, as the client's daily reset does.</summary>
		public void Today()
		{
			if (BuyDay == State.Day(DateTime.Today)) return;
			BuyDay = State.Day(DateTime.Today); MallBuys.Clear(); DayBuys.Clear();
		}
	}

	public class State
	{
		public const int BossLevel = 9999, FriendLimit = 50;
		public int NextRole = 10001;
		public long NextMail = 1;
		public Dictionary<string, int> Devices = new Dictionary<string, int>();
		public Dictionary<int, Role> Roles = new Dictionary<int, Role>();

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public static DateTime Local(int unix) => DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime;
		/// <summary>yyyyMMdd, the form DateTimeUtil.DateToInt gives the client's dates in.</summary>
		public static int Day(DateTime d) => d.Year * 10000 + d.Month * 100 + d.Day;
		public static DateTime WeekStart => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

		public static State Load(string path)
		{
			if (File.Exists(path)) return JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json);
			State s = new State();
			// A few players to find, add and rank against: name, head, level reached, weekly medals.
			var seed = new (string, string, int, int)[] { ("小明", "head02", 6, 120), ("阿花", "head03", 4, 80), ("大熊", "head04", 9, 200), ("糖糖", "head05", 3, 40) };
			for (int i = 0; i < seed.Length; i++)
			{
				Role b = new Role { Id = 1001 + i, Bot = true, Name = seed[i].Item1, Head = seed[i].Item2, BotMedal = seed[i].Item4 };
				for (int g = 1; g < seed[i].Item3; g++)
					b.Battles[(ulong)g] = new BattleRec { GameId = g, Result = 1, AddStar = 1 + (g + i) % 3, Score = 1000 * g + 300 * i, Time = Now };
				s.Roles[b.Id] = b;
			}
			return s;
		}

		public void Save(string path)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(this, Json));
			File.Move(path + ".tmp", path, true);
		}

		public Role Get(int id) => Roles.TryGetValue(id, out Role r) ? r : null;

		/// <summary>The role of a device, made on its first sign-in with a welcome mail and a bot's friend request.</summary>
		public Role Login(string device)
		{
			if (Devices.TryGetValue(device, out int id)) return Roles[id];
			Role r = new Role { Id = NextRole++, Device = device };
			r.Name = "玩家" + r.Id;
			Devices[device] = r.Id;
			Roles[r.Id] = r;
			Mail(r, 21, "欢迎", "欢迎加入！每天签到可以领取奖励。", null);
			Mail(r, 11, "好友申请", "想加你为好友。", Get(1001));
			return r;
		}

		/// <summary>Mail types: 1x from a player (11 friend request, 12 energy sent, 13 energy asked), 2x from the system.</summary>
		public void Mail(Role to, int type, string title, string content, Role from)
		{
			to.Mails.Add(new RoleMailInfo { id = NextMail++, type = type, title = title, content = content, senderId = from?.Id ?? 0,
				senderName = from?.Name ?? "系统", senderIcon = from?.Head ?? "", sendTime = Now, expireTime = Now + 30 * 86400 });
		}

		/// <summary>Makes two roles friends; false when either is at the limit.</summary>
		public bool Befriend(Role a, Role b)
		{
			if (a == b || a.Friends.Contains(b.Id)) return a != b;
			if (a.Friends.Count >= FriendLimit || b.Friends.Count >= FriendLimit) return false;
			a.Friends.Add(b.Id); b.Friends.Add(a.Id);
			return true;
		}
	}
}
