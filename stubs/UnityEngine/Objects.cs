// Stand-in for the engine: objects, game objects, components and the transform hierarchy.
// Objects live in memory only; there is no scene file, no serialization to disk and no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored. AddComponent adds no required components here, whereas Unity adds
		/// the required component along with the script.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public class Object
	{
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		/// <summary>False for null and for destroyed objects.</summary>
		public static implicit operator bool(Object o) => Alive(o);

		/// <summary>A destroyed object equals null.</summary>
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;

		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>Clones a game object, or the game object of a component, with its children.</summary>
		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

		/// <summary>Removed at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj) => Engine.Destroy(obj, 0);

		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

		public static void DestroyObject(Object obj) => Engine.Destroy(obj, 0);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		/// <summary>Keeps the object's root alive across level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			go.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		/// <summary>Active scene game objects, or the live components of that type on them.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<GameObject> live = Engine.scene.Where(g => g.activeInHierarchy).ToList();
			if (type == typeof(GameObject))
				return live.ToArray();
			return live.SelectMany(g => g.components).Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep;
		readonly Transform ownTransform;
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when a script sets a tag that is not
		/// defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.Track(this);
			ownTransform = (Transform)AddComponent(typeof(Transform));
		}

		public Transform transform => ownTransform;
		public NetworkView networkView => GetComponent(typeof(NetworkView)) as NetworkView;
		public AudioSource audio => GetComponent(typeof(AudioSource)) as AudioSource;
		public Animation animation => GetComponent(typeof(Animation)) as Animation;
		public Rigidbody rigidbody => GetComponent(typeof(Rigidbody)) as Rigidbody;
		public Collider collider => GetComponent(typeof(Collider)) as Collider;
		public Renderer renderer => GetComponent(typeof(Renderer)) as Renderer;
		public ParticleEmitter particleEmitter => GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;

		internal bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.holder = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		/// <summary>By class name, as the script languages allow.</summary>
		public Component AddComponent(string className) => AddComponent(Engine.TypeByName(className));

		public Component GetComponent(Type type) => components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c));

		public Component GetComponent(string type) => components.FirstOrDefault(c => Alive(c) && c.GetType().Name == type);

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy)
				return null;
			return GetComponent(type) ?? transform.children.Select(t => t.gameObject.GetComponentInChildren(type)).FirstOrDefault(c => c != null);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, new[] { value }, options == SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, new object[0], options == SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName) => SendMessage(methodName, SendMessageOptions.RequireReceiver);

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool require = options == SendMessageOptions.RequireReceiver;
			foreach (Transform t in transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy)
					require &= !Engine.Send(t.gameObject, methodName, new[] { value }, false);
			if (require)
				Debug.Log("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessageUpwards(string methodName, object value)
		{
			bool found = false;
			for (Transform t = transform; t != null; t = t.parent)
				found |= Engine.Send(t.gameObject, methodName, new[] { value }, false);
			if (!found)
				Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>There is no skeleton to pose here, so sampling a clip changes nothing.</summary>
		public void SampleAnimation(AnimationClip clip, float time) { }

		/// <summary>A leading '/' looks among root objects and walks the path; a plain name finds any active object.</summary>
		public static GameObject Find(string name)
		{
			if (!name.StartsWith("/"))
				return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
			foreach (GameObject root in Engine.scene.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy).ToList())
			{
				Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				if (t != null)
					return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array in this stub, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject holder;

		public GameObject gameObject => holder;
		public Transform transform => holder.transform;
		public override string name { get => holder.name; set => holder.name = value; }
		public string tag { get => holder.tag; set => holder.tag = value; }
		public NetworkView networkView => holder.networkView;
		public AudioSource audio => holder.audio;
		public Animation animation => holder.animation;
		public Rigidbody rigidbody => holder.rigidbody;
		public Collider collider => holder.collider;
		public Renderer renderer => holder.renderer;
		public ParticleEmitter particleEmitter => holder.particleEmitter;

		public Component GetComponent(Type type) => holder.GetComponent(type);
		public Component GetComponent(string type) => holder.GetComponent(type);
		public Component GetComponentInChildren(Type type) => holder.GetComponentInChildren(type);
		public void SendMessage(string methodName) => holder.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => holder.SendMessage(methodName, value);
		public void SendMessageUpwards(string methodName, object value) => holder.SendMessageUpwards(methodName, value);
		public void BroadcastMessage(string methodName) => holder.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => holder.BroadcastMessage(methodName, value, options);

		/// <summary>Copies what the engine keeps of a component when it clones one; references into the clone are remapped.</summary>
		internal virtual void CopyFrom(Component source, Func<object, object> remap) { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>Calls the named method of this script after time seconds.</summary>
		public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

		/// <summary>Runs to the first yield now; null or any value waits a frame, a WWW waits until it is done.</summary>
		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public static void print(object message) => Debug.Log(message);
	}

	public sealed class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		/// <summary>
		/// Scale is stored but never used by position, rotation or TransformDirection here.
		/// </summary>
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// Parent scale is left out here. World position is the parent's position plus the
			// parent's rotation times the local position, whereas Unity also scales the local
			// position by the parents' scale.
			get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
			set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		internal Transform root => parentTransform == null ? this : parentTransform.root;

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		/// <summary>A child by name, or a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		/// <summary>The children move to the root and keep their world place.</summary>
		public void DetachChildren()
		{
			foreach (Transform c in children.ToList())
				c.parent = null;
		}

		/// <summary>The direct children.</summary>
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(children.ToList().SelectMany(c => c.SelfAndDescendants()));
	}
}
