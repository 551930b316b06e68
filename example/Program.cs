// The host: plays the engine's part on the console. It builds the scenes, runs frames of 1/30 s,
// feeds input from commands on standard input and prints what is on screen.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public const float FrameTime = 1 / 30f;

		public static void Main(string[] args)
		{
			Start(args);
			string line;
			while (!Engine.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") Run(line);
		}

		/// <summary>Options: --platform NAME (a RuntimePlatform), --seed N. Starts at the scene Splash.</summary>
		public static void Start(params string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--platform") Application.platform = Enum.Parse<RuntimePlatform>(args[i + 1]);
				if (args[i] == "--seed") UnityEngine.Random.seed = int.Parse(args[i + 1]);
			}
			Engine.Reset();
			Scenes.Register();
			Engine.LoadScene("Splash");
		}

		public static void Run(string line)
		{
			var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return;
			int Int(int i, int fallback) => w.Length > i ? int.Parse(w[i]) : fallback;
			switch (w[0])
			{
				case "frames": Frames(Int(1, 1)); break;
				case "click": Click(string.Join(" ", w.Skip(1))); break;
				case "clickat": Press(new Vector3(Int(1, 0), Int(2, 0))); break;
				case "key": Key(Enum.Parse<KeyCode>(w[1]), Int(2, 1)); break;
				case "touch": Touch(new Vector2(Int(1, 0), Int(2, 0)), Int(3, 1)); break;
				case "type":
					if (!TouchScreenKeyboard.Type(line.Trim().Substring(4).Trim())) Console.WriteLine("No keyboard is open.");
					break;
				case "show": Show(); break;
				default: Console.WriteLine("Unknown command: " + w[0]); break;
			}
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !Engine.quit; i++)
			{
				Engine.Frame(FrameTime);
				Input.down.Clear();
				Array.Clear(Input.mouseDown);
				Array.Clear(Input.mouseUp);
			}
		}

		/// <summary>Presses the mouse for one frame and releases it the next.</summary>
		public static void Press(Vector3 at)
		{
			Input.mousePosition = at;
			Input.mouse[0] = Input.mouseDown[0] = true;
			Frames(1);
			Input.mouse[0] = false;
			Input.mouseUp[0] = true;
			Frames(1);
		}

		/// <summary>Clicks the first active object of that name that is on screen: its GUITexture, or its
		/// collider seen through the main camera.</summary>
		public static void Click(string name)
		{
			foreach (var g in Engine.Objects.Where(o => o.name == name && o.activeInHierarchy))
			{
				Vector3 p;
				if (g.guiTexture) { var r = g.guiTexture.GetScreenRect(); p = new Vector3(r.x + r.width / 2, r.y + r.height / 2, 1); }
				else if (g.collider && Camera.main) p = Camera.main.WorldToScreenPoint(g.collider.bounds.center);
				else continue;
				if (!OnScreen(p)) continue;
				Press(new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y)));
				return;
			}
			Console.WriteLine(name + " is not on screen.");
		}

		public static void Key(KeyCode key, int n)
		{
			Input.held.Add(key);
			Input.down.Add(key);
			Frames(n);
			Input.held.Remove(key);
		}

		/// <summary>A touch held for n frames, ended on the last.</summary>
		public static void Touch(Vector2 at, int n)
		{
			for (int i = 0; i < n; i++)
			{
				var phase = i == n - 1 ? TouchPhase.Ended : i == 0 ? TouchPhase.Began : TouchPhase.Stationary;
				Input.touches = new[] { new UnityEngine.Touch { position = at, phase = phase } };
				Frames(1);
			}
			Input.touches = new UnityEngine.Touch[0];
		}

		/// <summary>The scene's name, then each active text in view that has not been scaled away.</summary>
		public static void Show()
		{
			Console.WriteLine("scene: " + Engine.sceneName);
			foreach (var g in Engine.Objects.Where(o => o.activeInHierarchy))
			{
				string text = null;
				var mesh = g.GetComponent<TextMesh>();
				if (mesh != null && Camera.main && Math.Abs(g.transform.lossyScale.y) > 1e-3f && OnScreen(Camera.main.WorldToScreenPoint(g.transform.position)))
					text = mesh.text;
				var gui = g.guiText;
				if (gui != null && gui.enabled) text = gui.text;
				if (text != null) Console.WriteLine(Path(g.transform) + ": " + text.Replace("\n", "\\n"));
			}
		}

		static bool OnScreen(Vector3 p) => p.z > 0 && p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height;

		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
