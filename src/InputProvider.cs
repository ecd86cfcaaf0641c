/*
 * Base input component whose defaults report success and do nothing.
 */
using UnityEngine;

public abstract class InputProvider : MonoBehaviour {
	public virtual bool UpdateInputProvider() {
        return true;
    }

    public virtual void Teardown() {
        
    }
}
