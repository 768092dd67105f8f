using UnityEngine;

/// <summary>
/// Base for the screen listeners; m_WindowSize is used as the pop-up size by subclasses.
/// </summary>
public class ListenerGUI : MonoBehaviour {
	
	protected Vector2 m_WindowSize;
	
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
