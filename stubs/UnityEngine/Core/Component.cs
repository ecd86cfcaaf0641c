// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (lookups, messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	/// <summary>A part of a GameObject. Made only by GameObject.AddComponent (or Instantiate).</summary>
	public class Component : Object
	{
		[NotCopied] internal GameObject m_GameObject;
		// Lifecycle state kept by the player loop: Awake done, OnEnable done (and not yet OnDisable), Start done.
		[NotCopied] internal bool m_Awoken;
		[NotCopied] internal bool m_Running;
		[NotCopied] internal bool m_Started;
		[NotCopied] private Messages.Table m_Table;

		public Component()
		{
		}

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		/// <summary>Legacy shortcut: the Rigidbody on this GameObject, or null.</summary>
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		internal Messages.Table Table { get { return m_Table ?? (m_Table = Messages.For(GetType())); } }

		/// <summary>Whether the behaviour's own switch is on (always for components without one).</summary>
		internal virtual bool IsEnabledFlag { get { return true; } }

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents<T>(results); }

		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren<T>(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren<T>(includeInactive, results); }

		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component[] GetComponentsInParent(Type type) { return m_GameObject.GetComponentsInParent(type); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive) { return m_GameObject.GetComponentsInParent(type, includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
	}

	/// <summary>A component that can be switched on and off; OnEnable/OnDisable follow the switch.</summary>
	public class Behaviour : Component
	{
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		/// <summary>True once OnEnable has run (so false during Awake) and while the behaviour and its object are on.</summary>
		public bool isActiveAndEnabled
		{
			get { return m_Running && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}

		internal override bool IsEnabledFlag { get { return m_Enabled; } }
	}

	/// <summary>The base of scripts: magic messages by name, coroutines and Invoke.</summary>
	public class MonoBehaviour : Behaviour
	{
		[NotCopied] internal List<Coroutine> m_Coroutines;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>Starts the parameterless IEnumerator method of that name; StopCoroutine(string) stops it.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messages.InvokeForEnumerator(this, methodName);
			if (routine == null)
			{
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null)
			{
				return;
			}
			if (routine.m_Owner == this)
			{
				Engine.StopCoroutine(routine);
			}
		}

		public void StopCoroutine(string methodName)
		{
			if (m_Coroutines == null)
			{
				return;
			}
			foreach (Coroutine coroutine in m_Coroutines.ToArray())
			{
				if (coroutine.m_MethodName == methodName)
				{
					Engine.StopCoroutine(coroutine);
				}
			}
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}

		/// <summary>Calls the named method after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			// Only a one-shot delayed call: this MonoBehaviour has no InvokeRepeating,
			// CancelInvoke or IsInvoking, which Unity's MonoBehaviour has, so a call scheduled
			// here cannot be cancelled through this class.
			Engine.ScheduleInvoke(this, methodName, time);
		}
	}
}
