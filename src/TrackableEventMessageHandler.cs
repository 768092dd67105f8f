/*
 * Forwards found and lost events from the TrackableBehaviour on this object to any number of scene
 * objects as Unity messages. Each TargetMessageList entry names a receiver, the method names to
 * call on found and on lost, and one string argument passed to both. It changes no renderers and
 * sends nothing at start, so receivers hear nothing until the first state change.
 */
using UnityEngine;

[System.Serializable]
public class TargetMessageList{
	public Transform target;
	/// <summary>
	/// Default method names; SendMessage uses its default RequireReceiver option, so a receiver
	/// without a method of that name logs an error.
	/// </summary>
	public string foundMessage="TrackableFound";
	public string lostMessage="TrackableLost";
	/// <summary>
	/// The same argument is sent with both the found and the lost message.
	/// </summary>
	public string param = string.Empty;
}

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class TrackableEventMessageHandler : MonoBehaviour,ITrackableEventHandler
{
	public TargetMessageList[] targetsList;
    #region PRIVATE_MEMBER_VARIABLES
   
    private TrackableBehaviour mTrackableBehaviour;
        
    #endregion // PRIVATE_MEMBER_VARIABLES
        
 
    
    #region UNTIY_MONOBEHAVIOUR_METHODS
    
    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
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
		if(targetsList!=null){
			foreach(TargetMessageList target in targetsList){
				// Unity's bool conversion of objects skips receivers that are unassigned or
				// destroyed.
				if(target.target){
					target.target.SendMessage(target.foundMessage,target.param);
		        	// Logged once per receiver, so three receivers give three log lines for one
		        	// event.
		        	Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
				}
			}
		}
	
        
    }


    private void OnTrackingLost()
    {
        if(targetsList!=null){
			foreach(TargetMessageList target in targetsList){
				if(target.target){
					target.target.SendMessage(target.lostMessage,target.param);
		        	Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
				}
			}
		}
    }

    #endregion // PRIVATE_METHODS
}
