/*
 * Each animator IK pass, this pins the character's feet to assigned target transforms when foot
 * placement is on. Start caches the Animator, then OnAnimatorIK copies each enabled foot target's
 * position and rotation into its IK goal, scaled by per-foot weights.
 */
using UnityEngine;
 
public class IKControl : MonoBehaviour {
 
	/// <summary>
	/// This is null when this object has no Animator, and OnAnimatorIK then does nothing.
	/// </summary>
	private Animator anim;
	public bool ikActive = false;
	public Transform leftFootObj = null;
	public Transform rightFootObj = null;
	public bool leftFootIK = false;
	public bool rightFootIK = false;
	public float leftFootWeightPosition = 1.0f;
	public float leftFootWeightRotation = 1.0f;
	public float rightFootWeightPosition = 1.0f;
	public float rightFootWeightRotation = 1.0f;

	void Start () 
	{
		anim = GetComponent<Animator>();
	}
	
	//a callback for calculating IK
	void OnAnimatorIK(int layerIndex)
	{        
		if(anim) {
			
			//if the IK is active, set the position and rotation directly to the goal. 
			if(ikActive) {
				
				// Set the left foot target position and rotation, if one has actually been assigned
				if(leftFootObj != null && leftFootIK) {
					// Weights run from 0 to 1: 1 puts the foot exactly on the target, and 0.5
					// blends halfway with the animated pose.
					anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot,leftFootWeightPosition);
					anim.SetIKRotationWeight(AvatarIKGoal.LeftFoot,leftFootWeightRotation);
					anim.SetIKPosition(AvatarIKGoal.LeftFoot,leftFootObj.position);
					anim.SetIKRotation(AvatarIKGoal.LeftFoot,leftFootObj.rotation);
				}
				
				// Set the right foot target position and rotation, if one has actually been assigned
				if(rightFootObj != null && rightFootIK) {
					anim.SetIKPositionWeight(AvatarIKGoal.RightFoot,rightFootWeightPosition);
					anim.SetIKRotationWeight(AvatarIKGoal.RightFoot,rightFootWeightRotation);
					anim.SetIKPosition(AvatarIKGoal.RightFoot,rightFootObj.position);
					anim.SetIKRotation(AvatarIKGoal.RightFoot,rightFootObj.rotation);
				}
			}
			
		}
	}    
}
