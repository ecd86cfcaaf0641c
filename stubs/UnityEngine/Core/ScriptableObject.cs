// Stand-in for the Unity engine: ScriptableObject, a data object outside the scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}

		/// <summary>Makes an instance through its parameterless constructor, then runs Awake and OnEnable.</summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + (type == null ? "null" : type.FullName) + " couldn't be created: not a ScriptableObject type.");
				return null;
			}
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.InitScriptableObject(instance);
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
