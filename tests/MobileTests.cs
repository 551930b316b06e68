/*
 * Plays the game through the Play host, once as Android and once on the default platform. The
 * first test checks that the on-screen stick steers and the fire button shoots, and that both hide
 * while paused or after death. The second checks that the help panel opens and closes by click or
 * touch, and that the share button opens a link.
 */
using UnityEngine;
using Xunit;

public class MobileTests
{
	[Fact]
	public void TheStickSteersTheFireButtonShootsAndBothHideWhilePausedOrDead()
	{
		using var play = new Play("", "--platform", "Android");
		var player = play.ToRide(200);
		var stick = Play.Get<Joystick>(player, "joyStick");
		var shoot = Play.Get<GUITexture>(player, "shootBtn");
		Assert.True(stick.gameObject.activeSelf);
		Assert.True(shoot.gameObject.activeSelf);
		play.Run("touch 260 171 20");
		// DeltaAngle maps the z angle into -180..180, so a tilt to 350 degrees reads as -10; the
		// player must lean more than that.
		Assert.True(Mathf.DeltaAngle(0, player.transform.eulerAngles.z) < -10);
		Assert.True(player.transform.position.x > 0.5f);
		play.Run("touch 750 170 2");
		Assert.True(Engine.Objects.Count(b => b.name == "Bullet(Clone)" && b.activeSelf) >= 2);
		play.Run("click PauseBtn", "frames 1");
		Assert.False(stick.gameObject.activeSelf);
		Assert.False(shoot.gameObject.activeSelf);
		play.Run("click Resume", "frames 1");
		Assert.True(stick.gameObject.activeSelf);
		player.GetComponent<Health>().Hurt(1000);
		play.Run("frames 100");
		Assert.False(stick.gameObject.activeSelf);
		Assert.False(shoot.gameObject.activeSelf);
		play.Run("click Continue", "frames 2");
		Assert.True(stick.gameObject.activeSelf);
		Assert.True(shoot.gameObject.activeSelf);
	}

	[Fact]
	public void OnScreenButtonsShowAndHideOnAClickOrAnEndedTouchAndFBShareShares()
	{
		using var play = new Play();
		play.ToRide(10);
		Assert.Contains("HelpPanel/Text: LEAN", play.Run("click HelpBtn", "frames 1", "show"));
		Assert.False(GameObject.Find("HelpBtn"));
		play.Run("touch 760 360 3");
		Assert.False(GameObject.Find("HelpPanel"));
		Assert.True(GameObject.Find("HelpBtn"));
		Play.Find<Player>("Player").GetComponent<Health>().Hurt(1000);
		// The stub's OpenURL prints "OpenURL: " and the address, so the share link shows up in the
		// run's output.
		Assert.Contains("OpenURL: https://www.facebook.com/sharer/", play.Run("frames 300", "click FBShare"));
	}
}
