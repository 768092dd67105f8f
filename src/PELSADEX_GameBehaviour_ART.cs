using UnityEngine;

/// <summary>
/// Place the Telletia Skateboarder Vuforia target underneath the half-pipe so that the skateboarder always spawns in the same place.
/// This script define all the different states of the story. It indicates where the player is located in the skate and the tricks it has to realized.
/// It also creates all the timers: one for the game time and one for the timer that resets the game should the player does not do anything for some time.
/// </summary>
public class PELSADEX_GameBehaviour_ART : MonoBehaviour {


	/// <summary>
	/// The event is intended to define all the different state of the skate in the skate park. Depending on these state different tricks can be played.
	/// </summary>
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

	public Animator playerAnimator;
	public BoxCollider[] m_Trigger;

	public GuiTimerBehaviour gameTimer;
	public GuiTimerBehaviour pauseTimer;

	/// <summary>
	/// This value is the duration of the whole game.
	/// </summary>
	public float gameTime = 90;
	/// <summary>
	/// This value is the time given to the player to do nothing. After that a time out is triggered and the game gets back to an idle state.
	/// </summary>
	public float pauseTime = 5;

	/// <summary>
	/// Kept equal to startState by Start, so the setter's early return skips ChangeZone for that
	/// first assignment unless startState differs.
	/// </summary>
	private PELSADEX_GameState state = PELSADEX_GameState.MidPipeZone;

	/// <summary>
	/// The default state of the game.
	/// </summary>
	public PELSADEX_GameState startState = PELSADEX_GameState.MidPipeZone;

	private bool isGameStarted;
	private bool isGameFinished;
	private bool isGamePaused;
	private bool isPlaying;

	public UIProgressBar speedBar;
	/// <summary>
	/// This values is the speed increment that will applied when the player hits the button.
	/// </summary>
	public float speedButtonIncrement = 0.01F;
	/// <summary>
	/// This value is the speed decreasing coefficient that is applied to the speed bar. The greater the coefficient is the faster the bar's value decreases.
	/// </summary>
	public float speedDecreaseSpeed = 0.022F;
	/// <summary>
	/// This value is link to the 'Vitesse' curve of the player animator. It dictates by how much the player's speed increases when we hit the boost button. The greater the value is, the faster the player goes.
	/// </summary>
	public float animatorSpeedScale = 0.5F;

	public TricksBehaviour tricksBehaviour;
	public UIPanel scorePage;
	/// <summary>
	/// This is the default trick played on this skate. Default tricks are played inbetween the tricks that are send by the other players.
	/// </summary>
	public string defaultTrick = "180_Front";
	/// <summary>
	/// Default trick played on the skate when the player has reached the half pipe's end.
	/// </summary>
	public string defaultTrick2 = "180_Front";
	/// <summary>
	/// Speed value beyond which the 'defaultTrick2' will be played instead of 'defaultTrick'
	/// </summary>
	public float defaultTrickSpeedTransition = 0.3f;
	public GotoNextBehaviour gotoOnGameEnd;


	#region  Intro
	private bool introIsPlaying = false;
	private bool introHasBeenPlayed = false;
	public Animator introAnimator;
	public GameObject halfPipeRoot;
	public GameObject playerRoot;
	public GameObject introRoot;
	public string introMusic = "ComeLoveMe";
	public string gameMusic = "WorkingFullTime";
	#endregion

	#region LinearEnd
	public bool m_b_LastLineCompleted = false;
	private bool speedBtnPressed = false;
	public string m_s_LastLineName = string.Empty;
	public float m_f_SpeedBeforeEnd = 0.0f;
	#endregion

	#region  Unity MonoBehaviour

	
	private void Start()
	{
		// Freezes the player animation until UpdatePlayer runs, which only happens once the game
		// is started, playing, unpaused and unfinished.
		playerAnimator.speed = 0;
		State = startState;
		Init ();
		// Invoke to give the time to init the QCAR/Vuforia camera
		Invoke("InitIntro", 1f);
	}

	private void Init()
	{
		OnEnableTrigger ();

		isGameStarted = false;
		isGameFinished = false;
		isGamePaused = false;
		isPlaying = false;

		pauseTimer.onTimeoutAction = OnPausedTimeEnd;
		gameTimer.onTimeoutAction = OnGameTimeEnd;
		// The game timer is started and immediately paused so it only counts down once
		// OnPausedTimeEnd unpauses it.
		gameTimer.StartTimer (gameTime);
		gameTimer.Pause (true);

		speedBar.value = 0;

	}

	private void Update()
	{
		// isPlaying only becomes true in OnPausedTimeEnd, so the speed bar and player speed stay
		// frozen until the pause timer has first run out.
		if (isGameStarted && isPlaying && !isGamePaused && !isGameFinished)
		{
			UpdateSpeedBar ();
			UpdatePlayer ();
		}
	}

	private void UpdatePlayer()
	{
		// Maps bar value to animator speed, e.g. value 0.6 with scale 0.5 gives speed 1.3; an
		// empty bar still plays at speed 1.
		playerAnimator.speed = 1 + speedBar.value * animatorSpeedScale;
	}

	/// <summary>
	/// Frame-rate independent: with increment 0.01 the bar gains 0.01 per second of holding, and
	/// with 0.022 it loses 0.022 per second when released.
	/// </summary>
	private void UpdateSpeedBar()
	{
		if (speedBtnPressed)
			speedBar.value += speedButtonIncrement * Time.deltaTime;
		else
			speedBar.value -= speedDecreaseSpeed * Time.deltaTime;
	}

	#endregion

	#region  public function

	/// <summary>
	/// Return the state of the PELSADEX_GameBehaviour_ART and define the actions of the game when setting a new state of the game
	/// </summary>
	public PELSADEX_GameState State
	{
		get
		{
			return state;
		}
		set
		{
			// Assigning the current state again does nothing, so zone handlers run only on an
			// actual change.
			if(value == state)
				return;
			state = value;
			ChangeZone();
		}
	}

	public string GetDefaultTrick()
	{
		// Strictly greater: at exactly the transition value the first default trick is still
		// returned.
		if (speedBar.value > defaultTrickSpeedTransition)
		{
			return defaultTrick2;
		}
		return defaultTrick;
	}


	/// <summary>
	/// Change the actions fo the PELSADEX_GameBehaviour_ART when state is set on a new state
	/// </summary>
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
		// CurveLinearEnd has no handler and only updates the stored state.
		default:
			break;
		}
	}

	private void OnIdle()
	{
		ResetAnimatorSpeed ();
	}

	private void OnMidPipeZone()
	{
		tricksBehaviour.ResetCurrentTricks();
		tricksBehaviour.ResetAnimatorBool();
	}

	private void OnTricksTriggerLeftZone()
	{
		tricksBehaviour.m_b_TrickChoiceActive = true;
	}

	private void OnTricksTriggerRightZone()
	{
		tricksBehaviour.m_b_TrickChoiceActive = true;
	}

	private void OnTricksTriggerLeftZoneExit()
	{
		tricksBehaviour.StartTricks();
	}

	private void OnTricksTriggerRightZoneExit()
	{
		tricksBehaviour.StartTricks();
	}

	private void OnTricksActionLeftZone()
	{
	}

	private void OnTricksActionRightZone()
	{
	}

	#endregion

	#region  Player Action

	/// <summary>
	/// This function disable the triggers of the half-pipe.
	/// </summary>
	public void OnDisableTrigger()
	{
		// Turning isTrigger off stops these colliders from raising trigger events, so zone state
		// changes and trigger effects stop.
		foreach (BoxCollider trigger in m_Trigger) 
		{
			trigger.isTrigger = false;
		}
	}

	public void OnEnableTrigger()
	{
		foreach (BoxCollider trigger in m_Trigger) 
		{
			trigger.isTrigger = true;
		}
	}

	/// <summary>
	/// Starts everything when the vuforia marker is found.
	/// </summary>
	[ContextMenu("TrackerFound")]
	public void OnTrackingFound()
	{
		// Second condition prevents the intro to be played repeatedly.
		if (!introIsPlaying && !introHasBeenPlayed)
			StartIntro();
	}

	private void StartGame()
	{
		// Guards against a second start; if the game is paused at that moment, resuming is left to
		// ResumeGame.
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
		// Set before ShowScorePage, which returns early unless this flag is true.
		isGameFinished = true;
		ShowScorePage ();
		OnDisableTrigger ();
		StartCoroutine (GameEndPlayerPositionCoroutine ());
	}

	/// <summary>
	/// Function called by the pauseTimer when no Vuforia marker detected since X seconds.
	/// </summary>
	private void OnPausedTimeEnd()
	{
		// The departure animation resumes at normal speed; any other state resumes at the speed
		// saved by PauseGame or the end coroutine, which stays 0 if neither has run.
		if(playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Depart_Left"))
		{
			playerAnimator.speed = 1;
		}
		else
		{
			playerAnimator.speed = m_f_SpeedBeforeEnd;
		}

		playerAnimator.enabled = true;
		isPlaying = true;
		pauseTimer.gameObject.SetActive(false);
		gameTimer.Pause (false);
	}

	/// <summary>
	/// Pauses the game.
	/// Pauses the animator, stop the gameTimer and the intro animator.
	/// </summary>
	public void PauseGame()
	{
		// Saved so OnPausedTimeEnd can restore the animator speed.
		m_f_SpeedBeforeEnd = playerAnimator.speed;
		isGamePaused = true;
		isPlaying = false;
		pauseTimer.Pause (true);
		pauseTimer.gameObject.SetActive(false);
		playerAnimator.enabled = false;
		gameTimer.Pause (true);
		introAnimator.enabled = false;
	}

	/// <summary>
	/// Resumes the game.
	/// Starts the pauseTimer, enables the animator and the intro animator.
	/// </summary>
	public void ResumeGame()
	{
		isGamePaused = false;
		introAnimator.enabled = true;
		// Start the paused timer after game start to check if player is here
		if (isGameStarted && !isGameFinished)
		{
			pauseTimer.gameObject.SetActive(true);
			pauseTimer.StartTimer (pauseTime);
		}
		// Resume before everything first launch of the game
		else if (!isGameStarted && !isGameFinished)
		{
			// Check if the intro is played
			if (!introIsPlaying)
			{
				pauseTimer.gameObject.SetActive(true);
			}
			// Else start player animation only for intro
			else
			{
				playerAnimator.enabled = true;
			}
		}
	}

	/// <summary>
	/// Callback for speed bar button.
	/// </summary>
	public void OnSpeedButtonPressed()
	{
		speedBtnPressed = true;
	}

	/// <summary>
	/// Callback for speed bar button.
	/// </summary>
	public void OnSpeedButtonReleased()
	{
		speedBtnPressed = false;
	}

	/// <summary>
	/// Called by a GuiTricksButton
	/// </summary>
	/// <param name="name">Name of the trick to play</param>
	public void OnTricksButtonClick(string name)
	{
		tricksBehaviour.PlayTricks (name);
	}

	/// <summary>
	/// Show the score page and launch the GotoNextBehaviour in parameter if there is one
	/// </summary>
	public void ShowScorePage()
	{
		if (!isGameFinished) {
			return;
		}

		if (scorePage != null)
		{
			scorePage.gameObject.SetActive(true);
			UITweener tween = scorePage.GetComponent<UITweener>();
			if (tween != null)
			{
				tween.Play(true);
			}
		}
		if(gotoOnGameEnd != null)
		{
			gotoOnGameEnd.Next();
		}
	}

	/// <summary>
	/// Game End Coroutine who will allow the player to do the last line and go back to the half pipe's base
	/// </summary>
	public System.Collections.IEnumerator GameEndPlayerPositionCoroutine()
	{
		// The loop waits for the player to enter one of the two line states, then for the other
		// one, which the player reaches once that last line is done.
		m_b_LastLineCompleted = false;
		m_s_LastLineName = string.Empty;
		m_f_SpeedBeforeEnd = playerAnimator.speed;
		bool playerLastPositionDone = false;
		tricksBehaviour.ResetCurrentTricks();
		tricksBehaviour.ResetAnimatorBool();

		// If the animator never reaches a line state this loop never ends, and the speed bar keeps
		// updating while it waits.
		while(!playerLastPositionDone)
		{
			if(!m_b_LastLineCompleted)
			{
				if(playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Line_Left2Right"))
				{
					m_s_LastLineName = "Line_Left2Right";
					m_b_LastLineCompleted = true;
				}
				else if(playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Line_Right2Left"))
				{
					m_s_LastLineName = "Line_Right2Left";
					m_b_LastLineCompleted = true;
				}
			}
			else
			{
				if((m_s_LastLineName == "Line_Right2Left" && playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Line_Left2Right")) ||  (m_s_LastLineName == "Line_Left2Right" && playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Line_Right2Left")))
				{
					playerLastPositionDone = true;
				}

			}

			UpdateSpeedBar ();
			UpdatePlayer ();
			// Steps at the physics rate rather than the frame rate, so UpdateSpeedBar's deltaTime
			// is the one for that step.
			yield return new WaitForFixedUpdate ();
		}

		// Stopping the animator freezes the player on the line, then every child effect fades out.
		playerAnimator.enabled = false;

		PlayerEffect[] effects = playerAnimator.GetComponentsInChildren<PlayerEffect>();
		foreach (PlayerEffect fx in effects)
		{
			fx.PlayEffectReverse();
		}
	}

	#endregion

	/// <summary>
	/// Reset the bool of the animator speed.
	/// </summary>
	private void ResetAnimatorSpeed()
	{
		playerAnimator.SetBool ("Vitesse", false);
	}

	/// <summary>
	/// Displays the intro and hide the game.
	/// </summary>
	public void InitIntro()
	{
		introIsPlaying = false;
		introAnimator.enabled = true;
		// Hides the game and shows only the intro until OnIntroDone swaps them back.
		halfPipeRoot.gameObject.SetActive(false);
		playerRoot.gameObject.SetActive(false);
		introRoot.gameObject.SetActive(true);
	}

	/// <summary>
	/// Starts the intro animation.
	/// </summary>
	public void StartIntro()
	{
		introIsPlaying = true;
		introAnimator.enabled = true;
		introAnimator.SetTrigger ("Start");
		pauseTimer.gameObject.SetActive(false);
		MusicManager.instance.PlayAudio(introMusic);
	}

	/// <summary>
	/// Called at the end of the intro animation.
	/// </summary>
	public void OnIntroDone()
	{
		introIsPlaying = false;
		introHasBeenPlayed = true;
		halfPipeRoot.gameObject.SetActive(true);
		playerRoot.gameObject.SetActive(true);
		introRoot.gameObject.SetActive(false);
		MusicManager.instance.PlayAudio(gameMusic);
		// StartGame only works on the first call, so later intro completions do not restart the
		// game.
		StartGame();
	}
}
