using SGF;
using UnityEngine;

/// <summary>
/// Singeton pattern manager.
/// To inherent from this class, do:
/// 		class MyManager : Manager<MyManager> {}
/// 		and then access it statically like so:
/// 		MyManager.Instance.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Manager<T> : MonoBehaviour where T : Manager<T>
{
    // Cached instance and lookup flag.
    private static T instance;
    /// <summary>
    /// This is set on the first lookup, but nothing shown reads it.
    /// </summary>
    private static bool attemptedToFindInstanceInScene;

    //Message
    private string singletonError = "Mutiple instance of {0} create.There can be only one. This instance will be Destroy";

    // Singleton instance property.

    public static T Instance
    {
        // The first access searches the scene once and caches the result. It returns null if no
        // object of type T exists.
        get
        {
            if (instance == null)
            {
                Debuger.Log("INSTANCE OF OUR OBJECT WAS NULL. ATTEMPTING TO FIND THE OBJECT " + typeof(T) + " IN OUR SCENE");
                attemptedToFindInstanceInScene = true;
                instance = GameObject.FindObjectOfType<T>();
            }
          
            return instance;
        }
        protected set
        {
            instance = value;
        }
    }



    /// <summary>
    /// Returns false when this instance is a duplicate and has been destroyed, so a subclass
    /// override can stop its own setup early. DestroyImmediate removes the duplicate within the
    /// same frame.
    /// </summary>
    protected virtual bool Awake()
    {
        if (instance != null && instance != this)
        {
            // Destroy an extra instance if one has already been cached.
            
            Debuger.Log(string.Format(singletonError, typeof(T).Name));
            DestroyImmediate(this.gameObject);
            return false;
        }
        // The first instance to wake claims the slot, even if Instance was never read before.
        instance = (T)this;
        return true;
    }

    /// <summary>
    /// Only the registered instance clears the slot. Destroyed duplicates leave the live instance
    /// in place.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        instance = null;

    }



}
