// Stand-in for the engine's object model (UnityEngine): objects, game objects, components,
// behaviours and scripts, with messages, coroutines and invokes run by StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		/// <summary>
		/// This compares references only, so a destroyed object does not Equals null here, though
		/// == treats it as null; Unity's Equals gives the same answer as ==.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Takes effect at the end of the frame: a game object with its children, or one component.</summary>
		public static void Destroy(Object obj) { if ((object)obj != null) Engine.pendingDestroy.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The original is cast to GameObject, so passing a component throws
			// InvalidCastException here; Unity clones the component's game object and returns the
			// cloned component.
			GameObject clone = Engine.Clone((GameObject)original);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Engine.Activate(clone);
			return clone;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		/// <summary>Components of active scene objects; the array's element type is the asked type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.SceneObjects().Where(g => g.active).SelectMany(g => g.components)
				.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool keepOnLoad, prefab, isActive = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		/// <summary>Prefabs (assets) and their children are outside the scene.</summary>
		internal bool isPrefab { get { return transform.root.gameObject.prefab; } }

		/// <summary>Per object, as in the engine: deactivating a parent leaves its children alone.</summary>
		public bool active
		{
			get { return isActive && !destroyed; }
			set
			{
				bool wake = value && !isActive;
				isActive = value;
				if (wake) Engine.Activate(this, false);
			}
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is MonoBehaviour) Engine.Deserialized(c);
			components.Add(c);
			if (type == typeof(Terrain)) Terrain.activeTerrain = (Terrain)c;
			if (active && !isPrefab) Engine.Awake(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type)
		{
			return transform.SelfAndDescendants().Where(t => t.gameObject.active)
				.SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(transform.SelfAndDescendants().Select(t => t.gameObject), methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.active && (g.name == name || name.Contains('/') && Engine.PathOf(g).EndsWith(name)));
		}
		/// <summary>
		/// An unknown tag gives null here and an empty array in FindGameObjectsWithTag; Unity
		/// throws when a tag is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.active && g.tag == tag).ToArray(); }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, null, options); }

		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public NetworkView networkView { get { return gameObject.networkView; } }
		public Animation animation { get { return gameObject.animation; } }
		public Camera camera { get { return gameObject.camera; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
	}

	public class Behaviour : Component
	{
		internal bool awoken, started;
		/// <summary>
		/// This is a plain field in this stub, so changing it runs no OnEnable or OnDisable; in
		/// Unity, setting enabled calls those messages.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var routine = Engine.Call(this, methodName, value, value != null) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		/// <summary>Stops the coroutines this behaviour started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.coroutines.Where(c => c.owner == this && c.methodName == methodName)) c.done = true;
		}
		public void StopCoroutine(Coroutine routine) { routine.done = true; }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, time = Time.time + time }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, time = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }

		internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		/// <summary>Turns by Euler angles in local space.</summary>
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public void LookAt(Vector3 worldPosition)
		{
			if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position);
		}
		public void LookAt(Transform target) { LookAt(target.position); }

		/// <summary>A child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => !c.gameObject.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var d in c.SelfAndDescendants()) yield return d;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
