using UnityEngine;
using System.Collections;

//! [Telletia Doc] MonoBehaviour: PlayAudios  - START -
/*
===========================================================================
-- (Unity Free) Script Summary --
This tools is used to play a list of audio files in AudioSource component.

 */
//! [Telletia Doc] MonoBehaviour: PlayAudios  - END -
[AddComponentMenu("Telletia/Interactions/Play Audios")]
[RequireComponent(typeof(AudioSource))]
public class PlayAudios : MonoBehaviour 
{
    // When checked, the audio starts when the script awakes
    public bool autoPlay;

    public bool sendMsgWhenDone;
    public SendMessageObject message;

    // The audio to be played
    public AudioClip[] sources;

    // Volume of the audio(between 0 and 1)
    public float delay = 0.1f;
    public  float volume = 1.0f;

    #region MONOBEHAVIOUR
    // Use this for initialization
    void Start () 
    {
        // Defaults the message target to this object so Send always has a receiver.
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
    public void PlayAudioById(int id)
    {
        if ((id < sources.Length) && (id >= 0))
        {
            audio.Stop();
            audio.clip = sources[id];
            audio.volume = volume;
            audio.Play();
        }
        else
        {
            Debug.Log("Audio Id does not exist");
        }
    }

    public void PlayCustomAudio(AudioClip clip)
    {
        audio.Stop();
        audio.clip = clip;
        audio.volume = volume;
        audio.Play();

        if (sendMsgWhenDone)
        {
            CancelInvoke();
            // Finish message is timed by the clip length; a newer call cancels the earlier timer.
            // Pitch changes are not accounted for.
            Invoke("SendFinishMessage", clip.length);
        }
    }

    public void PlayAllVideo()
    {
        if (sources.Length == 0) return;

        StartCoroutine(PlayAllAudioCoroutine());
    }

    /// <summary>
    /// Clips play back to back, each waiting its own length; volume is not set here.
    /// </summary>
    IEnumerator PlayAllAudioCoroutine()
    {
        foreach (AudioClip clip in sources)
        {
            audio.clip = clip;
            audio.Play();
            yield return new WaitForSeconds(audio.clip.length);
        }
        if (sendMsgWhenDone)
        {
            message.Send();
        }
    }

    void SendFinishMessage()
    {
        message.Send();
    }


    #endregion

    /// <summary>
    /// check if the audio is playing
    /// </summary>
    /// <returns>true or false</returns>
    public bool IsPlaying()
    {
        return audio.isPlaying;
    }

    /// <summary>
    /// Stop the audio
    /// </summary>
    /// <param name="sendMsgIfRequired">send the message if required</param>
    /// <returns> was a message sent or not </returns>
    public bool Stop(bool sendMsgIfRequired)
    {
        // Returns false with no message when nothing is playing.
        if (!audio.isPlaying) return false;

        audio.Stop();
        StopAllCoroutines();
        CancelInvoke("SendFinishMessage");

        audio.clip = null;

        if(sendMsgWhenDone && sendMsgIfRequired)
        {
            message.Send();
        }

        return true;
    }

}
