using UnityEngine;

namespace BradaNo.Tools
{
    public static class GameObjectExtensions
    {
		public static GameObject AddNewChild(this GameObject gObj, string name, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null)
		{
			return gObj.transform.AddNewChild(name, localPosition, localRotation, localScale).gameObject;
		}

		public static void AddChild(this GameObject gObj, GameObject child, Vector3? localPosition = null, Quaternion? localRotation = null, Vector3? localScale = null) {
			gObj.transform.AddChild(child.transform, localPosition, localRotation, localScale);
		}

		public static void AddChild(this GameObject gObj, GameObject child, bool resetTransformValues) {
			gObj.transform.AddChild(child.transform, resetTransformValues);
		}

		// Retrieves the sought after component on the game object.  If the component can't be found, it's added before it's returned.
		public static T GetOrAddComponent<T>(this GameObject gObj) where T: Component
		{
			bool addedComponent = false;
			return gObj.GetOrAddComponent<T>(out addedComponent);
		}


		// Retrieves the sought after component on the game object.  If the component can't be found, it's added before it's returned.
		// This version lets you know whether the component was added.
		public static T GetOrAddComponent<T>(this GameObject gObj, out bool addedComponent) where T: Component
		{
			T returnValue = gObj.GetComponent<T>();
			if (returnValue == null)
			{
				addedComponent = true;
				returnValue = gObj.AddComponent<T>();
			}
			else
			{
				addedComponent = false;
			}
			return returnValue;
		}

		// Retrieves a component from the parent of the object, allowing to specify if the search should include inactive objects
		public static T GetComponentInParent<T>(this GameObject gObj, bool includeInactive) where T: Component
		{
			// The search starts on the object itself, not its parent.
			Transform trans = gObj.transform;
			while (trans != null)
			{
				T item = trans.GetComponent<T>();
				if (item != null)
				{
					// An inactive match is skipped and the search goes on upward, so a higher
					// active match can win over a nearer inactive one.
					if (trans.gameObject.activeInHierarchy || includeInactive)
					{
						return item;
					}
				}
				trans = trans.parent;
			}
			return default(T);
		}

		/// <summary>
		/// Sets the layer for all gameobject and its children
		/// </summary>
		public static void SetLayerRecursive(this GameObject gObj, int layer)
		{
			gObj.layer = layer;
			int childCount = gObj.transform.childCount;
			for (int i = 0; i < childCount; i ++)
			{
				// Recurses depth-first. Very deep hierarchies use stack proportional to depth.
				gObj.transform.GetChild(i).gameObject.SetLayerRecursive(layer);
			}
		}
    }
}
