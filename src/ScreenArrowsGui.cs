/*
 * Draws four on-screen arrow repeat buttons in a three-by-three grid inside a UI area and turns
 * the held ones into a direction vector read through Axis. While an arrow is held, its configured
 * messages are sent. OnGUI rebuilds the vector on every GUI pass. With useProgressiveAxis, the
 * vector ramps from zero to full as the hold time approaches referenceTime.
 */
using UnityEngine;

public class ScreenArrowsGui : MonoBehaviour
{
    public GUISkin skin;
    public int guiDepth;
    public string useStyleUpArrow = "Button";
    public string useStyleDownArrow = "Button";
    public string useStyleLeftArrow = "Button";
    public string useStyleRightArrow = "Button";

    public GUIContent contentUpArrow = new GUIContent();
    public GUIContent contentDownArrow = new GUIContent();
    public GUIContent contentLeftArrow = new GUIContent();
    public GUIContent contentRightArrow = new GUIContent();
	
    public SendMessageObject[] messagesUpArrow;
    public SendMessageObject[] messagesDownArrow;
    public SendMessageObject[] messagesLeftArrow;
    public SendMessageObject[] messagesRightArrow;
	
	
	public TelletiaUiRect aera;

    private bool upArrowState = true;
    private bool downArrowState = true;
    private bool leftArrowState = true;
    private bool rightArrowState = true;

    private Vector2 axis = new Vector2(0,0);
	public TelletiaUiManager uiManager;
	
	public bool useProgressiveAxis = true;
	public float referenceTime = 10;
	/// <summary>
	/// Grows by Time.deltaTime on each GUI pass in which an enabled arrow reports held, and returns
	/// to zero on a Repaint pass with none held.
	/// </summary>
	private float elapsedTime = 0;
	
    public enum ScreenArrows
    {
        up, down, left, right
    }
	
	public void setArrow(ScreenArrows arrows , bool state )
	{
		switch(arrows)
		{
			case ScreenArrows.up:
				upArrowState = state;
				break;
			case ScreenArrows.down:
				downArrowState = state;
				break;
			case ScreenArrows.left:
				leftArrowState = state;
				break;
			case ScreenArrows.right:
				rightArrowState = state;
				break;				
		}
	}
	public void setAllArrows(bool state)
	{
		upArrowState = state;
		downArrowState = state;
		leftArrowState = state;
		rightArrowState = state;
	}
	
	
    void OnGUI()
    {
        if (skin != null)
        {
            GUI.skin=skin;
        }
		GUI.depth = guiDepth;
		
        if (uiManager != null)
        {
            uiManager.setUiMatrix();
        }
		bool mousePressed =false;
        axis = Vector2.zero;
        GUI.BeginGroup(aera.uiRect);
        Vector2 size = aera.size / 3f;
		
		Rect r = new Rect(0,0,aera.size.x/3,aera.size.y/3);
		// Each arrow cell is a third of the area, centered at cell multiples: a 300x300 area gives
		// 100x100 cells with up at (150,50), down (150,250), left (50,150) and right (250,150).
		r.center = Vector2.Scale(size,new Vector2(1.5f,0.5f));
		GUI.enabled = upArrowState;
		if(GUI.RepeatButton(r,contentUpArrow))
		{
			mousePressed = true;
			axis.y = 1;
			elapsedTime+=Time.deltaTime;
			foreach(SendMessageObject smo in messagesUpArrow)
				smo.Send();
		}
		r.center = Vector2.Scale(size, new Vector2(1.5f, 2.5f));
		GUI.enabled = downArrowState;
		// Opposite arrows write the same axis component, so if both report held on one pass, down
		// overrides up and right overrides left.
		if(GUI.RepeatButton(r,contentDownArrow))
		{
			mousePressed = true;
			axis.y = -1;
			elapsedTime+=Time.deltaTime;
			foreach(SendMessageObject smo in messagesDownArrow)
				smo.Send();
		}
		r.center = Vector2.Scale(size, new Vector2(0.5f, 1.5f));
		GUI.enabled = leftArrowState;
		if(GUI.RepeatButton(r,contentLeftArrow))
		{
			mousePressed = true;
			axis.x = -1;
			elapsedTime+=Time.deltaTime;
			foreach(SendMessageObject smo in messagesLeftArrow)
				smo.Send();
		}
		r.center = Vector2.Scale(size, new Vector2(2.5f, 1.5f));
		GUI.enabled = rightArrowState;
		if(GUI.RepeatButton(r,contentRightArrow))
		{
			mousePressed = true;
			axis.x = 1;
			elapsedTime+=Time.deltaTime;
			foreach(SendMessageObject smo in messagesRightArrow)
				smo.Send();
		}

        GUI.EndGroup();
		if(Event.current.type == EventType.Repaint && !mousePressed)
		{
			elapsedTime = 0;
		}
        
    }
	

	
	public Vector2 Axis
	{
		get
		{
			if(useProgressiveAxis)
			{
				// Example: axis (0,1), referenceTime 10 and 4 seconds held gives (0,0.4); from 10
				// seconds on the result stays (0,1).
				return axis*Mathf.Clamp01(elapsedTime/referenceTime);
			}
			else
			{
				return axis;
			}
		}
	}
	
	
	
}
