using UnityEngine;

/// <summary>
/// Mimic parent size.
/// This script is useful when you want a widget to be the same width or height of it's parent (exemple : for collider and background widget)
/// </summary>
[RequireComponent(typeof (UIWidget))]
public class MimicParentSize : MonoBehaviour {

	/// <summary>
	/// Picks which single dimension follows the parent; the other one is left untouched.
	/// </summary>
	public mimicType type;
	
	/// <summary>
	/// The widget that will be affected
	/// </summary>
	UIWidget uiWidget;
	
	/// <summary>
	/// The target.
	/// </summary>
	UIWidget uiParent;

	/// <summary>
	/// Added to the parent's size, so a parent 200 wide with offset -10 gives a width of 190.
	/// </summary>
	public int offset;
		
	/// <summary>
	/// The mimic types, vertical or horizontal
	/// </summary>
	
	public enum mimicType
	{
		Horizontal,
		Vertical
	};


	
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Init ()
	{

		uiWidget = GetComponent<UIWidget> ();
		

		if (uiWidget == null) {
			Debug.LogError ("No UIWidget found on " + name);
			enabled = false;
			return;
		}
		
		// The search begins at the parent so the widget does not match itself.
		uiParent = NGUITools.FindInParents<UIWidget> (uiWidget.transform.parent);
		
		if (uiParent == null) {
			Debug.LogError ("No Parent Widget found on " + name);
			enabled = false;
			return;
		}
		
		// Assigning replaces any onChange handler already set on either widget.
		uiWidget.onChange = WidgetTargetChange;
		uiParent.onChange = WidgetTargetChange;
	}
	
	/// <summary>
	/// Init never sets this flag, so Init runs again on every enable.
	/// </summary>
	public bool isInit =false;
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable ()
	{
		if (!isInit)
			Init ();
	}
	
	int parentSizeWidth;
	int parentSizeHeight;
	
	/// <summary>
	/// Polls the parent's size in case a change arrives without onChange firing.
	/// </summary>
	void Update()
	{
		if(uiParent!=null)
		{
			if(uiParent.width!=parentSizeWidth || uiParent.height!=parentSizeHeight)
			{
				WidgetTargetChange();
			}
		}
	}
	

	/// <summary>
	/// Raises the widget target change event.
	/// </summary>
	void WidgetTargetChange ()
	{
		
		Rect info = new Rect (0, 0, uiParent.width, uiParent.height);
		
		Rect widget = new Rect (0, 0, uiWidget.width, uiWidget.height);
		
		if (type == mimicType.Horizontal) {
			uiWidget.width = uiParent.width + offset;
		} else {
			uiWidget.height = uiParent.height + offset;
		}
		
		// Cached so Update only resizes after the parent's size actually changes.
		parentSizeWidth=uiParent.width;
		parentSizeHeight=uiParent.height;
	}
}
