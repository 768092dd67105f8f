/*
 * Relays OnEnableTrigger and OnDisableTrigger calls unchanged to the assigned m_GameBehaviour
 * component.
 */
using UnityEngine;

public class EventAnimator : MonoBehaviour
{
	public PELSADEX_GameBehaviour_ART m_GameBehaviour;

	public void OnEnableTrigger() { m_GameBehaviour.OnEnableTrigger();}
	public void OnDisableTrigger() { m_GameBehaviour.OnDisableTrigger(); }
}
