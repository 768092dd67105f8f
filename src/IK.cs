using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IK : MonoBehaviour
{
	
	/// <summary>
	/// Cached in Start, so OnAnimatorIK and Update do nothing until Start has run.
	/// </summary>
	protected Animator avatar;
	public bool ikActive = false;
	public Transform leftFootObj = null;
	public Transform rightFootObj = null;
	public float leftFootWeightPosition = 1.0f;
	public float leftFootWeightRotation = 1.0f;
	public float rightFootWeightPosition = 1.0f;
	public float rightFootWeightRotation = 1.0f;
	
	
	void Start ()
	{
		avatar = GetComponent<Animator>();	    
	}

	void OnGUI ()
	{

	}
    
	
	//a partir d'ici on calcule l'IK.
	
	void OnAnimatorIK(int layerIndex)
	{
		// OnAnimatorIK is only called by Unity when the animator layer has IK Pass enabled.
		if (avatar) {
			
			//si l'ik est activé
			if(ikActive) {
				
				//on règle les poids.
				avatar.SetIKPositionWeight(AvatarIKGoal.LeftFoot,leftFootWeightPosition);
				avatar.SetIKRotationWeight(AvatarIKGoal.LeftFoot,leftFootWeightRotation);
				avatar.SetIKPositionWeight(AvatarIKGoal.RightFoot,rightFootWeightPosition);
				avatar.SetIKRotationWeight(AvatarIKGoal.RightFoot,rightFootWeightRotation);
				
				//si bien sur nous avons un nulll pour la position des target on le bypasse.
				if (leftFootObj != null) {
					// Local position and rotation of the targets are passed as IK goals, so the
					// target transforms are expected to sit where local space matches the space
					// the goals are read in.
					avatar.SetIKPosition(AvatarIKGoal.LeftFoot,leftFootObj.localPosition);
					avatar.SetIKRotation(AvatarIKGoal.LeftFoot,leftFootObj.localRotation);
				}
				if (rightFootObj != null) {
					avatar.SetIKPosition(AvatarIKGoal.RightFoot,rightFootObj.localPosition);
					avatar.SetIKRotation(AvatarIKGoal.RightFoot,rightFootObj.localRotation);
				}
	
			}
			//sinon on remet le poids de l'ik a zero.
			else {
				// Zero weights let the animation drive the feet fully, so switching ikActive off
				// releases the feet on the next IK pass.
				avatar.SetIKPositionWeight(AvatarIKGoal.LeftFoot,0f);
				avatar.SetIKRotationWeight(AvatarIKGoal.LeftFoot,0f);
				avatar.SetIKPositionWeight(AvatarIKGoal.RightFoot,0f);
				avatar.SetIKRotationWeight(AvatarIKGoal.RightFoot,0f);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (avatar) {
			if (!ikActive) {
				
			}
		}
	}
	
}
