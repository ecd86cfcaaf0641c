// Stand-in for the Unity engine: finding and calling the by-name messages (Awake, Update, SendMessage, Invoke...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Messages are found by name on the runtime type, non-public ones included, the most derived
	/// declaration first (a virtual one is then called through its override). The return value is
	/// ignored, except that an IEnumerator is run as a coroutine. An exception in a message is logged
	/// and the caller goes on.
	/// </summary>
	internal static class Messages
	{
		internal sealed class Table
		{
			public MethodInfo Awake;
			public MethodInfo OnEnable;
			public MethodInfo Start;
			public MethodInfo FixedUpdate;
			public MethodInfo Update;
			public MethodInfo LateUpdate;
			public MethodInfo OnDisable;
			public MethodInfo OnDestroy;

			public bool Ticks { get { return Start != null || FixedUpdate != null || Update != null || LateUpdate != null; } }
		}

		private static readonly Dictionary<Type, Table> s_Tables = new Dictionary<Type, Table>();
		private static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();
		private static readonly object[] s_NoArgs = new object[0];

		internal static Table For(Type type)
		{
			Table table;
			if (!s_Tables.TryGetValue(type, out table))
			{
				table = new Table
				{
					Awake = Parameterless(type, "Awake"),
					OnEnable = Parameterless(type, "OnEnable"),
					Start = Parameterless(type, "Start"),
					FixedUpdate = Parameterless(type, "FixedUpdate"),
					Update = Parameterless(type, "Update"),
					LateUpdate = Parameterless(type, "LateUpdate"),
					OnDisable = Parameterless(type, "OnDisable"),
					OnDestroy = Parameterless(type, "OnDestroy")
				};
				s_Tables[type] = table;
			}
			return table;
		}

		/// <summary>Instance methods of that name with at most one parameter, most derived first.</summary>
		internal static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Named.TryGetValue((type, name), out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(flags))
				{
					if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
					{
						list.Add(method);
					}
				}
			}
			found = list.ToArray();
			s_Named[(type, name)] = found;
			return found;
		}

		private static MethodInfo Parameterless(Type type, string name)
		{
			foreach (MethodInfo method in Find(type, name))
			{
				if (method.GetParameters().Length == 0)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>Calls the method, logging what it throws; an IEnumerator it returns runs as a coroutine.</summary>
		internal static void Call(Object target, MethodInfo method, object[] args)
		{
			if (method == null)
			{
				return;
			}
			object result;
			try
			{
				result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args ?? s_NoArgs, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null && !behaviour.m_Destroyed)
			{
				Engine.StartCoroutine(behaviour, routine, null);
			}
		}

		/// <summary>Picks the overload that takes the value (or the parameterless one).</summary>
		private static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			if (hasValue)
			{
				foreach (MethodInfo method in methods)
				{
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 1 && Accepts(parameters[0].ParameterType, value))
					{
						return method;
					}
				}
			}
			foreach (MethodInfo method in methods)
			{
				if (method.GetParameters().Length == 0)
				{
					return method;
				}
			}
			return null;
		}

		private static bool Accepts(Type type, object value)
		{
			if (value == null)
			{
				return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			}
			return type.IsInstanceOfType(value);
		}

		/// <summary>Sends a message to one object (enabled or not); true when some method received it.</summary>
		internal static bool SendTo(Object target, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0)
			{
				return false;
			}
			MethodInfo method = Pick(methods, value, hasValue);
			if (method == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": no overload takes " + (hasValue ? (value == null ? "null" : value.GetType().Name) : "no parameters") + ".");
				return true;
			}
			Call(target, method, method.GetParameters().Length == 1 ? new object[] { value } : s_NoArgs);
			return true;
		}

		/// <summary>SendMessage: every component of the object that has the method gets it.</summary>
		internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component component in go.m_Components.ToArray())
			{
				if (!component.m_Destroyed)
				{
					received |= SendTo(component, name, value, hasValue);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
			return received;
		}

		/// <summary>Calls the parameterless method of that name for StartCoroutine(string).</summary>
		internal static IEnumerator InvokeForEnumerator(MonoBehaviour target, string name)
		{
			MethodInfo method = Parameterless(target.GetType(), name);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!", target);
				return null;
			}
			try
			{
				return (IEnumerator)method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, s_NoArgs, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
				return null;
			}
		}

		/// <summary>Calls the parameterless method of that name for Invoke.</summary>
		internal static void InvokeByName(MonoBehaviour target, string name)
		{
			MethodInfo method = Parameterless(target.GetType(), name);
			if (method == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			Call(target, method, s_NoArgs);
		}
	}
}
