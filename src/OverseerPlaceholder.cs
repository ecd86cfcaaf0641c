using UnityEngine;

/// <summary>
/// This script sits in an empty game object in our scenes and it is used to indicate that
/// this scene should have an Overseer in it (instantiate it).
/// </summary>
public class OverseerPlaceholder : Manager<OverseerPlaceholder>
{
    //The overseer prefab that we'll instantiate (if conditions are right)
    //-------------------------------------------------------
    [Tooltip("The overseer prefab that we'll instantiate (if conditions are right)")]
    [SerializeField]
    private Overseer overseerPrefab = null;
    //-------------------------------------------------------

    //The overseer prefab that we instantiate if there isn't an overseer yet
    //-------------------------------------------------------
    public Overseer OverseerPrefab
    {
        get
        {
            return overseerPrefab;
        }
    }
    //-------------------------------------------------------

    //Initialize our object
    //----------------------------------
    protected override bool Awake()
    {
        // Stop when the Manager base rejects this instance, so a duplicate placeholder never
        // creates a second overseer.
        if (!base.Awake())
        {
            return false;
        }

        // Runs after the base Awake succeeds; the placeholder destroys itself whether or not an
        // overseer was created.
        InstantiateOverseer();
        return true;
	}
    //----------------------------------

    private void OnValidate()
    {
        // Keeps Instance pointing at this component while it is edited in the editor, outside play
        // mode.
        Instance = this;
    }

    //Instantiate the Overseer if there isn't one already saved
    //------------------------------------
    private void InstantiateOverseer()
    {
        //If we don't have an overseer, instantiate one
        if(Overseer.Instance == null)
        {
            Debug.Log("Instantiating a new overseer");
            // Uses the placeholder's own position and rotation, so where the marker sits decides
            // where the overseer appears.
            Instantiate(overseerPrefab, transform.position, transform.rotation);
        }

        //Destroy this gameObject since we don't need it anymore
        Destroy(gameObject);
    }

    //-------------------------------------
}
