/*
 * Covers the screens around the ride: the pause menu, game over with its continues and code entry,
 * score submission, and progress saved to the prefs file and read by the next Play. Each test
 * reaches its screen through Play's helpers and reads labels from the show dump with Line. The
 * code and score tests point the game at the loopback score server with Play.ServerUp, whose state
 * lasts across the Plays of one test.
 */
using UnityEngine;
using Xunit;

public class ScreensTests
{
	/// <summary>
	/// Returns the text after the first ': ' of the first line holding the path and a colon; the
	/// count of 2 keeps any later ': ' in the value, so the game over text reads as Score    : and
	/// so on. First throws when no line matches.
	/// </summary>
	static string Line(string shown, string path) => shown.Split('\n').First(l => l.Contains(path + ":")).Split(": ", 2)[1];

	[Fact]
	public void PauseStopsTimeShowsBountyAndScoreAndItsButtonsWork()
	{
		using var play = new Play("Cash=75\n");
		var player = play.ToRide(200);
		// Escape pauses within two frames: time stops, and the menu shows the saved cash of 75 as
		// the bounty.
		string paused = play.Run("key Escape", "frames 2", "show");
		Assert.True(Player.isPause);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("75", Line(paused, "PauseMenu(Clone)/Bounty"));
		Assert.InRange(int.Parse(Line(paused, "PauseMenu(Clone)/Score")), 20, 100);
		float z = player.transform.position.z, speed = Camera.main.GetComponent<LevelManager>().speed;
		// Turning music and sound off stops the camera's music and clears PlayerData.sound.
		string flipped = play.Run("click Music", "frames 1", "click Sound", "frames 1", "show");
		Assert.Equal("MUSIC:OFF", Line(flipped, "Music/Text"));
		Assert.Equal("SOUND:OFF", Line(flipped, "Sound/Text"));
		Assert.False(Camera.main.audio.isPlaying);
		Assert.False(PlayerData.sound);
		// Resume takes effect within 10 frames and removes the menu; PauseBtn then pauses again.
		play.Run("click Resume", "frames 10");
		Assert.False(Player.isPause);
		Assert.True(Time.timeScale > 0);
		Assert.DoesNotContain("PauseMenu", play.Show());
		play.Run("click PauseBtn", "frames 1");
		Assert.True(Player.isPause);
		// Restart reloads the Game scene; after 200 frames the ride is running again, so Escape
		// can open the menu for Garage.
		Assert.Contains("Scene loaded: Game", play.Run("click Restart", "frames 1"));
		play.Run("frames 200", "key Escape", "frames 1");
		Assert.Contains("Scene loaded: Shop", play.Run("click Garage", "frames 1"));
		// Leaving by Garage keeps the saved cash at 75.
		Assert.Equal("75", play.Pref("Cash"));
	}

	[Fact]
	public void PauseQuitQuits()
	{
		using var play = new Play();
		play.ToRide(200);
		// Quit prints Application.Quit within the same Run as the click.
		Assert.Contains("Application.Quit", play.Run("key Escape", "frames 1", "click Quit"));
	}

	/// <summary>
	/// Rides 200 frames, kills the rider, then waits 100 frames, which covers the slow-down to the
	/// game over screen.
	/// </summary>
	static Player ToGameOver(Play play)
	{
		var player = play.ToRide(200);
		player.GetComponent<Health>().Hurt(1000);
		play.Run("frames 100");
		return player;
	}

	[Fact]
	public void GameOverShowsTheRunAndContinueSpendsOneAndRespawns()
	{
		using var play = new Play("Continues=1\nCash=20\n");
		var player = ToGameOver(play);
		string over = play.Show();
		// The show dump writes the text's line breaks as a backslash followed by n, so the summary
		// ends with those two characters.
		Assert.StartsWith("Score    : ", Line(over, "GAMEOVER(Clone)/Pivot/Text"));
		Assert.EndsWith("Bounty   : 20\\n", Line(over, "GAMEOVER(Clone)/Pivot/Text"));
		Assert.Equal("CONTINUE (1)", Line(over, "Continue/Text"));
		// Continue spends the single saved continue, writes 0 to the prefs and the HUD, and
		// restores health to 100 with the bike moving again.
		string back = play.Run("click Continue", "frames 30", "show");
		Assert.DoesNotContain("GAME OVER", back);
		Assert.Equal("0", Line(back, "gui/Continues"));
		Assert.Equal("0", play.Pref("Continues"));
		Assert.Equal(100, player.GetComponent<Health>().health);
		Assert.True(player.speed > 5);
		player.GetComponent<Health>().Hurt(1000);
		play.Run("frames 100");
		// With no continues left, Continue opens the code entry with its Submit button instead of
		// the submit-or-continue group.
		string codes = play.Run("click Continue", "frames 2", "show");
		Assert.Contains("ContinueGroup/Submit/Text: SUBMIT", codes);
		Assert.DoesNotContain("ContinueSubmit", codes);
	}

	/// <summary>
	/// Opens the code entry at game over and clicks each input panel before typing, so the text
	/// goes to that panel. It then checks that the second code landed and returns the error label
	/// shown after Submit.
	/// </summary>
	static string SubmitCodes(Play play, string code1, string code2)
	{
		ToGameOver(play);
		play.Run("click Continue", "frames 2", "click InputPanel1", "frames 1", "type " + code1, "frames 1",
			"click InputPanel2", "frames 1", "type " + code2, "frames 1");
		Assert.Equal(code2, Line(play.Show(), "InputPanel2/Code"));
		return Line(play.Run("click Submit", "frames 3", "show"), "ErrorGroup/Text");
	}

	/// <summary>OnSubmitCode's three answers: accepted, refused, no answer.</summary>
	[Fact]
	public void CodesAtGameOverAreAcceptedRefusedOrNotSent()
	{
		// Starts the loopback server once and points GAME_SERVER at it.
		Play.ServerUp();
		using (var play = new Play("Continues=0\n"))
		{
			// An accepted pair of codes grants continues, and the prefs read 3.
			Assert.Equal("Submission Complete", SubmitCodes(play, "RIDE-1111", "FAST-2222"));
			Assert.Equal("3", play.Pref("Continues"));
		}
		// The server outlives each Play, so the same pair sent again is refused.
		using (var play = new Play("Continues=0\n"))
			Assert.Equal("Invalid Transaction Code", SubmitCodes(play, "RIDE-1111", "FAST-2222"));
		// GAME_SERVER now names port 9, where nothing answers, which gives the no-connection
		// message.
		Play.ServerUp(false);
		using (var play = new Play("Continues=0\n"))
			Assert.Equal("No Internet Connetion", SubmitCodes(play, "RIDE-3333", "FAST-4444"));
	}

	[Fact]
	public void SubmitScoreConnectsThenSendsTheCheckpointScores()
	{
		Play.ServerUp();
		Environment.SetEnvironmentVariable("FB_TOKEN", "TOKEN-DEV");
		using var play = new Play();
		var player = play.ToRide(200);
		// Rides in 10-frame steps, healing each time, until three checkpoint scores exist.
		for (int i = 0; i < 100 && PlayerData.scorePerCheckPoint.Count < 3; i++)
		{
			play.Run("frames 10");
			player.GetComponent<Health>().ResetHealth();
		}
		player.GetComponent<Health>().Hurt(1000);
		play.Run("frames 100");
		string connect = play.Run("click SubmitScore", "frames 1", "show");
		// Not signed in, SubmitScore first offers the sign-in button; No goes back to the
		// submit-or-continue group.
		Assert.Contains("ConnectWithFB/Text", connect);
		Assert.Contains("ContinueSubmit/Continue", play.Run("click No", "frames 1", "show"));
		play.Run("click SubmitScore", "frames 1", "click ConnectWithFB", "frames 5");
		Assert.Contains("ContinueSubmit/Continue", play.Show());
		// The sign-in comes before the scores are sent; signed in, SubmitScore asks first, and Yes
		// signs in again and sends.
		Assert.Equal(2, ((object[])Connection.myScore["leaderboards"]).Length);
		Assert.Contains("SubmitGroup/Text: SUBMIT YOUR SCORE?", play.Run("click SubmitScore", "frames 1", "show"));
		Assert.Contains("ContinueSubmit/Continue", play.Run("click Yes", "frames 5", "show"));
		Assert.Equal(3, ((object[])Connection.myScore["leaderboards"]).Length);
		Assert.Contains("Scene loaded: Shop", play.Run("click Garage", "frames 1"));
	}

	[Fact]
	public void ProgressIsKeptForTheNextStart()
	{
		string saved;
		int cash;
		using (var first = new Play("Cash=500\n"))
		{
			first.ToShop();
			first.Run("click CustomizeBtn", "frames 5", "click WeaponBtn", "frames 5", "click Shotgun", "frames 3", "click Yes", "frames 3",
				"key Escape", "frames 3", "click PaintBtn", "frames 5", "click Blue(Clone)", "frames 2", "key Escape", "frames 3", "key Escape", "frames 3");
			var player = first.ToRideFromShop();
			// Rides until the first checkpoint, which is saved as currentLevel 1.
			for (int i = 0; i < 60 && Camera.main.GetComponent<LevelManager>().currentCheckPoint == 0; i++) first.Run("frames 10");
			player.GetComponent<Health>().Hurt(1000);
			// Continue spends one of the three continues a fresh game over grants, leaving 2.
			first.Run("frames 100", "click Continue", "frames 2");
			// The prefs file is read inside the using block because Dispose deletes it.
			saved = File.ReadAllText(first.prefs);
			cash = PlayerData.cash;
		}
		Assert.Contains("Primary=Shotgun\n", saved);
		Assert.Contains("OwnedPrimary=MachineGun(Clone),Shotgun(Clone),\n", saved);
		Assert.Contains("Cloth=Blue(Clone)\n", saved);
		Assert.Contains("Continues=2\n", saved);
		Assert.Contains("currentLevel=1\n", saved);
		// The next Play starts from the saved text and must show the cash, the Blue skin,
		// checkpoint 1 and the Shotgun as gun1.
		using var next = new Play(saved);
		next.ToShop();
		Assert.Equal(cash + " BP", Line(next.Show(), "Main Camera/Cash"));
		Assert.Equal("Blue", GameObject.Find("AliandoGarage").renderer.sharedMaterial.mainTexture.name);
		var ride = next.ToRideFromShop();
		Assert.Equal(1, Camera.main.GetComponent<LevelManager>().currentCheckPoint);
		Assert.Equal("Shotgun", ride.gun1.name.Replace("(Clone)", ""));
	}

	/// <summary>PlayerData.Load of a saved list: every piece before the last comma, once.</summary>
	[Fact]
	public void LoadReadsTheSavedListsOnce()
	{
		using var play = new Play("OwnedPrimary=Shotgun(Clone),Laser(Clone),\nOwnedSecondary=FNAuto\n");
		play.ToShop();
		// Calling Load again must not add the listed pieces twice; the list without a trailing
		// comma gives no pieces.
		PlayerData.Load(null);
		Assert.Equal(new object[] { "Shotgun(Clone)", "Laser(Clone)" }, PlayerData.ownedPrimary.ToArray());
		Assert.Empty(PlayerData.ownedSecondary);
		play.Run("click CustomizeBtn", "frames 5", "click WeaponBtn", "frames 5");
		Assert.DoesNotContain("PriceText", play.Show());
	}
}
