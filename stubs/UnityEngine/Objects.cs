// Stand-in for the Unity 4 engine (UnityEngine.dll): the object model. Objects, game objects,
// components and the transform hierarchy behave as Unity's do for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public class HideInInspector : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		[NonSerialized] internal string objectName;
		[NonSerialized] internal bool destroyed;
		public virtual string name { get => objectName; set => objectName = value; }
		/// <summary>
		/// Only this truth test treats a destroyed object as gone; == and != are not overloaded
		/// here, so a destroyed object compared with null gives false, unlike Unity, where it
		/// compares equal to null.
		/// </summary>
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static Object Instantiate(Object original) => Engine.Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Engine.Clone(original, Tuple.Create(position, rotation));
		/// <summary>
		/// Gives the bare name, unlike Unity, which adds the type in brackets after it.
		/// </summary>
		public override string ToString() => name;
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true, isPrefab;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			objectName = name;
			AddComponent(typeof(Transform));
			Engine.Register(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => Engine.SetActive(this, value);
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in transform) t.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}
		public bool CompareTag(string t) => tag == t;

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			foreach (Transform t in transform)
				if (c == null) c = t.gameObject.GetComponentInChildren(type);
			return c;
		}

		public static GameObject Find(string name) => Engine.Find(g => g.name == name);
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Find(g => g.tag == tag);

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public bool CompareTag(string t) => owner.tag == t;
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public Component GetComponent(string type) => owner.GetComponent(type);
		public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
		public Component GetComponentInChildren(Type type) => owner.GetComponentInChildren(type);
		public Rigidbody rigidbody => owner.rigidbody;
		public Collider collider => owner.collider;
		public Renderer renderer => owner.renderer;
		public AudioSource audio => owner.audio;
		public Camera camera => owner.camera;
		public Animation animation => owner.animation;
		public GUIText guiText => owner.guiText;
		public GUITexture guiTexture => owner.guiTexture;
		public ParticleSystem particleSystem => owner.particleSystem;
		public ParticleEmitter particleEmitter => owner.particleEmitter;
		internal virtual void Enabled() { }
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (owner != null && owner.activeInHierarchy && Engine.Live(owner)) Engine.SendEnable(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal List<Engine.Invocation> invokes = new List<Engine.Invocation>();
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void InvokeRepeating(string method, float time, float repeatRate) =>
			invokes.Add(new Engine.Invocation { method = method, at = Time.time + time, repeat = repeatRate });
		public void CancelInvoke(string method) => invokes.RemoveAll(i => i.method == method);
		public bool IsInvoking(string method) => invokes.Exists(i => i.method == method);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentT;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				rotation = r;
				position = p;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) => Math.Abs(b) < 1e-6f ? 0 : a / b;

		public Transform root => parentT == null ? this : parentT.root;
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
		public Quaternion rotation
		{
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set
			{
				if (parentT == null) { localPosition = value; return; }
				Vector3 l = Quaternion.Inverse(parentT.rotation) * (value - parentT.position), s = parentT.lossyScale;
				localPosition = new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
			}
		}
		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			if ((worldPosition - position).magnitude > 1e-5f) rotation = Quaternion.LookRotation(worldPosition - position);
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
