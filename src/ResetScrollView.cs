using UnityEngine;

/// <summary>
/// Reset the scrollview position on Enable
/// </summary>
[RequireComponent(typeof(UIScrollView))]
public class ResetScrollView : MonoBehaviour {

	/// <summary>
	/// The cached scroll view.
	/// </summary>
	UIScrollView cachedScrollView;
	
	/// <summary>
	/// When true, the scroll view returns to its start position every time it is enabled.
	/// </summary>
	public bool resetOnEnable=true;
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable () {
		if(resetOnEnable)
			ResetScrollview();
	}
	
	/// <summary>
	/// Resets the scroll view position.
	/// </summary>
	public void ResetScrollview()
	{
		//Retrieve the scrollview if it has not been done
		if(cachedScrollView==null)
		{
			cachedScrollView=GetComponent<UIScrollView>();
		
			if(cachedScrollView==null)
			{
				Debug.Log("Scroll view not found");
				return;
			}
		}
		
		cachedScrollView.ResetPosition();
	}
}
