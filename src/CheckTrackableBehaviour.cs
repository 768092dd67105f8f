/*
 * Sends one of two message sets depending on whether a single target is currently seen, either on
 * enable or when CheckTrackable is called directly.
 */
using UnityEngine;

public class CheckTrackableBehaviour : MonoBehaviour {
	
	public TrackableBehaviour trackable;
	
	public SendMessageObject[] visibleMessages;
	public SendMessageObject[] notVisibleMessages;
	
	public bool checkOnEnable=true;
	
	void OnEnable(){
		if(checkOnEnable) 
			CheckTrackable();
	}
	
	public void CheckTrackable(){
		// Only DETECTED and TRACKED count as visible; EXTENDED_TRACKED goes to the not-visible
		// branch.
		if(trackable.CurrentStatus == TrackableBehaviour.Status.DETECTED ||
		  trackable.CurrentStatus == TrackableBehaviour.Status.TRACKED){
			foreach(SendMessageObject msg in visibleMessages){
				msg.Send();
			}
		}else {
			foreach(SendMessageObject msg in notVisibleMessages){
				msg.Send();
			}
		}
	}
	
}
