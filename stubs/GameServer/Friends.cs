// Stand-in for the game's PHP server: friends, name and comment, account transfer, serial codes
// and the guide flag.
namespace GameServer;

public static partial class Server
{
	public const int FriendMax = 30;
	public const int CommentMax = 30;
	// the key GlobalParam.EnCryptAES128 uses for the transfer login
	const string InheritingKey = "INHERITING_AES_KEY_PLACEHOLDER__";
	// code -> (one user only, gift type, no, num)
	static readonly Dictionary<string, (bool once, int type, int no, int num)> SerialCodes = new Dictionary<string, (bool, int, int, int)> {
		{ "kumakan5", (false, 1, 3, 5) }, { "coin500", (true, 1, 2, 500) }, { "kuma4", (true, 2, 4, 1) },
	};

	static partial void RegisterFriends()
	{
		Endpoints["get_invite_id.php"] = Session((r, u) => Lines(0, u.InviteId));
		Endpoints["friend_search.php"] = Session(FriendSearch);
		Endpoints["name_change_zoo.php"] = Session((r, u) => {
			string text = r.Param()["comment"];
			bool comment = r["comment"] == "1";
			int code = CheckName(text, comment ? CommentMax : NameMax);
			if (code == 0 && comment) u.Comment = text;
			else if (code == 0) u.Name = text;
			return Lines(0, code);
		});
		Endpoints["get_passcode_zoo.php"] = Session((r, u) => {
			u.TransferPass = r.Param()["pass"];
			u.TransferCode ??= NewKey(10);
			return Lines(0, Enc(u, new { code = u.TransferCode }));
		});
		Endpoints["user_login_zoo.php"] = r => {
			var p = r.Param(InheritingKey);
			var u = FindBy(o => o.TransferCode != null && o.TransferCode == p["code"] && o.TransferPass == p["pass"]);
			if (u == null) return Lines(2);
			// the account moves to the new device: new uuid and hash, the old session and the code end
			Users.Remove(u.UniqueId);
			u.UniqueId = r["unique_id"];
			u.Hash = NewKey(40);
			u.Sid = null;
			u.TransferCode = null;
			Users[u.UniqueId] = u;
			return Lines(0, u.Hash, u.UniqueId);
		};
		Endpoints["inheriting_check.php"] = Session((r, u) => Lines(0, u.TransferCode == null ? 1 : 0));
		Endpoints["input_serial_code.php"] = Session((r, u) => {
			string code = r.Param()["comment"].ToLowerInvariant();
			if (!SerialCodes.TryGetValue(code, out var s)) return Lines(0, 2);
			if (u.Serials.Contains(code)) return Lines(0, 4);
			if (s.once && FindBy(o => o.Serials.Contains(code)) != null) return Lines(0, 3);
			u.Serials.Add(code);
			GiveGift(u, s.type, s.no, s.num, "3");
			return Lines(0, 0);
		});
		Endpoints["instruction_check.php"] = Session((r, u) => Lines(0, u.InstructionSeen ? 1 : 0));
		Endpoints["instruction_end.php"] = Session((r, u) => {
			u.InstructionSeen = true;
			return Lines(0);
		});
	}

	// by target_id (a ranking row's user id) or else by the invite ID typed; line 2 the relation
	// (search: 1 asked, 2 friends, 3 asking me, 0 none; offer=1: 0 sent, 1 asked, 3 friends, 4/5 a list full)
	static string FriendSearch(Req r, User u)
	{
		int id = r.Int("target_id");
		string invite = r.Param()["comment"];
		var t = id != 0 ? FindBy(o => o.Id == id) : FindBy(o => o.InviteId == invite);
		if (t == null) return Lines(1);
		if (t == u) return Lines(2);
		int relation = u.Friends.Contains(t.Id) ? 2 : t.FriendRequests.Contains(u.Id) ? 1 : u.FriendRequests.Contains(t.Id) ? 3 : 0;
		if (r["offer"] == "1") {
			relation = relation == 2 ? 3 : relation == 3 ? 2 : relation;
			if (relation == 0 && t.Friends.Count >= FriendMax) relation = 4;
			if (relation == 0 && u.Friends.Count >= FriendMax) relation = 5;
			if (relation == 0) t.FriendRequests.Add(u.Id);
			// src has no way to accept a request: two users who each offered to the other are friends
			if (relation == 2) {
				u.FriendRequests.Remove(t.Id);
				u.Friends.Add(t.Id);
				t.Friends.Add(u.Id);
				relation = 3;
			}
		}
		var detail = new { nickname = t.Name, mycomment = t.Comment, score = t.BestScore[0], leader_unit_no = t.Leader };
		return Lines(0, Enc(u, detail), relation);
	}
}

public partial class User
{
	public string TransferCode, TransferPass;
	public bool InstructionSeen;
	public HashSet<string> Serials = new HashSet<string>();	// serial codes taken
}
