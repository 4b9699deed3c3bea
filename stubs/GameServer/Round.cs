// Stand-in for the game's PHP server: the round's units, scores, continues, result missions,
// the share gift and the tutorial.
namespace GameServer;

public static partial class Server
{
	public const int ContinueMax = 3;
	public const int ContinueSec = 10;

	static partial void RegisterRound()
	{
		Endpoints["get_user_unit_for_puzzle.php"] = Session((r, u) =>
			Lines(0, Enc(u, new { animal = u.Units.OrderBy(p => p.Key).Select(p => Animal(Units[p.Key - 1], p.Value)).ToList() })));
		// the tutorial's fixed units 1 to 3; line 2: 0 until the tutorial is ended (its first run)
		Endpoints["get_user_unit_for_tutorial.php"] = Session((r, u) =>
			Lines(0, Enc(u, new { animal = Units.Take(3).Select(m => Animal(m, 1)).ToList() }), u.TutorialEnd ? 1 : 0));
		Endpoints["set_user_score.php"] = Session((r, u) => {
			var p = r.Param();
			int score = int.Parse(p["score"]), coin = int.Parse(p["coin"]), m = int.Parse(p["maniac"]);
			int before = u.Gold;
			bool weekly = score > u.WeeklyScore[m], high = score > u.BestScore[m];
			u.WeeklyScore[m] = Math.Max(score, u.WeeklyScore[m]);
			u.BestScore[m] = Math.Max(score, u.BestScore[m]);
			u.Gold += coin;
			u.Add("score", score);
			u.Add("coin", coin);
			CheckMissions(u);
			return Lines(0, Enc(u, new {
				is_weekly = weekly ? 1 : 0, is_high = high ? 1 : 0, weekly_high_score = u.WeeklyScore[m], high_score = u.BestScore[m],
				before_coin = before, after_coin = u.Gold, gacha_price = GachaPrice,
			}));
		});
		// a continue costs one kuma can more each time and adds ContinueSec seconds
		Endpoints["check_continue.php"] = Session((r, u) => {
			var p = r.Param();
			int score = int.Parse(p["score"]), n = int.Parse(p["continue"]), m = int.Parse(p["maniac"]);
			return Lines(0, Enc(u, new {
				enable = n < ContinueMax ? 1 : 0, high_score = u.BestScore[m], diff = Math.Max(0, u.BestScore[m] - score), coin = u.Coin + u.CoinIncentive,
				need_coin = n + 1, sec = ContinueSec, reset = score > u.WeeklyScore[m] ? 1 : 0,
			}));
		});
		// line 1: 0 done, 1 too few kuma cans, 2 no continues left; line 2 the seconds added
		Endpoints["exec_continue.php"] = Session((r, u) => {
			int n = int.Parse(r.Param()["continue"]);
			if (n >= ContinueMax) return Lines(0, 2);
			if (!u.SpendCans(n + 1)) return Lines(0, 1);
			return Lines(0, 0, ContinueSec);
		});
		// the next daily mission met, or 1 when none
		Endpoints["mission_check_result.php"] = Session((r, u) => {
			var a = NextAchieved(u, 0);
			return a == null ? Lines(1) : Lines(0, Enc(u, a));
		});
		Endpoints["gift_send.php"] = Session((r, u) => {
			var p = r.Param();
			GiveGift(u, int.Parse(p["type"]), int.Parse(p["item_no"]), int.Parse(p["num"]), "4");
			return Lines(0);
		});
	}

	// a unit as the round reads it: score and coin at the level, its skill and active bonus
	static Dictionary<string, object> Animal(Unit m, int level)
	{
		int skill = 1 + (m.No - 1) % 3, bonus = 1 + m.No % 3, value = 2 + m.Rarity;
		string[] skills = { "", "ベジくまを" + value + "匹消す", value + "秒マジックくまタイム", "タイムが" + value + "秒ふえる" };
		int span = Math.Max(1, m.MaxLevel - m.MinLevel);
		return new Dictionary<string, object> {
			{ "no", m.No }, { "score", m.MinScore + (m.MaxScore - m.MinScore) * (level - m.MinLevel) / span },
			{ "coin", m.MinCoin + (m.MaxCoin - m.MinCoin) * (level - m.MinLevel) / span },
			{ "s_t", skill }, { "s_v", value }, { "s_ex", skills[skill] }, { "s_com", m.Name + "のスキル！" },
			{ "a_t", bonus }, { "a_v", bonus == 1 ? m.Rarity : 5 * m.Rarity },
		};
	}
}
