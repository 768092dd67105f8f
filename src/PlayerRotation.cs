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
	
    private Animator target;
    private Quaternion startRotation;

	private float weight = 1f;

    void Start()
    {
        target = GetComponent<Animator>();
        startRotation = transform.localRotation;
    }

    void Update()
    {
        float v = target.GetFloat(curveName);
        // Rotation about y from the animator curve, applied on top of the starting local rotation.
        transform.localRotation = startRotation * Quaternion.Euler(0f, v, 0f);
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (!useFootIk) return;

        // IK weight rises toward 1 in the Start state or during transitions and falls otherwise,
        // at 5 per second, so a full blend takes 0.2 s.
        if (target.GetCurrentAnimatorStateInfo(layerIndex).IsName("Start") || target.IsInTransition(layerIndex))
        {
            weight = Mathf.Clamp01(weight + 5 * Time.deltaTime);
        }
        else
        {
            weight = Mathf.Clamp01(weight - 5 * Time.deltaTime);
        }
        
        target.SetIKPositionWeight(AvatarIKGoal.LeftFoot, weight);
        target.SetIKRotationWeight(AvatarIKGoal.LeftFoot, weight);
        target.SetIKPosition(AvatarIKGoal.LeftFoot, leftFoot.position);
        target.SetIKRotation(AvatarIKGoal.LeftFoot, leftFoot.rotation);

		target.SetIKPositionWeight(AvatarIKGoal.RightFoot, weight);
        target.SetIKRotationWeight(AvatarIKGoal.RightFoot, weight);
        target.SetIKPosition(AvatarIKGoal.RightFoot, rightFoot.position);
        target.SetIKRotation(AvatarIKGoal.RightFoot, rightFoot.rotation);
    }
}
