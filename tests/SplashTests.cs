/*
 * Drives a Play session through commands to check that the title's scrolling text appears and that
 * a click at 400,240 loads the Shop scene, with the server up and with it down.
 */
using Xunit;

public class SplashTests
{
	/// <summary>
	/// Throws if Show prints no RunningText line; only the prefix and one space are cut, so the
	/// window's leading blanks stay.
	/// </summary>
	static string Running(Play play) =>
		play.Show().Split('\n').First(l => l.StartsWith("RunningText:")).Substring("RunningText: ".Length);

	[Fact]
	public void TitleScrollsTheServersMessageThenAClickLoadsTheGarage()
	{
		Play.ServerUp();
		using var play = new Play();
		play.Run("frames 150");
		Assert.Equal("", Running(play).Trim());
		// Half a second a step: the message enters the 30-wide window from the right.
		string text = "";
		// Polls until the text is non-blank, giving up after 80 steps of 15 frames.
		for (int i = 0; i < 80 && text.Trim() == ""; i++)
		{
			play.Run("frames 15");
			text = Running(play);
		}
		Assert.Equal(new string(' ', 30 - 1) + "W", text);
		play.Run("frames 15");
		// One step later, the text has shifted one character left.
		Assert.Equal(new string(' ', 30 - 2) + "We", Running(play));
		Assert.Contains("Scene loaded: Shop", play.Run("clickat 400 240", "frames 20"));
	}

	[Fact]
	public void WithTheServerDownTheTitleStillShowsAndAClickGoesOn()
	{
		Play.ServerUp(false);
		using var play = new Play();
		play.Run("frames 700");
		Assert.Equal("", Running(play).Trim());
		Assert.DoesNotContain("Exception", play.Output);
		Assert.Contains("Scene loaded: Shop", play.Run("clickat 400 240", "frames 20"));
	}
}
