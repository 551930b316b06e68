/*
 * Runs the online parts of the shop against a server the host brings up or leaves down. Codes are
 * typed into two panels and submitted, and the confirmation prompt and the Continues preference
 * show the outcome. The leaderboard tests sign in with a token from FB_TOKEN and read the board's
 * columns from the scene dump. The last test feeds replies straight into
 * ShopManager.HighScoreLoaded.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	/// <summary>
	/// Picks the first dump line naming BuyYesNo/ConfirmationText and keeps what follows its first
	/// ": "; if no such line exists, First throws and the test fails.
	/// </summary>
	static string Prompt(Play play) => play.Show().Split('\n').First(l => l.Contains("BuyYesNo/ConfirmationText")).Split(": ", 2)[1];

	/// <summary>
	/// Returns the dump taken before Submit, while both panels still show the typed codes.
	/// </summary>
	static string EnterCodes(Play play, string code1, string code2)
	{
		play.Run("click EnterCodeBtn", "frames 3", "click InputCodePanel1", "frames 1", "type " + code1, "frames 1",
			"click InputCodePanel2", "frames 1", "type " + code2, "frames 1");
		string typed = play.Show();
		play.Run("click SubmitBtn", "frames 3");
		return typed;
	}

	[Fact]
	public void AcceptedCodesGiveThreeContinuesOnceAndAreSaved()
	{
		Play.ServerUp();
		using var play = new Play();
		play.ToShop();
		string typed = EnterCodes(play, "RIDE-3333", "FAST-4444");
		Assert.Contains("InputCodePanel1/Code: RIDE-3333", typed);
		Assert.Contains("InputCodePanel2/Code: FAST-4444", typed);
		Assert.Equal("Submission Complete", Prompt(play));
		Assert.Equal("6", play.Pref("Continues"));
		play.Run("click BackBtn", "frames 3");
		// The same pair sent again must be refused and leave Continues at 6, so a code pair pays
		// out only once.
		EnterCodes(play, "RIDE-3333", "FAST-4444");
		Assert.Equal("Invalid Transaction Code.", Prompt(play));
		Assert.Equal("6", play.Pref("Continues"));
	}

	[Fact]
	public void WithTheServerDownACodeTellsOfNoConnection()
	{
		Play.ServerUp(false);
		using var play = new Play();
		play.ToShop();
		EnterCodes(play, "RIDE-1111", "FAST-2222");
		Assert.StartsWith("No Internet Connetion", Prompt(play));
		// Null means no Continues key was ever written.
		Assert.Null(play.Pref("Continues"));
	}

	static string Leaderboard(Play play, string token)
	{
		// A null token removes the variable from the process.
		Environment.SetEnvironmentVariable("FB_TOKEN", token);
		play.ToShop();
		string connect = play.Run("click HighScoreBtn", "frames 3", "show");
		Assert.Contains("FBConnect/ConnectBtn/Text: CONNECT", connect);
		return play.Run("click ConnectBtn", "frames 5", "show");
	}

	/// <summary>
	/// Rows are split on real newlines, so a column's own line breaks must appear in the dump as a
	/// backslash and an n, as the expected strings below hold them.
	/// </summary>
	static string Column(string shown, string name) =>
		shown.Split('\n').First(l => l.Contains("LeaderBoardGroup/" + name + ":")).Split(": ", 2)[1];

	[Fact]
	public void SignedInTheLeaderboardShowsTheServersBoards()
	{
		Play.ServerUp();
		using var play = new Play();
		string board = Leaderboard(play, "TOKEN-BEN");
		// Four rows of the board, each followed by four breaks, end with the player's own row,
		// YOU.
		Assert.Equal("Anna Rider\\n\\n\\n\\nBen Throttle\\n\\n\\n\\nCara Wheelie\\n\\n\\n\\nYOU", Column(board, "Name"));
		Assert.Equal("SCORE 4560\\n\\n\\n\\nSCORE 4420\\n\\n\\n\\nSCORE 4100\\n\\n\\n\\nCHECKPOINT 6\\nSCORE 4420", Column(board, "Score"));
		Assert.Equal("2", Column(board, "MyRank"));
		string second = play.Run("click Button2", "frames 5", "show");
		Assert.Equal("CHECKPOINT 2\\nSCORE 610\\n\\n\\nCHECKPOINT 2\\nSCORE 590\\n\\n\\nCHECKPOINT 2\\nSCORE 560\\n\\n\\nCHECKPOINT 2\\nSCORE 590", Column(second, "Score"));
		Assert.Contains("CHECKPOINT 6\\nSCORE 4420", Column(play.Run("click Top3", "frames 5", "show"), "Score"));
	}

	[Fact]
	public void WithoutATokenTheSignInFailsBackToTheMenu()
	{
		Play.ServerUp();
		using var play = new Play();
		string menu = Leaderboard(play, null);
		Assert.Contains("MainBtns/HighScoreBtn", menu);
		Assert.Null(VarBridge.FBToken);
	}

	[Fact]
	public void ATokenTheServerDoesNotKnowShowsItsMessage()
	{
		Play.ServerUp();
		using var play = new Play();
		Leaderboard(play, "TOKEN-NOBODY");
		Assert.Equal("Unknown player. Please sign in again.", Prompt(play));
	}

	/// <summary>HighScoreLoaded with the replies it can get: an error, a rank past 99 on a board of
	/// fewer than three, a checkpoint the player has not reached.</summary>
	[Fact]
	public void HighScoreLoadedShowsErrorsFarRanksAndMissingCheckpoints()
	{
		Play.ServerUp();
		using var play = new Play();
		string dev = Leaderboard(play, "TOKEN-DEV");
		Assert.Equal("4", Column(dev, "MyRank"));
		Assert.EndsWith("CHECKPOINT 5\\nSCORE 0", Column(play.Run("click Button5", "frames 5", "show"), "Score"));
		var shop = Camera.main.GetComponent<ShopManager>();
		// HighScoreLoaded is non-public, so reflection is needed to hand it made-up replies; the
		// second argument is passed as 1 and then -1.
		var loaded = typeof(ShopManager).GetMethod("HighScoreLoaded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		var row = new Hashtable { ["facebook_name"] = "Far Rider", ["score"] = 1 };
		loaded.Invoke(shop, new object[] { new Hashtable { ["rank"] = 120, ["leaderboards"] = new object[] { row } }, 1 });
		// A rank of 120 shows as "--", and the one-row board still ends with YOU.
		Assert.Equal("--", Column(play.Show(), "MyRank"));
		Assert.Equal("Far Rider\\n\\n\\n\\nYOU", Column(play.Show(), "Name"));
		loaded.Invoke(shop, new object[] { new Hashtable { ["error"] = "timed out" }, -1 });
		// An error reply fills all four name rows with N/A.
		Assert.Equal("N/A\\n\\n\\n\\nN/A\\n\\n\\n\\nN/A\\n\\n\\n\\nN/A\\n\\n\\n\\n", Column(play.Show(), "Name"));
	}
}
