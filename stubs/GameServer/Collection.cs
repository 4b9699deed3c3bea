// Stand-in for the game's PHP server: the unit collection and leader, the gift box and the
// mission list.
namespace GameServer;

public static partial class Server
{
	static readonly string[] ActiveBonusTexts = { "", "タイムが{0}秒ふえる", "スコアが{0}%ふえる", "コインが{0}%ふえる" };

	static partial void RegisterCollection()
	{
		Endpoints["set_leader.php"] = Session((r, u) => {
			if (!u.Units.ContainsKey(r.Int("leader"))) return "-1";
			u.Leader = r.Int("leader");
			return "0";
		});
		// every unit of the master, owned or not; line 2 the leader
		Endpoints["get_user_unit_list.php"] = Session((r, u) => Lines(0, Enc(u, Units.Select(m => {
			int level = u.Units.GetValueOrDefault(m.No);
			var a = Animal(m, Math.Max(level, m.MinLevel));
			return new {
				no = m.No, name = m.Name, rarity = m.Rarity, having = level > 0 ? 1 : 0, level, max_level = m.MaxLevel, score = a["score"],
				coin = a["coin"], ex = m.Explanation, s_ex = a["s_ex"], a_ex = string.Format(ActiveBonusTexts[(int)a["a_t"]], a["a_v"]),
			};
		}).ToList()), u.Leader));
		// id= one gift, all=1 every gift; line 1: "" all taken, else 1 (3 for a unit) stopped by a limit, 2 some taken
		Endpoints["take_user_gift.php"] = Session((r, u) => {
			bool all = r["all"] == "1";
			var gifts = u.Gifts.Where(g => all || g.Id == r.Int("id")).ToList();
			if (gifts.Count == 0 && !all) return "-1";
			int taken = gifts.Count(u.TakeGift);
			if (taken == gifts.Count) return Lines(0, "");
			return Lines(0, all ? (taken == 0 ? 1 : 2) : gifts[0].Type == 2 ? 3 : 1);
		});
		// lines in MissionParam order: the unit master, daily missions 1-3 (each a list), total missions 1-4, then their achieved flags
		Endpoints["get_mission_list.php"] = Session((r, u) => {
			CheckMissions(u);
			var lines = new List<object> { 0, Enc(u, UnitMaster()) };
			foreach (var m in Missions) {
				var row = new { check_num = m.CheckNum, reward_type = m.RewardType, reward_no = m.RewardNo, reward_num = m.RewardNum };
				lines.Add(m.Type == 0 ? Enc(u, new[] { row }) : Enc(u, row));
			}
			lines.AddRange(Missions.Select(m => (object)(u.MissionsDone.Contains(m.Type + "-" + m.No) ? 1 : 0)));
			return Lines(lines.ToArray());
		});
	}
}

public partial class User
{
	// moves a gift into the holdings; false when a holding limit stops it. Unit levels past the max become coins.
	public bool TakeGift(Gift g)
	{
		if (g.Type == 2) {
			var m = Server.Units[g.No - 1];
			int level = Units.GetValueOrDefault(g.No) + g.Num, over = Math.Max(0, level - m.MaxLevel);
			if (over > 0 && Gold >= Server.GoldLimit) return false;
			Units[g.No] = level - over;
			Gold += over * Server.LevelOverGold;
		} else if (g.No == 1) {
			if (Hearts() >= Server.HeartLimit) return false;
			AddHearts(g.Num);
		} else if (g.No == 2) {
			if (Gold >= Server.GoldLimit) return false;
			Gold += g.Num;
		} else {
			CoinIncentive += g.Num;
		}
		Gifts.Remove(g);
		return true;
	}
}
