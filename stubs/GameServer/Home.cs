// Stand-in for the game's PHP server: account, login and home-page endpoints.
namespace GameServer;

public static partial class Server
{
	// kuma-can products sold for money (TopManager stores them as coinN...)
	public static readonly (string Name, int Num, string ProductId, int Price)[] CoinProducts = {
		("くま缶5個", 5, "kumakan_5", 120), ("くま缶12個", 12, "kumakan_12", 240), ("くま缶25個", 25, "kumakan_25", 480),
		("くま缶55個", 55, "kumakan_55", 960), ("くま缶120個", 120, "kumakan_120", 1800),
	};
	static readonly (int Id, string File, int Force)[] Popups = { (1, "popup1.html", 0) };

	static partial void RegisterHome()
	{
		Endpoints["get_user_account_zoo.php"] = r => Lines(Users.ContainsKey(r["unique_id"] ?? "") ? 0 : 1, Json(Config()));
		Endpoints["regist_user_zoo.php"] = Register;
		Endpoints["request_user_login.php"] = Login;
		Endpoints["get_maintenance_status.php"] = r => Maintenance ? Lines(-3, "ただいまメンテナンス中です", "しばらくお待ちください") : "0";
		Endpoints["get_user_data_status_zoo.php"] = Session((r, u) => Lines(0, Enc(u, new {
			stamina = u.Hearts(), result_stamina_time = u.SecondsToFull(), max_stamina = User.MaxStamina,
			data_config_stamina_time = User.StaminaMinutes, gold = u.Gold, coin = u.Coin, coin_incentive = u.CoinIncentive })));
		Endpoints["get_user_data_zoo.php"] = Session(UserData);
		Endpoints["set_tutorial_end.php"] = Session((r, u) => { u.TutorialEnd = true; return "0"; });
		Endpoints["get_kuma_list.php"] = Session((r, u) => Lines(0, Enc(u, OwnedUnits(u)),
			RosterFull(u) ? 1 : 0, Enc(u, UnitMaster()), u.Leader, GachaPrice));
		Endpoints["gift_page.php"] = Session((r, u) => Lines(0, Enc(u, u.Gifts.Select(g => new {
			id = g.Id, description = g.Reason, item_type = g.Type, item_no = g.No, item_num = g.Num, target_nickname = g.From }).ToList()),
			u.Gifts.Count, Enc(u, GiftReasons), Enc(u, UnitMaster()), Enc(u, OwnedUnits(u)), LevelOverGold));
		// status 1: the users asking me, 4: the users I asked, else my friends
		Endpoints["friend_list.php"] = Session((r, u) => {
			var ids = r["status"] == "1" ? u.FriendRequests : r["status"] == "4" ? Users.Values.Where(o => o.FriendRequests.Contains(u.Id)).Select(o => o.Id) : u.Friends;
			var list = ids.Select(ById).Where(f => f != null).ToList();
			return Lines(0, Enc(u, list.Select(f => new { user_id = f.Id, nickname = f.Name, mycomment = f.Comment, score = f.BestScore[0], leader = f.Leader }).ToList()), list.Count);
		});
		Endpoints["get_weekly_ranking.php"] = Session(Ranking);
		Endpoints["heart_send.php"] = Session(HeartSend);
		Endpoints["popupinfo_check.php"] = Session(PopupInfo);
		Endpoints["oshirase_check.php"] = Session((r, u) => { u.NoticeSeen = true; return "0"; });
		Endpoints["mission_check_mypage.php"] = Session((r, u) => {
			CheckMissions(u);
			var a = NextAchieved(u, 1, 2);
			return a == null ? "1" : Lines(0, Enc(u, a));
		});
		Endpoints["game_play.php"] = Session((r, u) => {
			if (u.Hearts() <= 0) return "1";
			u.AddHearts(-1);
			u.Add("plays");
			return "0";
		});
	}

	public static User ById(int id)
	{
		return FindBy(u => u.Id == id);
	}

	static Dictionary<string, object> Config()
	{
		var c = new Dictionary<string, object> {
			{ "app_version", AppVersion }, { "app_url", "http://game-server.example/app/" }, { "ad_debug", 0 }, { "gcm_project_id", "000000000000" },
			{ "purchase_public_key", "PURCHASE_PUBLIC_KEY" }, { "purchase_disable", NoPurchase ? 1 : 0 },
		};
		for (int i = 0; i < CoinProducts.Length; i++) {
			var p = CoinProducts[i];
			c["coin" + (i + 1) + "name"] = p.Name;
			c["coin" + (i + 1) + "num"] = p.Num;
			c["coin" + (i + 1) + "product_id"] = p.ProductId;
			c["coin" + (i + 1) + "price"] = p.Price;
		}
		return c;
	}

	// the name arrives as plain JSON {"comment": name}; a name refused answers 0 and its one-digit code
	static string Register(Req r)
	{
		string uid = r["unique_id"];
		if (Users.TryGetValue(uid, out var old)) return Lines(1, old.Hash);
		string name = r.Param()["comment"];
		int check = CheckName(name);
		if (check != 0) return Lines(0, check);
		string invite;
		do invite = Random.Shared.Next(10000000, 100000000).ToString(); while (FindBy(u => u.InviteId == invite) != null);
		var user = new User { UniqueId = uid, Id = ++lastUserId, Hash = NewKey(40), UserKey = NewKey(32), Name = name, InviteId = invite };
		foreach (int no in new[] { 1, 2, 3 }) user.Units[no] = 1;
		Users[uid] = user;
		return Lines(0, user.Hash);
	}

	// a new sid each login; the user's key goes out in line 3
	static string Login(Req r)
	{
		var u = Users.GetValueOrDefault(r["unique_id"] ?? "");
		if (u == null || u.Hash != r["hash"]) return "1";
		u.Sid = NewKey(32);
		if (u.LastLogin.Date != DateTime.Today) u.Add("login_days");
		u.LastLogin = DateTime.Now;
		Console.WriteLine("server: login " + u.Name + " user_id " + u.Id + " sid " + u.Sid);
		return Lines(0, u.Sid, 3600, u.UserKey);
	}

	// line 2 with chk_maniac: normal-mode score still needed for maniac mode; line 3: an unread notice
	static string UserData(Req r, User u)
	{
		int need = Math.Max(0, ManiacScore - u.BestScore[0]);
		var data = new {
			user_id = u.Id, nickname = u.Name, mycomment = u.Comment, invite_id = u.InviteId, tutorial = u.TutorialEnd ? 1 : 0,
			alert_unlock_maniac = u.ManiacAlerted ? 1 : 0, leader_unit_no = u.Leader, stamina = u.Hearts(), max_stamina = User.MaxStamina,
			gold = u.Gold, coin = u.Coin, coin_incentive = u.CoinIncentive,
		};
		if (r["chk_maniac"] != "1") return Lines(0, Enc(u, data));
		if (need == 0) u.ManiacAlerted = true;
		return Lines(0, Enc(u, data), need, u.NoticeSeen ? 0 : 1);
	}

	static int SecondsToTomorrow()
	{
		return (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
	}

	static List<Dictionary<string, object>> Rows(User me, IEnumerable<User> list, int mode, IEnumerable<User> rankedIn)
	{
		return list.Select(u => new Dictionary<string, object> {
			{ "user_id", u.Id }, { "nickname", u.Name }, { "mycomment", u.Comment }, { "leader", u.Leader }, { "score", u.WeeklyScore[mode] },
			{ "rank", Rank(rankedIn, u, mode) }, { "mine", u == me ? 1 : 0 }, { "heart_send_today", me.HeartSentToday.Contains(u.Id) ? 1 : 0 },
			{ "heart_send_limit", SecondsToTomorrow() },
		}).ToList();
	}

	// this week's friend, around and top rankings for both modes, from the users' weekly scores
	static string Ranking(Req r, User me)
	{
		var res = new Dictionary<string, object> { { "remain_time", (int)(WeekStart().AddDays(7) - DateTime.Now).TotalSeconds } };
		for (int mode = 0; mode < 2; mode++) {
			string suffix = mode == 1 ? "_maniac" : "";
			var friends = me.Friends.Select(ById).Where(f => f != null).Append(me).OrderByDescending(u => u.WeeklyScore[mode]).ThenBy(u => u.Id).ToList();
			var all = Users.Values.Where(u => u.WeeklyScore[mode] > 0).OrderByDescending(u => u.WeeklyScore[mode]).ThenBy(u => u.Id).ToList();
			int at = all.IndexOf(me);
			res["friend_ranking" + suffix] = Rows(me, friends, mode, friends);
			res["ranking_top" + suffix] = Rows(me, all.Take(50), mode, all);
			res["ranking_around" + suffix] = Rows(me, at < 0 ? new List<User>() : all.Skip(Math.Max(0, at - 5)).Take(11), mode, all);
		}
		return Lines(0, Enc(me, res));
	}

	// one heart a day to each friend, into the friend's gift box; line 1 the seconds until it may be sent again
	static string HeartSend(Req r, User me)
	{
		var f = ById(r.Int("target"));
		if (f == null || !me.Friends.Contains(f.Id) || me.HeartSentToday.Contains(f.Id)) return "1";
		me.HeartSentToday.Add(f.Id);
		GiveGift(f, 1, 1, 1, "1", me.Name);
		return Lines(0, SecondsToTomorrow());
	}

	// display_id is the popup just closed: not shown again today (today_look=1) or in this session
	static string PopupInfo(Req r, User u)
	{
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		int shown = r.Int("display_id");
		if (shown != 0) u.PopupSeen[shown] = r["today_look"] == "1" ? today : u.Sid;
		var list = Popups.Where(p => !u.PopupSeen.TryGetValue(p.Id, out var seen) || (seen != today && seen != u.Sid))
			.Select(p => new { id = p.Id, file = p.File, force_disp = p.Force }).ToList();
		return Lines(0, Enc(u, list));
	}
}
