/*
 * Holds a dialog's title, body text, button labels and the callback that receives the chosen
 * label.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NguiDialog {
	public string title;
	public string content;
	
	public Action<string> onResponse;
	
	public List<string> buttons=new List<string>();
	
	
	public NguiDialog(){
		buttons=new List<string> ();
	}
	
	public NguiDialog(NguiDialog d)
	{
		this.title=d.title;
		this.content=d.content;
		this.onResponse=d.onResponse;
		// Copies the button list but shares the onResponse delegate.
		this.buttons=new List<string>(d.buttons);
	}
	
	public NguiDialog(string _title,string _content,Action<string> _onResponse=null,params string[] _buttons){
		title=_title;
		content=_content;
		onResponse=_onResponse;
		buttons=new List<string>(_buttons);
	}
}
