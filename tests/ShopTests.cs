/*
 * Tests of the garage scene reached through Play.ToShop: menu buttons move the camera between
 * states, Escape asks before quitting, and the weapon and paint screens buy, equip and save. Each
 * test checks labels in the show dump, the CameraManager's state and the prefs file.
 */
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Read again on each use from the current main camera.
	/// </summary>
	static CameraManager Cam => Camera.main.GetComponent<CameraManager>();

	[Fact]
	public void MenuButtonsMoveTheCameraAndSwitchTheGroups()
	{
		using var play = new Play();
		play.ToShop();
		Assert.Contains("MainBtns/CustomizeBtn/Text: CUSTOMIZE", play.Show());
		// 60 frames let the camera reach camPost[1], within 0.1, for the customize state.
		string customize = play.Run("click CustomizeBtn", "frames 60", "show");
		Assert.Equal(State.customize, Cam.state);
		Assert.Contains("WeaponBtn/Text: WEAPONS", customize);
		Assert.DoesNotContain("CustomizeBtn", customize);
		Assert.True(Vector3.Distance(Camera.main.transform.position, Cam.camPost[1].position) < 0.1f);
		Assert.Contains("MainBtns/CustomizeBtn", play.Run("click BackBtn", "frames 30", "show"));
		Assert.Equal(State.main, Cam.state);
		// With fresh prefs the options group shows the sound label as ON; Escape closes it.
		Assert.Contains("OptionGroup/SoundBtn/Text: SOUND    ON", play.Run("click OptionBtn", "frames 5", "show"));
		Assert.Contains("MainBtns/CustomizeBtn", play.Run("key Escape", "frames 5", "show"));
		// Credits is given 40 frames to reach its state, and Escape returns to main within 30.
		Assert.Contains("Credits/Text: CREDITS", play.Run("click CreditsBtn", "frames 40", "show"));
		Assert.Equal(State.credits, Cam.state);
		play.Run("key Escape", "frames 30");
		Assert.Equal(State.main, Cam.state);
	}

	[Fact]
	public void EscapeAsksToExitNoBringsTheMenuBackYesQuits()
	{
		using var play = new Play();
		play.ToShop();
		string asked = play.Run("key Escape", "frames 3", "show");
		Assert.Contains("BuyYesNo/ConfirmationText: EXIT GAME?", asked);
		Assert.DoesNotContain("CustomizeBtn", asked);
		string back = play.Run("click No", "frames 3", "show");
		Assert.Contains("MainBtns/CustomizeBtn", back);
		Assert.DoesNotContain("EXIT GAME?", back);
		// Yes prints Application.Quit and sets Engine.quit.
		Assert.Contains("Application.Quit", play.Run("key Escape", "frames 3", "click Yes"));
		Assert.True(Engine.quit);
	}

	/// <summary>
	/// Opens the weapon screen from the garage menu.
	/// </summary>
	static void ToWeapons(Play play) => play.Run("click CustomizeBtn", "frames 5", "click WeaponBtn", "frames 5");

	[Fact]
	public void BuyingAGunTakesItsPriceEquipsItAndSaves()
	{
		using var play = new Play("Cash=300\n");
		play.ToShop();
		ToWeapons(play);
		string shop = play.Show();
		// The show dump writes line breaks as a backslash followed by n. MachineGun shows no price
		// because it is owned from the start.
		Assert.Contains("WeaponGroup/Shotgun/PriceText: BUY FOR\\n300CR", shop);
		Assert.DoesNotContain("MachineGun/PriceText", shop);
		Assert.Contains("ConfirmationText: BUY THIS GUN\\nFOR 300CR", play.Run("click Shotgun", "frames 3", "show"));
		// The price equals the cash: it is bought, and all of it is spent.
		string bought = play.Run("click Yes", "frames 3", "show");
		// Buying writes Cash, Primary and the owned list, which ends with a comma after each clone
		// name.
		Assert.Contains("Cash: 0 BP", bought);
		Assert.DoesNotContain("Shotgun/PriceText", bought);
		Assert.Equal("0", play.Pref("Cash"));
		Assert.Equal("Shotgun", play.Pref("Primary"));
		Assert.Equal("MachineGun(Clone),Shotgun(Clone),", play.Pref("OwnedPrimary"));
		// An owned gun asks to equip instead of to buy; No leaves Primary as it is, and Yes on
		// MachineGun sets it back.
		Assert.Contains("ConfirmationText: EQUIP THIS GUN", play.Run("click Shotgun", "frames 3", "show"));
		play.Run("click No", "frames 3");
		Assert.Contains("ConfirmationText: EQUIP THIS GUN", play.Run("click MachineGun", "frames 3", "show"));
		play.Run("click Yes", "frames 3");
		Assert.Equal("MachineGun", play.Pref("Primary"));
	}

	[Fact]
	public void WithoutEnoughBPTheWarningShowsAndAClickClosesIt()
	{
		using var play = new Play("Cash=299\n");
		play.ToShop();
		ToWeapons(play);
		// 299 is one short of the price: Yes shows the warning and leaves the cash and the price
		// label as they were.
		string warned = play.Run("click Shotgun", "frames 3", "click Yes", "frames 3", "show");
		Assert.Contains("WeaponGroup/NotEnoughBP/Text: NOT ENOUGH BP", warned);
		Assert.Contains("Cash: 299 BP", warned);
		Assert.Contains("Shotgun/PriceText", warned);
		// A click elsewhere, here at 10 10, closes the warning; Primary was never written, so Pref
		// returns null.
		Assert.DoesNotContain("NOT ENOUGH BP", play.Run("clickat 10 10", "frames 3", "show"));
		Assert.Null(play.Pref("Primary"));
	}

	[Fact]
	public void APaintSlotPutsItsTextureOnTheBikeAndSavesTheSkin()
	{
		using var play = new Play();
		play.ToShop();
		// The Red(Clone) paint slot gives the bike's material the texture named Red and saves the
		// slot's name as Cloth.
		play.Run("click CustomizeBtn", "frames 5", "click PaintBtn", "frames 5", "click Red(Clone)", "frames 2");
		var bike = GameObject.Find("AliandoGarage").renderer.sharedMaterial;
		Assert.Equal("Red", bike.mainTexture.name);
		Assert.Equal("Red(Clone)", play.Pref("Cloth"));
	}

	[Fact]
	public void SoundAndMusicFlipTheirLabelsTheBikeAndTheMusic()
	{
		using var play = new Play();
		play.ToShop();
		string off = play.Run("click OptionBtn", "frames 3", "click SoundBtn", "frames 2", "click MusicBtn", "frames 2", "show");
		Assert.Contains("SoundBtn/Text: SOUND   OFF", off);
		Assert.Contains("MusicBtn/Text: MUSIC     OFF", off);
		Assert.False(PlayerData.sound);
		Assert.False(PlayerData.music);
		// Sound off sets the bike's audio volume to 0, and music off stops the CamTarget's audio.
		Assert.Equal(0, GameObject.Find("AliandoGarage").audio.volume);
		Assert.False(GameObject.Find("CamTarget").audio.isPlaying);
		// Clicking each button again turns them back on: volume 1 and the music playing.
		Assert.Contains("SoundBtn/Text: SOUND    ON", play.Run("click SoundBtn", "frames 2", "click MusicBtn", "frames 2", "show"));
		Assert.Equal(1, GameObject.Find("AliandoGarage").audio.volume);
		Assert.True(GameObject.Find("CamTarget").audio.isPlaying);
	}

	[Fact]
	public void StartShowsTheLoadingScreenAndLoadsTheRide()
	{
		using var play = new Play();
		play.ToShop();
		var loading = Play.Get<GameObject>(Camera.main.GetComponent<ShopManager>(), "loadingScreen");
		Assert.False(loading.activeSelf);
		// StartBtn loads the Game scene within the same Run, with no frames, and shows the loading
		// screen.
		Assert.Contains("Scene loaded: Game", play.Run("click StartBtn"));
		Assert.True(loading.activeSelf);
	}
}
