// Stand-in for the Unity engine: what Object.Instantiate does (copies a GameObject tree, or an asset, field by field).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// [Serializable] and [NonSerialized] are read here as Unity reads them (which fields a copy carries).
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	/// <summary>
	/// Instantiate: a GameObject tree is rebuilt object by object; each component is made through its
	/// parameterless constructor and then gets its fields copied. Fields of the game's own types are
	/// copied as Unity serializes them (public or [SerializeField], not [NonSerialized], not readonly,
	/// of a serializable type); the stand-ins' own types (this assembly and the Plugins stand-ins)
	/// have all their fields copied, except events. References to objects inside the copied tree are
	/// pointed at their copies; [Serializable] plain classes, arrays and List&lt;T&gt; are copied deeply.
	/// Awake/OnEnable run on the copies once the whole tree is built.
	/// </summary>
	internal static class Cloner
	{
		private sealed class FieldPlan
		{
			public FieldInfo Field;
			public bool Serialized;
		}

		private const int MaxDepth = 10;
		private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldPlan[]> s_Plans = new Dictionary<Type, FieldPlan[]>();

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (!Object.IsAlive(parent))
			{
				parent = null;
			}
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component)
			{
				sourceRoot = ((Component)original).m_GameObject;
			}
			if (sourceRoot == null)
			{
				return CloneAsset(original);
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			List<GameObject> sourceTree = new List<GameObject>();
			sourceRoot.CollectTree(sourceTree);
			GameObject cloneRoot = null;
			foreach (GameObject source in sourceTree)
			{
				bool isRoot = source == sourceRoot;
				GameObject copy = new GameObject(isRoot ? source.name + "(Clone)" : source.name, source.m_Transform is RectTransform, isRoot);
				copy.SetActiveSelfSilently(source.activeSelf);
				copy.tag = source.tag;
				copy.layer = source.layer;
				copy.hideFlags = source.hideFlags;
				map[source] = copy;
				map[source.m_Transform] = copy.m_Transform;
				pairs.Add(new KeyValuePair<Component, Component>(source.m_Transform, copy.m_Transform));
				if (isRoot)
				{
					cloneRoot = copy;
				}
				else
				{
					Transform copyParent = (Transform)map[source.m_Transform.m_Parent];
					copy.m_Transform.m_Parent = copyParent;
					copyParent.m_Children.Add(copy.m_Transform);
				}
				foreach (Component component in source.m_Components)
				{
					if (component is Transform || component.m_Destroyed)
					{
						continue;
					}
					Component componentCopy;
					try
					{
						componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
					}
					catch (Exception e)
					{
						Debug.LogException(e.InnerException ?? e);
						continue;
					}
					componentCopy.m_GameObject = copy;
					copy.m_Components.Add(componentCopy);
					map[component] = componentCopy;
					pairs.Add(new KeyValuePair<Component, Component>(component, componentCopy));
				}
			}
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				// Fields are copied directly, so neither method of ISerializationCallbackReceiver
				// runs. Unity calls OnBeforeSerialize on the original and OnAfterDeserialize on
				// the copy while instantiating.
				CopyFields(pair.Key, pair.Value, map, 0);
				if (!(pair.Value is Transform))
				{
					Engine.Register(pair.Value);
				}
			}

			Transform sourceTransform = sourceRoot.m_Transform;
			Transform rootTransform = cloneRoot.m_Transform;
			if (parent != null)
			{
				rootTransform.SetParent(parent, false);
			}
			if (hasPose)
			{
				rootTransform.position = position;
				rootTransform.rotation = rotation;
			}
			else if (parent == null || worldPositionStays)
			{
				rootTransform.position = sourceTransform.position;
				rootTransform.rotation = sourceTransform.rotation;
				if (parent != null)
				{
					Vector3 parentScale = parent.lossyScale;
					Vector3 scale = sourceTransform.lossyScale;
					rootTransform.localScale = new Vector3(
						parentScale.x != 0f ? scale.x / parentScale.x : 0f,
						parentScale.y != 0f ? scale.y / parentScale.y : 0f,
						parentScale.z != 0f ? scale.z / parentScale.z : 0f);
				}
			}
			cloneRoot.m_Inert = false;
			if (cloneRoot.activeInHierarchy)
			{
				Engine.RefreshActivation(cloneRoot);
			}
			return (Object)map[original];
		}

		/// <summary>A copy of an object that is not part of a GameObject (ScriptableObject, material...).</summary>
		private static Object CloneAsset(Object original)
		{
			Object copy = (Object)CreateInstance(original.GetType());
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			ScriptableObject scriptableObject = copy as ScriptableObject;
			if (scriptableObject != null)
			{
				Engine.InitScriptableObject(scriptableObject);
			}
			return copy;
		}

		private static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldPlan plan in PlanFor(source.GetType()))
			{
				object value = plan.Field.GetValue(source);
				plan.Field.SetValue(target, CopyValue(value, plan.Field.FieldType, map, plan.Serialized, depth));
			}
		}

		private static FieldPlan[] PlanFor(Type type)
		{
			FieldPlan[] plans;
			if (s_Plans.TryGetValue(type, out plans))
			{
				return plans;
			}
			List<FieldPlan> list = new List<FieldPlan>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				foreach (FieldInfo field in t.GetFields(flags))
				{
					if (field.IsLiteral || field.IsDefined(typeof(NotCopiedAttribute), false))
					{
						continue;
					}
					if (standIn)
					{
						if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
						{
							list.Add(new FieldPlan { Field = field, Serialized = false });
						}
					}
					else if (IsUnitySerialized(field))
					{
						list.Add(new FieldPlan { Field = field, Serialized = true });
					}
				}
			}
			plans = list.ToArray();
			s_Plans[type] = plans;
			return plans;
		}

		/// <summary>The engine stand-in and the library stand-ins keep engine-side state in plain fields.</summary>
		private static bool IsStandIn(Type type)
		{
			Assembly assembly = type.Assembly;
			return assembly == s_EngineAssembly || assembly.GetName().Name == "Plugins";
		}

		private static bool HasSerializable(Type type)
		{
			return (type.Attributes & TypeAttributes.Serializable) != 0;
		}

		private static bool IsSystemType(Type type)
		{
			return type.Assembly == typeof(object).Assembly || (type.Namespace != null && type.Namespace.StartsWith("System"));
		}

		private static bool IsUnitySerialized(FieldInfo field)
		{
			if (field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0)
			{
				return false;
			}
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(field.FieldType);
		}

		private static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static bool IsSerializableType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		private static bool IsSerializableElement(Type type)
		{
			if (type.IsArray || IsList(type))
			{
				return false;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsPointer)
			{
				return false;
			}
			if (type.Assembly == s_EngineAssembly)
			{
				return true;
			}
			return !IsSystemType(type) && HasSerializable(type);
		}

		private static object CopyValue(object value, Type declaredType, Dictionary<object, object> map, bool serialized, int depth)
		{
			if (value == null)
			{
				// Unity never leaves a serialized array, list or plain serializable class null.
				if (serialized && depth < MaxDepth)
				{
					if (declaredType.IsArray)
					{
						return Array.CreateInstance(declaredType.GetElementType(), 0);
					}
					if (IsList(declaredType))
					{
						return Activator.CreateInstance(declaredType);
					}
					if (!declaredType.IsValueType && declaredType != typeof(string) && !typeof(Object).IsAssignableFrom(declaredType) && IsSerializableElement(declaredType))
					{
						return CreateInstance(declaredType);
					}
				}
				return null;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Delegate || value is Type || (type.IsValueType && type.Assembly == s_EngineAssembly))
			{
				return value;
			}
			Object obj = value as Object;
			if (obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			if (depth >= MaxDepth)
			{
				return serialized ? null : value;
			}
			if (type.IsArray)
			{
				Array array = (Array)value;
				if (array.Rank != 1)
				{
					return value;
				}
				Type elementType = type.GetElementType();
				Array copy = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), elementType, map, serialized, depth + 1), i);
				}
				return copy;
			}
			if (IsList(type))
			{
				Type elementType = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, elementType, map, serialized, depth + 1));
				}
				return copy;
			}
			if (value is IDictionary && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type[] arguments = type.GetGenericArguments();
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					copy[CopyValue(entry.Key, arguments[0], map, serialized, depth + 1)] = CopyValue(entry.Value, arguments[1], map, serialized, depth + 1);
				}
				return copy;
			}
			if (IsSystemType(type))
			{
				return value;
			}
			// Unity copies a plain field as its declared type, but this code goes by the runtime
			// type. A value of a derived class is copied as that class when the class is
			// [Serializable], and is shared with the original when it is not.
			bool deep = type.Assembly == s_EngineAssembly || IsStandIn(type) || HasSerializable(type);
			if (!deep)
			{
				return value;
			}
			object result = CreateInstance(type);
			CopyFields(value, result, map, depth + 1);
			return result;
		}
	}
}
