/*
 * Counts elapsed time up in Update and, once it passes the timeout, stops and fires gotoOnTimeout
 * and onTimeoutAction. While running, it shows the whole seconds left on label and the elapsed
 * fraction on spriteFill. StartTimer resets and runs the count; Pause stops or resumes it without
 * resetting.
 */
using UnityEngine;

public class GuiTimerBehaviour : MonoBehaviour
{

    public bool startOnEnable;
    
    public UILabel label;
    public UISprite spriteFill;
    
    public GotoNextBehaviour gotoOnTimeout;
    public System.Action onTimeoutAction;
    
    private bool isRunning;
    private float currentTimeout;
    private float currentTime;
    public float startTime = 10;

    // Use this for initialization
    private void Start()
    {
        
    }

    private void OnEnable()
    {
        if (startOnEnable) StartTimer();
    }

    // Update is called once per frame
    private void Update()
    {
        if (isRunning)
        {
            currentTime += Time.deltaTime;
            if (currentTime > currentTimeout)
            {
                // too late
                OnTimeout(); 
            }
            RefreshUI();
        }
    }


    

    public void StartTimer()
    {
        StartTimer(startTime);
    }

    public void StartTimer(float timeout)
    {
        isRunning = true;
        // Abs makes a negative timeout count like its positive value.
        currentTimeout = Mathf.Abs(timeout);
        currentTime = 0;
        Debug.Log("Timer start : " + name);
    }


    public void Pause()
    {
        // Toggles: each call flips between running and stopped.
        isRunning = !isRunning;
        Debug.Log("Timer pause : " + name);
    }

    public void Pause(bool state)
    {
        // Pause(true) stops the timer and Pause(false) runs it, even after a timeout; currentTime
        // then already equals the timeout, so it fires again on the next frame with a positive
        // deltaTime.
        isRunning = !state;
        Debug.Log("Timer pause : " + name);
    }

    private void OnTimeout()
    {
        Debug.Log("Timer timeout : " + name);
        isRunning = false;
        // Clamped so the refresh later in the same Update shows 0 seconds left and a full fill.
        currentTime = currentTimeout;
        if (gotoOnTimeout != null) gotoOnTimeout.Next();
        if (onTimeoutAction != null) onTimeoutAction.Invoke();

    }

    private void RefreshUI()
    {
        if (label != null)
        {
            // Rounded up: 2.3 seconds left shows "3".
            label.text = Mathf.CeilToInt(RemainingTime).ToString();
        }
        if (spriteFill != null)
        {
            spriteFill.fillAmount = PercentTime;
        }
    }

    public float PasteTime
    {
        get { return currentTime; }
    }

    public float RemainingTime
    {
        get { return currentTimeout - currentTime; }
    }

    public float PercentTime
    {
        get { return currentTime/currentTimeout; }
    }

}
