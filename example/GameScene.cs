// The host's builder of the scene "Game": the ride. The camera carries the managers and the
// screens; the road is made of level parts that the LevelManager pools.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static T Fx<T>(string name) where T : Component
		{
			var g = Obj(name);
			var c = g.AddComponent<T>();
			if (c is ParticleSystem) g.AddComponent<Explotion>();
			return Engine.Prefab(c);
		}

		static LevelPart Part(string name, LevelPartTipe tipe, float length, bool walls)
		{
			var g = Obj(name);
			var nsp = Obj("NSP", g.transform, new Vector3(0, 0, length)).transform;
			Obj("Cube", g.transform, new Vector3(0, -0.5f, length / 2), new Vector3(12, 1, length)).AddComponent<BoxCollider>();
			if (walls)
				foreach (float x in new[] { -6.5f, 6.5f })
					Obj("Wall", g.transform, new Vector3(x, 2, length / 2), new Vector3(1, 4, length)).AddComponent<BoxCollider>();
			return Add<LevelPart>(g, "tipe", tipe, "NSP", nsp);
		}

		static Obstacle ObstaclePrefab(string name, string tag, hitAction whenHit, float damage, float fuel, float speedReduce, ParticleSystem fx)
		{
			var g = Obj(name, null, Vector3.zero, new Vector3(1.5f, 1, 1));
			g.tag = tag;
			Add<BoxCollider>(g, "isTrigger", true);
			g.AddComponent<Renderer>();
			Add<Health>(g, "maxHealth", 20f);
			if (tag == "Bonus") Add<Rotator>(g, "localRotation", new Vector3(0, 90, 0));
			return Engine.Prefab(Add<Obstacle>(g, "fixedDamage", damage, "fuelDamage", fuel, "speedReduce", speedReduce, "whenHit", whenHit, "hitFx", fx));
		}

		static Enemy EnemyPrefab(string name, OnDie onDie, int prize, Transform round, float damage)
		{
			var g = Obj(name);
			g.tag = "Enemy";
			g.AddComponent<Rigidbody>();
			Add<BoxCollider>(g, "center", new Vector3(0, 0.5f, 0), "size", new Vector3(1.2f, 1, 2.2f));
			Add<Health>(g, "maxHealth", 60f);
			foreach (float z in new[] { -0.8f, 0.8f }) Add<Tire>(Obj("Wheel", g.transform, new Vector3(0, 0.3f, z)), "dir", TireDirection.x);
			if (round != null)
			{
				var turret = Obj("Turret", g.transform, new Vector3(0, 1.2f, 0));
				Add<Gun>(turret, "damage", (int)damage, "burst", 1, "capacity", -1, "heat", 5f, "RoF", 2f, "range", 100f, "bullet1", round);
				Add<Turret>(turret, "range", 20f, "trackSpeed", 3f);
			}
			return Engine.Prefab(Add<Enemy>(g, "onDie", onDie, "credPrize", prize, "minSpeed", 10f, "maxSpeed", 30f, "speedUpWhenClose", onDie == OnDie.rollAndBurn,
				"burning", Fx<ParticleEmitter>("Burning"), "fireAndSmoke", Fx<ParticleEmitter>("FireAndSmoke"), "explotion", Fx<ParticleSystem>("Explosion")));
		}

		/// <summary>A screen that hangs before the camera, with its click sound.</summary>
		static GameObject Screen3D(string name, params object[] buttons)
		{
			var g = Group(name, null, buttons);
			g.AddComponent<AudioSource>();
			return g;
		}

		static GameObject Group(string name, Transform parent, params object[] buttons)
		{
			var g = Obj(name, parent);
			for (int i = 0; i < buttons.Length; i += 2)
				Btn((string)buttons[i], g.transform, (Vector3)buttons[i + 1], ((string)buttons[i]).ToUpper(), 0.3f, 0.1f);
			return g;
		}

		/// <summary>The game-over and the finish screen: the same prefab, two titles.</summary>
		static GameOver GameOverPrefab(string title)
		{
			var g = Screen3D(title.Replace(" ", ""));
			Text("Title", g.transform, new Vector3(0, 0.42f, 0), title);
			Text("Text", Obj("Pivot", g.transform, new Vector3(0, 0.3f, 0)).transform, Vector3.zero, "");
			var choice = Group("ContinueSubmit", g.transform, "Continue", new Vector3(-0.2f, 0, 0), "SubmitScore", new Vector3(0.2f, 0, 0),
				"Garage", new Vector3(-0.2f, -0.2f, 0), "Restart", new Vector3(0.2f, -0.2f, 0));
			var codes = Group("ContinueGroup", g.transform, "InputPanel1", new Vector3(0, 0.1f, 0), "InputPanel2", new Vector3(0, -0.05f, 0),
				"Submit", new Vector3(0, -0.2f, 0));
			var code1 = Text("Code", codes.transform.FindChild("InputPanel1"), new Vector3(0, 0, -0.5f), "");
			var code2 = Text("Code", codes.transform.FindChild("InputPanel2"), new Vector3(0, 0, -0.5f), "");
			var submit = Group("SubmitGroup", g.transform, "Yes", new Vector3(-0.2f, -0.1f, 0), "No", new Vector3(0.2f, -0.1f, 0));
			Text("Text", submit.transform, new Vector3(0, 0.1f, 0), "SUBMIT YOUR SCORE?");
			var fb = Group("ConnectFBGroup", g.transform, "No", new Vector3(0.2f, -0.1f, 0));
			Add<FacebookSignIn>(Btn("ConnectWithFB", fb.transform, new Vector3(-0.2f, -0.1f, 0), "CONNECT WITH FACEBOOK", 0.3f, 0.1f));
			var submitting = Obj("SubmitingGroup", g.transform);
			Text("Text", submitting.transform, Vector3.zero, "SUBMITTING...");
			var error = Group("ErrorGroup", g.transform, "Back", new Vector3(0, -0.2f, 0));
			Text("Text", error.transform, new Vector3(0, 0.1f, 0), "");
			// A GUITexture is placed in viewport space by its world position: the screen hangs 1 ahead of
			// the camera, which rides at about (0, 1.5, -5).
			Add<Button>(Gui("FBShare", g.transform, 0.3f, -0.65f, 0, 0).gameObject, "width", 96f, "height", 48f);
			return Engine.Prefab(Add<GameOver>(g, "continues", choice.transform.FindChild("Continue/Text").GetComponent<TextMesh>(),
				"continueSubmit", choice, "continueGroup", codes, "enterCodeText1", code1, "enterCodeText2", code2, "submitGroup", submit,
				"connectFBGroup", fb, "submitingGroup", submitting, "errorGroup", error));
		}

		static void Game()
		{
			Guns();
			var cam = MainCamera(new Vector3(0, 1.5f, -5));
			var ct = cam.transform;
			var go = cam.gameObject;
			go.AddComponent<AudioSource>();

			// The road: a head part in the scene, the pooled parts of each theme as prefabs.
			var head = Part("HeadPart", LevelPartTipe.highway, 40, false);
			var highway = new[] { Part("Highway", LevelPartTipe.highway, 40, false), Part("HighwayLeft", LevelPartTipe.highway, 40, false) };
			var tunnel = new[] { Part("Tunnel", LevelPartTipe.tunnel, 40, true), Part("TunnelRight", LevelPartTipe.tunnel, 40, true) };
			var sewer = new[] { Part("Sewer", LevelPartTipe.sewer, 40, true), Part("SewerLeft", LevelPartTipe.sewer, 40, true) };
			foreach (var p in highway) Engine.Prefab(p);
			foreach (var p in tunnel) Engine.Prefab(p);
			foreach (var p in sewer) Engine.Prefab(p);
			var entrance = Engine.Prefab(Part("TunnelEntrance", LevelPartTipe.tunnel, 40, true));

			var hitFx = Fx<ParticleSystem>("HitFx");
			var obstacles = new[] { ObstaclePrefab("Barrier", "Untagged", hitAction.spawnParticles, 10, 5, 0.5f, hitFx) };
			var bonus = new[] { ObstaclePrefab("Fuel", "Bonus", hitAction.deactivate, 0, -30, 0, null) };
			var cones = new[] { ObstaclePrefab("Cone", "Untagged", hitAction.spin, 2, 0, 0.1f, hitFx) };
			var lamp = Obj("Lamp", null, Vector3.zero, new Vector3(0.3f, 4, 0.3f));
			lamp.AddComponent<Renderer>();
			lamp.AddComponent<Mover>();
			Add<RandomMaterial>(lamp, "materials", new[] { Mat("LampBlue"), Mat("LampRed") });
			var siren = Obj("Siren");
			siren.AddComponent<AudioSource>();
			siren.AddComponent<Mover>();
			siren.AddComponent<RandomlyDisableSound>();

			var spark = Fx<ParticleSystem>("Spark");
			var homing = Obj("HomingRound");
			Add<Bullets>(homing, "speed", 5f);
			homing.AddComponent<HeadUps>();
			var grenade = Obj("GrenadeRound", null, Vector3.zero, Vector3.one * 0.3f);
			Add<Rigidbody>(grenade, "useGravity", false);
			grenade.AddComponent<BoxCollider>();
			Add<TrailRenderer>(grenade, "time", 0.3f);
			grenade.AddComponent<Bullets>();
			Add<Grenade>(grenade, "sparkS", spark, "speed", 15f);
			var enemies = new[] {
				EnemyPrefab("Car", OnDie.explode, 50, Engine.Prefab(homing).transform, 5),
				EnemyPrefab("Truck", OnDie.slowDown, 80, Engine.Prefab(grenade).transform, 10),
				EnemyPrefab("Biker", OnDie.rollAndBurn, 30, null, 0) };

			// The camera's screens: the HUD, pause, loading, and the panels the player makes.
			var gui = Obj("gui", ct, new Vector3(0, 0, 1.5f));
			var overHeat = Obj("OverHeatSign", gui.transform, new Vector3(0, 0.3f, 0));
			Text("Text", overHeat.transform, Vector3.zero, "OVERHEAT");
			Add<HoloGUI>(gui, "healthMat", Mat("Health"), "fuelMat", Mat("Fuel"), "lgunMat", Mat("LeftGun"), "rgunMat", Mat("RightGun"),
				"continues", Text("Continues", gui.transform, new Vector3(-0.7f, 0.4f, 0), ""), "distance", Text("Distance", gui.transform, new Vector3(0, 0.4f, 0), ""),
				"credits", Text("Bounty", gui.transform, new Vector3(0.7f, 0.4f, 0), ""), "overHeatSign", overHeat);
			Obj("GUI", ct, new Vector3(0, 0, 1));
			Btn("PauseBtn", ct, new Vector3(1.5f, 0.85f, 2), "II", 0.2f, 0.2f);
			var loading = Obj("LoadingScreen", ct, new Vector3(0, 0, 0.9f));
			Text("Text", loading.transform, Vector3.zero, "LOADING...");
			Add<StaticParticle>(Obj("Dust", ct, new Vector3(0, 0, 5))).gameObject.AddComponent<ParticleEmitter>();
			Obj("MirrorCamera").AddComponent<MirrorCamera>();

			var pause = Screen3D("PauseMenu", "Resume", new Vector3(0, 0.1f, 0), "Restart", new Vector3(0, -0.02f, 0), "Garage", new Vector3(0, -0.14f, 0),
				"Quit", new Vector3(0, -0.26f, 0), "Music", new Vector3(-0.35f, -0.26f, 0), "Sound", new Vector3(0.35f, -0.26f, 0));
			Add<Pause>(pause, "score", Text("Score", pause.transform, new Vector3(-0.2f, 0.25f, 0), ""), "bounty", Text("Bounty", pause.transform, new Vector3(0.2f, 0.25f, 0), ""));

			var panel = Obj("CheckPointPanel");
			var panelCam = Obj("PanelCamera", panel.transform).AddComponent<Camera>();
			var label = Obj("Label", panel.transform, new Vector3(0, 0.8f, 0));
			var drink = Obj("Aliando", panel.transform);
			var anim = Add<Animation>(drink, "playAutomatically", false);
			anim.AddClip(new AnimationClip("Aliando Drinl Animation", 1.5f));
			Add<CheckPointAnimator>(panel, "curSceneCam", panelCam, "label", label.transform, "labelText", Add<GUIText>(label));

			var stick = Obj("Joystick", null, new Vector3(0.15f, 0.2f, 0), new Vector3(0, 0, 1));
			stick.AddComponent<GUITexture>();
			stick.AddComponent<Joystick>();
			var shoot = Gui("ShootBtn", null, 0.85f, 0.2f, 0, 0);
			var help = Obj("HelpPanel");
			Add<GUIText>(Obj("Text", help.transform, new Vector3(0.5f, 0.75f, 0)), "text", "LEAN WITH THE ARROWS OR THE STICK, FIRE WITH SPACE OR THE FIRE BUTTON");
			var helpBtn = Gui("HelpBtn", null, 0.05f, 0.9f, 0, 0).gameObject;
			Add<Button>(helpBtn, "width", 48f, "height", 48f, "somethingToShow", help, "somethingToHide", helpBtn);
			Add<Button>(Gui("CloseHelp", help.transform, 0.95f, 0.75f, 0, 0).gameObject, "width", 48f, "height", 48f, "somethingToShow", helpBtn, "somethingToHide", help);
			help.SetActive(false);

			// The rider: the starting model plays first, then the ride model takes over.
			var player = Obj("Player", null, new Vector3(0, 0, 0));
			player.tag = "Player";
			player.AddComponent<Rigidbody>();
			Add<BoxCollider>(player, "center", new Vector3(0, 0.6f, 0), "size", new Vector3(0.6f, 1.2f, 1.8f));
			player.AddComponent<AudioSource>();
			Add<Health>(player, "maxHealth", 100f);
			var starting = Obj("Starting", player.transform);
			Add<Animation>(starting, "clip", new AnimationClip("Starting", 4)).AddClip(starting.animation.clip);
			var startBody = Obj("Body", starting.transform);
			Obj("GunPodL", startBody.transform, new Vector3(-0.3f, 0.6f, 0.4f));
			Obj("GunPodR", startBody.transform, new Vector3(0.3f, 0.6f, 0.4f));
			var ride = Obj("Ride", player.transform);
			var rideAnim = Add<Animation>(ride, "playAutomatically", false);
			rideAnim.AddClip(new AnimationClip("ride", 1) { wrapMode = WrapMode.Loop });
			rideAnim.AddClip(new AnimationClip("Stop", 1.5f) { wrapMode = WrapMode.ClampForever });
			var swingarm = Obj("Swingarm", Obj("Body", ride.transform).transform);
			Obj("Rear Tire", swingarm.transform, new Vector3(0, 0.3f, -0.7f)).AddComponent<Renderer>();
			ride.SetActive(false);
			var rider = Obj("Rider", player.transform, new Vector3(0, 1, 0));
			rider.AddComponent<KeepHead>();
			var riderHead = Obj("Head", rider.transform, new Vector3(0, 0.5f, 0));
			Obj("Visor", riderHead.transform).AddComponent<Lookdown>();
			var cross = Gui("CrossHair", null, 0.5f, 0.55f, 0.05f, 0.08f).gameObject;
			var count = Obj("CountDown", null, new Vector3(0.5f, 0.6f, 0));
			var hurt = Gui("HurtIndicator", null, 0.5f, 0.5f, 1, 1);
			Add<Player>(player, "crossHair", cross, "head", riderHead.transform, "countDownText", Add<GUIText>(count), "checkPointIndicator", Engine.Prefab(panel.GetComponent<CheckPointAnimator>()),
				"checkPointDistances", new[] { 100, 120, 140, 160, 180, 200, 220, 240 }, "joyStick", Engine.Prefab(stick.GetComponent<Joystick>()), "shootBtn", shoot,
				"deathFX", Fx<ParticleEmitter>("DeathFX"), "pause", Engine.Prefab(pause.GetComponent<Pause>()), "gameOver", GameOverPrefab("GAME OVER"),
				"finished", GameOverPrefab("FINISHED"), "ride", ride, "starting", starting, "hurtIndicator", hurt);

			// The managers ride on the camera, the scene's first object, so their pools stand before the
			// road's head part asks for parts.
			Add<LevelManager>(go, "poolPerPartCount", 3, "highWayParts", highway, "tunnelWayParts", tunnel, "sewerWayParts", sewer, "roadMat", Mat("Road"), "tunnelEntrance", entrance,
				"highWayMusic", new AudioClip("Highway"), "tunnelMusic", new AudioClip("Tunnel"), "sewerMusic", new AudioClip("Sewer"));
			Add<ObstacleManager>(go, "obstacles", obstacles, "bonus", bonus, "cones", cones);
			Add<DecorManager>(go, "deco", new[] { Engine.Prefab(lamp), Engine.Prefab(siren) });
			Add<EnemyManager>(go, "enemies", enemies);
			Add<SmoothFollow>(go, "target", player.transform, "distance", 5f, "height", 1.5f);
		}
	}
}
