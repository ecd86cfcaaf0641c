using UnityEngine;

namespace BradaNo.Tools
{
	public static class ComponentExtensions
	{
		// Retrieves the sought after component on the component's game object.  If the component can't be found, it's added before it's returned.
		public static T GetOrAddComponent<T>(this Component component) where T : Component
		{
			return component.gameObject.GetOrAddComponent<T>();
		}

		// As above; this version lets you know whether the component was added.
		public static T GetOrAddComponent<T>(this Component component, out bool addedComponent) where T : Component
		{
			return component.gameObject.GetOrAddComponent<T>(out addedComponent);
		}
	}
}
