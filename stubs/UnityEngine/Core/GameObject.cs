// Stand-in for Unity's engine: GameObject (components, activation, tags, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool self = true, keep, prefab;
		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// its tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here, while Unity rejects layers outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && !dead && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) {
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			Engine.Activated(this, was);
		}
		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		[Obsolete("gameObject.SetActiveRecursively() is obsolete. Use GameObject.SetActive(), which is now inherited by children.")]
		public void SetActiveRecursively(bool state) {
			foreach (Transform c in new List<Transform>(tr.children)) c.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.Add(this, componentType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in comps) if (!c.dead && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in comps)
				for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type && !c.dead) return c;
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) {
			List<Component> l = new List<Component>();
			Engine.Collect(this, type, false, l, true);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			List<Component> l = new List<Component>();
			Engine.Collect(this, typeof(T), includeInactive, l, false);
			return l.ConvertAll(c => (T)c).ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			List<Component> l = new List<Component>();
			Engine.Collect(this, type, includeInactive, l, false);
			return l.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			string[] path = name.Split('/');
			foreach (GameObject g in Engine.objects) {
				if (g.dead || g.name != path[path.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.tr;
				int i = path.Length - 2;
				for (; i >= 0 && path[i] != ""; i--) { t = t.parent; if (t == null || t.name != path[i]) break; }
				if (i < 0 || (path[i] == "" && i == 0 && t.parent == null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] a = FindGameObjectsWithTag(tag);
			return a.Length > 0 ? a[0] : null;
		}
		/// <summary>
		/// An undefined tag gives an empty array here, while Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.FindAll(g => !g.dead && g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
