/*
 * Stand-in for the Unity engine (not the engine itself): objects, game objects, components and the
 * transform hierarchy, with the scene the host steps frame by frame through Engine.Step. A destroyed
 * object compares equal to null, as in Unity; Instantiate copies a game object with its subtree and
 * its components, field by field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }
		public HideFlags hideFlags { get; set; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// Instantiating a component here copies only that component, with no game object,
			// unlike Unity, which clones the component's whole game object and returns the copied
			// component.
			if (go == null) return (Object)original.MemberwiseClone();
			GameObject copy = go.Copy(null);
			copy.name = go.name + "(Clone)";
			return copy;
		}

		/// <summary>
		/// Destruction here takes effect at once, unlike Unity, which delays the actual destruction
		/// until after the current frame's update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (Dead(obj)) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				go.transform.SetParentRaw(null);
				go.Kill();
			}
			else if (c != null)
			{
				// Destroying a Transform is not refused here, unlike Unity, which reports an error
				// and leaves the Transform in place.
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene = true;
		bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(new Transform());
			foreach (Type t in components) AddComponent(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { Transform p = transform.parent; return activeSelfValue && (p == null || p.gameObject.activeInHierarchy); }
		}
		[Obsolete("GameObject.active is obsolete. Use SetActive, activeSelf or activeInHierarchy.")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) { activeSelfValue = value; }

		[Obsolete("gameObject.SetActiveRecursively() is obsolete. Use GameObject.SetActive().")]
		public void SetActiveRecursively(bool state)
		{
			activeSelfValue = state;
			foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Attach((Component)Activator.CreateInstance(type)); }

		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>
		/// Calls the named method, public or private, on each of this object's scripts that has it.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			// Here inactive objects still get the message, and a name that no script has is
			// ignored. Unity, by contrast, sends no messages to inactive objects and by default
			// logs an error when nothing receives the message.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(b, methodName, value);
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.layer = layer;
			copy.activeSelfValue = activeSelfValue;
			copy.inScene = parent == null || parent.gameObject.inScene;
			if (!copy.inScene) Engine.objects.Remove(copy);
			Transform t = transform, ct = copy.transform;
			ct.localPosition = t.localPosition;
			ct.localRotation = t.localRotation;
			ct.localScale = t.localScale;
			ct.SetParentRaw(parent);
			foreach (Component c in components.Skip(1))
			{
				Component cc = c.Clone();
				cc.gameObject = copy;
				copy.components.Add(cc);
			}
			foreach (Transform child in t) child.gameObject.Copy(ct);
			return copy;
		}

		internal void Kill()
		{
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform child in transform) child.gameObject.Kill();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		[Obsolete("the active property is deprecated on components. Please use gameObject.active instead.")]
		public bool active { get { return gameObject.activeInHierarchy; } set { gameObject.SetActive(value); } }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		/// <summary>
		/// The copy takes every field, private ones included, and keeps pointing at the original's
		/// objects. Unity's Instantiate instead copies serialized fields and points references
		/// inside the copied hierarchy at their copies.
		/// </summary>
		internal virtual Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override Component Clone()
		{
			MonoBehaviour b = (MonoBehaviour)base.Clone();
			b.started = false;
			return b;
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		Transform parentValue;
		readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }

		Vector3 lossyScale
		{
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}

		/// <summary>A target at the transform's own position leaves the rotation as it is.</summary>
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public int childCount { get { return children.Count; } }
		[Obsolete("use Transform.childCount instead.")]
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	/// <summary>
	/// The host's side of the stand-in: the scene's objects and the frame loop.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// One frame: Start once for each script not yet started, then FixedUpdate, Update and
		/// LateUpdate, on every enabled script of an active scene object.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			MonoBehaviour[] fresh;
			while ((fresh = Live().Where(b => !b.started).ToArray()).Length > 0)
				foreach (MonoBehaviour b in fresh)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			foreach (string phase in new[] { "FixedUpdate", "Update", "LateUpdate" })
				foreach (MonoBehaviour b in Live())
					if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, phase, null);
			Input.ButtonsDown.Clear();
		}

		/// <summary>Destroys every scene object, so the host can build a new scene.</summary>
		public static void Clear()
		{
			foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
		}

		static MonoBehaviour[] Live()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
				.Where(b => b.enabled).ToArray();
		}

		internal static void Call(MonoBehaviour b, string name, object value)
		{
			Type type = b.GetType();
			MethodInfo m;
			if (!methods.TryGetValue((type, name), out m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				methods[(type, name)] = m;
			}
			if (m == null) return;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
