// Stand-in for the Unity engine: coroutine handles and the things a coroutine can wait for.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Coroutine,
			Async
		}

		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Finished;
		internal Wait m_Wait;
		internal int m_YieldFrame;
		internal int m_YieldFixedStep;
		internal double m_ResumeTime;
		internal Coroutine m_WaitCoroutine;
		internal AsyncOperation m_WaitAsync;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}
	}

	/// <summary>Waits the given seconds of scaled game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	/// <summary>Waits until the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame()
		{
		}
	}

	/// <summary>Waits until after the next fixed step.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
		public WaitForFixedUpdate()
		{
		}
	}

	/// <summary>
	/// A level load started by Application.LoadLevelAsync. It is done once the level is built, which
	/// happens at the start of the first frame in which allowSceneActivation is true.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal readonly string m_LevelName;
		private bool m_AllowSceneActivation = true;
		internal bool m_IsDone;

		internal AsyncOperation(string levelName)
		{
			m_LevelName = levelName;
		}

		public bool isDone { get { return m_IsDone; } }

		/// <summary>0.9 while waiting to be activated, 1 when done (as Unity reports).</summary>
		public float progress { get { return m_IsDone ? 1f : 0.9f; } }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}
	}
}
