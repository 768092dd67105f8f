/*
 * Keeps message windows as entries in parallel dictionaries keyed by a window ID the caller
 * chooses, and draws them with immediate-mode GUI. The createMessageWindow overloads add the
 * entries, and OnGUI lays out each window through GUILayout.Window with DoMyWindow as its content.
 * A pressed button raises onButtonWindowChanged and then either removes the window or records the
 * choice for getWindowBtnState. Update lets a single finger drag scroll the message of any window
 * under it.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Telletia/GUI/GUI Windows Manager")]
public class MyGuiWindowManager : MonoBehaviour
{
	public GUISkin windowSkin;
	public bool useBackground = false;
	public Texture background;
	public TelletiaUiManager uiManager;
	
    /// <summary>
    /// Selects the button row DoMyWindow draws; normal draws none, so such a window stays until
    /// removeWindow or removeAllWindow is called.
    /// </summary>
    public enum WindowType
    {
		normal=0,
		okBtn=1,
		OkCancelBtn=2,
		YesNoBtn=3 	
    }
    /// <summary>
    /// Each window starts at none and changes only when an OkCancel or YesNo button is pressed.
    /// </summary>
    public enum WindowBtnState
    {
        none = 0,
		Ok=1,
		Yes=2,
	No=3,
		Cancel = 4	
    }
    
    public enum ImagePosition
    {
        top, left, right, bottom
    }
    public enum ImageAlignment
    {
        top_or_left, center, bottom_or_right
    }

		
    /// <summary>
    /// An ID here makes OnGUI re-center that window on every pass; only the Vector2-size overloads
    /// add it.
    /// </summary>
    private Dictionary<int,bool>  centerDict = new Dictionary<int,bool>();
    /// <summary>
    /// Its key set defines which windows exist: every create overload adds here, OnGUI draws from
    /// its keys, and the visibility checks read it.
    /// </summary>
    private Dictionary<int,Rect>  rectDict = new Dictionary<int,Rect>();
    private Dictionary<int,string>  titleDict = new Dictionary<int,string>();
    private Dictionary<int,string>  msgDict = new Dictionary<int,string>();
    private Dictionary<int,WindowType>  typeDict = new Dictionary<int,WindowType>();
    private Dictionary<int,WindowBtnState>  btnStateDict = new Dictionary<int,WindowBtnState>();
    /// <summary>
    /// Image entries exist only for windows made with an image overload; without one, DoMyWindow
    /// draws the message alone.
    /// </summary>
    private Dictionary<int,Texture> imageTexDict = new Dictionary<int,Texture>();
    private Dictionary<int,ImagePosition> imagePosDict = new Dictionary<int,ImagePosition>();
    private Dictionary<int,TextAnchor> imageAlignDict = new Dictionary<int,TextAnchor>();
    /// <summary>
    /// Degrees per second for images at top, left or right, since the angle applied is this value
    /// times Time.time; image windows without an entry show a still image.
    /// </summary>
    private Dictionary<int,float> imageRotateSpeedDict = new Dictionary<int,float>();
	/// <summary>
	/// Scroll offset of each window's message, written both by drawLabel and by touch drags in
	/// Update.
	/// </summary>
	private Dictionary<int,Vector2> scrollViewPos = new Dictionary<int, Vector2>();
		
	public string OkBtnLabel = "Ok";
	public string YesBtnLabel = "Yes";
	public string NoBtnLabel = "No";
	public string CancelBtnLabel = "Cancel";
	
	public string useWindowStyle = "window";
	public string useMessageStyle = "Label";
    public string useButtonStyle = "Button";
	
	/// <summary>
	/// When set, mouse events are marked used while any window exists, so GUI code handling them
	/// afterwards sees them consumed.
	/// </summary>
	public bool interceptMouseEvent = true;
	
	/// <summary>
	/// When set, only the first ID the dictionary enumerates is drawn per pass; the others wait
	/// until it is removed.
	/// </summary>
	public bool drawOnlyOneWindow = true;
	
    public delegate void WindowManagerEventHandler(object sender, WindowManagerEvent e);
    public event WindowManagerEventHandler onButtonWindowChanged;
	
 
    // Singleton
    private static MyGuiWindowManager s_Instance = null;
    /// <summary>
    /// Returns the cached instance, else the first one found in the scene, else a new GameObject
    /// carrying a fresh manager.
    /// </summary>
    public static MyGuiWindowManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(MyGuiWindowManager)) as MyGuiWindowManager;
            }
            if (s_Instance == null)
            {
                GameObject obj = new GameObject("MyGuiWindowManager");
                s_Instance = obj.AddComponent(typeof(MyGuiWindowManager)) as MyGuiWindowManager;
                Debug.Log("Could not locate an AManager object. \n MyGuiWindowManager was Generated Automaticly.");
            }
            return s_Instance;
        }
    }

    void OnApplicationQuit()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Each manager that awakens takes over the shared reference, so with several in the scene the
    /// last to awaken wins.
    /// </summary>
    void Awake()
    {
        s_Instance = this;
    }

    void Start()
    {
    }
	
	private List<Touch> previousTouches = new List<Touch>();

    void Update()
    {
		// Only a single touch scrolls; two or more fingers are ignored here.
		if( Input.touchCount == 1)
		{
			Vector2 touchPos;
			Vector2 touchDeltaPos;
			
			Touch touch1 = Input.GetTouch(0);
			touchPos = touch1.position;
			// Touch positions count y from the bottom of the screen and GUI rects from the top, so
			// y is flipped before the windows are hit-tested.
			touchPos.y = Screen.height - touchPos.y;
			// The window rects are in the UI manager's space, as OnGUI draws them.
			if(uiManager != null)
				touchPos = Vector2.Scale(touchPos, new Vector2(1f / uiManager.ScaleFactor.x, 1f / uiManager.ScaleFactor.y));
			touchDeltaPos = EstimatedTouchDeltaPosition( Input.GetTouch(0));
			
			foreach (int winID in rectDict.Keys)
    		{
				Rect r =  rectDict[winID];
				if(r.Contains(touchPos))
				{
					// The finger's movement is added as it is, so content follows the finger:
					// moving up 20 pixels adds (0,20) and shows text 20 further down. The key
					// exists because every create overload fills both dictionaries.
					scrollViewPos[winID]+= touchDeltaPos;
				}
  		 	}
		}
		// Runs every frame, even with no touch, so the next delta is measured against this frame's
		// positions.
		UpdatePreviousTouch();
    }
	
	/// <summary>
	/// Matches the finger by fingerId, e.g. last frame (100,200) and now (100,230) give (0,30); a
	/// finger absent last frame gives zero, so a new touch does not jump.
	/// </summary>
	private Vector2  EstimatedTouchDeltaPosition(Touch touchInput)
  {
    int index = previousTouches.FindIndex(obj => obj.fingerId == touchInput.fingerId);
    if (index != -1)
    {
      return touchInput.position - previousTouches[index].position;
    }
    else
    {
      return Vector2.zero;
    }
  }
	
	private void UpdatePreviousTouch()
	{
		if (Input.touchCount > 0)
		{
			previousTouches = new List<Touch>(Input.touches);
		}
		else
		{
			previousTouches.Clear();
		}
	}
	
	
	void OnGUI()
	{
		GUI.skin = windowSkin;
		// The loop body writes rectDict, so it iterates a copy of the keys rather than the live
		// collection.
		int[] keys = new int[rectDict.Count];
		rectDict.Keys.CopyTo(keys,0);
		if(keys.Length != 0)
		{
            // Drawn only while at least one window exists, stretched to the full screen size.
            if(useBackground && background != null)
                GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),background);
		}
        
        if(uiManager != null)
        {
            uiManager.setUiMatrix();
        }
        foreach (int winID in keys)
        {
				if ( centerDict.ContainsKey(winID) )
				{
						centerWindowsId(winID);
				}
				// GUILayout.Window returns the rect fitted to the laid-out content, which is
				// stored back as the window's new rect.
				rectDict[winID] = GUILayout.Window(winID, rectDict[winID], DoMyWindow, titleDict[winID],GUI.skin.FindStyle(useWindowStyle));
			
			if(drawOnlyOneWindow)
				break;
        }
		
		if(interceptMouseEvent && keys.Length != 0 && Event.current.isMouse)
			Event.current.Use();

	}
	
	
	public bool isWindowVisible(int ID)
	{
		return rectDict.ContainsKey(ID);
	}
	public bool isAnyWindowVisible()
	{
		return (rectDict.Count != 0);
	}
	/// <summary>
	/// Moves the rect's center to the screen center and keeps its size, e.g. a 300x200 rect on
	/// 800x600 ends at x 250, y 200.
	/// </summary>
	private void centerWindowsId(int ID)
	{
        Rect r = rectDict[ID];

		r.center = new Vector2(Screen.width,Screen.height) / 2;
		rectDict[ID] = r;
	}
	
  /// <summary>
  /// Centers a window of the given size; Dictionary.Add throws on an ID already in use, so an open
  /// window must be removed before its ID is reused.
  /// </summary>
  public void createMessageWindow(int ID,Vector2 size,string title, string message,WindowType winType)
  {
      centerDict.Add(ID,true);
		Rect r = new Rect(0,0,size.x,size.y);
		r.x = (Screen.width - size.x)/2;
		r.y = (Screen.height - size.y)/2;
      createMessageWindow(ID,r,title,message,winType);
  }  	
  public void createMessageWindow(int ID,Rect rect,string title, string message,WindowType winType)
  {
	rectDict.Add(ID,rect);
	titleDict.Add(ID,title);
	msgDict.Add(ID,message);
	typeDict.Add(ID,winType);
	btnStateDict.Add(ID,WindowBtnState.none);
	scrollViewPos.Add(ID,Vector2.zero);
  }
    
    public void createMessageWindow(int ID, Vector2 size, string title, string message, Texture image, ImagePosition pos, TextAnchor imageAlign, float rotationSpeed, WindowType winType)
    {
        centerDict.Add(ID, true);
        Rect r = new Rect(0, 0, size.x, size.y);
        r.x = (Screen.width - size.x)/2;
        r.y = (Screen.height - size.y)/2;
        createMessageWindow(ID, r, title, message, image, pos, imageAlign, rotationSpeed, winType);
    }  	
    
    public void createMessageWindow(int ID, Rect rect, string title, string message, Texture image, ImagePosition pos, TextAnchor imageAlign, WindowType winType)
  {
	rectDict.Add(ID,rect);
	titleDict.Add(ID,title);
	msgDict.Add(ID,message);
	typeDict.Add(ID,winType);
	btnStateDict.Add(ID,WindowBtnState.none);
    imageTexDict.Add(ID, image);
    imagePosDict.Add(ID, pos);
    imageAlignDict.Add(ID, imageAlign);
	scrollViewPos.Add(ID,Vector2.zero);
  }
    
    public void createMessageWindow(int ID,Rect rect,string title, string message,Texture image,ImagePosition pos,TextAnchor imageAlign,float rotationSpeed,WindowType winType)
  {
        rectDict.Add(ID, rect);
        titleDict.Add(ID, title);
        msgDict.Add(ID, message);
        typeDict.Add(ID, winType);
        btnStateDict.Add(ID, WindowBtnState.none);
        imageTexDict.Add(ID, image);
        imagePosDict.Add(ID, pos);
        imageAlignDict.Add(ID, imageAlign);
        imageRotateSpeedDict.Add(ID, rotationSpeed);
	scrollViewPos.Add(ID,Vector2.zero);
  }
	/// <summary>
	/// Dictionary.Remove does nothing for absent keys, so an unknown ID, or a window without image
	/// entries, passes through without error.
	/// </summary>
	public void removeWindow(int ID)
	{
		centerDict.Remove(ID);
		rectDict.Remove(ID);
			titleDict.Remove(ID);
		msgDict.Remove(ID);
		typeDict.Remove(ID);
	    btnStateDict.Remove(ID);
        imageTexDict.Remove(ID);
        imagePosDict.Remove(ID);
        imageAlignDict.Remove(ID);
        imageRotateSpeedDict.Remove(ID);
	  scrollViewPos.Remove(ID);
	}
	public void removeAllWindow()
	{
		centerDict.Clear();
		rectDict.Clear();
		titleDict.Clear();
		msgDict.Clear();
		typeDict.Clear();
	   btnStateDict.Clear();
        imageTexDict.Clear();
        imagePosDict.Clear();
        imageAlignDict.Clear();
        imageRotateSpeedDict.Clear();
	  scrollViewPos.Clear();
	}
  
  /// <summary>
  /// A polling alternative to the event: stays none until an OkCancel or YesNo button is pressed,
  /// then holds that choice until the window is removed; unknown IDs, including closed Ok windows,
  /// give none.
  /// </summary>
  public  WindowBtnState getWindowBtnState(int ID)
  {
  		if(btnStateDict.ContainsKey(ID))
		{
			return btnStateDict[ID];
		}
		return WindowBtnState.none;
  }
  
	// Make the contents of the window
    void DoMyWindow(int windowID)
    {
            GUI.BringWindowToFront(windowID);
            // Top stacks the image over the text, left and right put image and text side by side
            // in that order, and bottom stacks the text over the image; the button row follows in
            // every case.
            if (imageTexDict.ContainsKey(windowID))
            {
                // Have an image to plot
                if (imagePosDict[windowID] == ImagePosition.top)
                {
                    GUIStyle LabelStyle = GUI.skin.FindStyle(useMessageStyle);
                    // The style belongs to the skin, so its alignment is changed only around the
                    // image and restored before other labels use it.
                    TextAnchor previous = LabelStyle.alignment;
                    LabelStyle.alignment = imageAlignDict[windowID];
                    if (imageRotateSpeedDict.ContainsKey(windowID))
                    {

                        Rect r = GUILayoutUtility.GetRect(new GUIContent(imageTexDict[windowID]), GUI.skin.label);
                        // GetRect reserves a layout slot sized to the texture so the rotation can
                        // pivot on its center; GUI.matrix is restored afterwards so only the image
                        // turns. Speed 90 at Time.time 2 gives 180 degrees.
                        Matrix4x4 matrixBackup = GUI.matrix;
                        GUIUtility.RotateAroundPivot((imageRotateSpeedDict[windowID] * Time.time), r.center);
                        GUI.Label(r, imageTexDict[windowID], LabelStyle);
                        GUI.matrix = matrixBackup;
                    }
                    else
                    {
                        GUILayout.Label(imageTexDict[windowID], LabelStyle);
                    }
                    LabelStyle.alignment = previous;
                    drawLabel(windowID);
                }
                else if (imagePosDict[windowID] == ImagePosition.left)
                {
                    GUILayout.BeginHorizontal();
                    GUIStyle LabelStyle = GUI.skin.FindStyle(useMessageStyle);
                    TextAnchor previous = LabelStyle.alignment;
                    LabelStyle.alignment = imageAlignDict[windowID];
                    if (imageRotateSpeedDict.ContainsKey(windowID))
                    {

                        Rect r = GUILayoutUtility.GetRect(new GUIContent(imageTexDict[windowID]), GUI.skin.label);
                        Matrix4x4 matrixBackup = GUI.matrix;
                        GUIUtility.RotateAroundPivot((imageRotateSpeedDict[windowID] * Time.time), r.center);
                        GUI.Label(r, imageTexDict[windowID], LabelStyle);
                        GUI.matrix = matrixBackup;
                    }
                    else
                    {
                        GUILayout.Label(imageTexDict[windowID], LabelStyle);
                    }
                    LabelStyle.alignment = previous;
                    drawLabel(windowID);
                    GUILayout.EndHorizontal();
                }
                else if (imagePosDict[windowID] == ImagePosition.right)
                {
                    GUILayout.BeginHorizontal();
                    drawLabel(windowID);
                    GUIStyle LabelStyle = GUI.skin.FindStyle(useMessageStyle);
                    TextAnchor previous = LabelStyle.alignment;
                    LabelStyle.alignment = imageAlignDict[windowID];
                    if (imageRotateSpeedDict.ContainsKey(windowID))
                    {

                        Rect r = GUILayoutUtility.GetRect(new GUIContent(imageTexDict[windowID]), GUI.skin.label);
                        Matrix4x4 matrixBackup = GUI.matrix;
                        GUIUtility.RotateAroundPivot((imageRotateSpeedDict[windowID] * Time.time), r.center);
                        GUI.Label(r, imageTexDict[windowID], LabelStyle);
                        GUI.matrix = matrixBackup;
                    }
                    else
                    {
                        GUILayout.Label(imageTexDict[windowID], LabelStyle);
                    }
                    LabelStyle.alignment = previous;
                    GUILayout.EndHorizontal();
                }
                else if (imagePosDict[windowID] == ImagePosition.bottom)
                {
                    drawLabel(windowID);
                    GUIStyle LabelStyle = GUI.skin.FindStyle(useMessageStyle);

                    TextAnchor previous = LabelStyle.alignment;
                    LabelStyle.alignment = imageAlignDict[windowID];
                    if (imageRotateSpeedDict.ContainsKey(windowID))
                    {

                        Rect r = GUILayoutUtility.GetRect(new GUIContent(imageTexDict[windowID]), LabelStyle);
                        Matrix4x4 matrixBackup = GUI.matrix;
                        Vector2 point = new Vector2(r.center.x, r.center.y);
                        // At the bottom the stored speed is not used: Repeat(Time.time, 2) floored
                        // gives 0 or 1, so the image flips between 0 and 180 degrees each second,
                        // e.g. t 3.4 gives 1.4, then 1, then 180.
                        GUIUtility.RotateAroundPivot(180 * Mathf.FloorToInt(Mathf.Repeat(Time.time, 2)), point);
                        GUI.Label(r, imageTexDict[windowID], LabelStyle);
                        GUI.matrix = matrixBackup;
                    }
                    else
                    {
                        GUILayout.Label(imageTexDict[windowID], LabelStyle);
                    }
                    LabelStyle.alignment = previous;
                }
            }
            else
            {
                drawLabel(windowID);
            }
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
			GUIStyle ButtonStyle = GUI.skin.FindStyle(useButtonStyle);
			switch(typeDict[windowID])
			{
					case WindowType.okBtn:
                		if (GUILayout.Button(OkBtnLabel,ButtonStyle))
						{
							// Listeners run before removal, so a handler can still read the
							// window's entries; no Ok state is stored since the window is gone.
							updateListeners(windowID,WindowBtnState.Ok);
							removeWindow(windowID);
						}
						break;
					case WindowType.OkCancelBtn:
                		if (GUILayout.Button(OkBtnLabel,ButtonStyle))
						{
							updateListeners(windowID,WindowBtnState.Ok);
							// The window stays open, and since the state is stored after the
							// event, a handler calling getWindowBtnState sees the previous value.
							btnStateDict[windowID] = WindowBtnState.Ok;
						}
                		if (GUILayout.Button(CancelBtnLabel,ButtonStyle))
						{
							updateListeners(windowID,WindowBtnState.Cancel);
							btnStateDict[windowID] = WindowBtnState.Cancel;
						}                        
						break;
					case WindowType.YesNoBtn:
                		if (GUILayout.Button(YesBtnLabel,ButtonStyle))
						{
							updateListeners(windowID,WindowBtnState.Yes);
							btnStateDict[windowID] = WindowBtnState.Yes;
						}
                		if (GUILayout.Button(NoBtnLabel,ButtonStyle))
						{
							updateListeners(windowID,WindowBtnState.No);
							btnStateDict[windowID] = WindowBtnState.No;
						}                        
						break;
			}

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
    }
	
	
	private void drawLabel(int windowID)
	{
		// The message scrolls inside a view that expands to fill its space; the returned offset is
		// kept so scrolling persists between passes.
		scrollViewPos[windowID] = GUILayout.BeginScrollView(scrollViewPos[windowID],GUILayout.ExpandWidth(true),GUILayout.ExpandHeight(true));
		GUILayout.Label(msgDict[windowID],GUI.skin.FindStyle(useMessageStyle),new GUILayoutOption[]{GUILayout.ExpandWidth(true),GUILayout.ExpandHeight(true)});
		GUILayout.EndScrollView();
	
	}
	
	private void updateListeners(int windowID,WindowBtnState buttonState)
	{
		 if(onButtonWindowChanged != null)
            onButtonWindowChanged(this,new WindowManagerEvent(windowID,buttonState));	
	}
}

/// <summary>
/// Carries the window ID and pressed button to onButtonWindowChanged handlers; its fields are
/// internal, so only code in the same assembly reads them.
/// </summary>
public class WindowManagerEvent : System.EventArgs
{
	internal int windowID=-1;
	internal MyGuiWindowManager.WindowBtnState buttonState;
	public WindowManagerEvent(int windowID,MyGuiWindowManager.WindowBtnState buttonState)
	{
		this.windowID = windowID;
		this.buttonState = buttonState;
	}
}
