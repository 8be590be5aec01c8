// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour: a destroyed object equals null,
// Destroy takes effect at the end of the frame (or after t seconds of game time), Instantiate copies a whole
// GameObject with fresh component instances, and scripts get their messages by name from Host.Frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) {
				Host.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		public static Object Instantiate(Object original)
		{
			// The cast makes any argument other than a GameObject throw InvalidCastException in
			// this stub, whereas Unity also clones a lone component and returns the clone's
			// matching component.
			GameObject source = (GameObject)original;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, copies);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields((Component)pair.Key, (Component)pair.Value, copies);
				}
			}
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.Attach(parent);
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					copies[c] = copy.Add(c.GetType());
				}
			}
			foreach (Transform child in source.transform.children) {
				CopyTree(child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
		{
			// Every public instance field is copied, and no private one, unlike Unity, which
			// clones serialized fields, including private ones marked SerializeField, and skips
			// those marked NonSerialized.
			foreach (FieldInfo f in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object value = f.GetValue(source);
				Object counterpart;
				if (value is Object && copies.TryGetValue((Object)value, out counterpart)) {
					value = counterpart;
				}
				f.SetValue(copy, value);
			}
			Renderer r = copy as Renderer;
			if (r != null && r.material != null) {
				r.material = new Material(r.material);
			}
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Host.objects) {
				if (go.activeInHierarchy) {
					found.AddRange(go.Get<T>());
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Add(typeof(Transform));
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return activeSelf_; } internal set { activeSelf_ = value; } }
		public bool activeInHierarchy { get { return activeSelf_ && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable to the
		/// object's scripts.
		/// </summary>
		public void SetActive(bool value) { activeSelf_ = value; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		internal Component Add(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour) {
				Host.behaviours.Add((MonoBehaviour)c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		internal List<T> Get<T>() where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					found.Add(c as T);
				}
			}
			return found;
		}

		public T GetComponent<T>() where T : Component
		{
			List<T> found = Get<T>();
			return found.Count > 0 ? found[0] : null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// This object's components first, then its descendants' (depth first); only active objects.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) where T : Component
		{
			if (go.activeInHierarchy) {
				found.AddRange(go.Get<T>());
				foreach (Transform child in go.transform.children) {
					Collect(child.gameObject, found);
				}
			}
		}

		/// <summary>
		/// Only whole names match here, whereas Unity also takes a path through parents written
		/// with slashes.
		/// </summary>
		public static GameObject Find(string name) { return Host.objects.Find(go => go.name == name && go.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return Host.objects.Find(go => go.tag == tag && go.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.GetComponent<Light>(); } }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so switching it sends no OnEnable or OnDisable as it does in
		/// Unity.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Call(this, methodName, Time.time + time)); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(c => c.target == this && c.method == methodName); }

		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		/// Calls this script's method of that name, private ones too; an exception is logged, as the engine does.
		internal void SendMessage(string methodName, params object[] args)
		{
			string key = GetType().FullName + "." + methodName;
			MethodInfo m;
			if (!messages.TryGetValue(key, out m)) {
				for (Type t = GetType(); m == null && t != null; t = t.BaseType) {
					m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				}
				messages[key] = m;
			}
			if (m != null) {
				try {
					m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
				}
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored here, so adding a component adds none of the components it requires,
		/// unlike Unity.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}
}
