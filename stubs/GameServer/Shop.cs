// Stand-in for the game's PHP server: the heart and coin shops, the kuma-can sales check and
// purchase, and the gacha.
namespace GameServer;

public static partial class Server
{
	public const int HeartLimit = 95, GoldLimit = 99000000;	// holdings past which nothing more is added
	// shop rows: no, hearts or coins, kuma-can price, bonus percent
	static readonly int[][] HeartShop = { new[] { 1, 5, 1, 0 }, new[] { 2, 12, 2, 20 }, new[] { 3, 30, 5, 20 } };
	static readonly int[][] CoinShop = { new[] { 1, 1000, 1, 0 }, new[] { 2, 6000, 5, 20 }, new[] { 3, 13000, 10, 30 } };

	static partial void RegisterShop()
	{
		Endpoints["get_shop_list.php"] = Session((r, u) => Lines(0,
			Enc(u, HeartShop.Select(s => new { no = s[0], heart_num = s[1], kumakan_price = s[2], bonus_display = s[3] })),
			Enc(u, CoinShop.Select(s => new { no = s[0], coin_num = s[1], kumakan_price = s[2], bonus_display = s[3] }))));
		Endpoints["heart_buy.php"] = Session((r, u) => {
			var s = HeartShop.FirstOrDefault(s => s[0] == r.Int("no"));
			if (s == null || u.Hearts() >= HeartLimit || !u.SpendCans(s[2])) return "-1";
			u.AddHearts(s[1]);
			return "0";
		});
		Endpoints["coin_buy.php"] = Session((r, u) => {
			var s = CoinShop.FirstOrDefault(s => s[0] == r.Int("no"));
			if (s == null || u.Gold >= GoldLimit || !u.SpendCans(s[2])) return "-1";
			u.Gold += s[1];
			return "0";
		});
		Endpoints["check_purchase.php"] = Session((r, u) => Lines(0, NoPurchase ? 1 : 0));
		// called by the billing plug-in with the user's hash as sid, product_id and receipt; no receipt, no kuma cans
		Endpoints["add_coin_sequence.php"] = r => {
			var u = FindBy(u => u.Hash == r["sid"]);
			var p = CoinProducts.FirstOrDefault(p => p.ProductId == r["product_id"]);
			if (u == null || p.ProductId == null || string.IsNullOrEmpty(r["receipt"])) return "-1";
			u.Coin += p.Num;
			return "0";
		};
		// 0 and the unit drawn, 2 coins short, 3 every unit owned at its max level
		Endpoints["play_gacha.php"] = Session((r, u) => {
			if (RosterFull(u)) return "3";
			if (u.Gold < GachaPrice) return "2";
			u.Gold -= GachaPrice;
			u.Add("gacha");
			var unit = Units[Random.Shared.Next(Units.Count)];
			bool isNew = !u.Units.TryGetValue(unit.No, out int level);
			u.Units[unit.No] = Math.Min(level + 1, unit.MaxLevel);
			return Lines(0, Enc(u, new Dictionary<string, int> { { "no", unit.No }, { "level", u.Units[unit.No] }, { "new", isNew ? 1 : 0 } }));
		});
	}

	// nothing left to gain from a draw (line 2 of get_kuma_list.php)
	public static bool RosterFull(User u)
	{
		return Units.All(m => u.Units.GetValueOrDefault(m.No) >= m.MaxLevel);
	}
}

public partial class User
{
	// spends kuma cans, the given ones first; false when too few
	public bool SpendCans(int n)
	{
		if (Coin + CoinIncentive < n) return false;
		int given = Math.Min(CoinIncentive, n);
		CoinIncentive -= given;
		Coin -= n - given;
		return true;
	}
}
