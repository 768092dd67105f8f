using UnityEngine;

/// <summary>
/// Drives an IKControl on the same object each frame; Start needs an Animator, a
/// CharacterController and an IKControl here, or it throws.
/// </summary>
public class IKScript : MonoBehaviour {

	public bool enableWalkFix = false;
	
	
	public Transform leftFeet = null;
	public Transform rightFeet = null;
	protected Animator anim = null;
	private CharacterController controller;
	private IKControl ik;
	
	private Vector3 controllerCenter;
	
	private Vector3 leftFeetHeight;
	private Vector3 rightFeetHeight;
	private Vector3 leftFootPos; 
	private Vector3 rightFootPos; 
	
	// Use this for initialization
	void Start () {
		anim=GetComponent<Animator>();
		controller=GetComponent<CharacterController>();
		ik=GetComponent<IKControl>();
		// Original controller center, kept so each height correction starts from it rather than
		// piling up.
		controllerCenter=controller.center;
		
		// Offset from the sole to the foot transform, added back to the ground hit so the sole
		// rests on the surface.
		leftFeetHeight=Vector3.up*anim.leftFeetBottomHeight;
		rightFeetHeight=Vector3.up*anim.rightFeetBottomHeight;
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(enableWalkFix)
			fixedWalking();
		
		// IK is switched off whenever the fix is disabled.
		ik.ikActive=enableWalkFix;
	
	}
	
	
	//fonction permettant de fixer la hauteure des personnages pour être bien posé sur les surfaces inclinées.
	//chaque pieds sera repostionné.
	public void fixedWalking(){
		
		
		
		leftFootPos =leftFeet.position;
		rightFootPos =rightFeet.position;
		
		
		//on envoi des rayons vers le bas 
		RaycastHit hitRight,hitLeft;
		// Rays start 1 unit above the foot and reach 2 units, so ground from 1 above to 1 below
		// the foot is found.
		if(Physics.Raycast(leftFootPos+Vector3.up*1f,-Vector3.up,out hitLeft,2f)){
			Debug.DrawLine(leftFootPos+Vector3.up*1f, hitLeft.point );
		}
		if(Physics.Raycast(rightFootPos+Vector3.up*1f,-Vector3.up,out hitRight,2f)){
			
			Debug.DrawLine(rightFootPos+Vector3.up*1f, hitRight.point );
		}
		
		//on récupère la différence de hauteur;
		float dHeight= Mathf.Abs(hitLeft.point.y-hitRight.point.y);
		
		//on vérifie si cette différente est assez grande pour faire jouer l'IK.
		if(dHeight>0.1 && hitLeft.collider && hitRight.collider){
			
			//on joue l'ik.
			ik.leftFootIK=true;
			ik.rightFootIK=true;
			
			//on positionne les pieds a la hauteurs détecté par les raytraces.
			ik.leftFootObj.position=hitLeft.point+leftFeetHeight;
			ik.rightFootObj.position=hitRight.point+rightFeetHeight;
			
			//on recalcule la hauteur du character contrôler pour qu'il ne flotte pas par dessu,l ou s'enfonce dedans.
			controller.center=controllerCenter+Vector3.up*dHeight;
		}
		else {
			// Flat ground, or a foot over nothing: the feet go back to the animation and the
			// controller to its original center.
			ik.leftFootIK=false;
			ik.rightFootIK=false;
			controller.center=controllerCenter;
		}
		
	}
}
