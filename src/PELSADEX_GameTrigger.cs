using UnityEngine;

public class PELSADEX_GameTrigger : MonoBehaviour {

	public PELSADEX_GameBehaviour_ART game;

	/// <summary>
	/// Set this state at the beginning of the game and on trigger enter.
	/// </summary>
	public PELSADEX_GameBehaviour_ART.PELSADEX_GameState onTriggerEnterState;
	/// <summary>
	/// If true, the game changes its state on trigger enter.
	/// </summary>
	public bool changeGameStateOnTriggerEnter = true;

	/// <summary>
	/// If true, the game changes its state on trigger exit.
	/// </summary>
	public bool changeGameStateOnTriggerExit = false;
	/// <summary>
	/// If changeGameStateOnTriggerExit is true, the game state will change to this state on trigger exit.
	/// </summary>
	public PELSADEX_GameBehaviour_ART.PELSADEX_GameState onTriggerExitState;

	public PlayerEffect[] effects;
	/// <summary>
	/// Reverse the effect when entering the trigger if true, activate them when entering the trigger.
	/// </summary>
	public bool m_b_ReverseAlways = false;
	/// <summary>
	/// On trigger exit, auto reverse the effect.
	/// </summary>
	public bool autoReverseEffect = true;


	#region MonoBehaviour function

	private void OnTriggerEnter(Collider other)
	{
		// Every entry into this collider, by any collider, sets the state; the game setter skips
		// it if the state is unchanged.
		if(changeGameStateOnTriggerEnter)
		{
			game.State = onTriggerEnterState;
		}
		
		// Stops here when there are no effects; a null array would throw.
		if(effects.Length == 0)
		{
			return;	
		}

		foreach (PlayerEffect fx in effects)
		{
			if(m_b_ReverseAlways)
			{
				fx.PlayEffectReverse();
			}
			else
			{
				fx.PlayEffectForward();
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(changeGameStateOnTriggerExit)
		{
			game.State = onTriggerExitState;
		}

		if(effects.Length == 0)
		{
			return;	
		}

		// With auto reverse off, effects started on enter stay on after exit.
		if(!autoReverseEffect)
		{
			return;	
		}

		foreach (PlayerEffect fx in effects)
		{
			fx.PlayEffectReverse();
		}
	}

	#endregion
}
