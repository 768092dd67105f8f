using UnityEngine;

/// <summary>
/// Used in FootBaquer prefab. Animating the player using the player speed and angular speed;
/// </summary>
public class PlayerAttittude : MonoBehaviour {

	public Transform target;
	public Animator myAnimator;

	public string speedName = "SpeedHigh";
	public string angularSpeedName = "Direction";

	public Limit speedLimit = new Limit(10, 50);
	public Limit angularSpeedLimit = new Limit(-30, 30);
	public float animatorSpeedDampTime = 1f;
	public float animatorAngularDampTime = 1f;

	public float speed;
	public float angularSpeed;

	/// <summary>
	/// If 'useLowFilter' is true, this parameter will modulate the current speed of the target.
	/// </summary>
	public bool useLowFilter = true;
	public float coeff = 0.3f;

	private Vector3 previousPosition;
	private Vector3 previousForward;

	#region MonoBehaviour function

	private void Start () 
	{
		previousPosition = target.position;
		previousForward = target.forward;
	}

	private void Update () 
	{
		// Paused (time scale 0): no time has passed, so there is no speed to measure.
		if (Time.deltaTime == 0f) return;
		UpdateSpeed ();
		UpdateAngularSpeed ();
	}

	#endregion

	#region Animation update function
	private void UpdateSpeed()
	{
		// Units per second; Update skips a 0 deltaTime.
		float currentSpeed = Vector3.Magnitude(target.position - previousPosition) / Time.deltaTime;
		previousPosition = target.position;

		if(!useLowFilter)
		{
			this.speed = currentSpeed;
		}
		else
		{
			// Low-pass filter: with coeff 0.3 and old speed 20, a new reading of 40 gives 0.3×40 +
			// 0.7×20 = 26.
			this.speed = currentSpeed * coeff + (1- coeff) * this.speed;
		}

		// The filtered speed is mapped through speedLimit, 10 to 50 by default, before it is sent,
		// with damping.
		myAnimator.SetFloat (speedName, speedLimit.InverseLerp(this.speed), animatorSpeedDampTime, Time.deltaTime);
	}

	private void UpdateAngularSpeed()
	{
		float angle = 0;
		if (previousForward != target.forward) 
		{
			// The angle between the two forward vectors; the sign is then taken from the y of the
			// cross product, which is positive for a turn one way around the up axis.
			angle =	Vector3.Angle (previousForward, target.forward);
			angle = Vector3.Cross(previousForward, target.forward).y > 0 ? angle : -1*angle;
				}

		if(!useLowFilter)	
		{
			angularSpeed = angle / Time.deltaTime;
			}
		else
		{
			angularSpeed = angle / Time.deltaTime * coeff + (1- coeff) * angularSpeed;
		}

		myAnimator.SetFloat (angularSpeedName, angularSpeedLimit.InverseLerp(angularSpeed), animatorAngularDampTime, Time.deltaTime);

		previousForward = target.forward;
	}

	#endregion
}
