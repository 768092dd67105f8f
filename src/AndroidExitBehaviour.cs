using UnityEngine;

/// <summary>
/// The android exit behaviour permit, to quit aplications by pressing ESC.
/// you can ask confirmation popin the same way as in windows if you set askForConfirmation to true.
/// </summary>
[AddComponentMenu("Telletia/Interactions/Android/Exit Behaviour")]
public class AndroidExitBehaviour : MonoBehaviour {

	/// <summary>
	/// Do you want to ask for confirmation
	/// </summary>
	public bool askForConfirmation = false;
	
	/// <summary>
	///  Title of the popin
	/// </summary>
	public TextAsset windowTitle = null;
	/// <summary>
	/// the text of the popin.
	/// </summary>
	public TextAsset textMessage = null;
	
	/// <summary>
	/// The size of the popin
	/// </summary>
	public Vector2 windowSize = new Vector2(400,150);
	
	// Use this for initialization
	void Start () {
	
		// The handler is added on every Start and never removed; 123 is the window ID shared with
		// the popup created in Update and with the download error dialogs.
		MyGuiWindowManager.instance.onButtonWindowChanged+= (object sender, WindowManagerEvent e) => {
			if(e.windowID==123){
				
				//we clicked on Ok, invoke action
				if(e.buttonState==MyGuiWindowManager.WindowBtnState.Yes){
					// The short delay lets the window manager finish its button callback before
					// the application quits.
					Invoke("PerformQuit",0.05f);
				}else{
					//csome kind of no, remove the window, not really usefull as long as we quit, but for further functionnality adding.
					MyGuiWindowManager.instance.removeWindow(123);
				}
				
			}
		};
	}
	// Update is called once per frame
	void Update () {
	
		// On Android the back key arrives as Escape.
		if(Input.GetKeyDown(KeyCode.Escape)){
			
			//ask for confirmation.
			if(askForConfirmation){
				
				//remove the window if needed.
				MyGuiWindowManager.instance.removeWindow(123);
				
				//create the popin
				MyGuiWindowManager.instance.createMessageWindow(123,windowSize,windowTitle.text,textMessage.text,MyGuiWindowManager.WindowType.YesNoBtn );
				
			}else{
				
				//quit without asking.
				Application.Quit();
			}
			
		}
		
		
		
	}
	
	
	void PerformQuit(){
		Application.Quit();
		
		
	}
}
