using UnityEngine;
using System;


/// <summary>
/// Goto next item.
/// Allow to enable or disable other GameObjects
/// </summary>
[Serializable]
public class GotoNextItem{
	public GameObject target;
	public gotoAction action;
	
	
	/// <summary>
	/// The goto action.
	/// </summary>
	public enum gotoAction{
		Enable,
		Disable,
		EnableChild,
		DisableChild
	}
	
	
	/// <summary>
	/// Perform the action on the target.
	/// </summary>
	public void DoAction(){
		//default null check.
		if(target!=null){
			// The child actions leave target's own active state unchanged.
			switch(action){
				case gotoAction.Enable:target.SetActive(true);break;
				case gotoAction.Disable:target.SetActive(false);break;
					//this will apply the settings also to the target's childs
				case gotoAction.EnableChild:SetChild(true);break;
				case gotoAction.DisableChild:SetChild(false);break;
			}
		}
	}
	
	private void SetChild(bool state){
		// Only direct children are changed; the target itself and deeper descendants keep their
		// state.
		foreach(Transform child in target.transform){
			child.gameObject.SetActive(state);
		}
	}	
	
}




/// <summary>
/// Goto next behaviour.
/// Enable or disable other GameObjects on a message.
/// </summary>
[AddComponentMenu("Telletia/Interactions/Goto Next Behaviour")]
public class GotoNextBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Autos the start the action. When setted to one, it might be better to use autoDisable.
	/// </summary>
	public bool autoStart =false;
	/// <summary>
	/// The delay before proceeding.
	/// </summary>
	public float delay = 0;
	
	/// <summary>
	/// After the first action occured, auto disable the behaviour.
	/// Useful when autostart is setted to one, to prevent going a lot of levels after.
	/// </summary>
	public bool autoDisable = false;
	
	/// <summary>
	/// The target,function name pair list.
	/// </summary>
	public GotoNextItem[] commands;

	/// <summary>
	/// Send a message when done.
	/// </summary>
	public bool sendMessageWhenDone = false;
	
	/// <summary>
	/// The message object.
	/// </summary>
	public SendMessageObject message;
	// Use this for initialization
	void Start () {
		if(autoStart){
			// With a zero delay Next still runs through Invoke rather than right away.
			Invoke("Next",delay);
		}
	}
	
	/// <summary>
	/// call this method to proceed with de commands array.
	/// </summary>
	public void Next(){
		// Commands run in array order, so a later command can undo an earlier one on the same
		// object.
		foreach(GotoNextItem command in commands){
			command.DoAction();
		}
		if(sendMessageWhenDone){
			message.Send();
		}
		if(autoDisable){
			// Deactivating the object cancels a pending Invoke of Next.
			this.gameObject.SetActive(false);
		}
	}
}
