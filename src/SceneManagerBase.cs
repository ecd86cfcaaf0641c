/*
 * Manages three nested lifecycle levels for a scene manager: scene initialization, gameplay
 * initialization on top of it, and gameplay actuation on top of that. Each public method is
 * idempotent, returning true at once when the level is already in the requested state. Bringing a
 * level up first brings up the level below it, and tearing a level down first tears down the level
 * above it, so calls can chain, as in ActuateForGameplay, then InitializeForGameplay, then
 * InitializeForScene. The real work lives in the virtual Attempt hooks, whose boolean result is
 * stored in the level's flag.
 */
using UnityEngine;



public abstract class SceneManagerBase<T> : Manager<T> where T : SceneManagerBase<T>
{
	// STATE
	public bool IsInitializedForScene { get; private set; }

	// Initialize
	public bool InitializeForScene()
	{
		if (IsInitializedForScene == true)
		{
			return true;
		}


		SGF.Debuger.Log(string.Format("Attempting to initialize {0} for scene", name));
		// The flag takes the hook's result directly, so a false return leaves the manager
		// uninitialized and a later call runs the hook again.
		IsInitializedForScene = AttemptToInitializeForScene();


		if (IsInitializedForScene == true)
		{
			SGF.Debuger.Log(string.Format("{0} Initialize successful for Scene", name));
		}
		else
		{
			SGF.Debuger.LogWarning(string.Format("{0} Initialize failed for Scene", name));
		}

		return IsInitializedForScene;
	}

	protected virtual bool AttemptToInitializeForScene()
	{
		return true;
	}



	// Teardown
	public bool TeardownForScene()
	{
		if (IsInitializedForScene == false)
		{
			// Feels weird to say "this is what we were at our goal for teardown"
			// After all, this means the teardown did literally nothing
			return true;
		}
		

		// Gameplay sits on top of the scene level, so it is torn down first; if that fails, this
		// returns false and IsInitializedForScene stays true.
		if (IsInitializedForGameplay == true)
		{
			SGF.Debuger.LogWarning(string.Format("Attempting to teardown {0} for scene but gameplay is initialized. Attempting implicit teardown {0} for gameplay", GetType()));
			var teardownForGameplayFail = !TeardownForGameplay();
			if (teardownForGameplayFail == true)
			{
				return false;
			}
		}


		SGF.Debuger.Log(string.Format("Attempting to teardown {0} for scene", name));
		// Teardown hooks return true on success, so the flag is the inverse: a hook returning true
		// leaves IsInitializedForScene false.
		IsInitializedForScene = !AttemptToTeardownForScene();


		if (IsInitializedForScene == false)
		{
			SGF.Debuger.Log(string.Format("{0} Teardown successful for scene", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Teardown failed for scene", name));
		}

		// Reports whether the teardown succeeded, not the current flag value.
		return !IsInitializedForScene;
	}

	protected virtual bool AttemptToTeardownForScene()
	{
		return true;
	}



	// STATE
	public bool IsInitializedForGameplay { get; private set; }

	// Initialize
	public bool InitializeForGameplay()
	{
		if (IsInitializedForGameplay == true)
		{
			return true;
		}


		// Gameplay needs the scene level, so it is initialized here; a failure there stops
		// gameplay initialization before its hook runs.
		if (IsInitializedForScene == false)
		{
			SGF.Debuger.LogWarning(string.Format("init-{0} Attempting to initialize for gameplay but it isn't initialize for scene. Attempting implicit initialize {0} for scene", GetType()));
			var initializeForSceneFail = !InitializeForScene();
			if (initializeForSceneFail == true)
			{
				return false;
			}
		}


		SGF.Debuger.Log(string.Format("Attempting to initialize {0} for gameplay", name));
		IsInitializedForGameplay = AttemptToInitializeForGameplay();


		if (IsInitializedForGameplay == true)
		{
			SGF.Debuger.Log(string.Format("{0} Initialize successful for gameplay", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Initialize failed for gameplay", name));
		}

		return IsInitializedForGameplay;
	}

	protected virtual bool AttemptToInitializeForGameplay()
	{
		return true;
	}




	// Teardown
	public bool TeardownForGameplay()
	{
		if (IsInitializedForGameplay == false)
		{
			return true;
		}


		// Actuation sits on top of gameplay initialization, so it is undone before the gameplay
		// teardown hook runs.
		if (IsActuatedForGameplay == true)
		{
			SGF.Debuger.LogWarning(string.Format("Attempting to teardown {0} for gameplay but it is still actuated for gameplay. Attempting implicit deactuate {0} for gameplay", GetType()));
			var deactuateForGameplayFail = !DeactuateForGameplay();
			if (deactuateForGameplayFail == true)
			{
				return false;
			}
		}


		SGF.Debuger.Log(string.Format("Attempting to teardown {0} for gameplay", name));
		// Inverted for the same reason as the scene teardown: true from the hook clears the flag.
		IsInitializedForGameplay = !AttemptToTeardownForGameplay();


		if (IsInitializedForGameplay == false)
		{
			SGF.Debuger.Log(string.Format("{0} Teardown successful for gameplay", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Teardown failed for gameplay", name));
		}


		return !IsInitializedForGameplay;
	}

	protected virtual bool AttemptToTeardownForGameplay()
	{
		return true;
	}




	// STATE
	public bool IsActuatedForGameplay { get; private set; }

	// Actuate
	public bool ActuateForGameplay()
	{
		if (IsActuatedForGameplay == true)
		{
			return true;
		}


		// This may cascade down to InitializeForScene when neither lower level is up.
		if (IsInitializedForGameplay == false)
		{
			SGF.Debuger.LogWarning(string.Format("Attempting to actuate {0} for gameplay but it isn't initialize for gameplay.Attempting implicit initialize {0} for gameplay", GetType()));
			var initializeForGameplayFail = !InitializeForGameplay();
			if (initializeForGameplayFail == true)
			{
				return false;
			}
		}


		SGF.Debuger.Log(string.Format("Attempting to actuate {0} for gameplay", name));
		IsActuatedForGameplay = AttemptToActuateForGameplay();


		if (IsActuatedForGameplay == true)
		{
			SGF.Debuger.Log(string.Format("{0} Actuate successful for gameplay", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Actuate failed for gameplay", name));
		}


		return IsActuatedForGameplay;
	}

	protected virtual bool AttemptToActuateForGameplay()
	{
		// Return true, if we won't be turning off previously unsetted objects
		return true;
	}



	// Deactuate
	public bool DeactuateForGameplay()
	{
		if (IsActuatedForGameplay == false)
		{
			return true;
		}


		SGF.Debuger.Log(string.Format("Attempting to deactuate {0} for gameplay", name));
		// Deactuation is the top level, so unlike the other teardowns there is nothing above it to
		// unwind first.
		IsActuatedForGameplay = !AttemptToDeactuateForGameplay();

		if (IsActuatedForGameplay == false)
		{
			SGF.Debuger.Log(string.Format("{0} Deactuate successful for gameplay", name));
		}
		else
		{
			SGF.Debuger.Log(string.Format("{0} Deactuate failed for gameplay", name));
		}


		return !IsActuatedForGameplay;
	}

	protected virtual bool AttemptToDeactuateForGameplay()
	{
		// Return true, if we won't be turning off previously deactuated objects
		return true;
	}
}
