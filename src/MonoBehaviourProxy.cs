/*
 * Keeps one persistent scene object that relays Unity lifecycle callbacks to static events and
 * runs coroutines for code that isn't a MonoBehaviour. Instance finds or creates that object on
 * first use, and Awake and OnDestroy keep the static reference pointing at a single live copy. The
 * static helpers all start their coroutines on Instance, so they stop if that object is destroyed.
 */
using System;
using System.Collections;
using BradaNo.Tools;
using SGF;
using UnityEngine;

public class MonoBehaviourProxy : MonoBehaviour
{
    // --- Events ---

    public static event Action onUpdate;
    public static event Action onLateUpdate;
    public static event Action onFixedUpdate;
    public static event Action<int> onLevelWasLoaded;
    public static event Action<bool> onApplicationFocus;
    public static event Action<bool> onApplicationPause;
    public static event Action onApplicationQuit;
    public static event Action onDrawGizmos;
    public static event Action onValidateAction;

    // --- Singleton ---

    private static MonoBehaviourProxy instance;
    public static MonoBehaviourProxy Instance
    {
        get
        {
            // Looks for an existing proxy in the scene before making one, so a proxy placed in the
            // scene is reused; a newly created one is kept across scene loads.
            if (instance == null) {
                instance = FindObjectOfType(typeof(MonoBehaviourProxy)) as MonoBehaviourProxy;
                if (instance == null)
                {
                    GameObject go = new GameObject("MonoBehaviour Proxy", typeof(MonoBehaviourProxy));
                    instance = go.GetComponent<MonoBehaviourProxy>();
                    DontDestroyOnLoad(instance.gameObject);
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// The first proxy to wake registers itself and survives scene loads; any later proxy destroys
    /// its own GameObject, so subscribers only ever get callbacks from one object.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Debuger.LogWarning("There is already an instance create");
            Destroy(gameObject);
            return;
        }
    }

    /// <summary>
    /// Only the registered proxy clears the reference, so destroying a rejected duplicate leaves
    /// the live instance in place.
    /// </summary>
    private void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        instance = null;
    }

    // --- Unity lifecycle forwarders --- 

    private void Update() { if (onUpdate != null) onUpdate(); }
    /// <summary>
    /// Each forwarder raises its static event only when a handler is subscribed, and handlers run
    /// in the order they subscribed.
    /// </summary>
    private void LateUpdate() { if (onLateUpdate != null) onLateUpdate(); }
    private void FixedUpdate() { if (onFixedUpdate != null) onFixedUpdate(); }
    private void OnLevelWasLoaded(int level) { if (onLevelWasLoaded != null) onLevelWasLoaded(level); }
    private void OnApplicationFocus(bool focus) { if (onApplicationFocus != null) onApplicationFocus(focus); }
    private void OnApplicationPause(bool pause) { if (onApplicationPause != null) onApplicationPause(pause); }
    private void OnApplicationQuit() { if (onApplicationQuit != null) onApplicationQuit(); }
    private void OnDrawGizmos() { if (onDrawGizmos != null) onDrawGizmos(); }
    private void OnValidate() { if (onValidateAction != null) onValidateAction(); }

    // --- Coroutines ---

    public static Coroutine Execute(IEnumerator routine)
    {
        // Starting on Instance creates the proxy if none exists yet.
        return Instance.StartCoroutine(routine);
    }

    public static void HaltCoroutine(Coroutine coroutine)
    {
        Instance.StopCoroutine(coroutine);
    }

    public static Coroutine ExecuteAfterDelay(float delay, Action action)
    {
        return Instance.ExecuteAfterDelay_Extend(delay, action);
    }

    // This method also takes an Action but waits a # of update frames before executing said action.
    public static void ExecuteActionAfterFrames(int frameCount, Action action)
    {

        Instance.StartCoroutine(WaitAndThenExecuteAction(frameCount, action));
    }

    /// <summary>
    /// Yields one frame per count: with frameCount 3 the action runs on the fourth step, and with 0
    /// or less it runs as soon as the coroutine starts.
    /// </summary>
    private static IEnumerator WaitAndThenExecuteAction(int frameCount, Action action)
    {
        for (int i = 0; i < frameCount; i++)
        {
            yield return null;
        }

        action();
    }

    public static Coroutine ExecuteAfterFrames(int frameCount, Action action)
    {
        return Instance.ExecuteAfterFrames_Extend(frameCount, action);
    }

    public static Coroutine ExecuteUponCondition(Func<bool> condition, Action action)
    {
        return Instance.ExecuteUponCondition_Extend(condition, action);
    }
}
