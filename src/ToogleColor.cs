using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Toogle color.
/// </summary>
[RequireComponent(typeof(UIToggle))]
public class ToogleColor : MonoBehaviour {
	

	/// <summary>
	/// The tg.
	/// </summary>
	UIToggle tg;
	
	
	
	/// <summary>
	/// The tween targets.
	/// A gameObject list with UIWidget having a color to modify
	/// </summary>
	public GameObject[] tweenTargets;
	/// <summary>
	/// The normal colors.
	/// </summary>
	Dictionary<GameObject,Color> normalColors=new Dictionary<GameObject, Color>();
	/// <summary>
	/// The hover.
	/// </summary>
	public Color hover=new Color(0.882352948f,0.7843137f,0.588235319f,1f);
	/// <summary>
	/// The pressed.
	/// </summary>
	public Color pressed=new Color(0.7176471f,0.639215708f,0.482352912f,1f);
	/// <summary>
	/// The disabled color.
	/// </summary>
	public Color disabledColor=Color.grey;
	/// <summary>
	/// The duration.
	/// </summary>
	public float duration=0.2f;
	
	/// <summary>
	/// Run in order after the pressed color is applied on each click.
	/// </summary>
	public EventDelegate[] doOnClick;
	
	
	// Use this for initialization
	void Start () {
		Init();
	}

	void Init()
	{
		tg = gameObject.GetComponent<UIToggle>();
		
		foreach(GameObject go in tweenTargets)
		{
			UIWidget uiwidget = go.GetComponent<UIWidget>();
			if(uiwidget!=null)
			{
				// Targets without a UIWidget are not stored, and SetDefaultColor throws for them.
				normalColors.Add(go,uiwidget.color);
			}
				
		}
		
		// Applies the starting color before listening, so the toggle's initial value is shown.
		OnToggleChange();
		EventDelegate.Add(tg.onChange, OnToggleChange);
	}
	
	void OnHover (bool isOver)
	{
		if(isOver)
		{
			SetColor(hover);
		}
		else
		{
			if(tg.value)
				SetColor(pressed);	
			else
				SetDefaultColor();
		}
	}
	
	void OnPress (bool isPressed)
	{
		if(isPressed)
		{
			SetColor(pressed);
		}
		else
		{
			// Releasing a toggle that is on keeps the pressed color instead of reverting.
			if(tg.value)
			{
				SetColor(pressed);
			}
			else
				SetDefaultColor();
		}
		
	}
	
	void OnClick()
	{
		SetColor(pressed);
		
		foreach(EventDelegate ed in doOnClick)
		{
			ed.Execute();
		}
	}
	
	public void SetColor (Color c)
	{
		foreach(GameObject go in tweenTargets)
		{
			TweenColor.Begin(go,duration,c);
		}
	}
	
	public void SetDefaultColor()
	{
		foreach(GameObject go in tweenTargets)
		{
			TweenColor.Begin(go,duration,normalColors[go]);
		}
	}
	
	
	void OnToggleChange()
	{
		if(tg.value)
			SetColor(pressed);
		else
			SetDefaultColor();
	}
}
