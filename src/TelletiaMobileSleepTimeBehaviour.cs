using UnityEngine;




/// <summary>
/// telletia Mobile sleep time behaviour permit to choose the amount of time before the screen goes off.
/// </summary>
public class TelletiaMobileSleepTimeBehaviour : MonoBehaviour {
	
	/// <summary>
	/// The old timeout value in case you want to restore the value on deactivation
	/// </summary>
	int oldValue = 0;

	/// <summary>
	/// if set to -1, the screen will stay on.
	/// </summary>
	public int useSleepTime = -1;
	
	
	/// <summary>
	/// Does it auto disable itself when activated. to just apply a value quickly
	/// </summary>
	public bool autoDisable = true;
	
	/// <summary>
	/// Restores the value when this behaviour is disabled if true.
	/// </summary>
	public bool restoreValueOnDisable = false;
	
	// Use this for initialization
	void OnEnable () {

		// Saved on every enable, so the restore in OnDisable returns the value from the most
		// recent enable.
		oldValue = Screen.sleepTimeout;

		//keep the screen on if time is 0 or less
		if(useSleepTime<=0){
			// Zero or negative keeps the screen on; any positive value is applied as it stands.
			Screen.sleepTimeout=SleepTimeout.NeverSleep;
		// or let room for some sleeping.
		}else{
			Screen.sleepTimeout=useSleepTime;
		}

		//mark as done
		if(autoDisable){
			// Deactivating the object triggers OnDisable at once, so with restoreValueOnDisable
			// also set the new value is undone right away.
			gameObject.SetActive(false);
		}
	}
	
	
	void OnDisable(){
		
		if(restoreValueOnDisable){
				Screen.sleepTimeout=oldValue;	
		}
	}

}
