/*
 * Adds an application lifecycle level beneath the playthrough level inherited from
 * PlaythroughManagerBase. InitializeForApplication and TeardownForApplication are idempotent and
 * store the result of virtual Attempt hooks in IsInitializedForApplication. Tearing down the
 * application first tears down the playthrough, and the playthrough initialization hook first
 * brings up the application, so the two levels stay ordered in both directions.
 */
using UnityEngine;



public abstract class SessionManagerBase<T> : PlaythroughManagerBase<T> where T : SessionManagerBase<T>
{
	// STATE
	public bool IsInitializedForApplication { get; private set; }

	// Initialize
	public bool InitializeForApplication()
	{
		// Early return if we're already initialized
		if (IsInitializedForApplication == true)
		{
			return true;
		}


		SGF.Debuger.Log(string.Format("Attempting to initialize {0} for application", name));
		IsInitializedForApplication = AttemptToInitializeForApplication();


		if (IsInitializedForApplication == true)
		{
			SGF.Debuger.Log(string.Format("{0} Initialize for application successful", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Initialize for application failed", name));
		}


		return IsInitializedForApplication;
	}

	protected virtual bool AttemptToInitializeForApplication()
	{
		return true;
	}




	// Teardown
	public bool TeardownForApplication()
	{
		if (IsInitializedForApplication == false)
		{
			return true;
		}
		

		if (IsInitializedForPlaythrough == true)
		{
			SGF.Debuger.LogWarning(string.Format("Attemting to Teardown {0} for application but it is still initialized for playthrough.Attempting to teardown {0} for playthrough", GetType()));
			var teardownForPlaythroughFail = !TeardownForPlaythrough();
			if(teardownForPlaythroughFail == true)
			{
				return false;
			}
		}


		SGF.Debuger.Log(string.Format("Attempting to teardown {0} for application", name));
		// The hook returns true on success, so the flag is set to its inverse.
		IsInitializedForApplication = !AttemptToTeardownForApplication();


		if (IsInitializedForApplication == false)
		{
			SGF.Debuger.Log(string.Format("{0} Teardown for application successful", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Teardown for application fail",name));
		}


		return !IsInitializedForApplication;
	}

	protected virtual bool AttemptToTeardownForApplication()
	{
		return true;
	}




	/// <summary>
	/// Acts only as a precondition check, returning true once the application level is up; a
	/// subclass override that does not call this base version loses the implicit application
	/// initialization.
	/// </summary>
	protected override bool AttemptToInitializeForPlaythrough()
	{
		if (IsInitializedForApplication == false)
		{
			SGF.Debuger.LogWarning(string.Format("Attempting to initialize {0} for playthrough but it isn't initialized for application. Attempting to initializ {0} for application",GetType()));
			var initForAppFail = !InitializeForApplication();
			if(initForAppFail == true)
			{
				return false;
			}
		}


		return true;
	}
}
