// Stand-in for the game's score server: a console program on loopback that answers Connection's
// requests. Its data file holds the running text, the code pairs it accepts (each once) and the
// players (token, facebook name, per-checkpoint scores); submitted scores are kept in memory, and
// leaderboards and ranks are computed from them.
using System.Net;
using System.Text;
using System.Text.Json;

public class GameServer
{
	class Player { public string token, name; public List<int> scores = new(); public int highscore => scores.Sum(); }

	string text = "";
	readonly HashSet<string> codes = new();
	readonly List<Player> players = new();
	readonly HttpListener listener = new();

	public static void Main(string[] args)
	{
		string Arg(string name, string fallback) => Array.IndexOf(args, name) is int i && i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
		var server = Start(int.Parse(Arg("--port", "8600")), Arg("--data", Path.Combine(AppContext.BaseDirectory, "data.txt")));
		Console.WriteLine("Score server on http://127.0.0.1:" + Arg("--port", "8600") + "/");
		Thread.Sleep(Timeout.Infinite);
		server.Stop();
	}

	public static GameServer Start(int port, string dataFile)
	{
		var s = new GameServer();
		foreach (var line in File.ReadAllLines(dataFile))
		{
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq < 0) continue;
			string key = line[..eq], value = line[(eq + 1)..];
			if (key == "text") s.text = value;
			else if (key == "code") s.codes.Add(value.Trim());
			else if (key == "player")
			{
				var p = value.Split('|');
				s.players.Add(new Player { token = p[0], name = p[1], scores = p[2].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList() });
			}
		}
		s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		s.listener.Start();
		new Thread(s.Serve) { IsBackground = true }.Start();
		return s;
	}

	public void Stop() => listener.Close();

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }
			string body;
			lock (players) body = Answer(ctx.Request.Url.AbsolutePath.Trim('/'), Form(ctx.Request));
			var bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.OutputStream.Write(bytes);
			ctx.Response.Close();
		}
	}

	static Dictionary<string, string> Form(HttpListenerRequest request)
	{
		using var reader = new StreamReader(request.InputStream);
		return reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='))
			.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : ""));
	}

	string Answer(string page, Dictionary<string, string> form)
	{
		if (page == "info") return text;
		if (page == "code")
			return codes.Remove(form.GetValueOrDefault("code1", "").Trim() + " " + form.GetValueOrDefault("code2", "").Trim()) ? "000" : "400";
		var me = players.Find(p => p.token == form.GetValueOrDefault("token"));
		if (me == null) return Json(new { error = new { message = "Unknown player. Please sign in again." } });
		switch (page)
		{
			case "login":
				return Json(new { facebook_name = me.name, me.highscore, leaderboards = me.scores.Select((s, i) => new { checkpoint = i + 1, score = s }) });
			case "save":
				var scores = form.GetValueOrDefault("scores", "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => (int)double.Parse(s)).ToList();
				for (int i = 0; i < scores.Count; i++)
					if (i >= me.scores.Count) me.scores.Add(scores[i]);
					else me.scores[i] = Math.Max(me.scores[i], scores[i]);
				return "000";
			case "scores":
				int id = int.Parse(form.GetValueOrDefault("checkpoint", "-1"));
				if (id < 0)
				{
					var all = players.OrderByDescending(p => p.highscore).ToList();
					return Json(new { rank = all.IndexOf(me) + 1, leaderboards = all.Take(10).Select(p => new { facebook_name = p.name, p.highscore }) });
				}
				var board = players.Where(p => p.scores.Count >= id).OrderByDescending(p => p.scores[id - 1]).ToList();
				return Json(new { rank = board.Contains(me) ? board.IndexOf(me) + 1 : board.Count + 1,
					leaderboards = board.Take(10).Select(p => new { facebook_name = p.name, score = p.scores[id - 1] }) });
		}
		return Json(new { error = new { message = "Unknown request." } });
	}

	static string Json(object o) => JsonSerializer.Serialize(o);
}
