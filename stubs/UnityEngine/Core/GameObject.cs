// Stand-in for the Unity engine: GameObject (components, activation, tags and layers, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GameObject: each object owns its Transform as its first component and
	/// registers itself with Engine, and activation, component lookup, messaging and Find all work
	/// by walking the Transform tree.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NotCopied] internal readonly List<Component> m_Components = new List<Component>();
		[NotCopied] internal Transform m_Transform;
		[NotCopied] private bool m_ActiveSelf = true;
		[NotCopied] private string m_Tag = "Untagged";
		[NotCopied] private int m_Layer;
		// Not part of the scene (a prefab, or a clone still being built): never active in hierarchy.
		[NotCopied] internal bool m_Inert;
		// Belongs to the objects kept across level loads (DontDestroyOnLoad).
		[NotCopied] internal bool m_KeptOnLoad;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components == null)
			{
				return;
			}
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool rectTransform, bool inert)
		{
			this.name = name;
			m_Inert = inert;
			m_Transform = rectTransform ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (GameObject go = this; go != null; )
				{
					if (!go.m_ActiveSelf || go.m_Inert)
					{
						return false;
					}
					Transform parent = go.m_Transform.m_Parent;
					go = parent != null ? parent.m_GameObject : null;
				}
				return true;
			}
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored here, whereas Unity throws a UnityException when the tag is not
			// defined in the tag manager.
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, whereas Unity logs an error for a layer outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined just gives false in this stub, unlike Unity, which also
			// logs an error.
			return m_Tag == tag;
		}

		/// <summary>Turns the object on or off; OnEnable/OnDisable run down the hierarchy when that changes it.</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (wasActive != activeInHierarchy)
			{
				Engine.RefreshActivation(this);
			}
		}

		internal void SetActiveSelfSilently(bool value)
		{
			m_ActiveSelf = value;
		}

		internal void SetKeptOnLoad(bool kept)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree)
			{
				go.m_KeptOnLoad = kept;
			}
		}

		/// <summary>This object and all below it, parents before children.</summary>
		internal void CollectTree(List<GameObject> into)
		{
			into.Add(this);
			List<Transform> children = m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
			{
				children[i].m_GameObject.CollectTree(into);
			}
		}

		// ---- AddComponent ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Makes the component through its parameterless constructor; Awake and OnEnable run at once if the object is active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent failed: " + (componentType == null ? "null" : componentType.FullName) + " is not a component type that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
				{
					Transform.ReplaceWithRectTransform(this);
				}
				return m_Transform;
			}
			foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent require = (RequireComponent)attribute;
				if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			Component component;
			try
			{
				component = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (Exception e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			component.m_GameObject = this;
			m_Components.Add(component);
			Engine.Register(component);
			if (activeInHierarchy)
			{
				Engine.AwakeAndEnable(component);
			}
			return component;
		}

		// ---- GetComponent ----

		public Component GetComponent(Type type)
		{
			foreach (Component component in m_Components)
			{
				if (!component.m_Destroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
			{
				if (!component.m_Destroyed && component is T)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> results = new List<Component>();
			Collect(this, type, results, false, false);
			return results.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<Component> results = new List<Component>();
			Collect(this, typeof(T), results, false, false);
			return Cast<T>(results);
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> results = new List<Component>();
			Collect(this, type, results, true, includeInactive);
			return results.Count > 0 ? results[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component found = GetComponentInChildren(typeof(T), includeInactive);
			return found != null ? (T)(object)found : default(T);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> results = new List<Component>();
			Collect(this, type, results, true, includeInactive);
			return results.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> results = new List<Component>();
			Collect(this, typeof(T), results, true, includeInactive);
			return Cast<T>(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component GetComponentInParent(Type type)
		{
			Component[] found = GetComponentsInParent(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		public T GetComponentInParent<T>()
		{
			Component found = GetComponentInParent(typeof(T));
			return found != null ? (T)(object)found : default(T);
		}

		public Component[] GetComponentsInParent(Type type)
		{
			return GetComponentsInParent(type, false);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> results = new List<Component>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (includeInactive || go.activeInHierarchy)
				{
					Collect(go, type, results, false, true);
				}
			}
			return results.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return Cast<T>(new List<Component>(GetComponentsInParent(typeof(T), includeInactive)));
		}

		private static void Collect(GameObject go, Type type, List<Component> results, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in go.m_Components)
			{
				if (!component.m_Destroyed && type.IsInstanceOfType(component))
				{
					results.Add(component);
				}
			}
			if (children)
			{
				foreach (Transform child in go.m_Transform.m_Children)
				{
					Collect(child.m_GameObject, type, results, true, includeInactive);
				}
			}
		}

		private static T[] Cast<T>(List<Component> components)
		{
			T[] result = new T[components.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)(object)components[i];
			}
			return result;
		}

		// ---- Messages ----

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}

		/// <summary>Sends the message to this object and every active object below it.</summary>
		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, true, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, false, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			BroadcastMessage(methodName, parameter, true, options);
		}

		private void BroadcastMessage(string methodName, object parameter, bool hasValue, SendMessageOptions options)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			bool received = false;
			foreach (GameObject go in tree)
			{
				if (!go.m_Destroyed && go.activeInHierarchy)
				{
					received |= Messages.Send(go, methodName, parameter, hasValue, SendMessageOptions.DontRequireReceiver);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		// ---- Find ----

		/// <summary>The first active object with that name, or at that path ("a/b/c"; a leading '/' means a root).</summary>
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != first || (rootOnly && go.m_Transform.m_Parent != null))
				{
					continue;
				}
				Transform found = rest.Length == 0 ? go.m_Transform : go.m_Transform.Find(rest);
				if (found != null && found.m_GameObject.activeInHierarchy)
				{
					return found.m_GameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
