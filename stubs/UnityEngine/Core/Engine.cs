// Stand-in for the Unity engine: the stand-in's own player loop and world bookkeeping (not a Unity API; the host and tests drive it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The player loop. The host (or a test) calls Frame once per frame; one frame runs, in order:
	/// pending async level loads, Start of components that have not started, the fixed steps
	/// (FixedUpdate, then coroutines waiting for WaitForFixedUpdate), Update, Invoke timers,
	/// coroutines (null, WaitForSeconds, Coroutine, AsyncOperation), LateUpdate, coroutines waiting for
	/// WaitForEndOfFrame, and the destroys due (OnDisable/OnDestroy).
	/// </summary>
	public static class Engine
	{
		private struct PendingDestroy
		{
			public Object Target;
			public double Due;
		}

		private struct PendingInvoke
		{
			public MonoBehaviour Target;
			public string Method;
			public double Due;
			public int Frame;
		}

		private const double Epsilon = 1e-6;
		private const int MaxFixedStepsPerFrame = 1000;

		private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<Component> s_Ticking = new List<Component>();
		private static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		private static readonly List<AsyncOperation> s_PendingLoads = new List<AsyncOperation>();
		private static readonly List<string> s_LevelNames = new List<string>();
		private static int s_FixedStep;

		/// <summary>The host's hook that builds the named level's objects during Application.LoadLevel(Async).</summary>
		public static Action<string> SceneLoader;

		// ---------------- the loop ----------------

		/// <summary>Runs one frame of the player loop, deltaTime unscaled seconds after the last one.</summary>
		public static void Frame(float deltaTime)
		{
			if (!(deltaTime > 0f))
			{
				deltaTime = 0f;
			}
			Time.BeginFrame(deltaTime);
			ActivatePendingLoads();
			RunStarts();
			RunFixedSteps();
			RunPhase(t => t.Update);
			RunInvokes();
			ResumeCoroutines(Coroutine.Wait.NextFrame);
			RunPhase(t => t.LateUpdate);
			// Unity resumes WaitForEndOfFrame coroutines after the frame has been rendered.
			// Nothing is rendered here, so these coroutines resume right after LateUpdate and
			// before the frame's due destroys.
			ResumeCoroutines(Coroutine.Wait.EndOfFrame);
			RunDueDestroys();
			Input.EndFrame();
			Compact();
			if (s_QuitRequested)
			{
				s_QuitRequested = false;
				HasQuit = true;
				Quit();
			}
		}

		private static bool s_QuitRequested;

		/// <summary>True once Application.Quit has taken effect; the host stops running frames.</summary>
		public static bool HasQuit { get; private set; }

		/// <summary>Application.Quit: the player quits at the end of this frame.</summary>
		internal static void RequestQuit()
		{
			s_QuitRequested = true;
		}

		/// <summary>Builds the first level at start-up: sets the loaded level's name and calls SceneLoader (no objects are destroyed, no OnLevelWasLoaded).</summary>
		public static void LoadFirstScene(string name)
		{
			Application.s_LoadedLevelName = name;
			LevelIndex(name);
			if (SceneLoader != null)
			{
				SceneLoader(name);
			}
		}

		/// <summary>Sends the message (by name, with an optional argument) to every component of every active object.</summary>
		public static void SendToAll(string methodName)
		{
			SendToAll(methodName, null, false);
		}

		public static void SendToAll(string methodName, object value)
		{
			SendToAll(methodName, value, true);
		}

		/// <summary>What the player does on quitting: OnApplicationQuit to every object, then every object is destroyed.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			DestroyEverything();
			Compact();
		}

		/// <summary>Destroys every object (OnDisable/OnDestroy run) and resets Time, Input and the loaded level. SceneLoader is kept.</summary>
		public static void ResetWorld()
		{
			DestroyEverything();
			s_GameObjects.Clear();
			s_Ticking.Clear();
			s_ScriptableObjects.Clear();
			s_Coroutines.Clear();
			s_PendingDestroys.Clear();
			s_Invokes.Clear();
			s_PendingLoads.Clear();
			s_LevelNames.Clear();
			s_FixedStep = 0;
			s_QuitRequested = false;
			HasQuit = false;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.s_LoadedLevelName = "";
		}

		/// <summary>
		/// Makes the object a prefab: a template outside the scene that is never active, runs no
		/// messages, survives level loads and is not found by Find; Instantiate makes live copies.
		/// Call it right after creating the object, before adding components, so they never wake.
		/// </summary>
		public static void MakePrefab(GameObject prefab)
		{
			if (prefab == null)
			{
				return;
			}
			if (prefab.transform.parent != null)
			{
				prefab.transform.SetParent(null, false);
			}
			bool wasActive = prefab.activeInHierarchy;
			prefab.m_Inert = true;
			if (wasActive)
			{
				RefreshActivation(prefab);
			}
		}

		// ---------------- registries ----------------

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void Register(Component component)
		{
			if (component.Table.Ticks)
			{
				s_Ticking.Add(component);
			}
		}

		internal static void Register(ScriptableObject scriptableObject)
		{
			s_ScriptableObjects.Add(scriptableObject);
		}

		/// <summary>Every live GameObject in creation order (prefabs included; callers check activeInHierarchy).</summary>
		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < s_GameObjects.Count; i++)
			{
				GameObject go = s_GameObjects[i];
				if (!go.m_Destroyed)
				{
					yield return go;
				}
			}
		}

		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component component in go.m_Components)
				{
					if (!component.m_Destroyed && type.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
				if (firstOnly && found.Count > 0)
				{
					return found.ToArray();
				}
			}
			foreach (ScriptableObject scriptableObject in s_ScriptableObjects)
			{
				if (!scriptableObject.m_Destroyed && type.IsInstanceOfType(scriptableObject))
				{
					found.Add(scriptableObject);
				}
			}
			return found.ToArray();
		}

		// ---------------- lifecycle ----------------

		/// <summary>Awake (once) and OnEnable for a component whose object is active.</summary>
		internal static void AwakeAndEnable(Component component)
		{
			Messages.Table table = component.Table;
			if (!component.m_Awoken)
			{
				component.m_Awoken = true;
				Messages.Call(component, table.Awake, null);
			}
			if (component.m_Destroyed || component.m_Destroying || !component.m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (component.IsEnabledFlag && !component.m_Running)
			{
				component.m_Running = true;
				Messages.Call(component, table.OnEnable, null);
			}
		}

		private static void Disable(Component component)
		{
			if (component.m_Running)
			{
				component.m_Running = false;
				Messages.Call(component, component.Table.OnDisable, null);
			}
		}

		/// <summary>After an object's activeInHierarchy may have changed: wakes/enables or disables everything below it.</summary>
		internal static void RefreshActivation(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			root.CollectTree(tree);
			foreach (GameObject go in tree)
			{
				if (go.m_Destroyed)
				{
					continue;
				}
				bool active = go.activeInHierarchy;
				foreach (Component component in go.m_Components.ToArray())
				{
					if (component.m_Destroyed)
					{
						continue;
					}
					if (active)
					{
						if (!go.activeInHierarchy)
						{
							break;
						}
						AwakeAndEnable(component);
					}
					else
					{
						Disable(component);
						MonoBehaviour behaviour = component as MonoBehaviour;
						if (behaviour != null)
						{
							StopAllCoroutines(behaviour);
						}
					}
				}
			}
		}

		/// <summary>After a Behaviour's enabled switch changed: OnEnable or OnDisable if that changes whether it runs.</summary>
		internal static void EnabledChanged(Component component)
		{
			if (component.m_Destroyed || component.m_Destroying || component.m_GameObject == null || !component.m_Awoken)
			{
				return;
			}
			bool shouldRun = component.IsEnabledFlag && component.m_GameObject.activeInHierarchy;
			if (shouldRun && !component.m_Running)
			{
				component.m_Running = true;
				Messages.Call(component, component.Table.OnEnable, null);
			}
			else if (!shouldRun)
			{
				Disable(component);
			}
		}

		internal static void InitScriptableObject(ScriptableObject scriptableObject)
		{
			Register(scriptableObject);
			Messages.Table table = Messages.For(scriptableObject.GetType());
			Messages.Call(scriptableObject, table.Awake, null);
			if (!scriptableObject.m_Destroyed)
			{
				Messages.Call(scriptableObject, table.OnEnable, null);
			}
		}

		private static void StartComponent(Component component)
		{
			component.m_Started = true;
			Messages.Call(component, component.Table.Start, null);
		}

		private static void RunStarts()
		{
			foreach (Component component in s_Ticking.ToArray())
			{
				if (component.m_Running && !component.m_Started && !component.m_Destroyed)
				{
					StartComponent(component);
				}
			}
		}

		private static void RunPhase(Func<Messages.Table, MethodInfo> select)
		{
			foreach (Component component in s_Ticking.ToArray())
			{
				if (!component.m_Running || component.m_Destroyed)
				{
					continue;
				}
				if (!component.m_Started)
				{
					StartComponent(component);
					if (!component.m_Running || component.m_Destroyed)
					{
						continue;
					}
				}
				MethodInfo method = select(component.Table);
				if (method != null)
				{
					Messages.Call(component, method, null);
				}
			}
		}

		private static void RunFixedSteps()
		{
			float step = Time.s_FixedDeltaTime;
			int steps = 0;
			while (Time.s_FixedTime + step <= Time.s_Time + Epsilon)
			{
				// Unity limits how far fixed time catches up through Time.maximumDeltaTime. This
				// loop instead runs at most 1000 fixed steps in one frame, then moves fixed time
				// up to frame time and drops the rest. For example, with a 0.02 s step, a frame 30
				// s long would need 1500 steps: 1000 of them run, and the remaining 10 s of fixed
				// time are skipped.
				if (++steps > MaxFixedStepsPerFrame)
				{
					Time.s_FixedTime = Time.s_Time;
					break;
				}
				Time.s_FixedTime += step;
				s_FixedStep++;
				Time.s_InFixedStep = true;
				try
				{
					RunPhase(t => t.FixedUpdate);
					ResumeCoroutines(Coroutine.Wait.FixedUpdate);
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}
		}

		private static void SendToAll(string methodName, object value, bool hasValue)
		{
			GameObject[] all = new List<GameObject>(SceneObjects()).ToArray();
			foreach (GameObject go in all)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in go.m_Components.ToArray())
				{
					if (!component.m_Destroyed)
					{
						Messages.SendTo(component, methodName, value, hasValue);
					}
				}
			}
		}

		// ---------------- destroy ----------------

		internal static void ScheduleDestroy(Object target, float delay)
		{
			s_PendingDestroys.Add(new PendingDestroy { Target = target, Due = Time.s_Time + Math.Max(0f, delay) });
		}

		private static void RunDueDestroys()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_PendingDestroys.Count; i++)
				{
					if (s_PendingDestroys[i].Due <= Time.s_Time + Epsilon)
					{
						due.Add(s_PendingDestroys[i].Target);
						s_PendingDestroys.RemoveAt(i);
						i--;
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				foreach (Object target in due)
				{
					DestroyNow(target);
				}
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (!Object.IsAlive(target) || target.m_Destroying)
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (target is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.", target);
				return;
			}
			Component component = target as Component;
			if (component != null)
			{
				component.m_Destroying = true;
				TearDown(component);
				Messages.Call(component, component.m_Awoken ? component.Table.OnDestroy : null, null);
				component.m_GameObject.m_Components.Remove(component);
				component.m_Destroyed = true;
				return;
			}
			ScriptableObject scriptableObject = target as ScriptableObject;
			target.m_Destroying = true;
			if (scriptableObject != null)
			{
				Messages.Table table = Messages.For(scriptableObject.GetType());
				Messages.Call(scriptableObject, table.OnDisable, null);
				Messages.Call(scriptableObject, table.OnDestroy, null);
				s_ScriptableObjects.Remove(scriptableObject);
			}
			target.m_Destroyed = true;
		}

		private static void TearDown(Component component)
		{
			Disable(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				StopAllCoroutines(behaviour);
			}
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			root.CollectTree(tree);
			foreach (GameObject go in tree)
			{
				go.m_Destroying = true;
			}
			foreach (GameObject go in tree)
			{
				foreach (Component component in go.m_Components.ToArray())
				{
					component.m_Destroying = true;
					TearDown(component);
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component component in go.m_Components.ToArray())
				{
					if (component.m_Awoken && !component.m_Destroyed)
					{
						Messages.Call(component, component.Table.OnDestroy, null);
					}
				}
			}
			Transform parent = root.m_Transform.m_Parent;
			if (parent != null)
			{
				parent.m_Children.Remove(root.m_Transform);
			}
			foreach (GameObject go in tree)
			{
				foreach (Component component in go.m_Components)
				{
					component.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
		}

		private static void DestroyEverything()
		{
			foreach (GameObject go in new List<GameObject>(SceneObjects()))
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
				{
					DestroyGameObject(go);
				}
			}
			foreach (ScriptableObject scriptableObject in s_ScriptableObjects.ToArray())
			{
				DestroyNow(scriptableObject);
			}
		}

		private static void Compact()
		{
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Ticking.RemoveAll(c => c.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Finished);
		}

		// ---------------- Invoke ----------------

		internal static void ScheduleInvoke(MonoBehaviour target, string methodName, float delay)
		{
			s_Invokes.Add(new PendingInvoke { Target = target, Method = methodName, Due = Time.s_Time + Math.Max(0f, delay), Frame = Time.s_FrameCount });
		}

		private static void RunInvokes()
		{
			List<PendingInvoke> due = new List<PendingInvoke>();
			for (int i = 0; i < s_Invokes.Count; i++)
			{
				PendingInvoke invoke = s_Invokes[i];
				bool dead = !Object.IsAlive(invoke.Target);
				if (dead || (Time.s_FrameCount > invoke.Frame && invoke.Due <= Time.s_Time + Epsilon))
				{
					if (!dead)
					{
						due.Add(invoke);
					}
					s_Invokes.RemoveAt(i);
					i--;
				}
			}
			foreach (PendingInvoke invoke in due)
			{
				if (Object.IsAlive(invoke.Target))
				{
					Messages.InvokeByName(invoke.Target, invoke.Method);
				}
			}
		}

		// ---------------- coroutines ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed || owner.m_Destroying || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			if (owner.m_Coroutines == null)
			{
				owner.m_Coroutines = new List<Coroutine>();
			}
			owner.m_Coroutines.Add(coroutine);
			s_Coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine.m_Finished)
			{
				return;
			}
			coroutine.m_Finished = true;
			if (coroutine.m_Owner.m_Coroutines != null)
			{
				coroutine.m_Owner.m_Coroutines.Remove(coroutine);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			if (owner.m_Coroutines == null)
			{
				return;
			}
			foreach (Coroutine coroutine in owner.m_Coroutines.ToArray())
			{
				StopCoroutine(coroutine);
			}
		}

		/// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
		private static void Advance(Coroutine coroutine)
		{
			coroutine.m_Wait = Coroutine.Wait.None;
			while (!coroutine.m_Finished)
			{
				IEnumerator top = coroutine.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, coroutine.m_Owner);
					StopCoroutine(coroutine);
					return;
				}
				if (coroutine.m_Finished)
				{
					return;
				}
				if (!moved)
				{
					coroutine.m_Stack.Pop();
					if (coroutine.m_Stack.Count == 0)
					{
						StopCoroutine(coroutine);
						ResumeWaitersOf(coroutine);
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					coroutine.m_Stack.Push(nested);
					continue;
				}
				coroutine.m_YieldFrame = Time.s_FrameCount;
				coroutine.m_YieldFixedStep = s_FixedStep;
				if (current is WaitForSeconds)
				{
					coroutine.m_Wait = Coroutine.Wait.Seconds;
					coroutine.m_ResumeTime = (Time.s_InFixedStep ? Time.s_FixedTime : Time.s_Time) + ((WaitForSeconds)current).m_Seconds;
				}
				else if (current is WaitForFixedUpdate)
				{
					coroutine.m_Wait = Coroutine.Wait.FixedUpdate;
				}
				else if (current is WaitForEndOfFrame)
				{
					coroutine.m_Wait = Coroutine.Wait.EndOfFrame;
				}
				else if (current is Coroutine)
				{
					coroutine.m_Wait = Coroutine.Wait.Coroutine;
					coroutine.m_WaitCoroutine = (Coroutine)current;
				}
				else if (current is AsyncOperation)
				{
					coroutine.m_Wait = Coroutine.Wait.Async;
					coroutine.m_WaitAsync = (AsyncOperation)current;
				}
				else
				{
					coroutine.m_Wait = Coroutine.Wait.NextFrame;
				}
				return;
			}
		}

		/// <summary>A coroutine that yielded another one goes on in the same frame that one ends in.</summary>
		private static void ResumeWaitersOf(Coroutine finished)
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				if (!coroutine.m_Finished && coroutine.m_Wait == Coroutine.Wait.Coroutine && coroutine.m_WaitCoroutine == finished)
				{
					Advance(coroutine);
				}
			}
		}

		/// <summary>Resumes, once each, the coroutines whose wait is over at this point of the frame.</summary>
		private static void ResumeCoroutines(Coroutine.Wait point)
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				if (coroutine.m_Finished)
				{
					continue;
				}
				bool ready;
				switch (coroutine.m_Wait)
				{
					case Coroutine.Wait.NextFrame:
						ready = point == Coroutine.Wait.NextFrame && Time.s_FrameCount > coroutine.m_YieldFrame;
						break;
					case Coroutine.Wait.Seconds:
						ready = point == Coroutine.Wait.NextFrame && Time.s_FrameCount > coroutine.m_YieldFrame && Time.s_Time + Epsilon >= coroutine.m_ResumeTime;
						break;
					case Coroutine.Wait.Coroutine:
						ready = point == Coroutine.Wait.NextFrame && coroutine.m_WaitCoroutine.m_Finished;
						break;
					case Coroutine.Wait.Async:
						ready = point == Coroutine.Wait.NextFrame && coroutine.m_WaitAsync.m_IsDone;
						break;
					case Coroutine.Wait.FixedUpdate:
						ready = point == Coroutine.Wait.FixedUpdate && s_FixedStep > coroutine.m_YieldFixedStep;
						break;
					case Coroutine.Wait.EndOfFrame:
						ready = point == Coroutine.Wait.EndOfFrame;
						break;
					default:
						ready = false;
						break;
				}
				if (ready)
				{
					Advance(coroutine);
				}
			}
		}

		// ---------------- levels ----------------

		internal static int LevelIndex(string name)
		{
			int index = s_LevelNames.IndexOf(name);
			if (index < 0)
			{
				s_LevelNames.Add(name);
				index = s_LevelNames.Count - 1;
			}
			return index;
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			AsyncOperation operation = new AsyncOperation(name);
			s_PendingLoads.Add(operation);
			return operation;
		}

		private static void ActivatePendingLoads()
		{
			while (s_PendingLoads.Count > 0 && s_PendingLoads[0].allowSceneActivation)
			{
				AsyncOperation operation = s_PendingLoads[0];
				s_PendingLoads.RemoveAt(0);
				LoadLevelNow(operation.m_LevelName);
				operation.m_IsDone = true;
			}
		}

		/// <summary>
		/// Destroys every scene object not kept by DontDestroyOnLoad (or HideFlags.DontSave), sets the
		/// loaded level, builds the new level through SceneLoader and sends OnLevelWasLoaded(index).
		/// </summary>
		internal static void LoadLevelNow(string name)
		{
			foreach (GameObject go in new List<GameObject>(SceneObjects()))
			{
				if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_KeptOnLoad || go.m_Inert)
				{
					continue;
				}
				if ((go.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
				{
					continue;
				}
				DestroyGameObject(go);
			}
			Application.s_LoadedLevelName = name;
			int index = LevelIndex(name);
			if (SceneLoader != null)
			{
				try
				{
					SceneLoader(name);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			SendToAll("OnLevelWasLoaded", index, true);
		}
	}
}
