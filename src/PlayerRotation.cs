using UnityEngine;

/// <summary>
/// This component is used in the half-pipe prefab. It is intended to place the half-pipe in the same axis of symmetry as the player.
/// </summary>
[RequireComponent (typeof (Animator))]
public class PlayerRotation : MonoBehaviour 
{
	public Transform leftFoot;
	public Transform rightFoot;
	/// <summary>
	/// The name of the animator curve that will be accessed at runtime for the half-pipe rotation.
	/// </summary>
	public string curveName = "PlayerRotation";
	public bool useFootIk = true;
	
    private Animator animator;
    private Quaternion startRotation;

	private float weight = 1f;

    void Start()
    {
        animator = GetComponent<Animator>();
        startRotation = transform.localRotation;
    }

    void Update()
    {
        float angle = animator.GetFloat(curveName);
        // Rotation about y from the animator curve, applied on top of the starting local rotation.
        transform.localRotation = startRotation * Quaternion.Euler(0f, angle, 0f);
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (!useFootIk) return;

        // IK weight rises toward 1 in the Start state or during transitions and falls otherwise,
        // at 5 per second, so a full blend takes 0.2 s.
        if (animator.GetCurrentAnimatorStateInfo(layerIndex).IsName("Start") || animator.IsInTransition(layerIndex))
        {
            weight = Mathf.Clamp01(weight + 5 * Time.deltaTime);
        }
        else
        {
            weight = Mathf.Clamp01(weight - 5 * Time.deltaTime);
        }
        
        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, weight);
        animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFoot.position);
        animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFoot.rotation);

		animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, weight);
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, weight);
        animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFoot.position);
        animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFoot.rotation);
    }
}
