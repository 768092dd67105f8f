/*
 * Turns a single completed screen tap into an ItemClick message to the object under the pointer.
 * Update filters touches, then raycasts from this camera within maxDistance against the layers in
 * mask.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
[AddComponentMenu("Telletia/Interactions/Click Manager")]
/*CLASS****************************************
Class: ClickManager
Description: Manages clicks within a specific range.
Note: This script sends messages to other scripts if another script is attached to the
item clicked on, so other scripts must implement message functions like `ItemClick()`.
Note: This script also handles single taps, so if it is not fitting your purpose, disable it.
*/
public class ClickManager : MonoBehaviour {
	

	
	public LayerMask mask;
	
	public float maxDistance=Mathf.Infinity; // Default is infinity
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Only track single taps
		if(Input.touchCount == 1){
			// Any other touch count, a repeated tap, or a touch still in progress returns early,
			// so only the frame a single tap ends reaches the raycast.
			if(Input.GetTouch(0).tapCount == 1){
				if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					Debug.Log(name + ": Pressed left click.");
				}else{
					return;
				}
			}else{
				return;
			}
		}else{
			return;
		}
		
		Ray rayCast = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if(Physics.Raycast(rayCast, out hit, maxDistance, mask.value)){
			Debug.Log("touch item "+hit.transform.name);
			// DontRequireReceiver lets a hit object with no ItemClick method be ignored without an
			// error.
			hit.transform.SendMessage("ItemClick", SendMessageOptions.DontRequireReceiver);
		}
		
	}
}
