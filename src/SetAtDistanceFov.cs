/*
 * Keeps this object on a fixed line from target at the distance where a plane planeSize tall fills
 * the vertical field of view, rechecked twice a second while enabled.
 */
using UnityEngine;

public class SetAtDistanceFov : MonoBehaviour {

	public Transform target;
	public Camera cameraFov;
	public float fov = 60;
	public float planeSize = 5;

	private Vector3 direction;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
		// The direction is fixed at enable time from the current offset.
		direction = (transform.position - target.position).normalized;		
		InvokeRepeating("Process", 0.1f, 0.5f);
	}
	
	void OnDisable () {
		CancelInvoke("Process");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Process () {
		if (cameraFov != null) {
			fov = cameraFov.fieldOfView;
		}
		float distance = GetFovDistance(fov, planeSize);
		transform.position = direction*distance + target.position;
	}
	
	float GetFovDistance (float _fov, float _size) {
         // Half the size over the tangent of half the angle: size 5 at 60 degrees gives 2.5 / tan
         // 30° ≈ 4.33.
         return _size * 0.5f / Mathf.Tan( _fov * 0.5f * Mathf.Deg2Rad );
     }
}
