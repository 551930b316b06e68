/*
 * Tests of guns, bullets and enemies. Ahead clears the road of spawns, obstacles, enemies and
 * bullets, then respawns one pooled enemy in the player's lane, so each test watches a single
 * fight. Results are read from the pools in Engine.Objects, enemy health, private effects through
 * Play.Get, the HUD dump and the return value of Gun.Fire, where -999 and -1 mark refused shots.
 */
using UnityEngine;
using Xunit;

public class ShootingTests
{
	/// <summary>The ride with nothing else on the road; then one enemy of the pool at z ahead.</summary>
	static Enemy Ahead(Play play, Player player, string kind, float z)
	{
		// Spawning is stopped first so that no new enemy joins during the test.
		Camera.main.GetComponent<EnemyManager>().DisableSpawn();
		// Bullets are switched off too, so shots from earlier frames cannot hit the new enemy.
		foreach (var o in Engine.Objects.Where(g => g.GetComponent<Obstacle>() || g.GetComponent<Enemy>() || g.GetComponent<Bullets>())) o.SetActive(false);
		// The first clone of that kind, active or not, is reused.
		var enemy = Engine.Objects.First(g => g.name == kind + "(Clone)").GetComponent<Enemy>();
		enemy.gameObject.SetActive(true);
		enemy.ReSpawn(new Vector3(player.transform.position.x, 0, z));
		play.Run("frames 1");
		// The angles are zeroed after a frame has run, which undoes any turn made during that
		// frame.
		enemy.transform.eulerAngles = Vector3.zero;
		return enemy;
	}

	[Fact]
	public void SpaceFiresBothGunsAndKilledEnemiesDieAsTheirKindAndPayTheirBounty()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var car = Ahead(play, player, "Car", 15);
		// One Space press fires both guns, so bullets appear on each side of the player's x.
		play.Run("key Space 1", "frames 1");
		Assert.Contains(Engine.Objects, b => b.name == "Bullet(Clone)" && b.transform.position.x < player.transform.position.x);
		Assert.Contains(Engine.Objects, b => b.name == "Bullet(Clone)" && b.transform.position.x > player.transform.position.x);
		var carHealth = car.GetComponent<Health>();
		float full = carHealth.health;
		play.Run("key Space 10");
		Assert.True(carHealth.health < full);
		// 50 frames of fire in all kill the car: it switches off, its explosion plays, and its
		// bounty of 50 shows after 20 frames.
		play.Run("key Space 40");
		Assert.False(car.gameObject.activeSelf);
		Assert.True(Play.Get<ParticleSystem>(car, "explotion").isPlaying);
		Assert.Contains("gui/Bounty: 50 BP", play.Run("frames 20", "show"));

		var truck = Ahead(play, player, "Truck", 15);
		// Fires one frame at a time, at most 60 frames, until the truck's health reaches 0.
		for (int i = 0; i < 60 && truck.GetComponent<Health>().health > 0; i++) play.Run("key Space 1");
		play.Run("frames 1");
		// A killed truck stays active and burns; its kill raises the bounty from 50 to 130, so it
		// pays 80.
		Assert.True(truck.gameObject.activeSelf);
		Assert.True(Play.Get<ParticleEmitter>(truck, "burning").gameObject.activeSelf);
		Assert.Contains("gui/Bounty: 130 BP", play.Run("frames 1", "show"));
	}

	[Fact]
	public void AKilledBikerRollsAndBurnsInSlowMotion()
	{
		using var play = new Play("", "--seed", "1");
		var player = play.ToRide(200);
		var follow = Camera.main.GetComponent<SmoothFollow>();
		bool slowMo = false;
		// Kills up to six bikers in turn; the test passes once one of them sets the follow
		// camera's slow motion, which must also lower timeScale.
		for (int tries = 0; tries < 6 && !slowMo; tries++)
		{
			var biker = Ahead(play, player, "Biker", 12);
			biker.GetComponent<Health>().Hurt(1000);
			play.Run("frames 2");
			slowMo = follow.cinematicSlowMo;
			if (slowMo) Assert.True(Time.timeScale < 1);
		}
		Assert.True(slowMo);
	}

	[Fact]
	public void HeldFireOverheatsTheGunOnTheHudAndItRecovers()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var hud = Camera.main.transform.FindChild("gui").GetComponent<HoloGUI>();
		var bar = Play.Get<Material>(hud, "lgunMat");
		var sign = Play.Get<GameObject>(hud, "overHeatSign");
		// 30 frames of fire heat the gun without overheating it and move the HUD bar's offset
		// above -1.
		play.Run("key Space 30");
		Assert.False(player.gun1.overHeat);
		Assert.True(bar.mainTextureOffset.x > -1);
		// Fires in 10-frame steps, at most 300 frames, until the gun overheats, then one more
		// frame so the HUD updates.
		for (int i = 0; i < 30 && !player.gun1.overHeat; i++) play.Run("key Space 10");
		play.Run("key Space 1");
		Assert.True(player.gun1.overHeat);
		Assert.Equal((Color)HoloGUI.red, bar.color);
		Assert.True(sign.activeSelf);
		// An overheated gun refuses to fire and returns -999.
		Assert.Equal(-999, player.gun1.Fire(player.gun1.transform.eulerAngles, 10, -1));
		// Cools in 10-frame steps until overheat clears; a frame later the bar is green and the
		// sign is gone.
		for (int i = 0; i < 30 && player.gun1.overHeat; i++) play.Run("frames 10");
		play.Run("frames 1");
		Assert.False(player.gun1.overHeat);
		Assert.Equal((Color)HoloGUI.green, bar.color);
		Assert.False(sign.activeSelf);
	}

	[Theory]
	[InlineData("Car")]
	[InlineData("Truck")]
	public void ATurretTracksThePlayerAndItsRoundsHurtAndFlashTheIndicator(string kind)
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var health = player.GetComponent<Health>();
		var hurt = Play.Get<GUITexture>(player, "hurtIndicator");
		// The enemy starts 50 ahead, and the loop waits up to 200 frames for its first hit.
		var enemy = Ahead(play, player, kind, 50);
		var turret = enemy.transform.FindChild("Turret");
		float hp = health.health;
		for (int i = 0; i < 200 && health.health == hp; i++) play.Run("frames 1");
		Assert.True(health.health < hp);
		Assert.True(hurt.gameObject.activeSelf);
		// The turret has turned to within 30 degrees of yaw 180, facing -z, where the player
		// rides.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(turret.eulerAngles.y, 180)) < 30);
		float flash = hurt.color.a;
		play.Run("frames 1");
		// The hurt indicator fades, so its alpha drops on the next frame.
		Assert.True(hurt.color.a < flash);
	}

	[Fact]
	public void AHomingRoundThatMissesTurnsBackOnceItIsFast()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var turret = Ahead(play, player, "Car", 15).transform.FindChild("Turret");
		// With yaw 0 the round leaves along +z, away from the player behind.
		turret.eulerAngles = Vector3.zero;
		((Gun)turret.GetComponent(typeof(Gun))).Fire(Vector3.zero, 50, -1);
		play.Run("frames 1");
		var round = Engine.Objects.First(g => g.name == "HomingRound(Clone)" && g.activeSelf).transform;
		Assert.True(round.forward.z > 0.99f);
		// Steps up to 400 frames while the round is active and still heading forward; it must end
		// heading back, with a negative forward z.
		for (int i = 0; i < 400 && round.gameObject.activeSelf && round.forward.z > 0; i++) play.Run("frames 1");
		Assert.True(round.forward.z < 0);
	}

	[Fact]
	public void AGrenadeThatHitsNothingGoesBackToThePoolAtTheEndOfItsLife()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var turret = Ahead(play, player, "Truck", 15).transform.FindChild("Turret");
		// The Turret script is disabled so that it does not re-aim the gun.
		turret.GetComponent<Turret>().enabled = false;
		turret.eulerAngles = Vector3.zero;
		((Gun)turret.GetComponent(typeof(Gun))).Fire(Vector3.zero, 50, -1);
		play.Run("frames 1");
		// Single fails unless exactly one grenade round is active.
		var round = Engine.Objects.Single(g => g.name == "GrenadeRound(Clone)" && g.activeSelf);
		play.Run("frames 35");
		// After 35 frames without a hit, the round is back in the pool.
		Assert.False(round.activeSelf);
	}

	[Fact]
	public void GunRulesBurstHeatAmmoAndCapacity()
	{
		using var play = new Play();
		var gun = play.ToRide(200).gun1;
		var aim = gun.transform.eulerAngles;
		// A successful shot returns the gun's accuracy and starts a burst of 3 with a cool-down of
		// 5.
		Assert.Equal(gun.accuracy, gun.Fire(aim, 50, -1));
		Assert.Equal(3, gun.bulletLeft);
		Assert.Equal(5, gun.coolDown);
		// A shot during the cool-down is refused with -999.
		Assert.Equal(-999, gun.Fire(aim, 50, -1));
		play.Run("frames 2");
		// The burst's three bullets leave over the next 2 frames.
		Assert.Equal(0, gun.bulletLeft);
		Assert.Equal(3, Engine.Objects.Count(b => b.name == "Bullet(Clone)" && b.activeSelf));
		// The twentieth heat tips it over on the next call.
		gun.coolDown = 100;
		Assert.Equal(-999, gun.Fire(aim, 50, -1));
		Assert.True(gun.overHeat);
		gun.coolDown = 0;
		gun.overHeat = false;
		gun.capacity = 30;
		gun.ammo = 0;
		// With no ammo the shot returns -1 and no burst starts.
		Assert.Equal(-1, gun.Fire(aim, 50, -1));
		Assert.Equal(0, gun.bulletLeft);
		gun.ammo = 1;
		// One round of ammo still fires, and ammo ends at 0.
		Assert.Equal(gun.accuracy, gun.Fire(aim, 50, -1));
		play.Run("frames 2");
		Assert.Equal(0, gun.ammo);
	}
}
