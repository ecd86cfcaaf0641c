// The host's part of Unity's scene loader: objects are made in code and their serialized fields set by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// [Serializable] and [NonSerialized] are read here as Unity reads them (which fields it serializes).
#pragma warning disable SYSLIB0050

namespace Host
{
	/// <summary>
	/// Makes scene objects as Unity's loader would: a component's serialized fields are set by name
	/// (private ones included), fields left unset get what Unity gives them (empty arrays, lists and
	/// strings, fresh [Serializable] objects), and a ScriptableObject gets OnEnable once its fields are in.
	/// </summary>
	public static class Loader
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Which serialized fields of a type get a child object of the field's type when one is made (see Make).</summary>
		public static readonly Dictionary<Type, string[]> Parts = new Dictionary<Type, string[]>();

		/// <summary>Among a type's parts: every other serialized field holding a component or object, and so on below it (see WireAll).</summary>
		public const string All = "*";

		private const int MaxAllDepth = 6;
		private static int allDepth;

		/// <summary>Run on every component Make creates, by type (the component is made; its parts not yet).</summary>
		public static readonly Dictionary<Type, Action<Component>> Extras = new Dictionary<Type, Action<Component>>();

		public static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Fields);
				if (field != null)
				{
					return field;
				}
			}
			throw new MissingFieldException(type.Name, name);
		}

		public static void Set(object target, string field, object value)
		{
			Field(target.GetType(), field).SetValue(target, value);
		}

		public static T Get<T>(object target, string field)
		{
			return (T)Field(target.GetType(), field).GetValue(target);
		}

		/// <summary>A child object under parent (none: a root) with a component of the type, its Extras run and its Parts made.</summary>
		public static T Make<T>(Transform parent, string name) where T : Component
		{
			return (T)Make(typeof(T), parent, name);
		}

		public static Component Make(Type type, Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			Component component = go.AddComponent(type);
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				Action<Component> extra;
				if (Extras.TryGetValue(t, out extra))
				{
					extra(component);
				}
			}
			string[] parts;
			if (!Parts.TryGetValue(type, out parts) && allDepth > 0)
			{
				parts = new[] { All };
			}
			if (parts != null)
			{
				// The named parts first, then (with All among them) every other field.
				Wire(component, Array.FindAll(parts, part => part != All));
				if (Array.IndexOf(parts, All) >= 0)
				{
					WireAll(component, component);
				}
			}
			return component;
		}

		/// <summary>
		/// Gives each named field a new child object of the field's type. "a.b" reaches into the
		/// [Serializable] object in field a; "items[3]" makes an array or list of three.
		/// </summary>
		public static void Wire(Component owner, params string[] paths)
		{
			foreach (string spec in paths)
			{
				int count = 1;
				string path = spec;
				int bracket = spec.IndexOf('[');
				if (bracket >= 0)
				{
					count = int.Parse(spec.Substring(bracket + 1, spec.Length - bracket - 2));
					path = spec.Substring(0, bracket);
				}
				Fill(owner, path.Split('.'), 0, owner.transform, count);
			}
		}

		/// <summary>
		/// Gives every unset serialized field of the component (and of the [Serializable] objects it
		/// holds) a new child of the field's type, whose own fields are filled the same way, a few
		/// levels deep; arrays and lists get one element, a field of the component's own type the component.
		/// </summary>
		public static void WireAll(object target, Component owner)
		{
			if (allDepth >= MaxAllDepth)
			{
				return;
			}
			allDepth++;
			try
			{
				for (Type t = target.GetType(); t != null && t.Assembly == typeof(Overseer).Assembly; t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(Fields))
					{
						Type type = field.FieldType;
						object value = field.GetValue(target);
						if (!IsSerialized(field))
						{
							continue;
						}
						if (IsPlainSerializable(type))
						{
							value = value ?? NewPlain(type);
							WireAll(value, owner);
							field.SetValue(target, value);
						}
						else if (type.IsInstanceOfType(owner) && (value as UnityEngine.Object) == null)
						{
							field.SetValue(target, owner);
						}
						else if (IsMade(type) && (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null) || (value is ICollection && ((ICollection)value).Count == 0)))
						{
							field.SetValue(target, Create(type, owner.transform, field.Name, 1));
						}
					}
				}
			}
			finally
			{
				allDepth--;
			}
		}

		/// <summary>Whether Create can make it: a component, an object, or an array or list of them.</summary>
		private static bool IsMade(Type type)
		{
			if (type.IsArray)
			{
				return IsMade(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsMade(type.GetGenericArguments()[0]);
			}
			return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract);
		}

		private static void Fill(object target, string[] path, int index, Transform parent, int count)
		{
			FieldInfo field = Field(target.GetType(), path[index]);
			if (index < path.Length - 1)
			{
				object inner = field.GetValue(target) ?? NewPlain(field.FieldType);
				Fill(inner, path, index + 1, parent, count);
				field.SetValue(target, inner);
				return;
			}
			field.SetValue(target, Create(field.FieldType, parent, path[index], count));
		}

		private static object Create(Type type, Transform parent, string name, int count)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), count);
				for (int i = 0; i < count; i++)
				{
					array.SetValue(Create(type.GetElementType(), parent, name + i, 1), i);
				}
				return array;
			}
			if (IsList(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++)
				{
					list.Add(Create(type.GetGenericArguments()[0], parent, name + i, 1));
				}
				return list;
			}
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent, false);
				return go;
			}
			if (type == typeof(Transform))
			{
				return ((GameObject)Create(typeof(GameObject), parent, name, 1)).transform;
			}
			return Make(type, parent, name);
		}

		/// <summary>A data asset: made, filled, its unset fields given Unity's defaults, then OnEnable as after a load.</summary>
		public static T Asset<T>(string name, Action<T> fill = null) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			if (fill != null)
			{
				fill(asset);
			}
			Defaults(asset, 0);
			MethodInfo onEnable = typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (onEnable != null)
			{
				onEnable.Invoke(asset, null);
			}
			return asset;
		}

		/// <summary>Gives every game component in the tree Unity's defaults for its unset serialized fields.</summary>
		public static void Loaded(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Defaults(behaviour, 0);
			}
		}

		private static void Defaults(object target, int depth)
		{
			if (depth > 7 || target.GetType().Assembly != typeof(Overseer).Assembly)
			{
				return;
			}
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(Fields))
				{
					if (!IsSerialized(field))
					{
						continue;
					}
					Type type = field.FieldType;
					object value = field.GetValue(target);
					if (value == null)
					{
						if (type == typeof(string))
						{
							value = string.Empty;
						}
						else if (type.IsArray && IsSerializable(type.GetElementType()))
						{
							value = Array.CreateInstance(type.GetElementType(), 0);
						}
						else if (IsList(type) && IsSerializable(type.GetGenericArguments()[0]))
						{
							value = Activator.CreateInstance(type);
						}
						else if (IsPlainSerializable(type))
						{
							value = NewPlain(type);
						}
						else
						{
							continue;
						}
						field.SetValue(target, value);
					}
					if (IsPlainSerializable(type))
					{
						Defaults(value, depth + 1);
					}
					else if (type.IsArray || IsList(type))
					{
						IList list = (IList)value;
						Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
						for (int i = 0; IsPlainSerializable(elementType) && i < list.Count; i++)
						{
							list[i] = list[i] ?? NewPlain(elementType);
							Defaults(list[i], depth + 1);
						}
					}
				}
			}
		}

		/// <summary>A new [Serializable] object, as Unity makes one (its parameterless constructor if it has one).</summary>
		private static object NewPlain(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}

		private static bool IsSerialized(FieldInfo field)
		{
			return !field.IsInitOnly && (field.Attributes & FieldAttributes.NotSerialized) == 0 && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
		}

		private static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static bool IsPlainSerializable(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsArray && !type.IsGenericType && (type.Attributes & TypeAttributes.Serializable) != 0
				&& !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.Assembly == typeof(Overseer).Assembly;
		}

		private static bool IsSerializable(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type) || type.IsValueType || IsPlainSerializable(type);
		}
	}
}
