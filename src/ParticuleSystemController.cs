using UnityEngine;

//! [Telletia Doc] MonoBehaviour: ParticuleSystemController  - START -
/*
===========================================================================

-- (Unity Lite) Script Summary --
This tools is used with a Particle system only and gives the opportunity to Start and Stop the particles.

 */

//! [Telletia Doc] MonoBehaviour: ParticuleSystemController  - END -

//[Telletia Tips] - >add to the main usable component menu
[RequireComponent(typeof(ParticleSystem))]
[AddComponentMenu("Telletia/Interactions/Particule System Controller")]
public class ParticuleSystemController : MonoBehaviour 
{

    public bool autoStart;
    public float delay;

    public bool autoStop;
    public float autoStopDelay;

    public bool autoDisable;


    public bool sendMessagesOnStop;
    public SendMessageObject[] messages;

    public bool sendMessagesOnAutoStop;
    public SendMessageObject[] autoStopMessages;

    public bool withChildren = true;


    void OnEnable()
    {
        if (autoStart)
        {
            Invoke("StartEmission", delay);
        }
    }

    public void StartEmission()
    {
        // Clears any pending start or auto-stop so repeated calls do not stack timers.
        CancelInvoke();
        particleSystem.Play(withChildren);

        if (autoStop)
        {
            // The auto-stop timer starts only once emission has actually begun, after any start
            // delay.
            Invoke("AutoStopEmission", autoStopDelay);
        }
    }

    public void StartEmissionDelayed()
    {
        CancelInvoke();
        Invoke("StartEmission", delay);
    }

    public void StopEmission()
    {
        particleSystem.Stop(withChildren);
        // CancelInvoke also drops a pending delayed start, so a stop issued during the delay stays
        // stopped.
        CancelInvoke();

        if (sendMessagesOnStop)
        {
            foreach (SendMessageObject message in messages)
            {
                message.Send();
            }
        }
    }

    public void StopEmissionAndClear()
    {
        StopEmission();

        particleSystem.Clear(withChildren);
    }

    /// <summary>
    /// Separate from StopEmission so an automatic stop sends only autoStopMessages, not the
    /// manual-stop messages.
    /// </summary>
    void AutoStopEmission()
    {
        particleSystem.Stop(withChildren);
        CancelInvoke();

        if (sendMessagesOnAutoStop)
        {
            foreach(SendMessageObject message in autoStopMessages)
            {
                message.Send();
            }
        }
    }
}
