/*
 * Copies the AR camera's pose, measured relative to whichever listed image target is tracked, onto
 * a second camera, placed against the pose that target had at start-up, so the second camera moves
 * around a fixed scene. Start registers this component with every target in trackablesList and
 * stores each target's start transform. Tracking events then set currentTrackable, and Update
 * reads it every frame. When no target is tracked, Update eases the second camera toward
 * idleCameraPosition over interpolationTime seconds and then holds it there. Projection
 * calibration is copied from VuforiaCameraCalibration shortly after start and again whenever the
 * screen orientation changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraTrackingCopyBehaviour : MonoBehaviour, ITrackableEventHandler {
	
	public Camera arCamera,targetCamera;
	public VuforiaCameraCalibration calibrationBehaviour; 
	public Transform idleCameraPosition;
	private float currentTime;
	public float interpolationTime=1;
		
	public List<TrackableBehaviour> trackablesList;
	
	/// <summary>
	/// Start-time world matrices and rotations, keyed by target and filled only in InitTrackers, so
	/// every target Update may use must be in trackablesList before Start runs.
	/// </summary>
	private Dictionary<TrackableBehaviour,Matrix4x4> trackableInitialeLocalToWorldMat = new Dictionary<TrackableBehaviour, Matrix4x4>();
	private Dictionary<TrackableBehaviour,Quaternion> trackableInitialeRotation = new Dictionary<TrackableBehaviour, Quaternion>();
	
	public SendMessageObject[] onFoundTrackingMsg;
	public SendMessageObject[] onLostTrackingMsg;
	
	private TrackableBehaviour.Status currentStatus;
	private TrackableBehaviour currentTrackable = null;
	private ScreenOrientation currentOrientation;
	
    void Start () 
    {
		InitTrackers();
	}
	
	void OnEnable(){
		// Empty until Start; after it, registers again what OnDisable removed.
		foreach (TrackableBehaviour trackable in trackableInitialeRotation.Keys) {
			trackable.RegisterTrackableEventHandler(this);
		}
	}
	
	void OnDisable(){
		foreach (TrackableBehaviour trackable in trackablesList) {
			trackable.UnregisterTrackableEventHandler(this);
		}
	}
	
	private void InitTrackers(){
		// Cleared so that a repeated call starts from empty; Dictionary.Add still throws if the
		// same target appears twice in trackablesList.
		trackableInitialeLocalToWorldMat.Clear();
		trackableInitialeRotation.Clear();
		foreach(TrackableBehaviour trackable in trackablesList){
			trackable.RegisterTrackableEventHandler(this);
			trackableInitialeLocalToWorldMat.Add(trackable,trackable.transform.localToWorldMatrix);
			trackableInitialeRotation.Add(trackable,trackable.transform.rotation);
		}
		// Calibration is copied once, 0.1 s after start, through Invoke; Update repeats it
		// whenever the orientation changes.
		Invoke("CopyCalibration",0.1f);
	}
	
	private void CopyCalibration(){
		// Turning reloadFromMemory off makes CopyArCamCoroutine query a fresh projection matrix on
		// device instead of reusing the stored one, which is what an orientation change needs.
		calibrationBehaviour.reloadFromMemory=false;
		calibrationBehaviour.CopyArCam(targetCamera); 
	}
	
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,TrackableBehaviour.Status newStatus){
		// Records the raw new status; OnTrackingFound and OnTrackingLost may overwrite it with
		// UNKNOWN, which Update treats as the idle case.
		currentStatus = newStatus;
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ){
				OnTrackingFound();
		}else 
		{
				OnTrackingLost();
		}
	}
	
	private void OnTrackingFound(){
				// The event does not say which target changed, so the first listed target in a
				// tracked state is picked; with two targets visible, list order decides which one
				// drives the camera.
				currentTrackable = trackablesList.Find(obj => obj.CurrentStatus == TrackableBehaviour.Status.DETECTED ||
					obj.CurrentStatus == TrackableBehaviour.Status.TRACKED ||
					obj.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED);
				
				// A found event can arrive while no listed target reports a tracked status; Update
				// then treats it like a loss, but no lost messages are sent.
				if(currentTrackable==null){
					currentStatus = TrackableBehaviour.Status.UNKNOWN;
					return;
				}
				foreach(SendMessageObject msg in onFoundTrackingMsg){
					msg.Send();
				}
	}
	
	private void OnTrackingLost(){
		// Another listed target still tracked keeps driving the camera.
		currentTrackable = trackablesList.Find(obj => obj.CurrentStatus == TrackableBehaviour.Status.DETECTED ||
			obj.CurrentStatus == TrackableBehaviour.Status.TRACKED || obj.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED);
		if(currentTrackable!=null){
			return;
		}
		currentStatus = TrackableBehaviour.Status.UNKNOWN;
		// Restarting the timer makes each loss begin a fresh glide toward the idle pose.
		currentTime = 0;
		foreach(SendMessageObject msg in onLostTrackingMsg){
			msg.Send();
		}
	}
	
   // Update is called once per frame
    void Update () 
    {
		if(currentOrientation!=Screen.orientation){
			CopyCalibration();
			currentOrientation = Screen.orientation;
		}
		
		if(currentTrackable != null)
        {
			
					// The AR camera pose is put into the target's local space and then applied to
					// the target's start-time transform. For example, a camera 0.5 m in front of
					// the target ends up 0.5 m in front of the target's original world position.
					Vector3 currentCamPos = currentTrackable.transform.InverseTransformPoint(arCamera.transform.position);
					Quaternion currentCamLook = Quaternion.Inverse(currentTrackable.transform.rotation)*arCamera.transform.rotation;	
				
				targetCamera.transform.position = trackableInitialeLocalToWorldMat[currentTrackable].MultiplyPoint(currentCamPos);
				targetCamera.transform.rotation = trackableInitialeRotation[currentTrackable]*currentCamLook;

        }else if(currentStatus == TrackableBehaviour.Status.NOT_FOUND || currentStatus == TrackableBehaviour.Status.UNDEFINED || currentStatus == TrackableBehaviour.Status.UNKNOWN)
		{
			// lerpVal rises from 0 to 1, but each frame blends from the camera's current pose, so
			// the motion eases out. With interpolationTime 1, the frame at t=0.5 covers half of
			// the remaining gap.
			if(idleCameraPosition!=null && currentTime<interpolationTime){
				float lerpVal = currentTime/interpolationTime;
				targetCamera.transform.position = Vector3.Lerp(targetCamera.transform.position,idleCameraPosition.position,lerpVal);
				targetCamera.transform.rotation = Quaternion.Slerp(targetCamera.transform.rotation,idleCameraPosition.rotation,lerpVal);
				currentTime+=Time.deltaTime;
			}else if(idleCameraPosition!=null){
				targetCamera.transform.position = idleCameraPosition.position;
				targetCamera.transform.rotation = idleCameraPosition.rotation;
			}

			
		}
    }
}
