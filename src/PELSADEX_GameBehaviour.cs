/*
 * Runs a timed ride along spline curves. Start applies startState and Init arms both timers,
 * holding the game timer at its full time. OnTrackingFound marks the game started, and ResumeGame
 * shows and starts the pause countdown; when that runs out, the Depart animation plays and, 0.8
 * seconds later, DepartOff starts play and the game clock. While playing, Update moves
 * currentRatio along curveLinear until the CurveLinearEnd state, and afterwards along curveHigh
 * and curveLow together. The speed bar adds to the base speed and drains over time. When the game
 * clock runs out, the score page shows and the player keeps moving until the ratio stops
 * mid-curve.
 */
using System.Collections;
using UnityEngine;


public class PELSADEX_GameBehaviour : MonoBehaviour
{
    public SplinesBezierBehaviour   curveHigh;
    public SplinesBezierBehaviour   curveLow;
    public SplinesBezierBehaviour   curveLinear;
    /// <summary>
    /// False until the CurveLinearEnd state; it picks which curve or curves UpdatePlayer drives.
    /// </summary>
    private bool m_b_CurveLinearCompleted = false;

    public CurveLerpBehaviour                               lerpBehaviours;
    public Animator                                         playerAnimator;
    public GuiTimerBehaviour                                gameTimer;
    public GuiTimerBehaviour                                pauseTimer;

    public GameObject                                       m_TriggerCurveLinear;
    public GameObject                                       m_TriggersListGo;

    /// <summary>
    /// Starts as Idle; Start assigns startState through the property, so its handler runs unless
    /// startState is also Idle.
    /// </summary>
    private PELSADEX_GameState                                 state = PELSADEX_GameState.Idle;

    private float                                           currentRatio;
    private bool                                            isGameStarted;
    private bool                                            isGameFinished;
    private bool                                            isGamePaused;
    private bool                                            isPlaying;

    public float                                            gameTime = 90;
    public float                                            pauseTime = 5;
    public PELSADEX_GameState                                  startState = PELSADEX_GameState.MidPipeZone;
    public float                                            speed = .1f;

    /// <summary>
    /// Scales speedBar.value into extra ratio per second on top of speed.
    /// </summary>
    public float                                            speedMultiplier = 0.02f;
    public float                                            speedButtonIncrement = 0.05f;
    public float                                            speedDecreaseSpeed = 0.022f;

    public UIProgressBar                                    speedBar;

    public TricksBehaviour                                  tricksBehaviour;
    public string                                           defaultTrick = "180_Front";

    public UIPanel                                          scorePage;
    public GotoNextBehaviour                                gotoOnGameEnd;

    // Use this for initialization
    private void Start()
    {
        m_b_CurveLinearCompleted    = false;
        currentRatio            = 0;
        State                   = startState;

        Init();
    }

    private void Init()
    {
        isGameStarted   = false;
        isGameFinished  = false;
        isGamePaused    = false;
        isPlaying       = false;
        // The callbacks are set before the timers start so their timeouts reach this class.
        pauseTimer.onTimeoutAction = OnPausedTimeEnd;
        gameTimer.onTimeoutAction = OnGameTimeEnd;
        gameTimer.StartTimer(gameTime);
        // StartTimer sets the full game time and Pause(true) holds it at zero until DepartOff
        // resumes it.
        gameTimer.Pause(true);
        speedBar.value = 0;
    }


    // Update is called once per frame
    private void Update()
    {
        if (isGameStarted && isPlaying && !isGamePaused && !isGameFinished)
        {
            UpdatePlayer();
            UpdateSpeedBar();
        }
    }
    private void UpdatePlayer()
    {
        // Example: speed 0.1, multiplier 0.02 and a bar at 0.5 give 0.11 of the curve per second;
        // Repeat wraps the ratio back into 0 to 1, so the ride loops.
        currentRatio = Mathf.Repeat(currentRatio + (speed + speedMultiplier * speedBar.value)*Time.deltaTime,1);
        if(m_b_CurveLinearCompleted)
        {
            curveHigh.Ratio = currentRatio;
            curveLow.Ratio = currentRatio;
        }
        else
        {
            curveLinear.Ratio = currentRatio;
        }
        
    }

    private void UpdateSpeedBar()
    {
        speedBar.value -= speedDecreaseSpeed * Time.deltaTime;
    }

    public PELSADEX_GameState State
    {
        get { return state; }
        set
        {
            // Assigning the current value again is ignored, so each zone handler runs once per
            // entry.
            if (value == state) return;
            state = value;
            ChangeZone();
        }
    }

    private void ChangeZone()
    {
        switch (state)
        {
            case PELSADEX_GameState.Idle:
                OnIdle();
                break;
            case PELSADEX_GameState.MidPipeZone:
                OnMidPipeZone();
                break;
            case PELSADEX_GameState.TricksTriggerLeftZone:
                OnTricksTriggerLeftZone();
                break;
            case PELSADEX_GameState.TricksTriggerRightZone:
                OnTricksTriggerRightZone();
                break;
            case PELSADEX_GameState.TricksTriggerLeftZoneExit:
                OnTricksTriggerLeftZoneExit();
                break;
            case PELSADEX_GameState.TricksTriggerRightZoneExit:
                OnTricksTriggerRightZoneExit();
                break;
            case PELSADEX_GameState.TricksActionLeftZone:
                OnTricksActionLeftZone();
                break;
            case PELSADEX_GameState.TricksActionRightZone:
                OnTricksActionRightZone();
                break;
            case PELSADEX_GameState.CurveLinearEnd:
                OnCurveLinearEnd();
                break;
        }
    }

    private void OnIdle()
    {
        ResetAnimatorSpeed();
    }

    private void OnMidPipeZone()
    {
        // On entering the middle of the pipe, the target moves to curveLow's target.
        lerpBehaviours.LerpToPoint(curveLow.target);

    }

    private void OnTricksTriggerLeftZone()
    {
    }

    private void OnTricksTriggerRightZone()
    {
    }

    private void OnTricksTriggerLeftZoneExit()
    {
        // Leaving a trick zone with no trick playing plays defaultTrick.
        if (tricksBehaviour.CurrentTricks == null)
        {
            tricksBehaviour.PlayTricks(defaultTrick);
        }
    }

    private void OnTricksTriggerRightZoneExit()
    {
        if (tricksBehaviour.CurrentTricks == null)
        {
            tricksBehaviour.PlayTricks(defaultTrick);
        }
    }

    private void OnTricksActionLeftZone()
    {
    }

    private void OnTricksActionRightZone()
    {
    }

    private void OnCurveLinearEnd()
    {
        Debug.Log("Finish curve linear");
        m_TriggerCurveLinear.SetActive(false);
        m_TriggersListGo.SetActive(true);
        // Reset so the looping curves start from their beginning.
        currentRatio = 0;
        m_b_CurveLinearCompleted = true;
    }

    public void OnTrackingFound()
    {
        // Only the first tracking event starts the game; a game paused before it stays paused.
        if (!isGameStarted)
        {
            isGameStarted = true;
            if (!isGamePaused)
            {
                ResumeGame();
            }
        }
    }

    private void OnGameTimeEnd()
    {
        isGameFinished = true;
        ShowScorePage();
        StartCoroutine(GameEndPlayerPositionCoroutine());
    }

    private void OnPausedTimeEnd()
    {
        playerAnimator.enabled = true;
        playerAnimator.SetBool("Depart", true);
        // DepartOff is called by name after 0.8 seconds, so it must keep that name.
        Invoke("DepartOff", 0.8f);
    }

    public void DepartOff()
    {
        playerAnimator.SetBool("Depart", false);
        lerpBehaviours.LerpToPoint(curveLinear.target);
        isPlaying = true;
        // The countdown is hidden and the game clock runs only from here on.
        pauseTimer.gameObject.SetActive(false);
        gameTimer.Pause(false);
    }

    public void PauseGame()
    {
        isGamePaused = true;
        isPlaying = false;
        pauseTimer.Pause(true);
        // The countdown is stopped and hidden; ResumeGame starts it again from pauseTime, so each
        // resume waits a full countdown before departing.
        pauseTimer.gameObject.SetActive(false);
        playerAnimator.enabled = false;
        gameTimer.Pause(true);
    }

    public void ResumeGame()
    {
        isGamePaused = false;

        // A started game gets a fresh countdown, a game not yet started only shows it, and a
        // finished game gets neither.
        if (isGameStarted && !isGameFinished)
        {
            pauseTimer.gameObject.SetActive(true);
            pauseTimer.StartTimer(pauseTime);
        }
        else if (!isGameStarted && !isGameFinished)
        {
            pauseTimer.gameObject.SetActive(true);
        }
    }



    public void OnSpeedButtonClicked()
    {
        // Speed presses score and fill the bar only while playing in the middle of the pipe.
        if (isGameStarted && isPlaying && !isGamePaused && !isGameFinished && State == PELSADEX_GameState.MidPipeZone)
        {
            ScoreManager.instance.Add(10);
            speedBar.value += speedButtonIncrement;
        }
        
    }

    public void OnTricksButtonClick(string name)
    {
        // Tricks are accepted only inside the two trigger zones.
        if (State == PELSADEX_GameState.TricksTriggerLeftZone ||
            State == PELSADEX_GameState.TricksTriggerRightZone)
        {
            tricksBehaviour.PlayTricks(name);
        }
    }

    public void ShowScorePage()
    {
        
        // Only shown once the game clock has run out.
        if (!isGameFinished) return;

        if (scorePage != null)
        {
            scorePage.gameObject.SetActive(true);
            UITweener uiTween = scorePage.GetComponent<UITweener>();
            if (uiTween != null)
            {
                uiTween.Play(true);
            }
            
        }
        if (gotoOnGameEnd != null) gotoOnGameEnd.Next();
    }

    public IEnumerator GameEndPlayerPositionCoroutine()
    {
        // Update stops once the game is finished, so this loop keeps moving the player until Limit
        // reports currentRatio within 0.48 to 0.52.
        Limit stopRange = new Limit(0.48f, 0.52f);
        while (!stopRange.IsIn(currentRatio))
        {
            UpdatePlayer();
            UpdateSpeedBar();
            yield return new WaitForFixedUpdate();
        }
    }

    private void ResetAnimatorSpeed()
    {
        // Clears the "Vitesse" animator flag when the state returns to Idle.
        playerAnimator.SetBool("Vitesse",false);
    }

    public enum PELSADEX_GameState
    {
        Idle,
        MidPipeZone,
        TricksTriggerLeftZone,
        TricksTriggerRightZone,
        TricksTriggerLeftZoneExit,
        TricksTriggerRightZoneExit,
        TricksActionLeftZone,
        TricksActionRightZone,
        CurveLinearEnd,
    }


}
