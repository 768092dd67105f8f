/*
 * Ties one 3D model to whichever of several image targets is found first, and plays its animation
 * and audio plus a video timed to the animation. OnTrackableStateChanged moves the model under the
 * found target and calls Found, and calls Lost only when that same target is no longer seen.
 * Update starts the video once the animation passes videoPlayTiming.Min, stops it after Max, and
 * sends the message when the animation ends. Lost hides the objects at once but stops playback
 * only after stopPlaybackDelay, so a quick re-detection resumes where it left off.
 */
using UnityEngine;

public class TelvoviaAnimeBehaviour : MonoBehaviour, ITrackableEventHandler {
    private TrackableBehaviour currentTrackableTarget = null;
    public TrackableBehaviour[] trackableTargets;
	public Transform model3D;
	public GameObject arObject;
	public GameObject arVideoPlane;
	public Animation animeController;
	public TextureVideoPlayer videoPlayer;
	public Limit videoPlayTiming;
	public AudioSource audio;
	
	public bool sendMessageOnAnimeFinish = false;
	public SendMessageObject message;
	private bool videoHasBeenPlayed = false;
	private bool playing = false;
	public float stopPlaybackDelay = 5f;
	
	void Start()
	{
		foreach (var target in trackableTargets) {
			target.RegisterTrackableEventHandler(this);
		}
	}
	
	
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,
	                                    TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
		    newStatus == TrackableBehaviour.Status.TRACKED)
		{
			// Only one target is followed at a time, and further detections are ignored until it
			// is lost.
			if (currentTrackableTarget != null) {
				return;
			}
			
			// Picks the first target in array order that is currently seen, which need not be the
			// one that raised this event.
			foreach (var t in trackableTargets) {
				Debug.Log (t.name + " : " + t.CurrentStatus.ToString());
				if (t.CurrentStatus == TrackableBehaviour.Status.DETECTED
			    	|| t.CurrentStatus == TrackableBehaviour.Status.TRACKED) {
					currentTrackableTarget = t;
					break;
				}
			}
			
			if (currentTrackableTarget != null) {
				// Resets the local transform so the model sits exactly on the target at unit
				// scale.
				model3D.parent = currentTrackableTarget.transform;
				model3D.localPosition = Vector3.zero;
				model3D.localRotation = Quaternion.identity;
				model3D.localScale = Vector3.one;
				
				Found ();
			}
		}
		else
		{
			if (currentTrackableTarget == null) { return; }
			
			//current target hasn't be detected previously
			if (currentTrackableTarget.CurrentStatus != TrackableBehaviour.Status.DETECTED
			    && currentTrackableTarget.CurrentStatus != TrackableBehaviour.Status.TRACKED) {
				Lost ();
				currentTrackableTarget = null;
			}
		}
	}
	
	void Update()
	{
		//Logic to begin video play at a certain animation time
		if (animeController.IsPlaying("Take 001") && videoHasBeenPlayed == false) {
			if (!videoPlayer.IsPlaying)
			{
				if (animeController["Take 001"].time > videoPlayTiming.Min)
				{
					arVideoPlane.SetActive(true);
					videoPlayer.Play();
					
					Debug.Log("Playing Video");
				}
			}
			
			if (videoPlayer.IsPlaying)
			{
				//Stop the video once the animation passes the end of the timing
				if (animeController["Take 001"].time > videoPlayTiming.Max)
				{
					// Without this flag the video would start again on the next frame, since the
					// animation time is still past Min.
					videoHasBeenPlayed = true;
					arVideoPlane.SetActive(false);
					videoPlayer.Stop();
					
					Debug.Log("Stopping Video");
				}
			}
		}
		
		//Check if the animation has finish
		if (playing) 
		{
			// A ClampForever clip does not stop playing by itself, so its end is read from
			// normalizedTime passing 1.
			var isFinish = (animeController["Take 001"].wrapMode == WrapMode.ClampForever 
				&& animeController["Take 001"].normalizedTime > 1f)
				|| !animeController.IsPlaying("Take 001");
			
			if (isFinish)
			{
				if (sendMessageOnAnimeFinish == true) {
					message.Send();	
				}
				
				playing = false;
			}
		}
	}
	
	public void Found()
	{
		playing = true;
		
		arObject.SetActive(true);
		
		//the animation must be played only once per detection
		if (!animeController.IsPlaying("Take 001"))
		{
			Debug.Log ("Start Anime");
			
			// Poses the model at time 0 before playing, so playback begins from the clip's first
			// frame.
			Sample ("Take 001", 0);
			animeController.Play ("Take 001");
			audio.Play();
			videoHasBeenPlayed = false;
		}
		
		if (videoPlayer.IsPlaying)
		{
			arVideoPlane.SetActive (true);
		}
		
		// Cancels a pending StopPlayback from an earlier Lost so the animation and audio keep
		// running.
		CancelInvoke("StopPlayback");
	}
	
	public void Lost()
	{
		playing = false;
		
		arObject.SetActive (false);
		arVideoPlane.SetActive (false);
		
		Invoke("StopPlayback", stopPlaybackDelay);
	}
	
	public void StopPlayback()
	{
		Debug.Log("Stop Playback");
		
		animeController.Stop ("Take 001");
		audio.Stop ();
		
		if (videoPlayer.IsPlaying)
		{
			arVideoPlane.SetActive (false);
			videoPlayer.Stop ();
			videoHasBeenPlayed = false;
		}
	}
	
	public void Sample (string animationName, float time)
	{
	    animeController[animationName].enabled = true;
	    animeController[animationName].time = time;
	    animeController[animationName].weight = 1;
	    animeController.Sample ();
	    animeController[animationName].enabled = false;
	}
}
