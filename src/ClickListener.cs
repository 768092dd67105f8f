using System;
using UnityEngine;
/// <summary>
/// One message sent to one target on a click; a null argument sends the message without a
/// parameter.
/// </summary>
[Serializable]
public class ClickListenerItem{
	public string message;	
	public Transform target;
	public string argument;	
}

[AddComponentMenu("Telletia/Interactions/Click Listener")]
public class ClickListener : MonoBehaviour {
	public ClickListenerItem[] items;
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}
	/// <summary>
	/// ItemClick is reached only by SendMessage or another call from outside, and needs a Renderer
	/// on this object.
	/// </summary>
	void ItemClick(){
        //to prevent misclick, if the object isn't visible return
		if(!renderer.enabled)
			return;
		foreach(ClickListenerItem item in items){
			// Items without a target are skipped; DontRequireReceiver keeps a target without a
			// matching method from raising an error.
			if(item.target!=null) {
				if(item.argument==null) {
					item.target.SendMessage(item.message,SendMessageOptions.DontRequireReceiver);
				} else {
					item.target.SendMessage(item.message,item.argument,SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
	}	
}
