/*
 * Shows or hides every renderer under this object according to the tracking state of the
 * TrackableBehaviour on the same object. Start registers for state events and forces the hidden
 * state, so content stays invisible until the first found event. Each event collects the child
 * renderers again, so renderers added at runtime are included.
 */
using UnityEngine;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class TrackableEventHandler : MonoBehaviour,ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES
   
    private TrackableBehaviour mTrackableBehaviour;
        
    #endregion // PRIVATE_MEMBER_VARIABLES
        
 
    
    #region UNTIY_MONOBEHAVIOUR_METHODS
    
    void Start()
    {
        // Looked up with GetComponent, so the target must sit on this same GameObject; otherwise
        // no events arrive and only the initial hide happens.
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
        
		// Runs after registration so content starts hidden whether or not a state event has fired
		// yet.
		OnTrackingLost();
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS
    


    #region PUBLIC_METHODS
    
    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // EXTENDED_TRACKED and every other status hide the content.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS



    #region PRIVATE_METHODS


    private void OnTrackingFound()
    {
        // GetComponentsInChildren without its includeInactive argument skips renderers on inactive
        // objects, so those keep their enabled flag until an event arrives after they become
        // active.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        
        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }


    private void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        Debug.Log("Trackable " + (mTrackableBehaviour ? mTrackableBehaviour.TrackableName : name) + " lost");
    }

    #endregion // PRIVATE_METHODS
}
