using UnityEngine;


//! [Telletia Doc] MonoBehaviour: PlayMobileVideos  - START -
/*
===========================================================================
-- (Unity Free) Script Summary --
This tools is used to play a list of mobile videos but it does not supported Webplayer or Standalone.

-- (Unity Lite) Help Summary --
Play video controller
<p></p>
<b>controlMode</b> : is used to select the behaviour of the control panel
<p></p>
<b>backgroundColor</b> : Color of the background shown behind the video
<p></p>
<b>scalingMode</b> : Scale to Fit keeps the original aspect ratio of the video when displayed. Black bars will be displayed to letter-box the video according to the original aspect ratio. Scale to Fill will imitate the original aspect ratio and will stretch the movie to fill the screen if it has a different aspect ratio.

 */
//! [Telletia Doc] MonoBehaviour: PlayMobileVideos  - END -
[AddComponentMenu("Telletia/Interactions/Play Mobile Videos")]
public class PlayMobileVideos : MonoBehaviour 
{
    // When checked, the videos start when the script awakes
    public bool autoPlay;

    public bool sendMsgWhenDone;
    public SendMessageObject message;

	public string[] paths;

    public float delay = 0.1f;

    public FullScreenMovieControlMode controlMode;
    public Color backgroundColor = Color.black;
    public FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit;

    #region MONOBEHAVIOUR
    // Use this for initialization
    void Start () 
    {
        if (message.target == null)
        {
            message.target = transform;
        }
        if (autoPlay)
        {
            Invoke("PlayAllVideo", delay);
        }
    }
    #endregion

    #region PLAY
    /// <summary>
    /// Plays paths[id] as PlayCustomVideo does; an id out of range only logs.
    /// </summary>
    public void PlayVideoById(int id)
    {
        if ((id >= paths.Length) || (id < 0))
        {
            Debug.Log("Video Id does not exist");
        }
        else
        {
            PlayCustomVideo(paths[id]);
        }
    }

    public void PlayCustomVideo(string path)
    {
        // The finish message is sent straight after this call returns.
        Handheld.PlayFullScreenMovie(path, backgroundColor, controlMode, scalingMode);

        if (sendMsgWhenDone)
        {
            message.Send();
        }
    }

    public void PlayAllVideo()
    {
        if (paths.Length == 0) return;

        // Movies are started in order and the message is sent once after the last.
        foreach (string path in paths)
        {
            Handheld.PlayFullScreenMovie(path, backgroundColor, controlMode, scalingMode);
        }
        if (sendMsgWhenDone)
        {
            message.Send();
        }
    }


    #endregion
}
