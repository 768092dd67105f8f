/*
 * Sets the named Animator trigger when a collider enters this trigger volume, but only while the
 * component is enabled.
 */
using UnityEngine;

public class MecanimTrigger : MonoBehaviour {

	public Animator myAnimator;

	public string animatorTriggerVarName;

	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{
		if(enabled)
		{
			myAnimator.SetTrigger(animatorTriggerVarName);
		}
	}

	void OnTriggerExit(Collider other)
	{

	}
}
