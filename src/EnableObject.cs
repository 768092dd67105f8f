/*
 * Switches every GameObject in the targets array on, off, or to the opposite state, through three
 * public methods that can be called from elsewhere, such as by message.
 */
using UnityEngine;

public class EnableObject : MonoBehaviour {
	public GameObject[] targets ;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void SetEnable(){
		Debug.Log("Set enable");
		foreach(GameObject target in targets){
			target.SetActive(true );
		}	
	}
	public void SetDisable(){
		Debug.Log("Set disable");
		foreach(GameObject target in targets){			
				target.SetActive(false );			
	
		}
	}	
	/// <summary>
	/// Flips each target on activeSelf, so a target that is hidden only because its parent is
	/// inactive counts as active and gets switched off.
	/// </summary>
	public void Toggle(){
		Debug.Log("Set disable");
		foreach(GameObject target in targets){			
				target.SetActive(!target.activeSelf );			
	
		}
	}	
}
