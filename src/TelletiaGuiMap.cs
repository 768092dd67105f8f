/*
 * Draws a background image fitted to the screen with invisible hot spots over it, each item
 * sending its message when clicked, and can block clicks to GUI beneath. Items appear only while
 * background is set. Show and Hide switch the component and its control buttons at once; FadeIn
 * and FadeOut drive fadeFX, whose end OnGUI detects and Update acts on.
 */
using System;
using System.Linq;
using UnityEngine;

	/// <summary>
	/// Size and position are in background pixels, and position is the hot spot centre.
	/// </summary>
	[Serializable]
	public class TelletiaGuiMapItem 
	{
		public string name;
		public Texture image;
		public SendMessageObject message;
		public Vector2 size = new Vector2(20.0f,20.0f);
		public Vector2 position = new Vector2(0.0f,0.0f);
	}


	[AddComponentMenu("Telletia/GUI/Gui Map")]
	[ExecuteInEditMode]
	public class TelletiaGuiMap : MonoBehaviour {
		
	public int guiDepth = 0;


	public bool useBackground = false;
	public Texture background;
	public Color backgroundColor = Color.black;
	public ScaleMode imageScaleMode = ScaleMode.ScaleToFit;
	
	private Texture2D backgroundTex;

	public TelletiaGuiMapItem[] items;

	public TelletiaGuiColorFx fadeFX;

	public BasicMenuButton[] controlButtons;

	void Start()
	{
		backgroundTex = new Texture2D(1,1,TextureFormat.ARGB32,false);
		backgroundTex.SetPixel(0,0,backgroundColor);
		backgroundTex.Apply();
	}

	public bool interceptMouseEvent = true;
	private bool isFading = false;
	private bool disableAfterFading = false;
	private bool fadingDone = false;
	void OnGUI ()
	{
		GUI.depth = guiDepth;
		
		if (isFading)
		{
			fadingDone = fadeFX.processFade();
		}

		Rect respectAreaView = new Rect(0,0, Screen.width, Screen.height);
		
		if (useBackground)
			GUI.DrawTexture(respectAreaView, backgroundTex,ScaleMode.StretchToFill);
		
		if (background != null)
		{
			GUI.DrawTexture(respectAreaView, background, imageScaleMode);
			// This is the scale at which the whole background fits the screen: a 1024x768 image on
			// 1920x1080 gives min(1.875, 1.40625) = 1.40625, so the group is 1440x1080, centred
			// and starting at x = 240.
			float fitFactor = Mathf.Min((float)Screen.width / (float)background.width, (float)Screen.height / (float)background.height);

			GUI.BeginGroup(new Rect(0,0, background.width * fitFactor, background.height * fitFactor){center = respectAreaView.center});

				foreach(TelletiaGuiMapItem item in items)
				{
					Rect img = new Rect(0,0, item.size.x * fitFactor, item.size.y * fitFactor);
					// Positions are relative to the group, so an item at (100,50) is centred at
					// about (140.6,70.3), and a 20x20 size becomes 28.125.
					img.center = item.position * fitFactor;

					if (item.image)
						GUI.DrawTexture(img, item.image, ScaleMode.ScaleToFit);

					if (GUI.Button(img,string.Empty, GUIStyle.none))
					{
						Debug.Log("Click item "+item.name);
						item.message.Send();
					}
				}
			
			GUI.EndGroup();
		}


		// It is drawn last, so it only takes clicks that the hot spots did not use.
		if (interceptMouseEvent)
		{
			GUI.Button(new Rect(0,0,Screen.width, Screen.height),string.Empty, GUIStyle.none);
		}

	}

	// Affichage imediat de la mape
	public void Show()
	{
		this.enabled = true;
		foreach(BasicMenuButton button in controlButtons)
		{
			button.enabled = true;
		}
	}


	// disparition immediate de la mape
	public  void Hide()
	{
		this.enabled = false;
		foreach(BasicMenuButton button in controlButtons)
		{
			button.enabled = false;
		}
	}

	// fading de la map
	public  void FadeIn()
	{
		this.enabled = true;
		disableAfterFading = false;

		fadeFX.FadeToStart();
		isFading = true;
		fadingDone = false;
		
		foreach(BasicMenuButton button in controlButtons)
		{
			button.enabled = true;
		}
	}

	public void FadeOut()
	{
		fadeFX.FadeToEnd();
		isFading = true;
		disableAfterFading = true;
		fadingDone = false;
		
	}


	void Update()
	{
		if (isFading && fadingDone)
		{
			isFading = false;
			
			// A fade out leaves the map and buttons enabled until the fade has finished.
			if (disableAfterFading)
			{
				this.enabled = false;

				foreach(BasicMenuButton button in controlButtons)
				{
					button.enabled = false;
				}
			}

		}

	}
	
}
