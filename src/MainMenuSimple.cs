/*
 * Draws an immediate-mode menu made of a main toggle placed by anchor, a row of items to its right
 * (or left when inverted) and a column below it (or above). Start computes the toggle rectangle,
 * initializes each item with this menu and sizes both item areas from the items. Update advances
 * every item's fade. OnGUI draws the items, sends their messages through showItem, and switches
 * off the other members of a toggle group when one is clicked. Clicking the main toggle opens or
 * closes the menu with fades and, when animateMenu is set, slides the whole GUI by
 * anchorAnimationOffsetPos. A tooltip follows the mouse whenever the hovered control has one.
 */
using UnityEngine;

[AddComponentMenu("Telletia/GUI/Main Menu Simple")]
public class MainMenuSimple : MonoBehaviour
{
	public GUISkin guiSkin;
	
	public int guiDepth = 0;
	
	//Shared
	public bool autoOpen = false;
	
	public bool autoOpenAnime = false;
	
	public TextAnchor anchor;
	
	public Vector2 anchorOffset = new Vector2(0.0f, 0.0f);

	public Vector2 anchorAnimationOffsetPos = new Vector2(0.0f, 0.0f);
	
	public bool animateMenu = false;
	
	public float AnimationTransitionTime = 0;
	
	private float currentTime = 0f;
	
	private bool doTransition = false;
	
	private Rect menuRect;
	
	public Vector2 menuSize = new Vector2(100.0f, 100.0f);	
	
	public float spacing;

	public SendMessageObject onOpenMenuMessage;
	
	public SendMessageObject onCloseMenuMessage;


	//Horizontal
	public bool invertHorizontal = false;
	
	public Vector2 itemSize = new Vector2(100.0f, 100.0f);
	
	public MainMenuItem[] horizontalItems;
	
	//Vertical
	public bool invertVertical = false;

	public MainMenuItem[] verticalItems;
	
	private Rect horizontalRect;
	
	private Rect verticalRect;
	
	//Button toggle
	public GUIContent onContent = new GUIContent("Set Off");
	
	public GUIContent offContent = new GUIContent("Set On");
	
	public string useStyle = "Button";
	
	//Button toggle
	private bool state = false;
	
	//Custom Screen Size
	[HideInInspector]
	public bool useCustomScreenSize = false;
	
	[HideInInspector]
	public Vector2 screenSize = new Vector2(1024, 768);
	
	private Vector2 guiRatio = Vector2.one;
	
	public TelletiaUiManager uiManager;

	private GUIStyle style;

	private bool tooltipActive = false;

	private string tooltipString = string.Empty;
	
	private bool blockMainMenu = false;
	
	public bool BlockMainMenu 
	{
		get 
		{
			return blockMainMenu;
		}
		set
		{
			blockMainMenu = value;
		}
	}
	
	private MainMenuItem lastItem;
	
	private bool isMasked = false;
	
	public bool IsMasked 
	{ 
		get {
			 return this.isMasked; 
		}
		set 
		{   
			this.isMasked = value;
		}
	}


	/// <summary>
	/// Example: MiddleCenter on a 1024x768 screen with anchorOffset (-50,-50) gives x 462 and y
	/// 334. Right and lower anchors start at the screen edge, so they need negative offsets to stay
	/// visible.
	/// </summary>
	void initMenuRect()
	{
		if(anchor == TextAnchor.UpperLeft || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.LowerLeft)
		{
			menuRect.x = anchorOffset.x;
		}
		else if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
		{
			menuRect.x = Screen.width/2 + anchorOffset.x;
		}
		else if ( anchor == TextAnchor.UpperRight || anchor == TextAnchor.MiddleRight || anchor == TextAnchor.LowerRight)
		{
			menuRect.x = Screen.width + anchorOffset.x;
		}
		
		if(anchor == TextAnchor.UpperRight || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperLeft)
		{
			menuRect.y = anchorOffset.y;
		}
		else if (anchor == TextAnchor.MiddleRight || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleLeft)
		{
			menuRect.y = Screen.height/2 + anchorOffset.y;
		}
		else if ( anchor == TextAnchor.LowerRight || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerLeft)
		{
			menuRect.y = Screen.height + anchorOffset.y;
		}
		
		menuRect.width = menuSize.x;
		menuRect.height = menuSize.y;
	}
	
	// Use this for initialization
	void Start ()
	{
		initMenuRect();
		
		// The row starts just right of the toggle and the column just below it, each separated by
		// spacing.
		horizontalRect.x = menuRect.x + menuRect.width + spacing;
		horizontalRect.y = menuRect.y;
		
		verticalRect.x = menuRect.x;
		verticalRect.y = menuRect.y + menuRect.height + spacing;
		
		float maxHeight = 0;
		
		//Horizontal init
		foreach(MainMenuItem item in horizontalItems)
		{
			item.InitItem(this);
			// Example: item widths 80 and 100 with spacing 10 give a row width of 200, and the row
			// height is the tallest item.
			horizontalRect.width += item.size.x + spacing;
			
			if(item.size.y >= maxHeight) maxHeight = item.size.y;
		}
		
		horizontalRect.height = maxHeight;
		
		//Vertical init
		float maxWidth = 0;
		foreach(MainMenuItem item in verticalItems)
		{
			item.InitItem(this);
			verticalRect.height += item.size.y + spacing;
			
			if(item.size.x >= maxWidth) maxWidth = item.size.x;
		}
		
		verticalRect.width = maxWidth;
		
		if(invertHorizontal)
		{
			// Inverting places the row so it ends at the toggle's left edge; inverting the column
			// places it so it ends at the toggle's top edge.
			horizontalRect.x = menuRect.x - horizontalRect.width;
		}
		
		if(invertVertical)
		{
			verticalRect.y = menuRect.y - verticalRect.height;
		}
		
		if(this.guiSkin != null) 
		{
			style = guiSkin.FindStyle(useStyle);

		}
	}
	
	void OnEnable()
	{
		// OnEnable runs before Start, so with autoOpen the items begin fading before InitItem.
		// InitItem then leaves their fade state alone.
		if(autoOpen)
			OpenMenu(this.autoOpenAnime);
	}
	
	void Update()
	{
		float tmpTime = Time.deltaTime;
		
		foreach(MainMenuItem item in horizontalItems)
		{
			item.UpdateItem(tmpTime);
		}
		
		foreach(MainMenuItem item in verticalItems)
		{
			item.UpdateItem(tmpTime);
		}
	}
	
	void OnGUI()
	{
		// While masked nothing is drawn, including the main toggle, though Update still advances
		// the fades.
		if(isMasked) return;
		
		GUI.skin = guiSkin;
		GUI.depth = guiDepth;
		if(uiManager != null)
			uiManager.setUiMatrix();
			
		Vector2 tempAnchorOffset = this.anchorAnimationOffsetPos;
		// During a transition the slide moves from zero to anchorAnimationOffsetPos when opening
		// and back when closing. Once it finishes, an open menu stays shifted by the full offset
		// and a closed one is not shifted.
		if(animateMenu && doTransition)
		{
			if(state)
			{
				tempAnchorOffset = Vector2.Lerp(Vector2.zero, this.anchorAnimationOffsetPos, currentTime/AnimationTransitionTime);
			}
			else
			{
				tempAnchorOffset = Vector2.Lerp(this.anchorAnimationOffsetPos, Vector2.zero, currentTime/AnimationTransitionTime);
			}
			// OnGUI runs several times per frame, so time advances only on Repaint to count each
			// frame once.
			if(Event.current.type == EventType.Repaint)
				currentTime += Time.deltaTime;
			
			if(currentTime > AnimationTransitionTime)
			{
				doTransition = false;
			}
			GUI.matrix *= Matrix4x4.TRS(tempAnchorOffset,Quaternion.identity, Vector3.one);
			
		}
		else if(animateMenu && state)
		{
			
			GUI.matrix *= Matrix4x4.TRS(tempAnchorOffset,Quaternion.identity, Vector3.one);
		}
		
		
		GUILayout.BeginArea(horizontalRect);
		
		GUILayout.BeginHorizontal();
		
		foreach(MainMenuItem item in horizontalItems)
		{
			if(!item.isVisible)
				continue;

			if(item.showItem())
			{
				//Disable all others (Toggle)
				if(item.groupButton != -1)
				{
					SetAllHorizontalFalse(item.groupButton);
					SetAllVerticalFalse(item.groupButton);
					
					//Set this button to true
					item.isActive = true;
				}
				
				lastItem = item;
			}
			
			GUILayout.Space(spacing);
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		
		
		
		
		
		
		// The column is laid out exactly like the row, with the same group handling.
		GUILayout.BeginArea(verticalRect);

		GUILayout.BeginVertical();
		
		foreach(MainMenuItem item in verticalItems)
		{
			if(!item.isVisible)
				continue;
			
			if(item.showItem())
			{	
				//Disable all others (Toggle)
				if(item.groupButton != -1)
				{
					SetAllHorizontalFalse(item.groupButton);
					SetAllVerticalFalse(item.groupButton);
					//Set this button to true
					item.isActive = true;
				}
				
				
				lastItem = item;
			}
			
			GUILayout.Space(spacing);
		}
		
		GUILayout.EndVertical();
		
		GUILayout.EndArea();			
		
		GUI.color = Color.white;
		
		GUIContent tmpContent;
		
		// The toggle shows onContent while open and offContent while closed.
		if(state)
		{
			tmpContent = new GUIContent(onContent.text, onContent.image);

		}
		else
		{
			tmpContent = new GUIContent(offContent.text, offContent.image);

		}

		bool newState = GUI.Toggle(menuRect, state, tmpContent, style);
		
		// With blockMainMenu set, the toggle still draws but clicks on it are ignored.
		if(newState != state && !blockMainMenu)
		{
			state = newState;
			if(state)
			{
				OpenMenu(true);
			}
			else
			{
				CloseMenu(true);
			}
			
		}
	
		
		if(tooltipActive)
		{
			Rect tooltipRect;
		
			// Mouse Y is flipped because input coordinates start at the bottom of the screen and
			// GUI coordinates at the top. The tooltip sits 15 px right of and 20 px below the
			// pointer.
			if(useCustomScreenSize)
				tooltipRect = new Rect((Input.mousePosition.x/guiRatio.x)+15, Screen.height/guiRatio.y -  Input.mousePosition.y/guiRatio.y + 20, 500, 100);
			else
				tooltipRect = new Rect((Input.mousePosition.x)+15, Screen.height -  Input.mousePosition.y + 20, 500, 100);
				
			GUILayout.BeginArea(tooltipRect);
			GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));			
			
			GUILayout.Label(tooltipString, GUI.skin.FindStyle("Tooltip"));
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();	
			
			GUILayout.FlexibleSpace();
			
			GUILayout.EndArea();
		}
		
		// GUI.tooltip is read on Repaint and shown during the next OnGUI pass.
		if(Event.current.type == EventType.Repaint)
		{
			tooltipActive = (GUI.tooltip != string.Empty);
			tooltipString = GUI.tooltip;
		}
	}
	
	public void SetAllHorizontalFalse(int groupButton)
	{
		foreach(MainMenuItem item in horizontalItems)
		{
			if(item.groupButton == groupButton)
				item.isActive = false;
		}
	}
	
	public void SetAllVerticalFalse(int groupButton)
	{
		foreach(MainMenuItem item in verticalItems)
		{
			if(item.groupButton == groupButton)
				item.isActive = false;
		}
	}
	
	/// <summary>
	/// Unlike the group overloads, these clear every item regardless of group.
	/// </summary>
	public void SetAllHorizontalFalse()
	{
		foreach(MainMenuItem item in horizontalItems)
		{
			
			item.isActive = false;
		}
	}
	
	public void SetAllVerticalFalse()
	{
		foreach(MainMenuItem item in verticalItems)
		{
			
			item.isActive = false;
		}
	}
	
	/// <summary>
	/// Uses the menu-wide itemSize rather than each item's size. It needs at least one item,
	/// because an empty array makes the index out of range. Example: 3 items, itemSize.x 100,
	/// spacing 10, menu width 100 and a last offset of zero give (440, 0).
	/// </summary>
	public Vector2 GetHorizontalMax()
	{
		float menuWidth = this.menuRect.width;	
		int itemCount = horizontalItems.Length;
		
		Vector2 tempPos = horizontalItems[itemCount-1].GetCurrentOffset() + (new Vector2(this.itemSize.x+ spacing, 0)*itemCount) + new Vector2(menuWidth+spacing,0);
		
		return tempPos;
	}
	
	public Vector2 GetVerticalMax()
	{
		float menuHeight = this.menuRect.height;	
		int itemCount = verticalItems.Length;
		
		Vector2 tempPos = verticalItems[itemCount-1].GetCurrentOffset() + (new Vector2(0, this.itemSize.y+ spacing)*itemCount) + new Vector2(0,menuHeight+spacing);
		
		return tempPos;
	}
	
	public void OpenMenu(bool fade)
	{
		// state is set before the fades start, so IsOpened reports true even while items are still
		// fading in.
		state = true;
		
		if(fade)
		{
			foreach(MainMenuItem item in horizontalItems)
			{
				item.FadeIn();
			}
			
			foreach(MainMenuItem item in verticalItems)
			{
				item.FadeIn();
			}
			
			// Restarts the slide animation that OnGUI plays when animateMenu is set.
			doTransition = true;
			
			currentTime = 0;
			
		}
		else
		{
			foreach(MainMenuItem item in horizontalItems)
			{
				item.OpenImmediate();
			}
			
			foreach(MainMenuItem item in verticalItems)
			{
				item.OpenImmediate();
			}
		}
		
		// The message is sent whether or not the menu fades, so onOpenMenuMessage must be
		// assigned.
		onOpenMenuMessage.Send();
	}
	
	public void CloseMenu(bool fade)
	{
		state = false;
		
		if(fade)
		{
			foreach(MainMenuItem item in horizontalItems)
			{
				item.FadeOut();
			}
			
			foreach(MainMenuItem item in verticalItems)
			{
				item.FadeOut();
			}
			
			doTransition = true;
			
			currentTime = 0;
			
		}
		else
		{
			foreach(MainMenuItem item in horizontalItems)
			{
				item.CloseImmediate();
			}
			
			foreach(MainMenuItem item in verticalItems)
			{
				item.CloseImmediate();
			}
		}

		// Like opening, this sends the message in both modes.
		onCloseMenuMessage.Send();
	}
	
	public bool IsOpened()
	{
		return this.state;
	}
	
	public void SetSpecificStyle(MainMenuItem item, string newStyle)
	{
		item.ChangeStyle(newStyle);
	}
	
	public void ResetDefaultStyle(MainMenuItem item)
	{
		item.ResetStyle();
	}
	
	/// <summary>
	/// The most recent item whose click showItem reported, or null before any click.
	/// </summary>
	public MainMenuItem lastClickedItem { get { return lastItem; } }
}
