using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ngui dialog manager.
/// This script manage confirmation popup for NGUI.
/// Create a NGUI Panel with a label(dialog text) and a Grid Widget to display the buttons.
/// Attach the panel to this script and the initial texts
/// </summary>
public class NguiDialogManager: TelletiaManagerTemplate<NguiDialogManager> {

	/// <summary>
	/// The panel.
	/// </summary>
	public UIPanel panel;
	/// <summary>
	/// The title.
	/// </summary>
	public UILabel title;
	/// <summary>
	/// The text content.
	/// </summary>
	public UILabel textContent;
	/// <summary>
	/// The button grid.
	/// </summary>
	public UIGrid buttonGrid;
	
	public UIButton buttonClose;
	
	
	public GameObject buttonPrefabs;
	
	/// <summary>
	/// The dialog list.
	/// Dialog are a FIFO queue
	/// </summary>
	Queue<NguiDialog> dialogList=new Queue<NguiDialog>();
	
	NguiDialog currentDialog;
	
	[SerializeField]
	string okLabel="Ok";
	[SerializeField]
	string yesLabel="Yes";
	[SerializeField]
	string noLabel="No";
	[SerializeField]
	string cancelLabel="Cancel";
	
	public bool useLocalization = false;
	
	public string OK {
		get{ if (useLocalization) {return Localization.Get (okLabel);}else{return okLabel;}}
	}
	public string YES {
		get{ if (useLocalization) {return Localization.Get (yesLabel);}else{return yesLabel;}}
	}
	public string NO {
		get{ if (useLocalization) {return Localization.Get (noLabel);}else{return noLabel;}}
	}
	public string CANCEL {
		get{ if (useLocalization) {return Localization.Get (cancelLabel);}else{return cancelLabel;}}
	}
	
	
	
	/// <summary>
	/// The init flag
	/// </summary>
	bool isInit=false;
	
	
	
	// Use this for initialization
	void Start () {
	
	}
	
		
	/// <summary>
	/// Processes dialogs queued while the object was disabled as soon as it becomes enabled again.
	/// </summary>
	void OnEnable(){
		if (!isInit)
			Init ();
		ProcessDialog();
	}
	

	void Update () {
	
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init () {
		// The panel reference must be assigned before the first enable, or this line throws.
		panel.gameObject.SetActive(false);
		if(buttonClose!=null)
		{
			EventDelegate.Add(buttonClose.onClick,OnDialogClick);
		}
		
		isInit = true;
	}
	
	/// <summary>
	/// Creates the dialog.
	/// </summary>
	/// <param name='_title'>
	/// _title.
	/// </param>
	/// <param name='_content'>
	/// _content.
	/// </param>
	/// <param name='_onResponse'>
	/// _on response.
	/// </param>
	/// <param name='_buttons'>
	/// _buttons.
	/// </param>
	public void CreateDialog(string _title,string _content,System.Action<string> _onResponse=null,params string[] _buttons){
		
		CreateDialog(new NguiDialog(_title,_content,_onResponse,_buttons));
	}
	
	
	/// <summary>
	/// Creates the dialog.
	/// </summary>
	/// <param name='dialog'>
	/// Dialog.
	/// </param>
	public void CreateDialog(NguiDialog dialog){
		
		// Queued dialogs are shown one at a time, in the order they were created.
		dialogList.Enqueue(dialog);
		
		ProcessDialog ();
	}
	
	
	/// <summary>
	/// Process the first dialog in the list
	/// </summary>
	void ProcessDialog () {
		
		// Before Init, dialogs stay queued and are shown on the first enable; while one is open,
		// the rest wait until it is answered.
		if (!isInit || currentDialog!=null)
			return;
		
		if(dialogList.Count==0){
			panel.gameObject.SetActive(false);
			return;
		}
		
		StartCoroutine(ProcessDialogCoroutine());
	}
	
	/// <summary>
	/// Process the first dialog in the list
	/// </summary>
	IEnumerator ProcessDialogCoroutine(){

		// Each call takes the next queued dialog.
		if(!panel.gameObject.activeInHierarchy){
			panel.gameObject.SetActive(true);
		}
		
		currentDialog=dialogList.Dequeue();
		
		title.text = currentDialog.title;
		textContent.text = currentDialog.content;
		
		//Delete all previous buttons
		foreach(Transform child in buttonGrid.transform){
			// Destroy is deferred to the end of the frame, so the old buttons still count during
			// the first Reposition.
			GameObject.Destroy(child.gameObject);
		}
		
		buttonGrid.Reposition ();
		
		//Create new buttons
		
		if(currentDialog.buttons!=null)
			foreach (string s in currentDialog.buttons) {
				GameObject go=GameObject.Instantiate(buttonPrefabs) as GameObject;
				
				UIButton btn=go.GetComponentInChildren<UIButton>();
				UILabel lb=go.GetComponentInChildren<UILabel>();
				
				
				
				
				EventDelegate.Add(btn.onClick,OnDialogClick);
				
				lb.text=s;
				go.transform.parent=buttonGrid.transform;
				go.transform.localScale=Vector3.one;
			}
		
		
		buttonGrid.Reposition ();
		
		buttonGrid.repositionNow = true;
		
		// The grid is laid out again after the frame ends, once the destroyed buttons are gone.
		yield return new WaitForEndOfFrame();
		
		buttonGrid.Reposition ();
		
		buttonGrid.repositionNow = true;
		
		
	}
	
	/// <summary>
	/// Raises the dialog click event.
	/// </summary>
	void OnDialogClick () {

		// The close button also lands here, and its label text is passed to the callback as the
		// response.
		if(UIButton.current!=null && currentDialog.onResponse!=null)
		{
			UILabel lb = UIButton.current.gameObject.GetComponentInChildren<UILabel>();
				
			if(lb!=null)
			{
				currentDialog.onResponse(lb.text);
			}
			else
			{
				currentDialog.onResponse(string.Empty);	
			}

		}
		
		currentDialog=null;
		
		// Calling through Invoke with zero delay moves the next dialog to a later frame, outside
		// this click handler.
		Invoke("ProcessDialog",0);
	}
}
