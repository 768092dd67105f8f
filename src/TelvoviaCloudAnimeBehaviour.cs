/*
 * Downloads an asset bundle holding an animated model, places it on the first visible image
 * marker, and plays its animation, audio and optional video while that marker is seen. LoadModel's
 * coroutine fetches the bundle, builds the model under a prefab, finds its Animation, AudioSource,
 * video player and a "VideoPlane" child, and caches the video; it then sets isFullyLoaded and
 * registers with every marker in trackableTargets. Tracking changes call Found or Lost; Lost
 * schedules StopPlayback after stopPlaybackDelay, and Found cancels it. Update runs the video
 * inside videoPlayTiming on the animation clock and sends message when the clip ends. UnloadModel
 * unregisters from the markers and frees the bundle and the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class TelvoviaCloudAnimeBehaviour : MonoBehaviour, ITrackableEventHandler
{
		public bool isFullyLoaded;
		public ModelData xmlModel;
		public string BaseAdress;
		public GameObject modelPrefabs;

		/// <summary>
		/// The marker the model is currently parented to; only one at a time, and cleared on loss
		/// or unload.
		/// </summary>
		private TrackableBehaviour currentTrackableTarget;
	
		public Transform model3D;
		private AssetBundle bundle;
	
		public TelletiaDownloadManager dlManagerModel;
		public TelletiaDownloadManager dlManagerMedia;

		public GameObject arObject;
		public GameObject arVideoPlane;
		public Animation animeController;

		public TextureVideoPlayer videoPlayer;
		/// <summary>
		/// The window of animation time, in seconds, inside which the video plays.
		/// </summary>
		public Limit videoPlayTiming;

		public AudioSource audioSource;

		/// <summary>
		/// Markers this component listens to; their order decides which one wins when several are
		/// visible at once.
		/// </summary>
		public List<TrackableBehaviour> trackableTargets = new List<TrackableBehaviour> ();

		/// <summary>
		/// Placement data, looked up by the same name as the marker.
		/// </summary>
		public List<TelvoviaMarqueur> marqueurData = new List<TelvoviaMarqueur>();

		/// <summary>
		/// Every animation lookup uses this clip name, so the loaded model is expected to contain a
		/// clip called this.
		/// </summary>
		private string animModelName = "Take 001";
		public bool hasAnimation = true;
		public bool onlyLoadOnDemand = true;
		public float stopPlaybackDelay = 5f;

		public bool sendMessageOnAnimeFinish;

		public SendMessageObject message;

		void Start ()
		{
		}

		/// <summary>
		/// Keeps the video from starting twice within one run of the animation; it is reset when
		/// Found restarts the animation or when StopPlayback stops a playing video.
		/// </summary>
		bool videoHasBeenPlayed = false;
		/// <summary>
		/// True from Found until Lost, or until the end of the clip is seen.
		/// </summary>
		bool playing = false;

		void Update ()
		{
				if (!isFullyLoaded) {
						return;
				} 
				if (animeController != null && animeController.IsPlaying (animModelName) && arVideoPlane != null && !videoHasBeenPlayed) {

						// Example with Min 2 and Max 10: the plane appears and the video starts on
						// the first frame past 2 s of animation time, and both stop on the first
						// frame past 10 s.
						if (!videoPlayer.IsPlaying && animeController [animModelName].time > videoPlayTiming.Min) {
								arVideoPlane.SetActive (true);
								videoPlayer.Play ();
						}

						if (videoPlayer.IsPlaying && animeController [animModelName].time > videoPlayTiming.Max) {
								videoHasBeenPlayed = true;
								arVideoPlane.SetActive (false);
								videoPlayer.Stop ();
								Debug.Log ("Stopping Video");
						}
				}

				if (playing && animeController != null) {
						// A Once clip counts as done once normalizedTime passes 1; any clip counts
						// as done once it stops playing.
						bool hasFinish = (animeController [animModelName].wrapMode == WrapMode.Once && animeController [animModelName].normalizedTime > 1f) || (!animeController.IsPlaying (animModelName));

						if (hasFinish) {
								if (sendMessageOnAnimeFinish) {
										message.Send ();
								}

								// Clearing playing here means the message is sent at most once per
								// Found.
								playing = false;
						}
				}
		}
	
		public void RegisterToTrackers ()
		{
				foreach (TrackableBehaviour curTr in trackableTargets) {
						curTr.RegisterTrackableEventHandler (this);
				}	
		}
	
		public void OnTrackableStateChanged ( TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus )
		{
				if (newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.DETECTED) {
			
						// A marker already holding the model keeps it; other markers seen in the
						// meantime are ignored.
						if (currentTrackableTarget != null)
								return;

						// Takes the first visible marker in list order, which need not be the
						// marker that raised this event.
						foreach (TrackableBehaviour tb in trackableTargets) {
								if (tb.CurrentStatus == TrackableBehaviour.Status.TRACKED || tb.CurrentStatus == TrackableBehaviour.Status.DETECTED) {
										Debug.Log (tb.name + " : " + tb.CurrentStatus.ToString ());
										currentTrackableTarget = tb;
										break;
								}
						}
			
						//Si pas d'autres marqueurs actifs, on l'affecte et on montre le bazar
						if (currentTrackableTarget != null) {

								TelvoviaMarqueur curMarqueur = marqueurData.Find (obj => obj.name == currentTrackableTarget.name);

								//FIND COORDINATE IN XML
								if (curMarqueur == null) {
										Debug.LogError ("Marqueur Info not found : " + currentTrackableTarget.name);
										Debug.Log ("Marqueur Count : " + marqueurData.Count);

										// Without placement data, the model sits at the marker's
										// origin with identity rotation and unit scale.
										model3D.parent = currentTrackableTarget.transform;
										model3D.localPosition = Vector3.zero;
										model3D.localRotation = Quaternion.identity;
										model3D.localScale = Vector3.one;
								} else {
										model3D.parent = currentTrackableTarget.transform;
										model3D.localPosition = curMarqueur.position.ToVector3 ();
										model3D.localRotation = Quaternion.Euler (curMarqueur.rotation.ToVector3 ());
										model3D.localScale = curMarqueur.scale.ToVector3 ();
								}
								Found ();
								TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Start Tracking " + currentTrackableTarget.name);
						}
					
				} else if (currentTrackableTarget != null) {
					
						// Only the current marker losing tracking hides the model; status changes
						// on other markers fall through with no effect.
						if (currentTrackableTarget.CurrentStatus != TrackableBehaviour.Status.TRACKED && currentTrackableTarget.CurrentStatus != TrackableBehaviour.Status.DETECTED) {
								Lost ();
								TelletiaManagerTemplate<TelvoviaStatsManager>.instance.SendStats ("AR_SCENE", "Stop Tracking " + currentTrackableTarget.name);
								currentTrackableTarget = null;
						} 
				}
		}

		public void Found ()
		{
				playing = true;
				arObject.SetActive (true);
				// If the marker returns while the clip is still playing, the clip carries on from
				// where it was instead of restarting.
				if (animeController != null && !animeController.IsPlaying (animModelName)) {

						Debug.Log ("Start Anime");
						// Sampling time 0 first sets the model to the clip's starting pose before
						// Play begins.
						Sample (animModelName, 0);
						animeController.Play (animModelName);
						videoHasBeenPlayed = false;
				}
				if (audioSource != null && !audioSource.isPlaying) {
						audioSource.Play ();
				}

				if (arVideoPlane != null) {
						if (videoPlayer.IsPlaying) {
								arVideoPlane.SetActive (true);
						}
				}

				// Cancels a StopPlayback scheduled by Lost. With the default 5 s delay, a marker
				// lost at time t and found at t+3 simply resumes; one found at t+6 was already
				// stopped and restarts from 0.
				CancelInvoke ("StopPlayback");
		}
	
		public void Lost ()
		{
				playing = false;
				arObject.SetActive (false);
				if (arVideoPlane != null) {
						arVideoPlane.SetActive (false);
				}
				// Hides the model at once, but stops sound and animation only after the delay, so
				// a brief loss doesn't reset playback.
				Invoke ("StopPlayback", stopPlaybackDelay);
		}

		public void StopPlayback ()
		{
				Debug.Log ("Stop Playback");
				if (animeController != null) {
						animeController.Stop (animModelName);
				}

				if (audioSource != null) {
						audioSource.Stop ();
				}

				if (arVideoPlane != null) {
						Debug.Log ("Stopping Video Plane");
						if (videoPlayer.IsPlaying) {
								arVideoPlane.SetActive (false);
								videoPlayer.Stop ();
								videoHasBeenPlayed = false;
						} else {
								Debug.Log ("Player wasn't playing");
						}
				} else {
						Debug.Log ("No Video Plane to stop");
				}
		}

		public void Sample ( string animationName, float time )
		{
				// Enables the state just long enough for Sample to evaluate the pose at the given
				// time, then disables it so the clip doesn't keep running.
				animeController [animationName].enabled = true;
				animeController [animationName].time = time;
				animeController [animationName].weight = 1f;
				animeController.Sample ();
				animeController [animationName].enabled = false;
		}

		public void Init ()
		{

		}

		public void UnloadModel ()
		{
				isFullyLoaded = false;
				// No marker may reach the model while it is gone; LoadModel registers again.
				foreach (TrackableBehaviour curTr in trackableTargets) {
						curTr.UnregisterTrackableEventHandler (this);
				}
				currentTrackableTarget = null;
				if (bundle != null) {
						// Unload(false) frees the bundle's loaded data but leaves instances
						// already made from it, which is why the model is destroyed separately
						// below.
						bundle.Unload (false);
						bundle = null;
				}
				if (model3D != null) {
						Destroy (model3D.gameObject);
						model3D = null;
				}
				Debug.Log ("Unload Done");
		}

		public void LoadModel ()
		{
				StartCoroutine (LoadModelCoroutine ());
		}
	
		public IEnumerator LoadModelCoroutine ()
		{
				string link;
		
				if (model3D != null) {
						// DestroyImmediate removes the old model within this frame, before the new
						// one is built.
						DestroyImmediate (model3D.gameObject);
						model3D = null;
				}
				// A second load first frees the bundle of the first.
				if (bundle != null) {
						UnloadModel ();
				}
		
				yield return new WaitForFixedUpdate ();

				link = BaseAdress + xmlModel.url;

				link += "_android.unity3d";

				Debug.Log("URL is " + link);

				// Uri parses the joined address, and AbsoluteUri gives its escaped form.
				string bundleUrlModel = new System.Uri (link).AbsoluteUri;

				TelletiaDownLoadItem iModel = dlManagerModel.download (bundleUrlModel);
				iModel.ProcessDl ();
				// Polls the download item once per frame until it reports finished.
				while (!iModel.IsFinish) {
						yield return new WaitForEndOfFrame ();
				}

				if (iModel.HasError) {
						Debug.Log ("Error while downloading : " + iModel.ErrorMessage);
						// On error the coroutine ends with isFullyLoaded still false and no marker
						// registered, so tracking never shows a model.
						yield break;
				}

				AssetBundleCreateRequest bundleCreateRequest = AssetBundle.CreateFromMemory (iModel.Data);

				yield return bundleCreateRequest;
		
				bundle = bundleCreateRequest.assetBundle;

				// The prefab becomes the root, named MODEL_ plus this object's name, with the
				// bundle's main asset as its child; the component searches below cover both.
				GameObject mGoModel3D = Instantiate (modelPrefabs) as GameObject;
				GameObject mGoBundle = Instantiate (bundle.mainAsset) as GameObject;

				model3D = mGoModel3D.transform;
				model3D.name = "MODEL_" + this.name;
				mGoBundle.transform.parent = model3D;

				animeController = model3D.GetComponentInChildren<Animation> ();

				audioSource = model3D.GetComponentInChildren<AudioSource> ();

				videoPlayer = model3D.GetComponentInChildren<TextureVideoPlayer> ();

				arObject = mGoBundle;
				// Searches depth-first for a child named "VideoPlane". If there is none, or no
				// video URL, arVideoPlane stays null and Update, Found and StopPlayback skip the
				// video.
				Transform t = FindTransform (mGoBundle.transform, "VideoPlane");
				if (t != null) {
						arVideoPlane = t.gameObject;

						if (xmlModel.video != null && !string.IsNullOrEmpty (xmlModel.video.url)) {
								TelletiaDownLoadItem vid = dlManagerMedia.download (xmlModel.video.url);
								vid.ProcessDl ();
								while (!vid.IsFinish) {
										yield return new WaitForFixedUpdate ();
								}
								if (!vid.HasError) {

										// The video is cached in the temporary cache under this
										// object's name with .m4v, overwriting any earlier file;
										// if the download failed, the player gets the remote URL
										// instead.
										FileInfo fi = new FileInfo (Application.temporaryCachePath + "/" + this.name + ".m4v");

										fi.Directory.Create ();
										File.WriteAllBytes (fi.FullName, vid.Data);
										Debug.Log (" Write File : " + fi.FullName);

										videoPlayer.m_path = fi.FullName;
								} else {
										videoPlayer.m_path = xmlModel.video.url;
								}
								Debug.Log ("Video Link is : " + videoPlayer.m_path);

								videoPlayTiming = new Limit (xmlModel.video.start, xmlModel.video.end);
								videoPlayer.target = arVideoPlane.renderer;
								videoPlayer.enabled = true;
						} else {
								arVideoPlane.SetActive (false);	
								arVideoPlane = null;
						}
				} else {
						arVideoPlane = null;
				}

				// The bundle instance stays hidden until Found shows it as arObject.
				mGoBundle.SetActive (false);

				System.GC.Collect ();
				Resources.UnloadUnusedAssets ();
		
				// Set before registering, so Update is already active when the first tracking
				// event can arrive.
				isFullyLoaded = true;
				
				RegisterToTrackers();
		}

		/// <summary>
		/// Follows the same steps as LoadModelCoroutine, but fetches the bundle with WWW and uses
		/// its assetBundle directly.
		/// </summary>
		public IEnumerator LoadModelCoroutineWWW ()
		{
				string link;
		
				if (model3D != null) {
						DestroyImmediate (model3D.gameObject);
						model3D = null;
				}
				if (bundle != null) {
						UnloadModel ();
				}
		
				yield return new WaitForFixedUpdate ();

				link = BaseAdress + xmlModel.url;

				if (Application.platform == RuntimePlatform.Android) {
						link += "_android.unity3d";
				} else {
						link += "_android.unity3d";
				}

				Debug.Log("URL is " + link);

				string bundleUrlModel = new System.Uri (link).AbsoluteUri;
				WWW wwwModel;
				wwwModel = new WWW (bundleUrlModel);
		
				while (!wwwModel.isDone) {
						yield return new WaitForEndOfFrame ();
				}
		
				if (!string.IsNullOrEmpty (wwwModel.error)) {
						Debug.Log ("Error while downloading : " + wwwModel.error);
						yield break;
				}

				bundle = wwwModel.assetBundle;
		
				GameObject mGoModel3D = Instantiate (modelPrefabs) as GameObject;
				GameObject mGoBundle = Instantiate (bundle.mainAsset) as GameObject;

				model3D = mGoModel3D.transform;
				model3D.name = "MODEL_" + this.name;

				mGoBundle.transform.parent = model3D;

				animeController = model3D.GetComponentInChildren<Animation> ();

				audioSource = model3D.GetComponentInChildren<AudioSource> ();

				videoPlayer = model3D.GetComponentInChildren<TextureVideoPlayer> ();

				arObject = mGoBundle;
				Transform t = FindTransform (mGoBundle.transform, "VideoPlane");
				if (t != null) {
						arVideoPlane = t.gameObject;

						if (xmlModel.video != null && !string.IsNullOrEmpty (xmlModel.video.url)) {
								TelletiaDownLoadItem vid = dlManagerMedia.download (xmlModel.video.url);
								vid.ProcessDl ();
								while (!vid.IsFinish) {
										yield return new WaitForFixedUpdate ();
								}
								if (!vid.HasError) {

										FileInfo fi = new FileInfo (Application.temporaryCachePath + "/" + this.name + ".m4v");

										fi.Directory.Create ();
										File.WriteAllBytes (fi.FullName, vid.Data);
										Debug.Log (" Write File : " + fi.FullName);

										videoPlayer.m_path = fi.FullName;
								} else {
										videoPlayer.m_path = xmlModel.video.url;
								}

								Debug.Log ("Video Link is : " + videoPlayer.m_path);
				
								videoPlayTiming = new Limit (xmlModel.video.start, xmlModel.video.end);
				
								videoPlayer.target = arVideoPlane.renderer;
								videoPlayer.enabled = true;
						} else {
								arVideoPlane.SetActive (false);	
								arVideoPlane = null;
						}
				} else {
						arVideoPlane = null;
				}

				mGoBundle.SetActive (false);

				System.GC.Collect ();
				Resources.UnloadUnusedAssets ();
		
				isFullyLoaded = true;
				
				RegisterToTrackers();
		}
	
		public static Transform FindTransform ( Transform parent, string name )
		{
				// Checks the node itself first, then each child in order, recursing; returns the
				// first match, or null if none is found.
				if (parent.name.Equals (name)) {
						return parent;     
				}
				foreach (Transform child in parent) {
						Transform ret = FindTransform (child, name);
						if (ret != null) {
								return ret;
						}
				}
				return null;
		}

		public void OnDisable ()
		{
		}

		public void OnDestroy ()
		{
		}
}
