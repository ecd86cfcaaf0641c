using BradaNo.Tools;
using SGF;
using Debug = SGF.Debuger;

/// <summary>
/// Adds a playthrough stage that spans scenes, on top of the scene stage from SceneManagerBase.
/// </summary>
public abstract class PlaythroughManagerBase<T> : SceneManagerBase<T> where T : PlaythroughManagerBase<T>
{
    protected PlaythroughManagerBase() { }   
    //Are we initialized for playthrough?
    //---------------------------------
    public bool IsInitializedForPlaythrough { get; private set; }
    //---------------------------------

    //Initialize this class for playthrough
    //---------------------------------
    public bool InitializeForPlaythrough()
    {
        // Repeat calls after a success do nothing and report success.
        if (IsInitializedForPlaythrough)
        {
            return true;
        }

        Debug.Log("Attempting to Initialize {0} for playthrough".FormatWith(name));

        // On failure the flag stays false, so the next call retries the attempt.
        IsInitializedForPlaythrough = AttemptToInitializeForPlaythrough();

        if (IsInitializedForPlaythrough)
        {
            Debug.Log("{0} initialize successful for playthrough".FormatWith(name));
        }
        else
        {
            Debug.Log("{0} initialize failed for playthrough".FormatWith(name));
        }
        return IsInitializedForPlaythrough;
    }
    //---------------------------------

    //Attempt to initialize this class for playthrough. Derived classes can override this with their own reason for creating an instance
    //---------------------------------
    protected virtual bool AttemptToInitializeForPlaythrough()
    {
        return true;
    }
    //---------------------------------

    

    //Forcefully teardown this Manager for Playthrough for gracefully tear down after transitioning to a new scene
	//---------------------------------
    public bool TeardownForPlaythrough()
	{
        if (!IsInitializedForPlaythrough)
        {
            return true;
        }
	    
        // The scene stage nests inside the playthrough stage, so it is torn down first; if that
        // fails, the playthrough stays initialized.
        if(IsInitializedForScene)
        {
            Debug.LogWarning(("Attempting to teardown {0} for playthrough but it is still initialized for scene. " 
                                    + "Attempting to implicit teardown {0} for scene").FormatWith(GetType()));
            if(!TeardownForScene())
            {
                return false;
            }
        }

        Debug.Log("Attempting to teardown {0} for playthrough".FormatWith(name));
        // Returns true only when the flag is cleared; a failed attempt keeps the manager
        // initialized.
        IsInitializedForPlaythrough = !AttemptToTeardownForPlaythrough();

        if (!IsInitializedForPlaythrough)
        {
            Debug.Log("{0} Teardown successful for playthrough".FormatWith(name));
        }
        else
        {
            Debug.Log("{0} Teardown failed for playthrough".FormatWith(name));
        }
        return !IsInitializedForPlaythrough;
	}
    //---------------------------------
	
	//Attempt to fully teardown this Manager for Playthrough. Derived classes can override this with their own reason for tearing down the Manager.
	//---------------------------------
	protected virtual bool AttemptToTeardownForPlaythrough()
	{
	    return true;
	}
    //---------------------------------
}
