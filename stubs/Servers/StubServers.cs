// Stand-in for the game's servers, which are not part of the project: one HttpListener on the
// loopback address (SYLARIA_SERVER) answers, whatever host the game names, as
// - the game server (Server.APP_ROOT): the files of the data folder by URL path, api/time.php
//   (unix seconds; "?format=1" gives "yyyy/MM/dd HH:mm:ss") and api/chip.php (ServerManager.ChipAPI),
// - the time server and the login API of CommonUIDManager (library/login_api/*.php),
// - the official site's login page of LoginController and the CA reward page of CARewardManager.
// Chips and accounts live in memory only. Unknown paths answer 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MiniJSON;

public class StubServers
{
	const string SALT = "SALT_PLACEHOLDER";	// CommonUIDManager の public_key と同じ塩
	const int OFFICIAL_WELCOME_POINT = 100;	// 公式サイト初回ログインの特典（uid ごとに一度）

	// get_datatype_list の入力規則。signup/login もこれで確かめる。
	static readonly Dictionary<string, object> dataTypes = new Dictionary<string, object> {
		{ "email", new Dictionary<string, object> { { "min", 6 }, { "max", 128 }, { "reg", @"/^[^@\s]+@[^@\s]+\.[^@\s]+$/" } } },
		{ "password", new Dictionary<string, object> { { "min", 6 }, { "max", 32 }, { "reg", "/^[0-9A-Za-z]+$/" } } },
	};

	class Account {
		public string uid, password;
		public HashSet<string> services = new HashSet<string>();
		public List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>();	// 未受け取り
		public long chip;	// reward_add の input_chip の合計。reward_verify で渡す
	}

	readonly HttpListener listener = new HttpListener();
	readonly string dataRoot;
	readonly object gate = new object();
	readonly Dictionary<string, long> chips = new Dictionary<string, long>();	// key: uid (トラッキングID)
	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();	// key: email
	readonly HashSet<string> officialLogined = new HashSet<string>();
	int rewardSeq;

	/// <summary>サーバーが渡す時刻（秒、format=1、data_app_received_date）はすべてこの時計から。動かすプロセスが差し替える。</summary>
	public Func<DateTimeOffset> Clock = () => DateTimeOffset.Now;

	StubServers(string dataRoot)
	{
		this.dataRoot = Path.GetFullPath(dataRoot).TrimEnd(Path.DirectorySeparatorChar);
	}

	public static StubServers Start(string prefix, string dataRoot)
	{
		StubServers s = new StubServers(dataRoot);
		s.listener.Prefixes.Add(prefix.TrimEnd('/') + "/");
		s.listener.Start();
		new Thread(s.Loop) { IsBackground = true }.Start();
		return s;
	}

	public void Stop()
	{
		listener.Close();
	}

	static void Main()
	{
		string prefix = Environment.GetEnvironmentVariable("SYLARIA_SERVER") ?? "http://127.0.0.1:8765";
		string root = Environment.GetEnvironmentVariable("SYLARIA_DATA_ROOT");
		for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); root == null && d != null; d = d.Parent) {
			if (File.Exists(Path.Combine(d.FullName, "Game.csproj")))
				root = Path.Combine(d.FullName, "data");
		}
		StubServers s = Start(prefix, root ?? "data");
		Console.WriteLine("servers: " + prefix + " data: " + s.dataRoot);
		Console.In.ReadToEnd();	// 標準入力が閉じるか kill されるまで
		s.Stop();
	}

	void Loop()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch (Exception) {
				return;	// Stop
			}
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		HttpListenerRequest req = ctx.Request;
		string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
		int code = 200;
		string type = "text/plain; charset=utf-8";
		byte[] body;
		try {
			string text = Route(path, req.QueryString, ReadForm(req), ref code, ref type);
			string file = text == null ? FilePath(path) : null;
			if (text != null) {
				body = Encoding.UTF8.GetBytes(text);
			} else if (file != null) {
				body = File.ReadAllBytes(file);
				if (!file.EndsWith(".csv"))
					type = "application/octet-stream";
			} else {
				code = 404;
				body = Encoding.UTF8.GetBytes("Not Found");
			}
		} catch (Exception e) {
			code = 500;
			body = Encoding.UTF8.GetBytes(e.Message);
		}
		Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " " + code);
		try {
			ctx.Response.StatusCode = code;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		} catch (Exception) {
			// 相手が先に切った
		}
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest req)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (!req.HasEntityBody)
			return form;
		string s;
		using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
			s = r.ReadToEnd();
		foreach (string pair in s.Split('&')) {	// application/x-www-form-urlencoded
			int i = pair.IndexOf('=');
			if (i > 0)
				form[WebUtility.UrlDecode(pair.Substring(0, i))] = WebUtility.UrlDecode(pair.Substring(i + 1));
		}
		return form;
	}

	string FilePath(string path)
	{
		string full = Path.GetFullPath(Path.Combine(dataRoot, path.TrimStart('/')));
		return full.StartsWith(dataRoot + Path.DirectorySeparatorChar) && File.Exists(full) ? full : null;
	}

	string Route(string path, NameValueCollection q, Dictionary<string, string> form, ref int code, ref string type)
	{
		DateTimeOffset clock = Clock();
		long now = clock.ToUnixTimeSeconds();
		if (path.EndsWith("/api/time.php")) {
			return q["format"] == "1" ? clock.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) : now.ToString();
		}
		if (path.EndsWith("/api/chip.php")) {
			return Chip(q, ref code);
		}
		if (path.EndsWith("/library/official_site_api/htdocs/login.php")) {
			return OfficialLogin(q["uid"]);
		}
		if (path.StartsWith("/spg/spnew/") && path.EndsWith("/index.php")) {
			type = "text/html; charset=utf-8";
			// The same fixed page answers every index.php under /spg/spnew/, whatever the rest of
			// the path or the query.
			return "<html><body><h1>CA Reward</h1><p>There are no offers in this stand-in.</p></body></html>";
		}
		const string LOGIN_API = "/library/login_api/";
		if (path.StartsWith(LOGIN_API)) {
			return LoginApi(path.Substring(LOGIN_API.Length), form, now);
		}
		return null;
	}

	/// <summary>uid のチップを chip 枚増やし（chip=0 は読むだけ）、新しい合計を返す。足りなければ 409。</summary>
	string Chip(NameValueCollection q, ref int code)
	{
		string uid = q["uid"];
		long delta;
		if (string.IsNullOrEmpty(uid) || !long.TryParse(q["chip"] ?? "0", out delta)) {
			code = 400;
			return "bad request";
		}
		lock (gate) {
			long have;
			chips.TryGetValue(uid, out have);
			if (have + delta < 0) {
				code = 409;
				return have.ToString();
			}
			chips[uid] = have + delta;
			return (have + delta).ToString();
		}
	}

	/// <summary>公式サイトのログイン完了ページ。本文がそのままアプリへのメッセージになる。</summary>
	string OfficialLogin(string uid)
	{
		int result = 0, point = 0;
		if (!string.IsNullOrEmpty(uid)) {
			result = 1;
			lock (gate) {
				if (officialLogined.Add(uid))
					point = OFFICIAL_WELCOME_POINT;
			}
		}
		string json = Json.Serialize(new Dictionary<string, object> { { "result", result }, { "point", point } });
		return "Close_" + Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}

	static string Errors()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("input_form_1,{0}は入力できない形式です\n");
		sb.Append("input_form_2,{0}は{1}文字以上{2}文字以下で入力してください\n");
		sb.Append("input_form_3_email,{0}の形式が正しくありません\n");
		sb.Append("input_form_3_password,{0}は半角英数字で入力してください\n");
		foreach (string d in new[] { "signup", "login", "gamelogin", "reward_add", "reward_verify" }) {
			sb.Append(d + "_1,送信内容が正しくありません\n");
			sb.Append(d + "_2,認証に失敗しました。端末の時刻を確かめてください\n");
			sb.Append(d + "_3," + (d == "signup" ? "このメールアドレスは登録済みです" : d == "login" ? "メールアドレスかパスワードが違います" : "アカウントが見つかりません") + "\n");
		}
		return sb.ToString();
	}

	// 公開鍵: SHA1(MD5(payload) + 中身 + 分 + 塩)。クライアントと同じ作り方。
	static string PublicKey(string payload, string middle, long minute)
	{
		return EncryptUtility.EncryptSHA1(EncryptUtility.EncryptMD5(payload) + middle + minute + SALT);
	}

	// 1分前の鍵も受ける。その時は now を1分戻し、返事もクライアントの分で署名する。
	static bool Signed(string payload, string key, string middle, ref long now)
	{
		if (payload == null)
			return false;
		if (key == PublicKey(payload, middle, now / 60 - 1))
			now -= 60;
		return key == PublicKey(payload, middle, now / 60);
	}

	/// <summary>1行目 EncodePayload 形式の JSON、2行目その公開鍵。</summary>
	static string Reply(Dictionary<string, object> obj, string middle, long now)
	{
		string line = EncryptUtility.EncodeBase64(Json.Serialize(obj));
		return line + "\n" + PublicKey(line, middle, now / 60);
	}

	static string Fail(int error, long now)
	{
		return Reply(new Dictionary<string, object> { { "error_code", error.ToString() } }, string.Empty, now);
	}

	static string Str(Dictionary<string, object> p, string key)
	{
		object v;
		return p != null && p.TryGetValue(key, out v) && v != null ? v.ToString() : null;
	}

	static bool Valid(string value, string type)
	{
		Dictionary<string, object> t = (Dictionary<string, object>)dataTypes[type];
		return value != null && value.Length >= (int)t["min"] && value.Length <= (int)t["max"]
			&& Regex.IsMatch(value, ((string)t["reg"]).Trim('/'));
	}

	string LoginApi(string name, Dictionary<string, string> form, long now)
	{
		switch (name) {
		case "time.php":
			return now.ToString();
		case "trans_to_jp_from_error.php":
			return Errors();
		case "get_datatype_list.php":
			return EncryptUtility.EncodeBase64(Json.Serialize(dataTypes));
		case "signup.php": case "login.php": case "game_login.php":
		case "reward_add.php": case "reward_verify.php": case "reward_received.php":
			break;
		default:
			return null;
		}
		string data, key;
		form.TryGetValue("data", out data);
		form.TryGetValue("public_key", out key);
		Dictionary<string, object> p = null;
		try {
			p = EncryptUtility.DecodePayload(data ?? string.Empty) as Dictionary<string, object>;
		} catch (FormatException) {
		}
		lock (gate) {
			if (name == "signup.php" || name == "login.php") {
				string email = Str(p, "email_id"), pw = Str(p, "email_pw");
				if (!Valid(email, "email") || !Valid(pw, "password"))
					return Fail(1, now);
				if (!Signed(data, key, email.Substring(0, 4) + pw.Substring(1, 2), ref now))
					return Fail(2, now);
				Account a;
				accounts.TryGetValue(email, out a);
				if (name == "signup.php") {
					if (a != null)
						return Fail(3, now);
					a = new Account { uid = Guid.NewGuid().ToString("N").Substring(0, 16), password = pw };
					accounts[email] = a;
				} else if (a == null || a.password != pw) {
					return Fail(3, now);
				}
				return Reply(new Dictionary<string, object> { { "error_code", "0" }, { "uid", a.uid } }, a.uid.Substring(2, 4), now);
			}
			string uid = Str(p, "uid"), sid = Str(p, "service_id");
			if (uid == null || uid.Length < 6 || sid == null)
				return Fail(1, now);
			Account acc = accounts.Values.FirstOrDefault(x => x.uid == uid);
			string mid = uid.Substring(2, 4) + sid;
			switch (name) {
			case "game_login.php": {
				if (!Signed(data, key, mid, ref now))
					return Fail(2, now);
				if (acc == null)
					return Fail(3, now);
				// first: このアカウントの初ログイン、already: 別のサービスでは登録済み
				string status = acc.services.Count == 0 ? "first" : acc.services.Contains(sid) ? "login" : "already";
				acc.services.Add(sid);
				return Reply(new Dictionary<string, object> { { "error_code", "0" }, { "status", status } }, uid.Substring(2, 4), now);
			}
			case "reward_add.php": {
				int rewardId, chip;
				int.TryParse(Str(p, "reward_id"), out rewardId);
				int.TryParse(Str(p, "input_chip"), out chip);
				string reason = Str(p, "reason") ?? string.Empty;
				if (!Signed(data, key, mid + (rewardId / 3) + reason + (Math.Abs(chip) / 8), ref now))
					return Fail(2, now);
				if (acc == null)
					return Fail(3, now);
				acc.rewards.Add(new Dictionary<string, object> {
					{ "data_id", (++rewardSeq).ToString() },
					{ "data_reward", rewardId.ToString() },
					{ "data_status", reason },
					{ "data_app_received_date", Clock().ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) },
				});
				acc.chip += chip;
				return Reply(new Dictionary<string, object> { { "error_code", "0" } }, uid.Substring(2, 4), now);
			}
			case "reward_verify.php": {
				if (!Signed(data, key, mid, ref now))
					return Fail(2, now);
				if (acc == null)
					return Fail(3, now);
				long chip = acc.chip;
				acc.chip = 0;
				Dictionary<string, object> obj = new Dictionary<string, object> {
					{ "error_code", "0" }, { "reward", acc.rewards.ToList() }, { "chip", chip.ToString() } };
				return Reply(obj, (Math.Abs(chip) / 7).ToString(), now);
			}
			case "reward_received.php": {
				if (acc == null)
					return Fail(3, now);
				string[] ids = (Str(p, "data_ids") ?? string.Empty).Trim('[', ']').Split(',');
				acc.rewards.RemoveAll(r => ids.Contains((string)r["data_id"]));
				return Reply(new Dictionary<string, object> { { "error_code", "0" } }, uid.Substring(2, 4), now);
			}
			}
		}
		return null;
	}
}
