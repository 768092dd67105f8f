using UnityEngine;

/// <summary>
/// Adds nothing to ListenerGUI.
/// </summary>
public class AnalyzerGUIListener : ListenerGUI
{
 
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
