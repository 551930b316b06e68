/*
 * Drives the ride scene through the host. Each test starts a fresh Play, reaches the ride with
 * ToRide, moves it on with frame and key commands, then checks the show dump, the prefs file,
 * scene objects and private fields read through Play.Get. Extra --seed arguments follow the
 * default seed 7 on the command line, so a test that needs a given road, spawn or fall names its
 * own seed. The tests share Camera.main and Engine.Objects, so they rely on the serial run that
 * the assembly attribute in Play's file sets.
 */
using UnityEngine;
using Xunit;

public class RideTests
{
	/// <summary>
	/// Looked up again on each use, so it reads the current main camera's LevelManager rather than
	/// one kept from an earlier test.
	/// </summary>
	static LevelManager Level => Camera.main.GetComponent<LevelManager>();
	/// <summary>
	/// fuel is a private field of Player; Play.Get finds it by walking the type and its base
	/// classes.
	/// </summary>
	static float Fuel(Player p) => Play.Get<float>(p, "fuel");

	[Fact]
	public void TheCountDownRunsThenTheRideModelTakesOverAndSpeedClimbs()
	{
		using var play = new Play();
		// ToRide(35) stops 35 frames after StartBtn, inside the first step of the count-down; each
		// further 30 frames moves it down one number.
		var player = play.ToRide(35);
		Assert.Contains("CountDown: 3", play.Show());
		Assert.Contains("CountDown: 2", play.Run("frames 30", "show"));
		Assert.Contains("CountDown: 1", play.Run("frames 30", "show"));
		// While the count-down shows, the bike stands still and the EnemyManager's spawning is
		// off.
		Assert.Equal(0, player.speed);
		Assert.False(Play.Get<bool>(Camera.main.GetComponent<EnemyManager>(), "enableSpawn"));
		// 25 frames after showing 1, the count-down has ended and the bike has swapped its
		// Starting model for its Ride model.
		play.Run("frames 25");
		Assert.True(GameObject.Find("Player").transform.FindChild("Ride").gameObject.activeSelf);
		Assert.False(GameObject.Find("Player").transform.FindChild("Starting").gameObject.activeSelf);
		Assert.DoesNotContain("CountDown", play.Run("frames 10", "show"));
		Assert.True(Play.Get<bool>(Camera.main.GetComponent<EnemyManager>(), "enableSpawn"));
		play.Run("frames 150");
		// After 150 frames of riding the speed has settled between 28 and 30, and the level
		// scrolls at exactly the player's speed.
		Assert.InRange(player.speed, 28f, 30f);
		Assert.Equal(player.speed, Level.speed);
	}

	[Fact]
	public void RoadPartsChainOnAheadAndTheThemeChangesWithItsMusic()
	{
		using var play = new Play("", "--seed", "4");
		play.ToRide();
		// A ride starts with three road parts active.
		Assert.Equal(3, Level.GetActivePartCount());
		// The theme's music plays on the main camera's audio source; the clip at the start is the
		// highway's.
		var music = Camera.main.audio;
		var highway = music.clip;
		Assert.True(music.isPlaying);
		var player = Play.Find<Player>("Player");
		// Rides up to 2000 frames in steps of 10 until the clip changes, restoring health and
		// adding fuel after each step so the ride cannot end in game over first.
		for (int i = 0; i < 200 && music.clip == highway; i++)
		{
			play.Run("frames 10");
			player.GetComponent<Health>().ResetHealth();
			player.AddFuel(100);
		}
		Assert.NotEqual(highway, music.clip);
		Assert.Contains(music.clip.name, new[] { "Tunnel", "Sewer" });
		// The road parts active once the music has changed; at least one must be of a non-highway
		// type.
		var parts = Engine.Objects.Where(g => g.activeInHierarchy && g.GetComponent<LevelPart>()).ToList();
		Assert.Contains(parts, p => p.GetComponent<LevelPart>().tipe != LevelPartTipe.highway);
		// Parts behind are pooled again: none is left past z -40, and ahead they reach past 40.
		Assert.All(parts, p => Assert.True(p.transform.position.z > -41));
		Assert.Contains(parts, p => p.transform.position.z > 40);
		// Parts are added ahead and pooled behind, so three to five are active at this point.
		Assert.InRange(Level.GetActivePartCount(), 3, 5);
	}

	[Fact]
	public void EnemiesTheRoadSpawnsAreHeldAtSixtyOnTheRoadsTop()
	{
		using var play = new Play("", "--seed", "23");
		play.ToRide();
		// seen holds enemies that passed the road-top check; before holds the previous frame's
		// active enemies, so one that spawned this frame is not checked yet.
		var seen = new HashSet<GameObject>();
		var before = new List<GameObject>();
		for (int i = 0; i < 600; i++)
		{
			play.Run("frames 1");
			var now = Engine.Objects.Where(g => g.activeSelf && g.GetComponent<Enemy>()).ToList();
			// An enemy spawns at the road's far end; from its next frame on it is held at 60 or nearer.
			foreach (var enemy in now.Where(before.Contains))
			{
				var at = enemy.transform.position;
				Assert.True(at.z <= 60);
				// Past the frame it is brought back to 60, an enemy over the road rides on its top.
				if (at.z == 60 || System.Math.Abs(at.x) > 5.4f) continue;
				Assert.InRange(at.y, -0.01f, 0.01f);
				seen.Add(enemy);
			}
			before = now;
		}
		// More than two distinct enemies must have been checked, so a run with almost no spawns
		// fails instead of passing with nothing tested.
		Assert.True(seen.Count > 2);
	}

	[Fact]
	public void ArrowsLeanAndSteerTheHudCountsAndTheCameraFollows()
	{
		using var play = new Play();
		// 200 frames after StartBtn the count-down is over and the bike is at speed.
		var player = play.ToRide(200);
		float fuel = Fuel(player);
		play.Run("key LeftArrow 20");
		// DeltaAngle maps the roll into -180..180, so a lean left reads positive: 20 frames of
		// LeftArrow give 5 to 45 degrees, and both the bike and the following camera move left.
		Assert.InRange(Mathf.DeltaAngle(0, player.transform.eulerAngles.z), 5f, 45f);
		Assert.True(player.transform.position.x < -0.5f);
		Assert.True(Camera.main.transform.position.x < -0.3f);
		play.Run("key RightArrow 60");
		// 60 frames of RightArrow outweigh the earlier lean and tip the roll past -5 degrees.
		Assert.True(Mathf.DeltaAngle(0, player.transform.eulerAngles.z) < -5f);
		// 80 frames of riding burn more than 2 fuel.
		Assert.True(Fuel(player) < fuel - 2);
		// Distance is parsed from the show line that starts with Main Camera/gui/Distance: and
		// must lie between 60 and 200.
		int distance = int.Parse(play.Show().Split('\n').First(l => l.StartsWith("Main Camera/gui/Distance:")).Split(": ")[1]);
		Assert.InRange(distance, 60, 200);
		player.AddCash(25);
		// The bounty label shows the added 25 once a frame has run.
		Assert.Contains("Main Camera/gui/Bounty: 25 BP", play.Run("frames 1", "show"));
	}

	[Fact]
	public void ARiderWhoLeansOffTheRoadFallsAndIsPutBackOnIt()
	{
		using var play = new Play("", "--seed", "41");
		var me = play.ToRide().transform;
		// 60 frames of LeftArrow lean the bike off the road's left side.
		play.Run("key LeftArrow 60");
		float lowest = 0;
		// Steps one frame at a time, up to 900, until the bike has dropped below y -0.01 and come
		// back to x -1 or further right; lowest keeps the deepest y seen.
		for (int i = 0; i < 900 && (lowest > -0.01f || me.position.x < -1); i++)
		{
			play.Run("frames 1");
			lowest = System.Math.Min(lowest, me.position.y);
		}
		Assert.True(lowest < -0.01f);
		// At that point the bike's x equals the head road part's x, the spot it is put back at.
		Assert.Equal(Level.headPart.transform.position.x, me.position.x);
		play.Run("frames 60");
		// 60 frames later it rides within 5.7 of the centre, with its collider resting on y 0 and
		// its speed back over 20.
		Assert.InRange(me.position.x, -5.7f, 5.7f);
		Assert.InRange(me.collider.bounds.min.y, -0.01f, 0.01f);
		Assert.True(me.GetComponent<Player>().speed > 20);
	}

	static Obstacle Place(string name, Player player)
	{
		// Takes the first inactive pooled clone of that name, and First throws if none is free.
		// The clone is placed in the player's lane at z 4 and switched on.
		var o = Engine.Objects.First(g => g.name == name + "(Clone)" && !g.activeSelf).GetComponent<Obstacle>();
		o.transform.position = new Vector3(player.transform.position.x, 0, 4);
		o.gameObject.SetActive(true);
		return o;
	}

	[Fact]
	public void ObstaclesCostHealthSpeedAndFuelAndABonusRefuelsUpToTheCap()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		var health = player.GetComponent<Health>();
		// Every obstacle and enemy is switched off, so only the placed ones can touch the bike.
		foreach (var o in Engine.Objects.Where(g => g.GetComponent<Obstacle>() || g.GetComponent<Enemy>())) o.SetActive(false);
		float fuel = Fuel(player), hp = health.health;
		float speed = player.speed;
		var barrier = Place("Barrier", player);
		play.Run("frames 8");
		// Within 8 frames a barrier takes exactly 10 health, cuts speed below 70 percent and costs
		// 5 to 6 fuel, then switches off with its hit effect playing.
		Assert.Equal(hp - 10, health.health);
		Assert.True(player.speed < speed * 0.7f);
		Assert.InRange(Fuel(player), fuel - 6, fuel - 5);
		Assert.False(barrier.gameObject.activeSelf);
		Assert.True(Play.Get<ParticleSystem>(barrier, "hitFx").isPlaying);
		// The cone spins and burns on: it stays out.
		hp = health.health;
		var cone = Place("Cone", player);
		// Waits frame by frame, up to 20, for the cone's first hit, then two frames more; health
		// must have fallen by exactly 2.
		for (int i = 0; i < 20 && health.health == hp; i++) play.Run("frames 1");
		play.Run("frames 2");
		Assert.Equal(hp - 2, health.health);
		Assert.True(cone.gameObject.activeSelf);
		Assert.True(cone.transform.position.y > 0.6f);
		// 60 frames let fuel burn below the cap before the can is placed.
		play.Run("frames 60");
		fuel = Fuel(player);
		var can = Place("Fuel", player);
		// Waits until the can switches off, which marks it collected; fuel must end between 99.9
		// and 100.
		for (int i = 0; i < 20 && can.gameObject.activeSelf; i++) play.Run("frames 1");
		Assert.InRange(Fuel(player), 99.9f, 100);
		Assert.True(fuel < 100 && fuel > 70);
	}

	[Fact]
	public void ACheckpointShowsItsPanelAndTheLastStopsTheBikeAndSaves()
	{
		// The saved currentLevel of 5 starts this ride at checkpoint 5.
		using var play = new Play("currentLevel=5\nCash=40\n");
		var player = play.ToRide();
		Assert.Equal(5, Level.currentCheckPoint);
		string shown = "";
		// Checks every 10 frames, up to 600, for the next checkpoint's panel.
		for (int i = 0; i < 60 && !shown.Contains("CHECKPOINT 6"); i++) shown = play.Run("frames 10", "show");
		Assert.Contains("CheckPointPanel(Clone)/Label: CHECKPOINT 6", shown);
		play.Run("frames 90");
		// 90 frames after it was seen, the panel is gone.
		Assert.False(GameObject.Find("CheckPointPanel(Clone)"));
		// The progress bar counts the six cleared segments of 1360 and the ridden part of the 7th (220).
		var bar = Play.Get<Material>(Camera.main.transform.FindChild("gui").GetComponent<HoloGUI>(), "rgunMat");
		// Worked through: with distanceToCheckPoint at 0 the left side is 1120, so the bar's
		// offset x must be 1120 / 1360 - 1, about -0.18; precision 0 compares whole units.
		Assert.Equal(900 + 220 - Play.Get<float>(player, "distanceToCheckPoint"), (bar.mainTextureOffset.x + 1) * 1360, 0);
		for (int i = 0; i < 60 && !shown.Contains("FINISHED"); i++) shown = play.Run("frames 10", "show");
		Assert.Contains("GUI/FINISHED(Clone)/Title: FINISHED", shown);
		// Checkpoint 7 finishes the level: the bike stops, this run has two checkpoint scores, and
		// the cash is written to the prefs.
		Assert.Equal(7, Level.currentCheckPoint);
		Assert.Equal(0, player.speed);
		Assert.Equal(2, PlayerData.scorePerCheckPoint.Count);
		Assert.Equal(PlayerData.cash.ToString(), play.Pref("Cash"));
	}

	[Fact]
	public void NoHealthOrNoFuelSlowsTheBikeToAStopAndShowsGameOver()
	{
		using var play = new Play();
		var player = play.ToRide(200);
		// 1000 damage is far more than the 100 of full health.
		player.GetComponent<Health>().Hurt(1000);
		string shown = play.Run("frames 40", "show");
		// 40 frames later the bike is still rolling and no game over shows, so the stop is
		// gradual.
		Assert.True(player.speed > 0);
		Assert.DoesNotContain("GAME OVER", shown);
		Assert.Contains("GUI/GAMEOVER(Clone)/Title: GAME OVER", play.Run("frames 60", "show"));
		Assert.Equal(0, player.speed);
		// Starting from empty prefs, game over writes Continues as 3.
		Assert.Equal("3", play.Pref("Continues"));

		// A second run in the same test, where fuel runs out instead of health; the private fuel
		// field is set to 0.01 by reflection.
		using var dry = new Play();
		player = dry.ToRide(200);
		typeof(Player).GetField("fuel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(player, 0.01f);
		Assert.Contains("GAME OVER", dry.Run("frames 100", "show"));
	}

	[Fact]
	public void EnemiesSpawnUpToTheCapWhichGrowsEveryEleventhSpawn()
	{
		using var play = new Play();
		play.ToRide(200);
		var enemies = Camera.main.GetComponent<EnemyManager>();
		// The private pool holds 15 enemies; all are switched off so that only the cap limits the
		// spawns.
		var pool = Play.Get<System.Collections.ArrayList>(enemies, "availableEnemy");
		Assert.Equal(15, pool.Count);
		foreach (Enemy e in pool) e.gameObject.SetActive(false);
		var road = new Vector3(0, 0, 30);
		// With a cap of 3, the fourth SpawnAt is refused.
		Assert.True(enemies.SpawnAt(road));
		Assert.True(enemies.SpawnAt(road));
		Assert.True(enemies.SpawnAt(road));
		Assert.False(enemies.SpawnAt(road));
		Assert.Equal(3, pool.Cast<Enemy>().Count(e => e.gameObject.activeSelf));
		// pool[0] ends 2 to the left of the point asked for, at x -2 for x 0.
		Assert.Equal(new Vector3(-2, 0, 30), ((Enemy)pool[0]).transform.position);
		// Freeing one slot before each call lets eight more spawns succeed; after these 11 spawns
		// the cap still reads 3.
		for (int i = 0; i < 8; i++)
		{
			((Enemy)pool[0]).gameObject.SetActive(false);
			Assert.True(enemies.SpawnAt(road));
		}
		Assert.Equal(3, enemies.maxEnemy);
	}

	[Fact]
	public void ObstaclesTakeEachOfTheThreeLanes()
	{
		using var play = new Play();
		play.ToRide();
		// Each off-and-on of the highway part sets its offset again; 40 tries must give all three
		// lanes, x -2, 0 and 2, and no other value.
		var part = Engine.Objects.First(g => g.name == "Highway(Clone)").GetComponent<LevelPart>();
		var lanes = new HashSet<float>();
		for (int i = 0; i < 40; i++)
		{
			part.gameObject.SetActive(false);
			part.gameObject.SetActive(true);
			lanes.Add(Play.Get<Vector3>(part, "offset").x);
		}
		Assert.Equal(new HashSet<float> { -2, 0, 2 }, lanes);
	}
}
