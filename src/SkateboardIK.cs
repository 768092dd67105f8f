/*
 * Pins an animated character's feet to two target objects through the Animator's inverse
 * kinematics while m_b_ActiveIK is on. Each frame it sets the position and rotation weights for
 * both feet, then sets goals from whichever foot objects are assigned.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]

public class SkateboardIK : MonoBehaviour {
    private Animator m_Avatar;
	
	public Transform leftFootObj,rightFootObj;
	public bool m_b_ActiveIK = false;
	
    /// <summary>
    /// Weights run from 0, ignoring the goal, to 1, fully following it.
    /// </summary>
    public float leftFootWeightPosition=1f;
    public float leftFootWeightRotation=1f;
    public float rightFootWeightPosition=1f;
    public float rightFootWeightRotation=1f;

    // Use this for initialization
    void Start () 
    {
        m_Avatar = GetComponent<Animator>();
    }
    
    // Called in each animator IK pass, the only place the Animator takes IK goals and weights.
    void OnAnimatorIK (int layerIndex)
    {
        // m_Avatar is null until Start, and nothing is set while m_b_ActiveIK is false.
        if (m_Avatar && m_b_ActiveIK)
        {
			m_Avatar.SetIKPositionWeight(AvatarIKGoal.LeftFoot, leftFootWeightPosition);
			m_Avatar.SetIKRotationWeight(AvatarIKGoal.LeftFoot, leftFootWeightRotation);
			m_Avatar.SetIKPositionWeight(AvatarIKGoal.RightFoot, rightFootWeightPosition);
			m_Avatar.SetIKRotationWeight(AvatarIKGoal.RightFoot, rightFootWeightRotation);
			
			// A missing foot object skips only that foot's goals; its weights are still set above.
			if(leftFootObj!=null) 
			{
	            m_Avatar.SetIKPosition(AvatarIKGoal.LeftFoot,leftFootObj.position);
				m_Avatar.SetIKRotation(AvatarIKGoal.LeftFoot,leftFootObj.rotation);
			}
			
			if(rightFootObj!=null) 
			{	
	            m_Avatar.SetIKPosition(AvatarIKGoal.RightFoot,rightFootObj.position);
				m_Avatar.SetIKRotation(AvatarIKGoal.RightFoot,rightFootObj.rotation);
			}
        }
    }
}
