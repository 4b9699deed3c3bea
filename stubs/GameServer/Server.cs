// Stand-in for the game's PHP server: answers the *.php endpoints that src calls, in the shape each
// caller parses, from an in-memory state made by the requests themselves.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace GameServer;

public static partial class Server
{
	static HttpListener listener;
	static readonly object Gate = new object();
	static readonly Dictionary<string, Func<Req, string>> Endpoints = new Dictionary<string, Func<Req, string>>();

	// --no-purchase: sales stopped, check_purchase.php answers disabled; --maintenance: every endpoint answers -3
	public static bool NoPurchase, Maintenance;
	// --app-version V: the app version it hands out; a request naming another version answers -5 (update)
	public static string AppVersion;
	// users by unique_id
	public static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
	// unit master, Units[no - 1] is unit no
	public static readonly List<Unit> Units = new List<Unit>();

	static readonly byte[] Iv = Encoding.UTF8.GetBytes("GAME_SERVER_IV16");
	static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

	static partial void RegisterHome();
	static partial void RegisterShop();
	static partial void RegisterCollection();
	static partial void RegisterFriends();
	static partial void RegisterRound();

	public static void Start(int port, string[] options = null)
	{
		Stop();
		lock (Gate) {
			Endpoints.Clear();
			Users.Clear();
			Units.Clear();
			NoPurchase = options != null && options.Contains("--no-purchase");
			Maintenance = options != null && options.Contains("--maintenance");
			AppVersion = options?.SkipWhile(o => o != "--app-version").Skip(1).FirstOrDefault() ?? "1_0_0";
			day = DateTime.Today;
			week = WeekStart();
			MakeUnits();
			RegisterHome();
			RegisterShop();
			RegisterCollection();
			RegisterFriends();
			RegisterRound();
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://+:" + port + "/");
		listener.Start();
		var l = listener;
		new Thread(() => Loop(l)) { IsBackground = true }.Start();
	}

	public static void Stop()
	{
		listener?.Close();
		listener = null;
	}

	static void Loop(HttpListener l)
	{
		while (l.IsListening) {
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); } catch (Exception) { return; }
			try {
				Answer(ctx);
			} catch (Exception e) {
				Console.Error.WriteLine(e);
			}
		}
	}

	static void Answer(HttpListenerContext ctx)
	{
		string name = ctx.Request.Url.AbsolutePath.Split('/').Last();
		string body;
		lock (Gate) {
			if (!Endpoints.TryGetValue(name, out var handler)) {
				Console.WriteLine("server: no endpoint " + name);
				ctx.Response.StatusCode = 404;
				ctx.Response.Close();
				return;
			}
			try {
				Roll();
				var req = new Req(ctx.Request);
				body = Maintenance && name != "get_maintenance_status.php" ? "-3" : req["version"] != null && req["version"] != AppVersion ? "-5" : handler(req);
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				body = "-1";
			}
		}
		var bytes = Encoding.UTF8.GetBytes(body);
		ctx.Response.StatusCode = 200;
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	// a handler for a logged-in user: an unknown sid answers -2 (session expired)
	static Func<Req, string> Session(Func<Req, User, string> f)
	{
		return r => r.User == null ? "-2" : f(r, r.User);
	}

	// reply lines joined by "\n"
	public static string Lines(params object[] lines)
	{
		return string.Join("\n", lines);
	}

	public static string Json(object o)
	{
		return JsonSerializer.Serialize(o, JsonOptions);
	}

	// JSON encrypted with the user's key, one reply line
	public static string Enc(User u, object o)
	{
		return Encrypt(o as string ?? Json(o), u.UserKey);
	}

	public static string Encrypt(string text, string key)
	{
		using var aes = NewAes(key);
		var buf = Encoding.UTF8.GetBytes(text);
		return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(buf, 0, buf.Length));
	}

	public static string Decrypt(string text, string key)
	{
		using var aes = NewAes(key);
		var buf = Convert.FromBase64String(text);
		return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(buf, 0, buf.Length));
	}

	static Aes NewAes(string key)
	{
		var aes = Aes.Create();
		aes.KeySize = 256;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Iv;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}

	public static User FindBy(Func<User, bool> f)
	{
		return Users.Values.FirstOrDefault(f);
	}

	public static string NewKey(int length)
	{
		const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		return new string(Enumerable.Range(0, length).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
	}

	public const int ManiacScore = 10000;	// normal-mode best score that unlocks maniac mode
	public const int WeeklyGoal = 10000;	// last week's high score a weekly mission asks
	public const int GachaPrice = 100;
	public const int LevelOverGold = 50;	// coins for each level past a unit's max
	public const int NameMax = 10;
	static readonly string[] BannedWords = { "死ね", "殺す", "バカ", "fuck" };
	public static readonly Dictionary<string, string> GiftReasons = new Dictionary<string, string> {
		{ "1", "ハートのプレゼント" }, { "2", "ミッション達成報酬" }, { "3", "シリアルコード特典" }, { "4", "シェア特典" },
	};
	public static readonly Mission[] Missions = {
		new Mission { Type = 0, No = 1, CheckNum = 5000, RewardType = 1, RewardNo = 2, RewardNum = 100, Value = u => u.Today("score") },
		new Mission { Type = 0, No = 2, CheckNum = 300, RewardType = 1, RewardNo = 1, RewardNum = 1, Value = u => u.Today("coin") },
		new Mission { Type = 0, No = 3, CheckNum = 3, RewardType = 1, RewardNo = 3, RewardNum = 1, Value = u => u.Today("plays") },
		new Mission { Type = 1, No = 1, CheckNum = 10, RewardType = 1, RewardNo = 3, RewardNum = 5, Value = u => u.Total("plays") },
		new Mission { Type = 1, No = 2, CheckNum = 5, RewardType = 2, RewardNo = 4, RewardNum = 1, Value = u => u.Units.Count },
		new Mission { Type = 1, No = 3, CheckNum = 3, RewardType = 1, RewardNo = 2, RewardNum = 300, Value = u => u.Total("login_days") },
		new Mission { Type = 1, No = 4, CheckNum = 3, RewardType = 1, RewardNo = 3, RewardNum = 3, Value = u => u.Total("gacha") },
	};
	static int lastUserId, lastGiftId;
	static DateTime day, week;

	static void MakeUnits()
	{
		string[] names = { "にんじんくま", "トマトくま", "なすくま", "かぼちゃくま", "キャベツくま", "たまねぎくま", "ピーマンくま", "だいこんくま", "とうもろこしくま", "ブロッコリーくま", "さつまいもくま", "えだまめくま" };
		int[] rarity = { 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3 };
		for (int i = 0; i < names.Length; i++) {
			int r = rarity[i];
			// max level 99, as GiftManager writes it; score and coin rise by whole steps a level, as KumaListManager divides first
			Units.Add(new Unit { No = i + 1, Name = names[i], Rarity = r, MaxLevel = 99, MinScore = 100 * r, MaxScore = 296 * r,
				MinCoin = 10 * r, MaxCoin = 108 * r, Explanation = "畑でそだった" + names[i] + "。", SkillExplanation = names[i] + "をそろえるとスキルゲージがたまる" });
		}
	}

	// the unit master as GlobalParam.GetKumaList reads it
	public static object UnitMaster()
	{
		return Units.Select(u => new Dictionary<string, object> {
			{ "no", u.No }, { "name", u.Name }, { "rarity", u.Rarity }, { "min_level", u.MinLevel }, { "max_level", u.MaxLevel },
			{ "min_score", u.MinScore }, { "max_score", u.MaxScore }, { "min_coin", u.MinCoin }, { "max_coin", u.MaxCoin },
			{ "explanation", u.Explanation }, { "skill_explanation", u.SkillExplanation },
		}).ToList();
	}

	public static object OwnedUnits(User u)
	{
		return u.Units.OrderBy(p => p.Key).Select(p => new { unit_no = p.Key, level = p.Value }).ToList();
	}

	// 0 accepted, 2 too long, 3 a refused word
	public static int CheckName(string name, int max = NameMax)
	{
		return name.Length > max ? 2 : BannedWords.Any(w => name.Contains(w, StringComparison.OrdinalIgnoreCase)) ? 3 : 0;
	}

	public static void GiveGift(User u, int type, int no, int num, string reason, string from = null)
	{
		u.Gifts.Add(new Gift { Id = ++lastGiftId, Type = type, No = no, Num = num, Reason = reason, From = from });
	}

	// rewards the missions newly met and queues their announcements
	public static void CheckMissions(User u)
	{
		foreach (var m in Missions) {
			if (!u.MissionsDone.Contains(m.Type + "-" + m.No) && m.Value(u) >= m.CheckNum) {
				Achieve(u, m.Type, m.No, m.CheckNum, m.RewardType, m.RewardNo, m.RewardNum);
			}
		}
	}

	static void Achieve(User u, int type, int no, int achievement, int rewardType, int rewardNo, int rewardNum, int rank = 0, int last = 0, int onlyOne = 0)
	{
		u.MissionsDone.Add(type + "-" + no);
		GiveGift(u, rewardType, rewardNo, rewardNum, "2");
		u.Achieved.Add(new Dictionary<string, object> {
			{ "mission_type", type }, { "mission_no", no }, { "mission_achievement", achievement }, { "reward_type", rewardType },
			{ "reward_no", rewardNo }, { "reward_num", rewardNum }, { "rank", rank }, { "last", last }, { "only_one", onlyOne },
		});
	}

	// takes the next queued announcement of these mission types, or null
	public static Dictionary<string, object> NextAchieved(User u, params int[] types)
	{
		var a = u.Achieved.FirstOrDefault(d => types.Contains((int)d["mission_type"]));
		u.Achieved.Remove(a);
		return a;
	}

	public static DateTime WeekStart()
	{
		return DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
	}

	// rank in the weekly ranking of these users
	public static int Rank(IEnumerable<User> users, User u, int mode)
	{
		return 1 + users.Count(o => o.WeeklyScore[mode] > u.WeeklyScore[mode]);
	}

	// a new day clears the daily counts; a new week rewards last week's rankings and clears them
	static void Roll()
	{
		if (DateTime.Today != day) {
			day = DateTime.Today;
			foreach (var u in Users.Values) {
				u.DayCounts.Clear();
				u.HeartSentToday.Clear();
				u.MissionsDone.RemoveWhere(k => k.StartsWith("0-"));
			}
		}
		if (WeekStart() == week) return;
		week = WeekStart();
		for (int mode = 0; mode < 2; mode++) {
			var ranked = Users.Values.Where(u => u.WeeklyScore[mode] > 0).ToList();
			foreach (var u in ranked) {
				int rank = Rank(ranked, u, mode);
				Achieve(u, 2, mode * 2 + 1, rank == 1 ? 1 : 10, 1, 3, rank == 1 ? 5 : rank <= 10 ? 3 : 1, rank, rank > 10 ? 1 : 0, rank == 1 ? 1 : 0);
				if (u.WeeklyScore[mode] >= WeeklyGoal) Achieve(u, 2, mode * 2 + 2, WeeklyGoal, 1, 3, 1);
			}
		}
		foreach (var u in Users.Values) u.WeeklyScore = new int[2];
	}
}

// one request: decoded query and form fields, and the session's user
public class Req
{
	public readonly Dictionary<string, string> Query;
	public readonly Dictionary<string, string> Form = new Dictionary<string, string>();
	public readonly User User;

	public Req(HttpListenerRequest r)
	{
		Query = Fields(r.Url.Query.TrimStart('?'));
		string body = r.HasEntityBody ? new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd() : "";
		string type = r.ContentType ?? "";
		if (type.StartsWith("multipart/form-data")) {
			string boundary = "--" + type.Split("boundary=")[1].Trim('"');
			foreach (var part in body.Split(boundary)) {
				int head = part.IndexOf("\r\n\r\n");
				int at = part.IndexOf("name=\"");
				if (head < 0 || at < 0 || at > head) continue;
				string name = part.Substring(at + 6, part.IndexOf('"', at + 6) - at - 6);
				string value = part.Substring(head + 4);
				Form[name] = value.EndsWith("\r\n") ? value[..^2] : value;
			}
		} else if (body != "") {
			Form = Fields(body);
		}
		string sid = this["sid"];
		User = string.IsNullOrEmpty(sid) ? null : Server.FindBy(u => u.Sid == sid);
	}

	static Dictionary<string, string> Fields(string s)
	{
		var c = HttpUtility.ParseQueryString(s, Encoding.UTF8);
		return c.AllKeys.Where(k => k != null).ToDictionary(k => k, k => c[k]);
	}

	// a query or form field, or null
	public string this[string key] => Query.TryGetValue(key, out var v) || Form.TryGetValue(key, out v) ? v : null;

	public int Int(string key, int fallback = 0)
	{
		return int.TryParse(this[key], out int v) ? v : fallback;
	}

	// the form field "param": plain JSON, or JSON encrypted with the key (the user's by default); values as strings
	public Dictionary<string, string> Param(string key = null)
	{
		string s = Form.TryGetValue("param", out var p) ? p : this["param"];
		if (!s.TrimStart().StartsWith("{")) s = Server.Decrypt(s, key ?? User.UserKey);
		var d = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(s.TrimEnd('\0'));
		return d.ToDictionary(e => e.Key, e => e.Value.ValueKind == JsonValueKind.String ? e.Value.GetString() : e.Value.GetRawText());
	}
}

// a stored user; other areas add their fields in their own files
public partial class User
{
	public const int MaxStamina = 5;
	public const int StaminaMinutes = 15;	// minutes for one heart

	public string UniqueId, Hash, Sid, UserKey, Name, Comment = "", InviteId;
	public int Id;
	public int Stamina = MaxStamina;
	public DateTime StaminaAt = DateTime.UtcNow;
	public int Gold, Coin, CoinIncentive;	// coins, kuma cans bought and given
	public Dictionary<int, int> Units = new Dictionary<int, int>();	// unit no -> level
	public int Leader = 1;
	public List<Gift> Gifts = new List<Gift>();
	public int[] WeeklyScore = new int[2], BestScore = new int[2];	// per mode: 0 normal, 1 maniac
	public HashSet<int> Friends = new HashSet<int>();	// user ids
	public HashSet<int> FriendRequests = new HashSet<int>();	// ids of users asking this one
	public HashSet<int> HeartSentToday = new HashSet<int>();	// friend ids
	public bool TutorialEnd, ManiacAlerted, NoticeSeen;
	public DateTime LastLogin;
	public Dictionary<int, string> PopupSeen = new Dictionary<int, string>();	// popup id -> the day or sid it was closed for
	public Dictionary<string, int> Counts = new Dictionary<string, int>(), DayCounts = new Dictionary<string, int>();
	public HashSet<string> MissionsDone = new HashSet<string>();	// "type-no"
	public List<Dictionary<string, object>> Achieved = new List<Dictionary<string, object>>();	// announcements not yet shown

	// hearts now, after recovery over time
	public int Hearts()
	{
		var now = DateTime.UtcNow;
		if (Stamina >= MaxStamina) {
			StaminaAt = now;
		} else {
			int gained = (int)((now - StaminaAt).TotalSeconds / (StaminaMinutes * 60));
			Stamina = Math.Min(MaxStamina, Stamina + gained);
			StaminaAt = Stamina >= MaxStamina ? now : StaminaAt.AddSeconds(gained * StaminaMinutes * 60);
		}
		return Stamina;
	}

	public void AddHearts(int n)
	{
		Hearts();
		Stamina += n;
	}

	// seconds until the hearts are full again
	public int SecondsToFull()
	{
		if (Hearts() >= MaxStamina) return 0;
		return (MaxStamina - Stamina) * StaminaMinutes * 60 - (int)(DateTime.UtcNow - StaminaAt).TotalSeconds;
	}

	// counters the missions read: "plays", "login_days", "gacha", "score", "coin"
	public void Add(string key, int n = 1)
	{
		Counts[key] = Total(key) + n;
		DayCounts[key] = Today(key) + n;
	}

	public int Total(string key) => Counts.GetValueOrDefault(key);
	public int Today(string key) => DayCounts.GetValueOrDefault(key);
}

public class Gift
{
	public int Id, Type, No, Num;	// type 1 item (no 1 heart, 2 coin, 3 kuma can), 2 unit (num levels)
	public string Reason, From;	// key of Server.GiftReasons, sender's name or null
}

// a unit of the master list
public partial class Unit
{
	public int No, Rarity, MinLevel = 1, MaxLevel, MinScore, MaxScore, MinCoin, MaxCoin;
	public string Name, Explanation, SkillExplanation;
}

// a mission: type 0 daily (result screen), 1 total (home page); weekly ones (type 2) come from Roll
public class Mission
{
	public int Type, No, CheckNum, RewardType, RewardNo, RewardNum;	// reward type 1 item, 2 unit
	public Func<User, int> Value;
}
