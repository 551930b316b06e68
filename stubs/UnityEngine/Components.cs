// Stand-in for the Unity 4 engine (UnityEngine.dll): the built-in components. Nothing is drawn or
// heard: renderers, sounds and particles hold their values; cameras project and cast rays; box
// colliders and rigidbodies give the plain physics of ../../../shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }
	public class AudioClip : Object { public AudioClip(string name) { objectName = name; } }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material(string name) { objectName = name; }
		/// <summary>
		/// The copy takes the name, colour, texture and offset but not the values set through
		/// SetFloat, unlike Unity, whose copy carries every property of the source material.
		/// </summary>
		public Material(Material source)
		{
			objectName = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
		public void SetFloat(string property, float value) => floats[property] = value;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		[NonSerialized] Material instance;
		public Material material
		{
			get
			{
				// As in Unity, the first read gives this renderer its own copy of the shared material.
				if (instance == null) instance = sharedMaterial == null ? new Material("Default") : new Material(sharedMaterial);
				return instance;
			}
			set { instance = value; sharedMaterial = value; }
		}
		/// <summary>
		/// A box at the transform's position, sized by its world scale, as if every mesh were a
		/// unit cube; Unity sizes the box from the mesh itself.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class TrailRenderer : Renderer { public float time; }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class TextMesh : Component { public string text = ""; }

	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		/// <summary>The screen rectangle: the transform's x and y are viewport coordinates, its scale a
		/// share of the screen, and the pixel inset is added to both.</summary>
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w / 2 + pixelInset.x, p.y * Screen.height - h / 2 + pixelInset.y,
				w + pixelInset.width, h + pixelInset.height);
		}
		public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool isPlaying;
		/// <summary>
		/// Play only raises the flag, and only Stop lowers it, whereas in Unity isPlaying falls
		/// back to false once a clip that does not loop has finished.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public AnimationClip(string name, float length) { objectName = name; this.length = length; }
	}

	public class AnimationState
	{
		public string name;
		public float time, length;
		public WrapMode wrapMode;
		public bool enabled;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public List<AnimationClip> clips = new List<AnimationClip>();
		[NonSerialized] Dictionary<string, AnimationState> states;

		Dictionary<string, AnimationState> States => states ??= clips.ToDictionary(c => c.name,
			c => new AnimationState { name = c.name, length = c.length, wrapMode = c.wrapMode });
		public AnimationState this[string name] => States.TryGetValue(name, out var s) ? s : null;
		public void AddClip(AnimationClip c) { clips.Add(c); states = null; }

		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string name)
		{
			var s = this[name];
			if (s == null) return false;
			// A clip that is already playing goes on; the others stop.
			foreach (var o in States.Values) if (o != s) { o.enabled = false; o.time = 0; }
			s.enabled = true;
			return true;
		}
		internal override void Enabled() { if (playAutomatically) Play(); }
		internal override void Cloned() => states = null;

		internal void Advance(float dt)
		{
			foreach (var s in States.Values.Where(s => s.enabled))
			{
				s.time += dt;
				if (s.time >= s.length && (s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once))
				{
					s.enabled = false;
					s.time = 0;
				}
			}
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1, startSpeed = 5;
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		/// <summary>
		/// Does nothing in this stub, as no particles are simulated; in Unity it removes the
		/// particles already emitted.
		/// </summary>
		public void Clear() { }
	}

	public class ParticleEmitter : Component
	{
		public Vector3 worldVelocity;
	}

	public static class GL
	{
		public static bool revertBackfacing;
		public static void SetRevertBackfacing(bool revert) => revertBackfacing = revert;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;

		public static Camera main
		{
			get
			{
				var go = Engine.Find(g => g.tag == "MainCamera" && g.camera != null && g.camera.enabled);
				return go == null ? null : go.camera;
			}
		}
		public void ResetWorldToCameraMatrix() { }
		/// <summary>
		/// Gives the identity here, not a perspective matrix; Unity rebuilds the projection from
		/// the field of view, aspect and clip planes. The rays and screen points below do not use
		/// this matrix.
		/// </summary>
		public void ResetProjectionMatrix() => projectionMatrix = Matrix4x4.identity;

		float Tan => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		float Aspect => Screen.width * rect.width / (Screen.height * rect.height);

		public Ray ScreenPointToRay(Vector3 p)
		{
			float vx = (p.x - rect.x * Screen.width) / (rect.width * Screen.width) * 2 - 1;
			float vy = (p.y - rect.y * Screen.height) / (rect.height * Screen.height) * 2 - 1;
			Vector3 d = transform.rotation * new Vector3(vx * Tan * Aspect, vy * Tan, 1);
			return new Ray(transform.position + d * nearClipPlane, d);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float vx = l.x / (l.z * Tan * Aspect), vy = l.y / (l.z * Tan);
			return new Vector3((vx + 1) / 2 * rect.width * Screen.width + rect.x * Screen.width,
				(vy + 1) / 2 * rect.height * Screen.height + rect.y * Screen.height, l.z);
		}
	}

	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public RigidbodyConstraints constraints;
		public bool useGravity = true;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center, size = Vector3.one;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) if (t.rigidbody) return t.rigidbody; return null; }
		}
		/// <summary>The world box, from the transform's scale (parents included); rotation is left out.</summary>
		public Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(transform.lossyScale, size)));
		static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public class BoxCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) => Raycast(ray.origin, ray.direction, out hit, distance);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			hit = default;
			hit.distance = float.MaxValue;
			direction = direction.normalized;
			foreach (var c in Engine.Colliders())
			{
				if (!Hit(c.bounds, origin, direction, out float t, out Vector3 n) || t > distance || t >= hit.distance) continue;
				hit = new RaycastHit { collider = c, distance = t, point = origin + direction * t, normal = n };
			}
			return hit.collider != null;
		}
		public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out _);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) =>
			Raycast(start, end - start, out hit, (end - start).magnitude);

		/// <summary>Ray against box (slabs); a ray that starts inside the box, or on its face, does not hit it, as in Unity.</summary>
		static bool Hit(Bounds b, Vector3 o, Vector3 d, out float tNear, out Vector3 normal)
		{
			tNear = float.MinValue;
			float tFar = float.MaxValue;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float lo = b.min[i], hi = b.max[i], oi = o[i], di = d[i];
				if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				float sign = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
				if (t1 > tNear)
				{
					tNear = t1;
					normal = new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0);
				}
				tFar = Math.Min(tFar, t2);
			}
			return tNear <= tFar && tNear > 1e-4f;
		}
	}
}
