using UnityEngine;
[AddComponentMenu("Scripts/Communication/GUI Texture Send Message")]
[RequireComponent(typeof(GUITexture))]

/// <summary>
/// Guis the texture send message.
/// DEPRECATED
/// </summary>
public class GuiTextureSendMessage : MonoBehaviour {
	/// <summary>
	/// The message.
	/// </summary>
	public string message = string.Empty;
	
	/// <summary>
	/// The message target.
	/// </summary>
	public Transform messageTarget;
	
	GUITexture gui;
	
	bool released=true;
	
	// Use this for initialization
	void Start () {
		gui=GetComponent<GUITexture>();
	}
	
	// Update is called once per frame
	void Update () {
		// Only a single touch counts; two or more fingers leave the latch as it was.
		int touchCount = Input.touchCount;
		if(touchCount==1){
			if(gui.HitTest(Input.touches[0].position)){
				// The latch sends one message per press; it rearms when the finger leaves the
				// texture or lifts.
				if(released){
					// SendMessage with no options requires a receiver, so a target without that
					// method raises an error.
					messageTarget.SendMessage(message);
					released=false;
				}
			}
			else{
				released=true;
			}
		}
		else if (touchCount==0){
			released=true;
		}
	}
}
